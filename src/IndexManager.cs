using UnityEngine;

/// <summary>
/// Page switcher for the Indexer markers under it: one marker is on at a time, and tapping a
/// marker selects its page.
/// </summary>
public class IndexManager : MonoBehaviour
{
    public int currentIndex { get; private set; }

    public void SetIndex(int index)
    {
        currentIndex = index;
        foreach (var indexer in GetComponentsInChildren<Indexer>(true))
        {
            indexer.isOn = indexer.indexNumber == index;
        }
    }
}
