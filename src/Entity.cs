/*
 * Base behaviour for grid objects that adds outline highlighting, a turn-by-turn undo stack and
 * tile-based geometry queries. Saving a turn asks the subclass to fill a fresh Hashtable and
 * pushes it; undoing hands the latest one back to the subclass to restore from. Fall and facing
 * checks read neighbouring tiles, walls and interactables through the static Tile API, and the
 * euler helpers reduce a direction to a yaw angle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Entities.Human;
using Interactables;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

[SelectionBase]
public class Entity : MonoBehaviour, ITurnRewindable, IHighlightObject
{
    /// <summary>
    /// Newest snapshot on top; filled by SaveTurnData and consumed by UndoLastTurn.
    /// </summary>
    public Stack<Hashtable> turnData = new Stack<Hashtable>();

    [ListDrawerSettings(Expanded = false)]
    [SerializeField, CustomContextMenu("Find on children", nameof(FillOutlineRenderers))]
    private Renderer[] outlineRenderes;

    public Vector3 position
    {
        get => transform.position;
        set => transform.position = value;
    }

    public Quaternion rotation
    {
        get => transform.rotation;
        set => transform.rotation = value;
    }

    protected virtual void Start()
    {
        // The outline starts hidden, so it only shows after ShowOutline or SetOutline(true).
        HideOutline();
    }

    protected virtual void Reset()
    {
        FillOutlineRenderers();
    }
    private void FillOutlineRenderers()
    {
        outlineRenderes = GetComponentsInChildren<Renderer>();
    }

    [ButtonGroup("Outline")]
    [DisableInEditorMode]
    public virtual void ShowOutline()
    {
        SetOutline(true);
    }

    [ButtonGroup("Outline")]
    [DisableInEditorMode]
    public virtual void HideOutline()
    {
        SetOutline(false);
    }

    public virtual void SetOutline(bool state)
    {
        foreach (var renderer in outlineRenderes)
        {
            // Null entries are skipped; reading renderer.material gives each renderer its own
            // material instance, so the flag affects only this entity.
            if (renderer != null)
                renderer.material.SetFloat("_EnableOutline", state ? 1 : 0);
        }
    }

    [ButtonGroup("_DefaultGroup")]
    [DisableInEditorMode]
    public void SaveTurnData()
    {
        var data = new Hashtable();
        // Subclasses write their state into the empty table before it is stored.
        OnStoreTurnData(data);
        turnData.Push(data);
    }

    [ButtonGroup("_DefaultGroup")]
    [DisableInEditorMode]
    public void UndoLastTurn()
    {
        // With nothing saved, undo does nothing.
        if (turnData.Count == 0)
        {
            return;
        }

        // The bottom snapshot is peeked rather than popped, so it stays; e.g. with 3 entries,
        // three undos restore entries 3, 2 and 1, and any further undo restores entry 1 again.
        var hashData = turnData.Count == 1 ? turnData.Peek() : turnData.Pop();

        OnRewindTurn(hashData);
    }

    protected virtual void OnRewindTurn(Hashtable hashtable)
    {
    }

    protected virtual void OnStoreTurnData(Hashtable hashtable)
    {
    }

    public static bool HasWall(Vector3 from, Vector3 to)
    {
        return Tile.HasWall(from, to);
    }

    public static bool HasWall(Tile from, Tile to)
    {
        return Tile.HasWall(from, to);
    }

    public TargetRelativeDirection GetTargetRelativeDirection(Transform target)
    {
        //calcula direcao necessaria

        var dir = (target.position - position).normalized;
        // Dot of the direction toward the target with the target's forward, rounded: 1 means the
        // target faces away from this entity, -1 that it faces toward it, and 0 that it stands
        // side-on.
        var dot = Mathf.RoundToInt(Vector3.Dot(dir, target.forward));
        switch (dot)
        {
            case 0:

                // Side-on cases turn the direction 90 degrees about world up and test again; e.g.
                // a target at +x facing +z gives dir (1,0,0), turned to (0,0,-1), dot -1, so Left.
                var newDir = Quaternion.AngleAxis(90, Vector3.up) * dir;
                var dot2 = Mathf.RoundToInt(Vector3.Dot(newDir, target.forward));
                switch (dot2)
                {
                    case 1:
                        return TargetRelativeDirection.Right;
                    case -1:
                        return TargetRelativeDirection.Left;
                    default:
                        throw new Exception("Não foi possivel calcular uma direcao apropriada para o Vector.Dot de: " + dot2);
                }

            case 1:
                return TargetRelativeDirection.BackToYou;
            case -1:
                return TargetRelativeDirection.FrontToYou;
            default:
                throw new Exception("Não foi possivel calcular uma direcao apropriada para o Vector.Dot de: " + dot);
        }
    }
    public bool CanFallToDirection(Direction direction)
    {
        switch (direction)
        {
            case Direction.Forward:
                return CanFallToDirection(transform.forward);
            case Direction.Backward:
                return CanFallToDirection(-transform.forward);
            case Direction.Left:
                return CanFallToDirection(-transform.right);
            case Direction.Right:
                return CanFallToDirection(transform.right);
            default:
                throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
        }
    }

    public bool CanFallToDirection(Vector3 direction)
    {
        //Check tile in direction
        var point = GetTile().position + direction;
        var newTile = Tile.GetTileAtPoint(point);
        if (newTile == null)
            return false;

        //Check if there is a wall
        if (Tile.HasWall(transform.position, newTile.position)) return false;

        //Check if there's an interactable in the tile
        var interactable = newTile.GetObject<IInteractable>();
        // An empty tile, or one whose interactable can share the tile, allows the fall; any other
        // interactable blocks it.
        if (interactable == null || interactable.canJoinTile)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tests the four directions relative to the current facing, in forward, backward, left, right
    /// order, with left taken as -transform.right.
    /// </summary>
    public Direction[] GetAllValidFallDirections()
    {
        var directions = new List<Direction>();

        if (CanFallToDirection(transform.forward))
            directions.Add(Direction.Forward);

        if (CanFallToDirection(-transform.forward))
            directions.Add(Direction.Backward);

        if (CanFallToDirection(-transform.right))
            directions.Add(Direction.Left);

        if (CanFallToDirection(transform.right))
            directions.Add(Direction.Right);

        return directions.ToArray();
    }

    public Vector3 GetEuler(Vector3 target)
    {
        var direction = target - transform.position;
        var euler = Quaternion.LookRotation(direction).eulerAngles;
        // Pitch and roll are zeroed so only the horizontal heading (yaw) remains.
        euler.z = euler.x = 0f;
        
        return euler;
    }

    public Vector3 GetEuler(Vector3 origin, Vector3 target)
    {
        var direction = target - origin;
        var euler = Quaternion.LookRotation(direction).eulerAngles;
        euler.z = euler.x = 0f;
        
        return euler;
    }

    [CanBeNull]
    public Tile GetTile()
    {
        // Returns null when no tile lies at this entity's position.
        return Tile.GetTileAtPoint(transform.position);
    }
}
