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
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get => m_Aspect > 0 ? m_Aspect : Screen.width / (float)Screen.height; set => m_Aspect = value; }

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
            float z = orthographic ? 1f : Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3(0.5f + l.x / z / he.x / 2f, 0.5f + l.y / z / he.y / 2f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 he = HalfExtents;
            float x = (position.x - 0.5f) * 2f * he.x, y = (position.y - 0.5f) * 2f * he.y, z = orthographic ? 1f : position.z;
            return transform.position + transform.rotation * new Vector3(x * z, y * z, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            // This uses the full Screen size, whereas Unity maps through the camera's pixelRect,
            // so results match Unity only for a camera that renders to the whole screen.
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
            => ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }
    }
}
