/*
 * Wraps the VoxelBusters NativePlugins cloud key-value store behind ICloudSave. Every getter,
 * setter, removal and Synchronise call passes straight to the CloudServices instance taken from
 * NPBinding, so missing keys, types and errors behave as the plugin defines them. The constructor
 * initialises that service at once, and Initialise calls it again on request. The three events
 * keep no subscriber list of their own: adding or removing a handler acts on the static
 * CloudServices events.
 */
using System.Collections;
using VoxelBusters.NativePlugins;

namespace SdkIntegration.CloudSave {
    public class CloudSave : ICloudSave {
        readonly CloudServices cloudService;
        public CloudSave() {
            cloudService = NPBinding.CloudServices;
            // Initialisation starts as soon as the wrapper is constructed, so handlers attached
            // afterwards to the initialise event may miss a completion that has already happened.
            cloudService.Initialise();
        }
        public event CloudServices.InitialiseCompletion KeyValueStoreDidInitialiseEvent {
            // The handler is attached to a static event, so it outlives this wrapper and stays
            // subscribed until it is removed explicitly.
            add => CloudServices.KeyValueStoreDidInitialiseEvent += value;
            remove => CloudServices.KeyValueStoreDidInitialiseEvent -= value;
        }
        public event CloudServices.SynchroniseCompletion KeyValueStoreDidSynchroniseEvent {
            add => CloudServices.KeyValueStoreDidSynchroniseEvent += value;
            remove => CloudServices.KeyValueStoreDidSynchroniseEvent -= value;
        }
        public event CloudServices.KeyValueStoreChangedExternallyResponse KeyValueStoreDidChangeExternallyEvent {
            add => CloudServices.KeyValueStoreDidChangeExternallyEvent += value;
            remove => CloudServices.KeyValueStoreDidChangeExternallyEvent -= value;
        }
        /// <summary>
        /// This repeats the constructor's initialisation call.
        /// </summary>
        public void Initialise() {
            cloudService.Initialise();
        }
        
        public bool IsInitialised() {
            return cloudService.IsInitialised();
        }
        public bool GetBool(string _key) {
            return cloudService.GetBool(_key);
        }

        public IDictionary GetDictionary(string _key) {
            return cloudService.GetDictionary(_key);
        }

        public double GetDouble(string _key) {
            return cloudService.GetDouble(_key);
        }

        public IList GetList(string _key) {
            return cloudService.GetList(_key);
        }

        public long GetLong(string _key) {
            return cloudService.GetLong(_key);
        }

        public string GetString(string _key) {
            return cloudService.GetString(_key);
        }

        public void RemoveAllKeys() {
            cloudService.RemoveAllKeys();
        }

        public void RemoveKey(string _key) {
            cloudService.RemoveKey(_key);
        }

        public void SetBool(string _key, bool _value) {
            cloudService.SetBool(_key, _value);
        }

        public void SetDictionary(string _key, IDictionary _value) {
            cloudService.SetDictionary(_key, _value);
        }

        public void SetDouble(string _key, double _value) {
            cloudService.SetDouble(_key, _value);
        }

        public void SetList(string _key, IList _value) {
            cloudService.SetList(_key, _value);
        }

        public void SetLong(string _key, long _value) {
            cloudService.SetLong(_key, _value);
        }

        public void SetString(string _key, string _value) {
            cloudService.SetString(_key, _value);
        }

        public void Synchronise() {
            cloudService.Synchronise();
        }
    }
}
