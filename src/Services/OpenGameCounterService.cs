/*
 * Counts how many times the game has been opened, keeping the count in PlayerPrefs and mirroring
 * it to cloud key-value storage. The constructor increments the count once, immediately if cloud
 * save is ready or else after its initialise event. It also listens for cloud changes and pulls a
 * newer count back into PlayerPrefs.
 */
using System.Linq;
using SdkIntegration;
using SdkIntegration.Analytics;
using SdkIntegration.CloudSave;
using UnityEngine;

namespace Services
{
    public class OpenGameCounterService
    {
        private readonly ICloudSave cloudSave;
        private readonly IAnalytics analytics;
        private const string KEY = "my open game counter";
        /// <summary>
        /// The flag is static, so however many instances one run builds, the count rises by one per
        /// launch.
        /// </summary>
        private static bool alreadyIncrementedOnce;

        public OpenGameCounterService(ICloudSave cloudSave, IAnalytics analytics)
        {
            this.cloudSave = cloudSave;
            this.analytics = analytics;
            cloudSave.KeyValueStoreDidChangeExternallyEvent += CloudSave_KeyValueStoreDidChangeExternallyEvent;

            if (cloudSave.IsInitialised())
            {
                IncrementOnce();
            }
            else
            {
                cloudSave.KeyValueStoreDidInitialiseEvent += CloudSave_KeyValueStoreDidInitialiseEvent;
            }
        }

        public int count
        {
            // GetInt returns 0 when the key was never saved, so the first launch stores 1.
            get { return PlayerPrefs.GetInt(KEY); }
            private set { PlayerPrefs.SetInt(KEY, value); }
        }
        
        private void CloudSave_KeyValueStoreDidChangeExternallyEvent(VoxelBusters.NativePlugins.eCloudDataStoreValueChangeReason _reason, string[] _changedKeys)
        {
            if (_changedKeys.Contains(KEY))
            {
                count = (int) cloudSave.GetLong(KEY);
            }
        }

        private void CloudSave_KeyValueStoreDidInitialiseEvent(bool _success)
        {
            // This runs whether or not initialisation succeeded, and the handler removes itself so
            // that it fires only once.
            IncrementOnce();
            cloudSave.KeyValueStoreDidInitialiseEvent -= CloudSave_KeyValueStoreDidInitialiseEvent;
        }
        
        private void IncrementOnce()
        {
            if (alreadyIncrementedOnce)
            {
                return;
            }
            
            alreadyIncrementedOnce = true;

            count++;
            cloudSave.SetLong(KEY, count);
            analytics.LogEvent("open_game", "opened_times", count);
        }
    }
}
