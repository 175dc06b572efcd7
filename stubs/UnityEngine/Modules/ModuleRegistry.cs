// Stand-in plumbing for the Unity modules above (no Unity counterpart): keeps the module components that were created and steps the live ones on the host's frame events.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
    internal static class ModuleRegistry
    {
        internal static readonly List<Component> all = new List<Component>();

        static ModuleRegistry()
        {
            Host.Updated += Update;
            Host.FixedStepped += Physics.StepTriggers;
            Host.WorldReset += () => { Prune(); Physics.ClearTriggers(); };
        }

        public static void Add(Component c) => all.Add(c);
        // Destroyed components and those of prefab assets (never stepped nor hit) are dropped.
        static void Prune() => all.RemoveAll(c => c == null || c.m_GameObject != null && c.m_GameObject.m_IsAsset);

        // A component in a scene (not a prefab asset) whose object is active.
        public static bool InScene(Component c) => c != null && c.m_GameObject != null && !c.m_GameObject.m_IsAsset && c.m_GameObject.activeInHierarchy;

        public static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (var c in all.ToArray())
                if (c is T t && InScene(c)) yield return t;
        }

        static void Update()
        {
            Prune();
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            foreach (var c in all.ToArray())
            {
                try
                {
                    if (!(c is Behaviour b) || !b.isActiveAndEnabled || !InScene(c)) continue;
                    switch (c)
                    {
                        case Animator a: a.Step(dt); break;
                        case Animation an: an.Step(dt); break;
                        case AudioSource s: s.Step(udt); break;
                        case PlayableDirector d: d.Step(dt); break;
                    }
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
