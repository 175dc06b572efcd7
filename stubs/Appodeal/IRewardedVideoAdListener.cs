// Stand-in for the Appodeal plugin listener (AppodealAds.Unity.Common.IRewardedVideoAdListener); the other listeners are in the game's sources.
namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed(bool finished);
    }
}
