/*
 * Wraps the full array of path points for a player movement preview.
 */
using UnityEngine;

public struct PlayerMovementPreviewData
{
    public PlayerMovementPreviewData(Vector3[] fullMovementPath) : this()
    {
        this.fullMovementPath = fullMovementPath;
    }

    public Vector3[] fullMovementPath { get; set; }
}
