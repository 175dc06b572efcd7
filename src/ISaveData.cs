/// <summary>
/// Holds IDs of purchased chapters and appends newly bought ones.
/// </summary>
public interface ISaveData
{
    int[] purchacedChapter { get; }
    void AddNewPurchacedChapter(int chapterID);
}
