/// <summary>
/// Object that can save its turn state and undo the last turn.
/// </summary>
public interface ITurnRewindable
{
    void UndoLastTurn();
    void SaveTurnData();
}
