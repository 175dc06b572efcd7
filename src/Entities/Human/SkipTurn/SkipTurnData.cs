/*
 * Value snapshot of one entity's turn, holding position, Euler rotation, the next melee seek
 * point, detection flags and an entity reference that is fixed when it is built.
 */
using System;
using UnityEngine;

namespace Entities.Human.SkipTurn {
    [Serializable]
    public struct SkipTurnData {
        public bool hasHoleOnTheWay;
        public Vector3 position;
        public Vector3 eulerAngles;
        public Vector3 meleeNextSeekPoint;
        public bool playerHasDetected;
        public bool shouldKillPlayer;
        public Player playerInstance;
        public readonly IEntity entity;

        /// <summary>
        /// The call to this() zeroes every field first, so the flags start false and the references
        /// start null.
        /// </summary>
        public SkipTurnData(Vector3 position, Vector3 eulerAngles, IEntity entity) : this() {
            this.position = position;
            this.eulerAngles = eulerAngles;
            this.entity = entity;
        }

        /// <summary>
        /// The facing is derived from eulerAngles. For example, (0,-90,0) gives (-1,0,0).
        /// </summary>
        public Vector3 forward => Quaternion.Euler(eulerAngles) * Vector3.forward;
    }
}
