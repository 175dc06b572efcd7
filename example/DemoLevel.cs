// The host's part of the start: one small story level built in code, as a scene the host
// registers. Tiles, the player, a zombie and the exit come from the game's prefabs; the scene's
// SceneContext installs the game's GameplayContext.
using System.Collections.Generic;
using Interactables;
using UnityEngine;
using UnityEngine.Playables;
using Zenject;

public static class DemoLevel
{
    public const string SceneName = "Chapter 1 Level 1";

    /// <summary>
    /// The level: a corridor of 3 x 6 tiles, then the story level's GameManager and SceneContext.
    /// </summary>
    public static void Build()
    {
        BuildCorridor();
        BuildStoryManagers();
    }

    /// <summary>
    /// What runs a story level: its GameManager, and the SceneContext that installs GameplayContext.
    /// </summary>
    public static GameManager BuildStoryManagers()
    {
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>().Set("initialCutscenes", new PlayableDirector[0]);

        var context = new GameObject("SceneContext").AddComponent<SceneContext>();
        context.ScriptableObjectInstallers = new List<ScriptableObjectInstaller> { ScriptableObject.CreateInstance<GameplayContext>() };
        return gameManager;
    }

    /// <summary>
    /// The camera with its controller, the menu manager and the HUD, as every level has them.
    /// </summary>
    public static void BuildCameraAndHud()
    {
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener)) { tag = "MainCamera" };
        camera.transform.position = new Vector3(1f, 10f, -3f);
        camera.transform.LookAt(new Vector3(1f, 0f, 3f));
        camera.AddComponent<CameraController>();

        new GameObject("MenuManager", typeof(MenuManager));
        Object.Instantiate(Resources.Load<GameObject>("Menus/InGameUI"));
    }

    /// <summary>
    /// A corridor of 3 x 6 tiles: the player at (1, 0) facing up the corridor, a zombie at (1, 2)
    /// walking away from it a tile a turn, the exit at (1, 5); with the camera and the HUD.
    /// </summary>
    public static Zombie BuildCorridor()
    {
        BuildCameraAndHud();

        var tile = Resources.Load<Tile>("Prefabs/Tile");
        for (var x = 0; x < 3; x++)
            for (var z = 0; z < 6; z++)
                Object.Instantiate(tile, new Vector3(x, 0f, z), Quaternion.identity).name = $"Tile {x},{z}";

        Object.Instantiate(Resources.Load<Player>("Prefabs/Player"), new Vector3(1f, 0f, 0f), Quaternion.identity);
        Object.Instantiate(Resources.Load<EndStageTrigger>("Prefabs/EndStageTrigger"), new Vector3(1f, 0f, 5f), Quaternion.identity);

        var zombie = Object.Instantiate(Resources.Load<Zombie>("Prefabs/Zombie"), new Vector3(1f, 0f, 2f), Quaternion.identity);
        zombie.brainLoop = ZombieLoop.Create(ZombieAction.Walk(1));
        return zombie;
    }

    /// <summary>
    /// Boots the project context, sets the build list from the game's ScenesFromBuildSettings and
    /// loads the level.
    /// </summary>
    public static void Load()
    {
        Host.Reset();
        Load(Build);
    }

    /// <summary>
    /// Loads content as the level's scene and waits until the player has control.
    /// </summary>
    public static void Load(System.Action content)
    {
        Host.SetBuildScenes(ScenesFromBuildSettings.scenes);
        Host.RegisterScene(SceneName, content);
        Host.LoadScene(SceneName);
        // The game manager holds the player back on Start and hands it control once the camera has
        // shown the level.
        Host.Frame();
        Host.RunUntil(() => Object.FindObjectOfType<Player>().enabled, 10f);
    }

    public static Vector2 ScreenPoint(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    /// <summary>
    /// Plans a path as a player does (press on the player's tile, drag over the next tiles) and
    /// releases it, which walks it.
    /// </summary>
    public static void WalkPath(params Vector3[] tiles)
    {
        var player = Object.FindObjectOfType<Player>();
        Host.PointerDown(ScreenPoint(player.position));
        Host.Frame();
        foreach (var tile in tiles)
        {
            Host.PointerMove(ScreenPoint(tile));
            Host.Frame();
        }
        Host.PointerUp();
        // The input service reads the pointer once a frame, so the player sees the release a
        // frame later.
        Host.RunFrames(2);
    }
}
