// Stand-in for UnityEngine.Video.VideoPlayer and VideoClip (Unity engine): like Unity, a player
// plays its clip by itself when enabled (playOnAwake) and is playing for the clip's length on
// simulated time, or until stopped; nothing is shown.
namespace UnityEngine.Video
{
    public sealed partial class VideoClip : Object
    {
        public double length { get; set; }
        public VideoClip(string name, double length) { this.name = name; this.length = length; }
    }

    public sealed partial class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public bool playOnAwake = true;
        public double time { get; private set; }
        public bool isPlaying { get; private set; }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() => Stop();

        public void Play() => isPlaying = clip != null;
        public void Stop() { isPlaying = false; time = 0; }

        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time >= clip.length) Stop();
        }
    }
}
