// Stand-in for UnityEngine.Camera (Unity engine): pinhole perspective (or orthographic) projection between world, viewport and screen.
using System;
using System.Linq;

namespace UnityEngine
{

    public partial class Camera : Behaviour
    {
        float m_Aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float aspect { get => m_Aspect > 0 ? m_Aspect : pixelWidth / (float)pixelHeight; set => m_Aspect = value; }
        public int pixelWidth => Math.Max(1, (int)(Screen.width * rect.width));
        public int pixelHeight => Math.Max(1, (int)(Screen.height * rect.height));
        public Rect pixelRect => new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight);

        public static Camera main => Engine.FindObjects(typeof(Camera), false).Cast<Camera>()
            .FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        // half extents of the view at distance 1 (perspective) or absolute (orthographic)
        Vector2 HalfExtents
        {
            get
            {
                float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
                return new Vector2(h * aspect, h);
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 he = HalfExtents;
            if (orthographic) return new Vector3(0.5f + l.x / he.x / 2f, 0.5f + l.y / he.y / 2f, l.z);
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3(0.5f + l.x / z / he.x / 2f, 0.5f + l.y / z / he.y / 2f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 he = HalfExtents;
            float x = (position.x - 0.5f) * 2f * he.x, y = (position.y - 0.5f) * 2f * he.y;
            Vector3 l = orthographic ? new Vector3(x, y, position.z) : new Vector3(x * position.z, y * position.z, position.z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
                return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }
}
