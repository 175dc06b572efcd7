/*
 * On start, shows or hides each listed part on its own, each with an even chance.
 */
using UnityEngine;

public class ZombieRandomizator : MonoBehaviour
{
    [SerializeField] private GameObject[] partsToToggle;

    private void Start()
    {
        foreach (var part in partsToToggle)
        {
            part.SetActive(Random.Range(0,2) == 0);
        }
    }
}
