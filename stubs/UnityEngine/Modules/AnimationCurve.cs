// Stand-in for UnityEngine.AnimationCurve (Unity engine): keys added by time and value, evaluated
// by linear interpolation between them and clamped at both ends.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AnimationCurve
    {
        readonly List<Vector2> keys = new List<Vector2>();

        public int AddKey(float time, float value)
        {
            int i = keys.FindIndex(k => k.x > time);
            if (i < 0) i = keys.Count;
            keys.Insert(i, new Vector2(time, value));
            return i;
        }

        public float Evaluate(float time)
        {
            if (keys.Count == 0) return 0f;
            if (time <= keys[0].x) return keys[0].y;
            for (int i = 1; i < keys.Count; i++)
                if (time <= keys[i].x)
                    return Mathf.Lerp(keys[i - 1].y, keys[i].y, (time - keys[i - 1].x) / (keys[i].x - keys[i - 1].x));
            return keys[keys.Count - 1].y;
        }
    }
}
