// Stand-in for UnityEngine.Playables.PlayableDirector and PlayableAsset (Unity engine, Timeline): a director plays its asset's duration on simulated time (Host.Updated); no tracks are evaluated.
using System;

namespace UnityEngine.Playables
{
    public partial class PlayableAsset : ScriptableObject
    {
        [SerializeField] double m_Duration;
        public virtual double duration { get => m_Duration; set => m_Duration = value; }
    }

    public partial class PlayableDirector : Behaviour
    {
        [SerializeField] PlayableAsset m_PlayableAsset;
        [NonSerialized] double m_Time;
        [NonSerialized] bool m_Playing;

        public PlayableDirector() { ModuleRegistry.Add(this); }

        public PlayableAsset playableAsset { get => m_PlayableAsset; set => m_PlayableAsset = value; }
        public double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0d;
        public double time { get => m_Time; set => m_Time = value; }

        public void Play() { if (m_PlayableAsset != null) m_Playing = true; }
        public void Stop() { m_Playing = false; m_Time = 0d; }

        internal void Step(float deltaTime)
        {
            if (!m_Playing) return;
            m_Time += deltaTime;
            // Reaching the duration always stops and rewinds to zero, whereas Unity's director
            // holds or loops when its wrap mode says so.
            if (m_Time >= duration) Stop();
        }
    }
}
