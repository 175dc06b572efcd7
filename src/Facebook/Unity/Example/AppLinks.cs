/*
 * Example menu page whose buttons request app link data from the Facebook SDK; the deferred link
 * request appears only on mobile, and each response goes to MenuBase's HandleResult.
 */
namespace Facebook.Unity.Example
{
    internal class AppLinks : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Get App Link"))
            {
                FB.GetAppLink(callback: this.HandleResult);
            }

            if (Constants.IsMobile && this.Button("Fetch Deferred App Link"))
            {
                FB.Mobile.FetchDeferredAppLinkData(callback: this.HandleResult);
            }
        }
    }
}
