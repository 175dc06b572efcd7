/*
 * Describes one step of a zombie's scripted routine (sleep for some seconds, move some tiles, or
 * turn by an angle) and converts a turn angle into a yaw rotation or into one of three named turn
 * directions.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class ZombieAction
{
    public enum ActionType
    {
        Sleep,
        Move,
        Turn
    }

    public enum RotateDirection
    {
        Right,
        Left,
        _180
    }

    public ActionType actionType = ActionType.Move;

    /// <summary>
    /// Odin shows each of these fields in the inspector only when actionType matches, but Unity
    /// still serializes all of them whatever the type.
    /// </summary>
    [ShowIf(nameof(actionType), ActionType.Move)]
    public int tilesToMove = 1;

    [ShowIf(nameof(actionType), ActionType.Sleep)]
    public float sleepSeconds;

    /// <summary>
    /// Yaw change in degrees: 90 turns right, -90 left, 180 around.
    /// </summary>
    [ShowIf(nameof(actionType), ActionType.Turn)]
    public int angleToTurn = 90;

    public static ZombieAction Walk(int tiles) => new ZombieAction {actionType = ActionType.Move, tilesToMove = tiles};

    public static ZombieAction Rotate(int angle) => new ZombieAction {actionType = ActionType.Turn, angleToTurn = angle};

    /// <summary>
    /// A pure yaw rotation about the vertical axis, so 90 gives (0, 90, 0).
    /// </summary>
    public Vector3 AngleToEuler() => new Vector3(0, angleToTurn, 0);

    public RotateDirection AngleToDir()
    {
        // 270 is a left turn and -180 is 180, so the angle is brought to -180..180 first.
        var angle = Mathf.RoundToInt(Mathf.DeltaAngle(0, angleToTurn));
        switch (angle)
        {
            case 90: return RotateDirection.Right;
            case -90: return RotateDirection.Left;
            case 180:
            case -180: return RotateDirection._180;
            // Any angle that is not a quarter or half turn after normalizing, such as 45, throws,
            // while 450 normalizes to 90 and gives Right.
            default: throw new ArgumentOutOfRangeException(nameof(angleToTurn), angleToTurn, null);
        }
    }
}
