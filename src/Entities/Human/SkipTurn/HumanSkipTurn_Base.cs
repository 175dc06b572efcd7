/*
 * Forecasts a human's next turn from a snapshot of its last one. Save copies the current transform
 * position, Euler angles and IEntity into prevTurnData, and Awake takes the first snapshot.
 * Subclasses build their prediction in CalculateNextTurn, using CalculateBrainLoop to walk, turn
 * or hold relative to that snapshot. Predictions keep using the same snapshot until Save is called
 * again.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Entities.Human.SkipTurn {
    public abstract class HumanSkipTurn_Base : MonoBehaviour {
        [ReadOnly] public SkipTurnData prevTurnData;

        public abstract SkipTurnData CalculateNextTurn();

        protected virtual void Awake() {
            Save();
        }

        public void Save() {
            prevTurnData = new SkipTurnData(transform.position, transform.eulerAngles, GetComponent<IEntity>());
        }

        /// <summary>
        /// In the editor, draws the stored position and facing of the selected object.
        /// </summary>
        private void OnDrawGizmosSelected() {
            DebugExtension.DrawArrow(prevTurnData.position, prevTurnData.forward);
        }

        public virtual void CalculateBrainLoop(Loop loop, ref SkipTurnData data) {
            // A loop type matching no case leaves data as the caller passed it.
            switch (loop.loopType) {
                case Loop.Type.Walk:
                    var preDir = Quaternion.Euler(prevTurnData.eulerAngles) * Vector3.forward;
                    // Walk steps one unit along the stored facing. For example, angles (0,90,0)
                    // give forward (1,0,0), so (2,0,3) becomes (3,0,3).
                    data.position = prevTurnData.position + preDir.normalized;
                    data.eulerAngles = prevTurnData.eulerAngles;
                    break;
                case Loop.Type.Rotate:
                    int yAngle;
                    switch (loop.rotateDirection) {
                        case Loop.RotateDirection.Left:
                            yAngle = -90;
                            break;
                        case Loop.RotateDirection.Right:
                            yAngle = 90;
                            break;
                        case Loop.RotateDirection._180:
                            yAngle = 180;
                            break;
                        default:
                            yAngle = 0;
                            // An unknown direction logs the exception instead of throwing, so the
                            // prediction continues with the heading unchanged.
                            Debug.LogException(new ArgumentOutOfRangeException());
                            break;
                    }

                    var preRot = Quaternion.Euler(prevTurnData.eulerAngles);
                    var nextRot = Quaternion.AngleAxis(yAngle, Vector3.up);
                    // Multiplying on the right applies the yaw in the entity's local frame. For
                    // example, (0,90,0) turned Right gives (0,180,0).
                    var angleRot = preRot * nextRot;
                    data.eulerAngles = angleRot.eulerAngles;
                    data.position = prevTurnData.position;
                    break;
                case Loop.Type.Idle:
                    data.position = prevTurnData.position;
                    data.eulerAngles = prevTurnData.eulerAngles;
                    break;
            }
        }
    }
}
