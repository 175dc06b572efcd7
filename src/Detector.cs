/*
 * Finds entities by raycasting from a position along a direction and returning the nearest
 * qualifying hit of a requested type. Direction enums become vectors either relative to this
 * object's transform or, in DetectWithoutTransform, relative to a supplied forward vector turned
 * about the up axis. The batch methods walk a list of direction/distance pairs in order and stop
 * at the first direction that yields an entity. Every ray ends in the generic position-based
 * GetEntityFromDirection, which also rejects a hit when HasNullTileOnWay finds a gap in the tile
 * grid between the origin and the entity.
 */
using System;
using System.Linq;
using Entities;
using Extensions;
using Interactables;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

public class Detector : MonoBehaviour
{
    /// <summary>
    /// Pairs a direction with a ray length; the distance is an int, so lengths are whole units.
    /// </summary>
    [Serializable]
    public struct DirectionToDetect
    {
        public Direction direction;
        public int distance;

        public DirectionToDetect(Direction direction, int distance)
        {
            this.direction = direction;
            this.distance = distance;
        }
    }

    [TableList]
    public DirectionToDetect[] directionsToDetect;

    public bool TryDetect<T>(out T entity) where T : IEntity
    {
        // The result is the first T found across directionsToDetect, or default if none of them
        // hits.
        entity = GetEntityFromDirections<T>(directionsToDetect);
        return entity != null;
    }

    public bool TryGetEntityFromDirection<T>(Direction direction, out T tEntity)
        where T : IEntity
    {
        // With no distance given, the ray is unbounded (Mathf.Infinity).
        return TryGetEntityFromDirection(direction, Mathf.Infinity, out tEntity);
    }

    public bool TryGetEntityFromDirection<T>(Direction direction, float distance, out T tEntity)
        where T : IEntity
    {
        tEntity = GetEntityFromDirection<T>(direction, distance);
        return tEntity != null;
    }

    public IEntity GetEntityFromDirections(DirectionToDetect[] directions)
    {
        IEntity entity = null;

        // Stops at the first direction that hits; an empty array leaves the result null.
        foreach (var dir in directions)
        {
            entity = GetEntityFromDirection(dir.direction, dir.distance);

            if (entity != null)
                break;
        }

        return entity;
    }

    public T GetEntityFromDirections<T>(DirectionToDetect[] directions)
        where T : IEntity
    {
        T entity = default;

        foreach (var dir in directions)
        {
            entity = GetEntityFromDirection<T>(dir.direction, dir.distance);

            if (entity != null)
                break;
        }

        return entity;
    }

    [Obsolete("Encontrar entidade usando Transform não será mais suportado")]
    public IEntity GetEntityFromDirection(Direction direction, float distance = Mathf.Infinity)
    {
        // The enum is converted using this transform's orientation, and the ray starts at this
        // object's own position.
        var dir = MiscExtensions.DirectionToRelativeVector3(direction, transform);
        return GetEntityFromDirection( transform.position, dir, distance);
    }

    [Obsolete("Encontrar entidade usando Transform não será mais suportado")]
    public T GetEntityFromDirection<T>(Direction direction, float distance = Mathf.Infinity)
        where T : IEntity
    {
        var dir = MiscExtensions.DirectionToRelativeVector3(direction, transform);
        return GetEntityFromDirection<T>(transform.position, dir, distance);
    }

    public IEntity GetEntityFromDirection(Vector3 position, Vector3 direction, float distance = Mathf.Infinity)
    {
        return GetEntityFromDirection<IEntity>(position, direction, distance);
    }

    public T GetEntityFromDirection<T>(Vector3 position, Vector3 direction, float distance = Mathf.Infinity)
        where T : IEntity
    {
        // Rays only register colliders on these four layers; anything on other layers is passed
        // through.
        var mask = LayerMask.GetMask("Interactable", "Player", "Wall", "Human");

        // RaycastAll gives hits in no guaranteed order, so the loop below sorts them
        // nearest-first.
        var hits = Physics.RaycastAll(position, direction, distance, mask);

        foreach (var hit in hits.OrderBy(hit => Vector3.Distance(position, hit.point)))
        {
            //Check interactable
            var interactable = hit.transform.GetComponent<IInteractable>();
            // A joinable interactable that is not itself the requested type does not block the
            // ray, so the loop looks past it to the next hit.
            if (interactable != null && interactable.canJoinTile && !(interactable is T))
                continue;
            
            // Any other hit decides the result: it is returned if it carries a T with no tile gap
            // before it, otherwise the search ends with default and farther hits are not tried.
            var entity = hit.transform.GetComponent<T>();
            
            //Se tiver no caminho alguma tile null, vamos ignorar
            if (entity != null && !HasNullTileOnWay(position, entity.position))
            {
                return entity;
            }

            return default;
        }

        return default;
    }

    public T DetectWithoutTransform<T>(Direction direction, float distance, Vector3 origin, Vector3 forwardDirection)
        where T : IEntity
    {
        // Left and right come from turning forwardDirection 90 degrees about world up, negative
        // for left; e.g. forward (0,0,1) gives right (1,0,0) and left (-1,0,0).
        Vector3 GetDirection(Direction dir)
        {
            switch (direction)
            {
                case Direction.Forward:
                    return forwardDirection;
                case Direction.Backward:
                    return -forwardDirection;
                case Direction.Left:
                    return Quaternion.AngleAxis(-90, Vector3.up) * forwardDirection;
                case Direction.Right:
                    return Quaternion.AngleAxis(90, Vector3.up) * forwardDirection;

                default:
                    // Values other than the four cardinal directions raise an exception instead of
                    // producing a ray.
                    throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
        }

        var entityHit = GetEntityFromDirection<T>(origin, GetDirection(direction), distance);
        if (entityHit != null)
            return entityHit;
        
        return default;
    }
    
    public T DetectWithoutTransform<T>(Vector3 origin, Vector3 forwardDirection) where T : IEntity
    {
        // Same mapping as the other overload, applied here to each configured entry's direction.
        Vector3 GetDirection(Direction direction)
        {
            switch (direction)
            {
                case Direction.Forward:
                    return forwardDirection;
                case Direction.Backward:
                    return -forwardDirection;
                case Direction.Left:
                    return Quaternion.AngleAxis(-90, Vector3.up) * forwardDirection;
                case Direction.Right:
                    return Quaternion.AngleAxis(90, Vector3.up) * forwardDirection;

                default:
                    throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
        }

        //Detecta em todas as direções, baseado no "forwardDirection".
        //Ideal para detectar antes de começar a girar, ja que começa o giro a partir do forward.

        foreach (var dir in directionsToDetect)
        {
            //Percorro a lista de posições a frente, se tiver algum IEntity, acaba aqui.
            var entityHit = GetEntityFromDirection<T>(origin, GetDirection(dir.direction), dir.distance);
            // Each entry uses its own distance; the first entry that produces a T returns at once,
            // otherwise default is returned after all entries.
            if (entityHit != null)
                return entityHit;
        }

        return default;
    }

    public bool HasNullTileOnWay(Vector3 from, Vector3 to)
    {
        // Samples the grid at whole-unit steps strictly between the endpoints; e.g. from (0,0,0)
        // to (3,0,0) the distance rounds to 3 and points 1 and 2 are checked, so neither endpoint
        // tile is tested.
        var direction = (to - from).normalized;
        // Distances that round to 0 or 1 run no iterations and report no gap.
        var distance = Mathf.RoundToInt(Vector3.Distance(from, to));

        for (int i = 1;
            i < distance;
            i++)
        {
            var tile = Tile.GetTileAtPoint(from + direction * i);
            if (tile == null)
                return true;
        }

        return false;
    }
}
