/*
 * Settles a head-on clash between two melee humans' predicted SkipTurnData by pulling one
 * destination back one step toward its owner. The human with the longer rounded path gives way. On
 * a tie, a player beside B's path makes A give way, then a player beside A's path makes B give
 * way, and otherwise a coin flip decides. CanFindPlayerOnDirection does that check with sideways
 * raycasts.
 */
namespace Entities.Human.SkipTurn
{
    using System.Collections.Generic;
    using UnityEngine;

    public class HumanMeleeSkipTurnMediator
    {
        private List<SkipTurnData> previousDatas = new List<SkipTurnData>();

        public void Evaluate(ref SkipTurnData data)
        {
        }

        public bool IsFaceToFaceCollision()
        {
            return false;
        }

        public bool IsCrossCollision()
        {
            return false;
        }
        
        public void HandleCollision(ref SkipTurnData dataA, ref SkipTurnData dataB)
        {
        }

        public void HandleFaceToFaceCollision(ref SkipTurnData aData, ref SkipTurnData bData)
        {
            // Distances from each entity to its target, rounded to whole tiles.
            var diffA = Mathf.RoundToInt(Vector3.Distance(aData.entity.position, aData.position));
            var diffB = Mathf.RoundToInt(Vector3.Distance(bData.entity.position, bData.position));

            var aVector = (aData.position - aData.entity.position).normalized;
            // B's direction is taken as exactly opposite A's, which holds only for a head-on
            // clash.
            var bVector = -aVector;

            if (diffA == diffB)
            {
                if (CanFindPlayerOnDirection(bData.entity.position, bVector, diffB))
                {
                    // A player beside B's path gives B priority, so A stops one step short.
                    aData.position -= aVector;
                }
                else if (CanFindPlayerOnDirection(aData.entity.position, aVector, diffA))
                {
                    bData.position -= bVector;
                }
                else
                {
                    // UnityEngine.Random.value lies in [0,1], so each side backs off about half
                    // the time.
                    var priorityA = Random.value > 0.5f;
                    if (priorityA)
                    {
                        aData.position -= aVector;
                    }
                    else
                    {
                        bData.position -= bVector;
                    }
                }
            }
            else if (diffA > diffB)
            {
                aData.position -= aVector;
            }
            else
            {
                bData.position -= bVector;
            }
            
        }

        public void HandleCrossCollision(ref SkipTurnData dataA, ref SkipTurnData dataB)
        {
        }
        
        public bool CanFindPlayerOnDirection(Vector3 origin, Vector3 forward, int len)
        {
            // Perpendicular to forward on the horizontal plane; the loop casts along it and its
            // opposite.
            var right = Quaternion.LookRotation(forward) * Vector3.right;
            var directions = new Vector3[]
            {
                right,
                -right
            };
            // Checks each tile along the path, excluding the origin and the final tile, casting
            // left and right on the player layer for a Player.
            for (var i = 1; i < len; i++)
            {
                foreach (var direction in directions)
                {
                    // The mask limits hits to the player layer and the range is unlimited, so a
                    // player anywhere along the side line counts. A len of 1 or less checks
                    // nothing and returns false.
                    if (Physics.Raycast(origin + (forward * i), direction, out var hit, Mathf.Infinity, 1 << Layers.player))
                    {
                        if (hit.transform.GetComponent<global::Player>())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
