using UnityEngine;
[RequireComponent(typeof(BoxCollider))]
public class TileGenerator : MonoBehaviour
{
    [SerializeField] Tile waypointPrefab;
    [SerializeField] float xOffset;
    [SerializeField] float zOffset;
    [HideInInspector] public BoxCollider   boxCollider;
    [SerializeField] bool                  showGizmos;
    /// <summary>
    /// Reset runs when the component is added or reset in the editor, so boxCollider is only filled
    /// there; OnDrawGizmos dereferences it without a null check.
    /// </summary>
    private void Reset()
    {
        boxCollider = GetComponent<BoxCollider>();
    }
    /// <summary>
    /// Called to draw the gizmos and shows where the waypoins (nodes) will be avalaible to be generated.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!showGizmos) return;
        //Minimun pos in the box colider calculated through its min bound variable.
        Vector3 minPos = boxCollider.bounds.min + new Vector3(.5f, 0f, .5f);
        //Max position in the box colider calculated through its max bound variable.
        Vector3 maxPos = boxCollider.bounds.max - new Vector3(.5f, 0f, .5f);
        //getting the information about where should be places the gizmos to represent the waypoints.
        Vector3 tileCount = maxPos - minPos + new Vector3(xOffset, 0f, zOffset);
        //Method runs twice in the x and z position to draw the gizmo.
        for (int i = 0; i < tileCount.x; i++)
        {
            for (int y = 0; y < tileCount.z; y++)
            {
                // Lerp fraction i / tileCount.x stays below 1, so the last column sits short of
                // maxPos.x whenever the count is above one.
                float xPos = Mathf.Lerp(minPos.x, maxPos.x, i / tileCount.x);
                float zPos = Mathf.Lerp(minPos.z, maxPos.z, y / tileCount.z);

                Gizmos.DrawWireCube(new Vector3(xPos, transform.position.y, zPos), new Vector3(.9f, boxCollider.bounds.size.y, .9f));
            }
        }
    }
    /// <summary>
    /// Places a waypointPrefab tile, under this object, on every spot the gizmo draws.
    /// </summary>
    public void GenerateTiles()
    {
        var bounds = GetComponent<BoxCollider>().bounds;
        Vector3 minPos = bounds.min + new Vector3(.5f, 0f, .5f);
        Vector3 maxPos = bounds.max - new Vector3(.5f, 0f, .5f);
        Vector3 tileCount = maxPos - minPos + new Vector3(xOffset, 0f, zOffset);
        for (int i = 0; i < tileCount.x; i++)
            for (int y = 0; y < tileCount.z; y++)
                Instantiate(waypointPrefab, new Vector3(Mathf.Lerp(minPos.x, maxPos.x, i / tileCount.x), transform.position.y,
                    Mathf.Lerp(minPos.z, maxPos.z, y / tileCount.z)), Quaternion.identity, transform);
    }
}
