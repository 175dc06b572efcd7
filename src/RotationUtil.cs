using UnityEngine;

/// <summary>
/// Rotation helpers working in Euler angles.
/// </summary>
public static class RotationUtil
{
    /// <summary>
    /// Converts the Euler angles to a quaternion, rotates it by aditionalAngle degrees around axis, and returns the result as Euler angles.
    /// </summary>
    public static Vector3 RotateMyEuler(Vector3 eulerAngles, Vector3 axis, float aditionalAngle)
    {
        Quaternion originalRotation = Quaternion.Euler(eulerAngles);
        Quaternion AdditionalRotation = Quaternion.AngleAxis(aditionalAngle, axis);

        // The extra rotation is multiplied on the left, so it is about the world axis, and results
        // are in 0 to 360.
        return (AdditionalRotation * originalRotation).eulerAngles;
    }
}
