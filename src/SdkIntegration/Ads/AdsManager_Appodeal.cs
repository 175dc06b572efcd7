/*
 * Shows Appodeal rewarded videos and grants the reward tied to the last request, either rewinding
 * a turn or advancing life production. A request stores the reward kind and its target object,
 * then shows the ad. When the ad closes after being watched through, the callback only raises a
 * flag. A one-second UniRx interval, which ticks only while the application has focus, reads that
 * flag under the lock and applies the reward, so the game-side calls run from that timer rather
 * than from the ad callback. The lock guards the pending kind and flag that the callback and the
 * timer share.
 */
using System;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using Renbevan.LocalizationTool;
using UniRx;
using UnityEngine;

namespace SdkIntegration.Ads
{
    public class AdsManager_Appodeal : IAdsManager, IRewardedVideoAdListener
    {
        const string APP_KEY = "YOUR_APPODEAL_APP_KEY";
        
        enum RequestedReward
        {
            TurnRewind,
            AdvanceLifeProduction
        }
        
        /// <summary>
        /// Only one request is remembered, so a second request before the reward is given replaces
        /// the first.
        /// </summary>
        RequestedReward requestedReward;
        readonly object lockObject;
        bool hasRewardToGive;

        LifeProduction lifeProduction;
        IGameManager gameManager;

        public AdsManager_Appodeal()
        {
            lockObject = new object(); 
            
            Appodeal.disableNetwork("admob", Appodeal.REWARDED_VIDEO);
            Appodeal.initialize(APP_KEY, Appodeal.REWARDED_VIDEO);
            // Registers this object to receive the rewarded-video callbacks below.
            Appodeal.setRewardedVideoCallbacks(this);
            
            Observable
            .Interval(TimeSpan.FromSeconds(1))
            .Where(_ => Application.isFocused)
            .Subscribe(_ => 
            {
                lock (lockObject)
                {
                    if (hasRewardToGive)
                    {
                        // The flag is cleared before granting, so one watched ad gives at most one
                        // reward.
                        hasRewardToGive = false;
                        
                        GiveReward(requestedReward);
                    }
                }
            });
        }
        
        /// <summary>
        /// These callbacks are empty; only onRewardedVideoClosed takes part in granting rewards.
        /// </summary>
        public void onRewardedVideoLoaded()
        {
        }
        
        public void onRewardedVideoFailedToLoad()
        {
        }
        
        public void onRewardedVideoShown()
        {
        }
        
        public void onRewardedVideoFinished(int amount, string name)
        {
        }
        
        public void onRewardedVideoClosed(bool finished)
        {
            // An ad closed before it finished grants nothing.
            if (!finished)
            {
                return;
            }
            
            lock (lockObject)
            {
                hasRewardToGive = true;
            }
        }

        public void RequestRewindTurn(IGameManager gameManager)
        {
            // The target is kept for the timer to use later; a newer request replaces it.
            this.gameManager = gameManager;
            
            RequestAd(RequestedReward.TurnRewind);
        }

        public void RequestAdvanceLifeProduction(LifeProduction lifeProduction)
        {
            this.lifeProduction = lifeProduction;
            
            RequestAd(RequestedReward.AdvanceLifeProduction);
        }
        
        void RequestAd(RequestedReward r)
        {
            // Offline, a localized error is shown instead of the ad, and the pending reward kind
            // is left unchanged.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ErrorMenu.Show(LocalizationService.GetString("Misc/no network"));
                return;
            }

            lock (lockObject)
            {
                requestedReward = r;
            }
            
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }

        void GiveReward(RequestedReward requestedReward)
        {
            switch (requestedReward)
            {
                case RequestedReward.TurnRewind:
                    SimpleMenu<GameoverMenu>.Hide();
                    gameManager.UndoLastTurn();
                    break;
                case RequestedReward.AdvanceLifeProduction:
                    lifeProduction.AdvanceProduction();
                    break;
                default:
                    // An unknown reward kind is logged rather than thrown.
                    Debug.LogException(new ArgumentOutOfRangeException());
                    break;
            }
        }
    }
}
