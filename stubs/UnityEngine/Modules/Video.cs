// Stand-in for UnityEngine.Video.VideoPlayer (Unity engine): a component the game only holds a reference to.
namespace UnityEngine.Video
{
    public sealed partial class VideoPlayer : Behaviour { }
}
