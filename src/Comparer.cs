/*
 * Supplies shared equality comparers for Vector3 and Quaternion that collections and lookups can
 * take. Vectors count as equal when they lie within 0.1 units of each other, while quaternions use
 * exact equality.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Comparer
{
    public static readonly IEqualityComparer<Vector3> vector3 = new Vector3Comparer();
    public static readonly IEqualityComparer<Quaternion> quaternion = new QuaternionComparer();

    private class Vector3Comparer : IEqualityComparer<Vector3>
    {	
        bool IEqualityComparer<Vector3>.Equals(Vector3 x, Vector3 y)
        {
            // Example: (0,0,0) and (0.06,0.06,0) lie about 0.085 apart, so they compare equal.
            return x == y || Vector3.Distance(x, y) <= 0.1f;
        }

        int IEqualityComparer<Vector3>.GetHashCode(Vector3 obj)
        {
            // Vectors equal within the tolerance must share a hash, so every vector gets the same.
            return 0;
        }
    }
    
    private class QuaternionComparer : IEqualityComparer<Quaternion>
    {	
        bool IEqualityComparer<Quaternion>.Equals(Quaternion x, Quaternion y)
        {
            return x == y;
        }

        int IEqualityComparer<Quaternion>.GetHashCode(Quaternion obj)
        {
            return obj.GetHashCode();
        }
    }
}
