/*
 * Reports whether promotion setup has run and whether a promotion exists, with its data and an
 * initialization event.
 */
using System;
using DynamicPromotion.Parse;

namespace DynamicPromotion.Service
{
    public interface IPromotionService
    {
        bool hasInitialized { get; }
        bool hasPromotion { get; }
        IPromoData promotionData { get; }
        event Action OnInitialized;
    }
}
