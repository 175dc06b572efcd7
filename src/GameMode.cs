/// <summary>
/// The two ways to play the stages: the story, and hardcore with turn and time limits.
/// </summary>
public enum GameMode
{
    History,
    Hardcore
}
