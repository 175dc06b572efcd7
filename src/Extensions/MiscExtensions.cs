/*
 * Turns a grid Direction into a world vector from a transform's current facing; Detector's
 * transform-based lookups use it to aim their rays.
 */
using System;
using UnityEngine;

namespace Extensions
{
    public static class MiscExtensions
    {
        /// <summary>
        /// The world direction of a grid direction, relative to the transform's facing.
        /// </summary>
        public static Vector3 DirectionToRelativeVector3(this Direction direction, Transform transform)
        {
            switch (direction)
            {
                case Direction.Forward: return transform.forward;
                case Direction.Backward: return -transform.forward;
                // Left is the negated right vector, so an upright transform facing (0,0,1) gives
                // (-1,0,0).
                case Direction.Left: return -transform.right;
                case Direction.Right: return transform.right;
                // Any integer cast to Direction outside 0 to 3 lands here.
                default: throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
        }
    }
}
