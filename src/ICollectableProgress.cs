/// <summary>
/// Keys of the collectables (clues, lives, bullets) already taken, kept across sessions.
/// </summary>
public interface ICollectableProgress
{
    bool HasKey(string key);
    void StoreKey(string key);
}
