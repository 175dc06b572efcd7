using System.Linq;
using NUnit.Framework;
using UnityEngine;

// Issue 5: a level's tiles are laid out by TileGenerator where its gizmo shows them.
public class TileGeneratorTests
{
    [SetUp]
    public void SetUp() => Host.Reset();

    [Test]
    public void GenerateTiles_PlacesATileOnEverySpotTheGizmoDraws()
    {
        var generator = new GameObject("Tiles", typeof(BoxCollider)).AddComponent<TileGenerator>();
        generator.GetComponent<BoxCollider>().size = new Vector3(3f, 0.2f, 3f);
        generator.Set("waypointPrefab", Resources.Load<Tile>("Prefabs/Tile")).Set("xOffset", 1f).Set("zOffset", 1f);

        generator.GenerateTiles();

        // Bounds -1.5..1.5 less half a tile give 3 x 3 spots from -1, a third of the span apart.
        var tiles = generator.GetComponentsInChildren<Tile>();
        Assert.AreEqual(9, tiles.Length);
        Assert.AreEqual(new Vector3(-1f, 0f, -1f), tiles.First().position);
        Assert.That(tiles.Last().position, Is.EqualTo(new Vector3(1f / 3f, 0f, 1f / 3f)).Using(Comparer.vector3));
    }
}
