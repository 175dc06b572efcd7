/// <summary>
/// The level's flow: turns, undo, completion and leaving.
/// </summary>
public interface IGameManager
{
    bool isStageCompleted { get; }

    void SaveTurn();
    void UndoLastTurn();
    bool CanSkipTurn();
    bool SkipEnemiesTurn();

    void StageCompleted();
    void Restart();
    void QuitToMainMenu();
    void ContinueToMainMenu();
}
