/*
 * Callbacks for a non-skippable video ad's lifecycle, from loading to closing, where closing
 * reports whether playback finished.
 */
namespace AppodealAds.Unity.Common
{
    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoLoaded();
        void onNonSkippableVideoFailedToLoad();
        void onNonSkippableVideoShown();
        void onNonSkippableVideoFinished();
        void onNonSkippableVideoClosed(bool finished);
    }
}
