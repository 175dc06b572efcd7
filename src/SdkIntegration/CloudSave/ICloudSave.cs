/*
 * Wrapper over the VoxelBusters cloud key-value store: Initialise starts it, with readiness shown
 * by IsInitialised and the initialise event; Synchronise pairs with its own completion event, and
 * outside changes arrive through the external-change event.
 */
using VoxelBusters.NativePlugins;
using static VoxelBusters.NativePlugins.CloudServices;
using System.Collections;

namespace SdkIntegration.CloudSave
{
    public interface ICloudSave
    {
        event InitialiseCompletion KeyValueStoreDidInitialiseEvent;
        event SynchroniseCompletion KeyValueStoreDidSynchroniseEvent;
        event KeyValueStoreChangedExternallyResponse KeyValueStoreDidChangeExternallyEvent;
        
        
        void Initialise();
        bool IsInitialised();
        void RemoveAllKeys();
        void RemoveKey(string _key);
        void Synchronise();
        /// <summary>
        /// Getters mirror the setters below with one pair per value type, bool, long, list, string,
        /// double and dictionary, all addressed by string key.
        /// </summary>
        bool GetBool(string _key);
        long GetLong(string _key);
        IList GetList(string _key);
        string GetString(string _key);
        double GetDouble(string _key);
        IDictionary GetDictionary(string _key);
        void SetBool(string _key, bool _value);
        void SetLong(string _key, long _value);
        void SetList(string _key, IList _value);
        void SetString(string _key, string _value);
        void SetDouble(string _key, double _value);
        void SetDictionary(string _key, IDictionary _value);
    }
}
