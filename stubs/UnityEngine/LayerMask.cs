// Stand-in for UnityEngine.LayerMask (Unity engine): layer bit masks with the game's layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct LayerMask
    {
        int m_Mask;
        internal static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            // Unity's built-in layers, then the project's user layers (its tag manager settings)
            string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
                "Player", "Tile", "Interactable", "Zombie", "Wall", "CameraWall", "Human", "GroundSound" };
            Array.Copy(names, s_Names, names.Length);
        }

        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };

        public static int NameToLayer(string layerName) => Array.FindIndex(s_Names, n => !string.IsNullOrEmpty(n) && n == layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
