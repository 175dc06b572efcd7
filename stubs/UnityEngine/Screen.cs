// Stand-in for UnityEngine.Screen (Unity engine): a 1080x1920 portrait screen.
namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }
}
