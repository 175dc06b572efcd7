// Stand-in for UnityEngine rendering (Unity engine): Renderer, MeshRenderer, SpriteRenderer, SpriteMask, Material, Shader, Sprite, Texture, Texture2D, Font, ParticleSystem; values kept for the code to read, nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        /// <summary>
        /// An unknown name still yields a new Shader here, unlike Unity, where Shader.Find returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => found.TryGetValue(name, out var s) && s != null ? s : found[name] = new Shader { name = name };
    }

    public partial class Material : Object
    {
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        /// <summary>
        /// The shader argument is not kept, unlike Unity, where a material remembers its shader.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source)
        {
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
        }
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
    }

    public partial class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_Instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; else m_Materials = (Material[])m_Materials.Clone(); m_Materials[0] = value; }
        }

        // Like Unity, reading material(s) gives this renderer its own copies of the shared materials, once.
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = true; }
        }
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; m_Instanced = true; }
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public partial class SpriteMask : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public partial class Texture : Object
    {
        [SerializeField] protected int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        static Texture2D white;
        public static Texture2D whiteTexture => white != null ? white : white = new Texture2D(4, 4) { name = "UnityWhite" };
    }

    public sealed partial class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        /// <summary>
        /// The pivot and pixelsPerUnit arguments are ignored, unlike Unity, which stores both on
        /// the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { m_Texture = texture, m_Rect = rect };
    }

    public partial class Font : Object { }

    public sealed partial class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;
        [SerializeField] bool m_Emission = true;
        public bool isPlaying => m_Playing && gameObject.activeInHierarchy;
        public bool enableEmission { get => m_Emission; set => m_Emission = value; }
        /// <summary>
        /// Nothing ever clears m_Playing, so a played system reports isPlaying for as long as it is
        /// active, whereas Unity's system stops after its duration unless it loops.
        /// </summary>
        public void Play() => m_Playing = true;
    }
}
