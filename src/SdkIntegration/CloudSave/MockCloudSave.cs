/*
 * Implements ICloudSave without any storage. Each call writes its name and arguments to the Unity
 * console with a MockCloudService prefix. Setters discard their values, and getters return fixed
 * results regardless of earlier writes. Event add and remove only log, so no handler is ever
 * stored or invoked, and code that waits on the initialise or synchronise events never receives a
 * callback. The constructor calls Initialise, so each new instance logs that call once.
 */
using System.Collections;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace SdkIntegration.CloudSave
{
    public class MockCloudSave : ICloudSave
    {
        public event CloudServices.InitialiseCompletion KeyValueStoreDidInitialiseEvent
        {
            // The handler passed in is dropped, not stored.
            add => Log("Event Add: KeyValueStoreDidInitialiseEvent");
            remove => Log("Event Remove: KeyValueStoreDidInitialiseEvent");
        }

        public event CloudServices.SynchroniseCompletion KeyValueStoreDidSynchroniseEvent
        {
            add => Log("Event Add: KeyValueStoreDidSynchroniseEvent");
            remove => Log("Event Remove: KeyValueStoreDidSynchroniseEvent");
        }

        public event CloudServices.KeyValueStoreChangedExternallyResponse KeyValueStoreDidChangeExternallyEvent
        {
            add => Log("Event Add: KeyValueStoreDidChangeExternallyEvent");
            remove => Log("Event Remove: KeyValueStoreDidChangeExternallyEvent");
        }

        public MockCloudSave()
        {
            Initialise();
        }

        public void Initialise()
        {
            Log("Initialise()");
        }

        public bool IsInitialised()
        {
            Log("IsInitialised()");
            // It always reports initialised, so callers that check this proceed at once.
            return true;
        }

        public void RemoveAllKeys()
        {
            Log("RemoveAllKeys()");
        }

        public void RemoveKey(string _key)
        {
            Log("RemoveKey(_key: {0})", _key);
        }

        public void Synchronise()
        {
            Log("Synchronise()");
        }
        
        public bool GetBool(string _key)
        {
            Log("GetBool(_key: {0})", _key);
            // Any key reads as true, even right after SetBool(key, false); the numeric getters
            // give 0 and GetString gives an empty string.
            return true;
        }

        public long GetLong(string _key)
        {
            Log("GetLong(_key: {0})", _key);
            return 0;
        }

        public IList GetList(string _key)
        {
            Log("GetList(_key: {0})", _key);
            // A new empty collection is returned on every call, so changing it has no effect on
            // later reads.
            return new ArrayList();
        }

        public string GetString(string _key)
        {
            Log("GetString(_key: {0})", _key);
            return string.Empty;
        }

        public double GetDouble(string _key)
        {
            Log("GetDouble(_key: {0})", _key);
            return 0;
        }

        public IDictionary GetDictionary(string _key)
        {
            Log("GetDictionary(_key: {0})", _key);
            return new Hashtable();
        }

        public void SetBool(string _key, bool _value)
        {
            Log("SetBool(_key: {0}, value: {1})", _key, _value);
        }

        public void SetLong(string _key, long _value)
        {
            Log("SetLong(_key: {0}, value: {1})", _key, _value);
        }

        public void SetList(string _key, IList _value)
        {
            // Collection values are printed through their ToString, not item by item.
            Log("SetList(_key: {0}, value: {1})", _key, _value);
        }

        public void SetString(string _key, string _value)
        {
            Log("SetString(_key: {0}, value: {1})", _key, _value);
        }

        public void SetDouble(string _key, double _value)
        {
            Log("SetDouble(_key: {0}, value: {1})", _key, _value);
        }

        public void SetDictionary(string _key, IDictionary _value)
        {
            Log("SetDictionary(_key: {0}, value: {1})", _key, _value);
        }

        /// <summary>
        /// Plain concatenation with no format parsing, so messages here are logged exactly as
        /// written.
        /// </summary>
        static void Log(string message)
        {
            Debug.Log("MockCloudService: " + message);
        }
        
        static void Log(string format, params object[] args)
        {
            // The prefix is joined to the format before LogFormat fills the placeholders; braces
            // inside argument values are printed as they are.
            Debug.LogFormat("MockCloudService: " + format, args);
        }
    }
}
