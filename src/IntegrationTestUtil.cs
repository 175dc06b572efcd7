/*
 * Test helpers that load assets of a given type from every Resources folder (an empty path
 * searches them all) and pick one prefab. First throws when nothing matches, and Single also
 * throws when more than one matches.
 */
using System.Linq;
using ApplicationSetup.Stages;
using Entities.Human;
using Interactables;
using UnityEngine;

public static class IntegrationTestUtil
{
    public static System.Collections.Generic.IEnumerable<T> FindAssets<T>()
        where T : Object
    {
        return Resources.LoadAll<T>(string.Empty);
    }

    public static System.Collections.Generic.IEnumerable<Object> FindAssets(System.Type type)
    {
        return Resources.LoadAll(string.Empty, type);
    }

    public static Tile GetTilePrefab()
    {
        // BreakableTile assets also match Tile, so they are filtered out to get a plain tile.
        return FindAssets<Tile>().First(tile => (tile is BreakableTile == false));
    }

    public static BreakableTile GetBreakableTilePrefab()
    {
        return FindAssets<BreakableTile>().First();
    }

    public static HumanMelee GetHumanMeleePrefab()
    {
        return FindAssets<HumanMelee>().First();
    }

    public static HumanRanged GetHumanRangedPrefab()
    {
        return FindAssets<HumanRanged>().First();
    }

    /// <summary>
    /// Returns the interface type, so callers needing GameIcons cast it back.
    /// </summary>
    public static IGameIcons GetGameIconsPrefab()
    {
        return FindAssets<GameIcons>().First();
    }

    public static Brick GetBrickPrefab()
    {
        return FindAssets<Brick>().First();
    }

    public static Zombie GetZombiePrefab()
    {
        return FindAssets<Zombie>().First();
    }

    public static Player GetPlayerPrefab()
    {
        return FindAssets<Player>().First();
    }

    public static Collectable GetCollectablePrefab()
    {
        return FindAssets<Collectable>().First();
    }

    public static AllStages GetAllStages()
    {
        // Exactly one AllStages asset must exist, or this throws.
        return FindAssets<AllStages>().Single();
    }

    public static BoxDraggable GetGenericBoxDraggablePrefab()
    {
        return FindAssets<BoxDraggable>().Single();
    }
}
