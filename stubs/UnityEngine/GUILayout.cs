// Stand-in for UnityEngine.GUILayout (Unity engine, IMGUI): immediate-mode layout; nothing is drawn here.
namespace UnityEngine
{
    public static partial class GUILayout
    {
        public static void Space(float pixels) { }
    }
}
