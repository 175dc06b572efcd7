// Stand-in for the UnityMainThreadDispatcher plugin: a scene component that runs queued actions in its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static UnityMainThreadDispatcher instance;
    readonly Queue<Action> queue = new Queue<Action>();

    public static UnityMainThreadDispatcher Instance()
    {
        if (!instance) instance = FindObjectOfType<UnityMainThreadDispatcher>();
        if (!instance) throw new Exception("UnityMainThreadDispatcher could not find the UnityMainThreadDispatcher object. Please ensure you have added it to your scene.");
        return instance;
    }

    public void Enqueue(Action action)
    {
        lock (queue) queue.Enqueue(action);
    }

    /// <summary>
    /// Unlike the plugin, Awake does not call DontDestroyOnLoad, so the dispatcher goes away with
    /// its scene.
    /// </summary>
    void Awake() { if (!instance) instance = this; }

    void Update()
    {
        while (true)
        {
            Action a;
            lock (queue) { if (queue.Count == 0) return; a = queue.Dequeue(); }
            a();
        }
    }

    void OnDestroy() { if (instance == this) instance = null; }
}
