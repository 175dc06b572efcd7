/*
 * Records why the player last quit, the game mode and the scene build index for later reading,
 * then loads the scene at build index 2.
 */
namespace Services
{
    public class QuitToMainMenuService
    {
        public QuitReason lastQuitReason { get; private set; }

        public GameMode lastGameMode { get; private set; }
        
        public int lastBuildIndex { get; private set; }

        public QuitToMainMenuService() { }

        public void Quit(QuitReason quitReason, GameMode gameMode, int buildIndex)
        {
            lastQuitReason = quitReason;
            lastGameMode = gameMode;
            lastBuildIndex = buildIndex;
            
            SceneLoader.LoadScene(2);
        }
    }
}
