/*
 * Parsed promotion content: outside and inside banner image references, a store product ID,
 * bundled items, and title and body text.
 */
using DynamicPromotion.Parse.Implementation;

namespace DynamicPromotion.Parse
{
    public interface IPromoData
    {
        string outsideBannerImage { get; }
        string insideBannerImage { get; }
        string productID { get; }
        PromoItems items { get; }
        string titleText { get; }
        string bodyText { get; }
        string bodySubText { get; }
    }
}
