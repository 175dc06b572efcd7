// Stand-in for the "Debug Drawing Extension" asset (DebugExtension): shapes go to Debug.DrawLine as crosses, rays and
// diagonals, which draws nothing here.
using UnityEngine;

public static class DebugExtension
{
    static void Cross(Vector3 p, Color color, float size, float duration = 0, bool depthTest = true)
    {
        foreach (var axis in new[] { Vector3.right, Vector3.up, Vector3.forward })
            Debug.DrawLine(p - axis * (size / 2), p + axis * (size / 2), color, duration, depthTest);
    }

    public static void DebugPoint(Vector3 position, Color color, float scale = 1f, float duration = 0, bool depthTest = true) => Cross(position, color, scale, duration, depthTest);
    public static void DebugPoint(Vector3 position, float scale = 1f, float duration = 0, bool depthTest = true) => Cross(position, Color.white, scale, duration, depthTest);
    public static void DrawPoint(Vector3 position, float scale = 1f) => Cross(position, Color.white, scale);
    public static void DebugWireSphere(Vector3 position, Color color, float radius = 1f, float duration = 0, bool depthTest = true) => Cross(position, color, radius * 2, duration, depthTest);
    public static void DrawArrow(Vector3 position, Vector3 direction) => Debug.DrawRay(position, direction, Color.white);
    /// <summary>
    /// DrawBounds draws only the diagonal from min to max, while the Debug Drawing Extension asset
    /// outlines the box's edges.
    /// </summary>
    public static void DrawBounds(Bounds bounds, Color color) => Debug.DrawLine(bounds.min, bounds.max, color);
}
