/*
 * Entry points that request an ad to rewind a turn or advance life production.
 */
namespace SdkIntegration.Ads
{
    public interface IAdsManager
    {
        void RequestRewindTurn(IGameManager gameManager);
        void RequestAdvanceLifeProduction(LifeProduction lifeProduction);
    }
}
