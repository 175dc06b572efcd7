/*
 * Grants each ad reward immediately with no ad shown. Advancing life production uses the instance
 * given at construction and ignores the argument, and the rewind undoes the turn before hiding the
 * game-over menu.
 */
namespace SdkIntegration.Ads {
    public class MockAdsManager : IAdsManager
    {
        readonly LifeProduction lifeProduction;

        public MockAdsManager(LifeProduction lifeProduction)
        {
            this.lifeProduction = lifeProduction;
        }
        
        public void RequestAdvanceLifeProduction(LifeProduction ignoredLifeProduction)
        {
            lifeProduction.AdvanceProduction();
        }

        public void RequestRewindTurn(IGameManager gameManager)
        {
            gameManager.UndoLastTurn();
            SimpleMenu<GameoverMenu>.Hide();
        }
    }
}
