// Stand-in for UnityEngine.Animation, AnimationState and AnimationClip (Unity engine, legacy animation): clips play once for their length on simulated time (Host.Updated); nothing is animated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class AnimationClip : Object
    {
        [SerializeField] float m_Length = 1f;
        [SerializeField] List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public float length { get => m_Length; set => m_Length = value; }
        public AnimationEvent[] events { get => m_Events.ToArray(); set => m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; m_Length = length; }
    }

    public partial class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
    }

    public partial class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Clip;
        [NonSerialized] List<AnimationState> m_States;

        public Animation() { ModuleRegistry.Add(this); }

        public AnimationClip clip { get => m_Clip; set => m_Clip = value; }

        List<AnimationState> States
        {
            get
            {
                if (m_States != null) return m_States;
                m_States = new List<AnimationState>();
                // Only the default clip gets a state here, so the indexer, Play(name), Stop(name)
                // and enumeration know that one clip alone; Unity's Animation also holds a state
                // for every other clip in its list.
                if (m_Clip != null) m_States.Add(new AnimationState { clip = m_Clip, name = m_Clip.name });
                return m_States;
            }
        }

        public AnimationState this[string name] => States.FirstOrDefault(s => s.name == name);
        public IEnumerator GetEnumerator() => States.ToList().GetEnumerator();

        public bool isPlaying => isActiveAndEnabled && States.Any(s => s.enabled);

        public bool Play() => m_Clip != null && Play(States.First(s => s.clip == m_Clip).name);
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            // Every state is rewound here, the one being played too; Unity stops the others but
            // does not rewind an animation that is already playing.
            foreach (var s in States) { s.enabled = false; s.time = 0f; }
            state.enabled = true;
            return true;
        }

        public void Stop() { foreach (var s in States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }

        internal void Step(float deltaTime)
        {
            if (m_States == null) return;
            foreach (var s in m_States.ToArray())
            {
                if (!s.enabled) continue;
                float t0 = s.time, t1 = t0 + deltaTime * s.speed;
                s.time = t1;
                if (s.clip != null)
                    foreach (var e in s.clip.events)
                        if (t0 <= e.time && e.time < t1) gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
                // Every clip stops at its end and rewinds here, as WrapMode.Once does in Unity; no
                // wrap mode is read, so no clip loops, ping-pongs or clamps.
                if (s.time >= s.length) { s.enabled = false; s.time = 0f; }
            }
        }
    }
}
