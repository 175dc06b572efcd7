// Stand-in for the Appodeal SDK (AppodealAds.Unity.Api.Appodeal): a rewarded video loads a frame after initialize; a
// shown ad plays for Appodeal.AdSeconds of unscaled simulated time and is reported watched (finished, closed(true)).
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int REWARDED_VIDEO = 128;

        // Host-facing switches and record.
        public static float AdSeconds = 5f;
        public static int ShownCount { get; private set; }
        public static bool IsShowing => showing >= 0;

        static int initialized;
        static bool loaded, loading;
        static float showing = -1;
        static IRewardedVideoAdListener listener;

        static Appodeal()
        {
            Host.Updated += Update;
            Host.WorldReset += () => { initialized = 0; loaded = loading = false; showing = -1; listener = null; ShownCount = 0; };
        }

        /// <summary>
        /// Does nothing here; the Appodeal SDK disables the named ad network for those ad types.
        /// </summary>
        public static void disableNetwork(string network, int adTypes) { }

        public static void initialize(string appKey, int adTypes)
        {
            initialized |= adTypes;
            if ((adTypes & REWARDED_VIDEO) != 0 && !loaded) loading = true;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener rewardedVideoListener) => listener = rewardedVideoListener;

        public static bool show(int adTypes)
        {
            if ((adTypes & REWARDED_VIDEO) == 0 || (initialized & REWARDED_VIDEO) == 0 || !loaded || IsShowing) return false;
            loaded = false;
            showing = 0;
            ShownCount++;
            listener?.onRewardedVideoShown();
            return true;
        }

        static void Update()
        {
            if (loading) { loading = false; loaded = true; listener?.onRewardedVideoLoaded(); }
            if (!IsShowing) return;
            showing += Time.unscaledDeltaTime;
            if (showing < AdSeconds - 1e-4f) return;
            showing = -1;
            loading = true;
            // Always reports an amount of 1 named "reward"; the SDK passes the reward configured
            // for the placement.
            listener?.onRewardedVideoFinished(1, "reward");
            listener?.onRewardedVideoClosed(true);
        }
    }
}
