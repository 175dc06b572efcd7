// Stand-in for UnityEngine.AnimationCurve (Unity engine): keys added by time and value get smooth
// tangents (the slope between their neighbours); Evaluate is a Hermite spline through them,
// clamped at both ends.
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

        float Tangent(int i)
        {
            int a = Mathf.Max(i - 1, 0), b = Mathf.Min(i + 1, keys.Count - 1);
            return a == b ? 0f : (keys[b].y - keys[a].y) / (keys[b].x - keys[a].x);
        }

        public float Evaluate(float time)
        {
            if (keys.Count == 0) return 0f;
            if (time <= keys[0].x) return keys[0].y;
            for (int i = 1; i < keys.Count; i++)
            {
                if (time > keys[i].x) continue;
                float dt = keys[i].x - keys[i - 1].x, t = (time - keys[i - 1].x) / dt, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * keys[i - 1].y + (t3 - 2 * t2 + t) * dt * Tangent(i - 1)
                    + (-2 * t3 + 3 * t2) * keys[i].y + (t3 - t2) * dt * Tangent(i);
            }
            return keys[keys.Count - 1].y;
        }
    }
}
