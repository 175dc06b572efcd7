// Sound, music, camera and the visual scripts (issue 11), each run from the demo story level or the
// project context as the game joins them.
using System;
using System.Collections.Generic;
using System.Linq;
using AudioSystem;
using AudioSystem.Environment;
using AudioSystemV2;
using Entities;
using Interactables;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

#pragma warning disable 612, 618 // the legacy sound system is marked obsolete

/// <summary>
/// Plays the demo level through Host frame by frame and checks the game's sound, music, camera and
/// visual scripts as they run together. Level builds the scene, adds any extra objects and
/// optionally waits for input. Walk, Plays and Near drive and measure the running level. Sound,
/// Thing and Raven build test objects, and the rule tests reuse them through a static import. Every
/// test leaves cleanup to Host.Reset in TearDown, so scenes and project-context state don't carry
/// into the next test.
/// </summary>
public class AudioCameraJobTests
{
    /// <summary>
    /// NUnit runs TearDown even after a failed assertion, so a test that stops halfway still leaves
    /// a reset host behind.
    /// </summary>
    [TearDown]
    public void TearDown() => Host.Reset();

    /// <summary>
    /// Loads the demo level with extra scene objects; waits, unless told not to, until the player
    /// takes input (the camera has left its start-up panorama).
    /// </summary>
    internal static Player Level(Action extra = null, bool wait = true)
    {
        // Level is also called from the rule tests, so it resets on its own and does not rely on
        // the caller having done so.
        Host.Reset();
        Host.SetBuildScenes(ScenesFromBuildSettings.scenes);
        // The extra objects are added in the same registration callback that builds the demo
        // level, so they exist when the scene first runs, next to the level's own objects.
        Host.RegisterScene(DemoLevel.SceneName, () => { DemoLevel.Build(); extra?.Invoke(); });
        Host.LoadScene(DemoLevel.SceneName);
        // One frame lets the loaded scene's objects come up before FindObjectOfType looks for the
        // player.
        Host.Frame();
        var player = Object.FindObjectOfType<Player>();
        // With wait false the || short-circuits and RunUntil never runs, so the caller gets the
        // player one frame after loading, still in the start-up panorama. With wait true, a player
        // not enabled within 5 seconds fails the test.
        Assert.IsTrue(!wait || Host.RunUntil(() => player.enabled, 5f));
        return player;
    }

    internal static void Walk(Player player, params Vector3[] tiles)
    {
        DemoLevel.WalkPath(tiles);
        // Waits until control returns to the player or the player has died, so the caller can
        // assert either outcome without timing out.
        Assert.IsTrue(Host.RunUntil(() => player.isMyTurn || player.isDead, 10f));
    }

    /// <summary>Runs for a while and counts how often the sound started.</summary>
    internal static int Plays(Func<bool> isPlaying, float seconds)
    {
        var count = 0;
        var was = isPlaying();
        // The frame count is seconds times 60, so 5 seconds gives 300 checks. Host.Frame runs
        // after each body, so the first check sees the same state that was read into was and never
        // counts.
        for (var i = 0; i < seconds * 60; i++, Host.Frame())
        {
            // Only a change from silent to playing counts, so a long clip counts once. For
            // example, the states false, true, true, false, true give 2. A sound already playing
            // at the start is not counted.
            if (isPlaying() && !was) count++;
            was = isPlaying();
        }
        return count;
    }

    /// <summary>
    /// Compares the distance against zero, so the tolerance is a sphere around expected, not a
    /// per-axis bound.
    /// </summary>
    internal static void Near(Vector3 expected, Vector3 actual, float within = 0.01f, string message = null) =>
        Assert.AreEqual(0f, Vector3.Distance(expected, actual), within, $"{message} expected {expected}, was {actual}");

    /// <summary>
    /// A group of one Audio named like the group, with a generated clip of the given length, as the
    /// environment sounds use.
    /// </summary>
    internal static AudioGroup Sound(string name, float length = 0.5f) =>
        new AudioGroup { name = name, audios = new[] { new Audio { name = name, clip = AudioClip.Create(name, length) } } };

    [Test]
    public void LegacyAudioManager_PlaysNamedSoundsAndGroups()
    {
        // Both panels come from the same prefab. Only the second is given its own loop clip before
        // its scene starts.
        var panel = Resources.Load<PainelIndustria>("Prefabs/PainelIndustria");
        var panels = new PainelIndustria[2];
        var player = Level(() =>
        {
            panels[0] = Object.Instantiate(panel, new Vector3(0f, 0f, 5f), Quaternion.identity);
            panels[1] = Object.Instantiate(panel, new Vector3(2f, 0f, 5f), Quaternion.identity);
            panels[1].painelLoopClip = ScriptableObject.CreateInstance<ScriptableAudioClip>();
            panels[1].painelLoopClip.audioClip = AudioClip.Create("custom loop", 2f);
        }, wait: false);

        var manager = AudioManager.instance;
        // The static instance and the one the project container resolves must be the same object,
        // or the two ways of reaching the manager would diverge.
        Assert.AreSame(ProjectContext.Instance.Container.Resolve<AudioManager>(), manager);
        Assert.IsTrue(manager.GetAudioSource("level start").isPlaying, "GameManager plays the level start");
        CollectionAssert.AreEqual(new[] { "painel loop", "custom loop" }, panels.Select(p => p.GetComponent<AudioSource>().clip.name));

        var group = manager.GetAudioGroup("abrindo porta");
        // Select is lazy, so the three PlayGroup calls run one after another inside ToArray below.
        // Each reads the clip that call left on the source, and the third wrapping back to
        // "abrindo porta 1" shows the group cycling.
        var played = Enumerable.Range(0, 3).Select(_ => { manager.PlayGroup("abrindo porta"); return group.audioSource.clip.name; });
        CollectionAssert.AreEqual(new[] { "abrindo porta 1", "abrindo porta 2", "abrindo porta 1" }, played.ToArray());
        Assert.AreEqual("coleta pista 1", manager.GetAudioClip("coleta pista").name);

        // The zombie's walk is a ScriptableAudioGroup asset.
        Assert.IsTrue(Host.RunUntil(() => player.enabled, 5f));
        DemoLevel.WalkPath(new Vector3(1f, 0f, 1f));
        // ?. keeps the condition false, rather than throwing, until the object named after the
        // group exists.
        Assert.IsTrue(Host.RunUntil(() => GameObject.Find("Audio Group | zombie walk")?.GetComponent<AudioSource>().isPlaying == true, 5f));
    }

    /// <summary>
    /// Fields filled by ID from the project container. The test needs no scene, only that the IDs
    /// are bound there.
    /// </summary>
    class DoorSounds
    {
        [Inject(Id = "audio.porta madeira")] public IAudioClipV2 wood;
        [Inject(Id = "audio.DoorLocked")] public IAudioClipV2 locked;
    }

    [Test]
    public void AudioV2_ClipsBoundByIdPlayOnTheirOwnSources()
    {
        // No level is loaded, so these clips must come from the project context alone.
        Host.Reset();
        var sounds = new DoorSounds();
        ProjectContext.Instance.Container.Inject(sounds);

        sounds.wood.Play();
        var group = GameObject.Find("AudioGroup").GetComponent<AudioSource>();
        // The group ID plays a clip whose name starts with "porta madeira " plus a suffix. Only
        // the prefix is checked.
        StringAssert.StartsWith("porta madeira ", group.clip.name);
        sounds.locked.Play();
        var single = GameObject.Find("AudioSingle").GetComponent<AudioSource>();
        // The single clip plays its own clip at full volume. The tuple compares both in one
        // assertion.
        Assert.AreEqual((sounds.locked.clip, 1f), (single.clip, single.volume));
        // Playing the locked sound did not stop the group, because each kind plays on its own
        // source object.
        Assert.IsTrue(group.isPlaying && single.isPlaying);
    }

    [Test]
    public void BackgroundMusic_FadesToTheTrackOfEachScene()
    {
        Host.Reset();
        Host.SetBuildScenes(ScenesFromBuildSettings.scenes);
        // The project context is initialised without a level, so only its music objects run here.
        ProjectContext.Instance.EnsureIsInitialized();
        string Audible(string scene)
        {
            Host.LoadScene(scene);
            // 2.1 seconds of frames let each scene's music change finish before the volumes are
            // read.
            Host.RunSeconds(2.1f);
            // Lists every BackgroundMusic source that is playing above zero volume, joined by
            // commas, or gives an empty string when none is heard, as the last case expects.
            return string.Join(",", Object.FindObjectsOfType<AudioSource>()
                .Where(s => s.name.StartsWith("BackgroundMusic") && s.isPlaying && s.volume > 0f).Select(s => $"{s.clip.name} {s.volume}"));
        }

        var scenes = new[] { "MainMenu", "load screen", "Chapter 2 Level 3", "load screen", "Chapter 1 Level 8", "Chapter 1 Hardcore 2", "Tutorial", "Ending" };
        // Tracks match the scenes by index. Each load screen keeps the track of the scene before
        // it, so the mainMenu and industry entries each appear twice.
        var tracks = new[] { "mainMenu 0.6", "mainMenu 0.6", "industry 0.5", "industry 0.5", "home 0.5", "harcore 0.5", "tutorial 0.5", "" };
        CollectionAssert.AreEqual(tracks, scenes.Select(Audible).ToArray());
    }

    /// <summary>
    /// Builds an ambience with one trigger, the given condition and a one-clip group of the given
    /// length. The creak and leaving sounds pass a null condition and still play in this test.
    /// </summary>
    static EnvironmentSound Ambience(string name, float length, Trigger trigger, Condition condition)
    {
        var sound = new GameObject(name).AddComponent<EnvironmentSound>();
        sound.triggers = new[] { trigger };
        sound.condition = condition;
        sound.audioGroup = Sound(name, length);
        return sound;
    }

    [Test]
    public void EnvironmentSound_PlaysOnItsTriggersWhileItsConditionHolds()
    {
        EnvironmentSound groans = null, creak = null, leaving = null;
        var player = Level(() =>
        {
            // The groans play every 2 to 5 seconds, but only while a zombie is alive.
            groans = Ambience("groans", 0.5f, new TimeTrigger { min = 2f, max = 5f }, new ZombieCondition { hasZombieAlive = true });
            var sensor = new GameObject("Sensor").AddComponent<BoxCollider>();
            sensor.isTrigger = true;
            // The sensor sits over tile (1, 0, 1), raised half a unit so the walking player passes
            // through it.
            sensor.transform.position = new Vector3(1f, 0.5f, 1f);
            // 20-second clips are still playing when they are checked several seconds later.
            creak = Ambience("creak", 20f, new ColliderTrigger { collider = sensor }, null);
            leaving = Ambience("leaving", 20f, new ColliderTrigger { collider = sensor, mode = ColliderTrigger.Mode.Exit }, null);
        });
        Assert.That(Plays(() => groans.audioGroup.isPlaying, 5f), Is.InRange(1, 3));
        // Nothing has touched the sensor yet, so the entry trigger has not fired.
        Assert.IsFalse(creak.audioGroup.isPlaying);

        // The player steps on the sensor and off it and kills the only zombie: the sound set to
        // play on leaving waits for the step off.
        DemoLevel.WalkPath(new Vector3(1f, 0f, 1f), new Vector3(1f, 0f, 2f));
        Assert.IsTrue(Host.RunUntil(() => creak.audioGroup.isPlaying, 10f));
        Assert.IsFalse(leaving.audioGroup.isPlaying);
        Assert.IsTrue(Host.RunUntil(() => player.isMyTurn, 10f));
        Assert.IsTrue(Object.FindObjectOfType<Zombie>().isDead);
        Assert.IsTrue(leaving.audioGroup.isPlaying);
        // With the only zombie dead, the condition fails, and over 6 seconds, longer than the
        // 5-second maximum gap, the groans never start again.
        Assert.AreEqual(0, Plays(() => groans.audioGroup.isPlaying, 6f));
    }

    [Test]
    public void Camera_FollowsTheWalkAndDragPans()
    {
        var player = Level();
        var camera = Camera.main;
        var follow = Object.FindObjectOfType<CameraController>().GetModule<FollowModule>();
        // Four tiles north along x = 1, then a second to let the camera catch up.
        Walk(player, new Vector3(1f, 0f, 1f), new Vector3(1f, 0f, 2f), new Vector3(1f, 0f, 3f), new Vector3(1f, 0f, 4f));
        Host.RunSeconds(1f);
        var view = camera.WorldToViewportPoint(player.position);
        // A viewport point of (0.5, 0.5) means the player is at the centre of the view.
        Assert.AreEqual(0.5f, view.x, 0.05f);
        Assert.AreEqual(0.5f, view.y, 0.05f);
        // A step aside keeps the player in the safe zone, yet the camera centres the walk's end.
        Walk(player, new Vector3(0f, 0f, 4f));
        Host.RunSeconds(1.5f);
        // After the step to x = 0 the camera's x is 0, so it centred the end of the walk.
        Assert.AreEqual(0f, camera.transform.position.x, 0.05f);

        // Grabbing the ground at tile (2, 4) and dragging it over tile (0, 4) moves the camera 2 units along x.
        var x = camera.transform.position.x;
        // The ground under the pointer follows it. Moving the pointer from x = 2 to x = 0 brings
        // the camera the other way, from x to x + 2.
        Host.Drag(DemoLevel.ScreenPoint(new Vector3(2f, 0f, 4f)), DemoLevel.ScreenPoint(new Vector3(0f, 0f, 4f)), 10);
        Assert.AreEqual(x + 2f, camera.transform.position.x, 0.1f);
        // The drag puts the follow module into Manual mode.
        Assert.AreEqual(FollowModule.FollowMode.Manual, follow.followMode);
    }

    internal static GameObject Thing(string name, Vector3 position, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.position = position;
        // Only objects given a MeshRenderer get their own unlit material named after the object,
        // so material checks read a material no other object shares.
        if (go.GetComponent<MeshRenderer>() is Renderer renderer) renderer.sharedMaterial = new Material(Shader.Find("Unlit")) { name = name };
        return go;
    }

    internal static Raven Raven(Vector3 position, params Vector3[] nodes)
    {
        var travel = new GameObject("Raven Travel").AddComponent<RavenTravelManager>();
        travel.rootPoints = travel.transform;
        // Each node is a child of the travel manager's root, which is the manager's own transform.
        foreach (var node in nodes) Thing("Node", node).transform.SetParent(travel.transform);
        var raven = Thing("Raven", position, typeof(Animator)).AddComponent<Raven>();
        // The raven's animator has an isFlying parameter and an Idle state, the parameter the
        // flight checks read.
        raven.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Raven").Bool("isFlying").State("Idle");
        return raven;
    }

    [Test]
    public void VisualScripts_AnimateTheirObjects()
    {
        GameObject[] fx = null;
        Image[] blood = null;
        GameObject[] parts = null;
        Raven raven = null;
        Rat rat = null;
        var node = new Vector3(-4f, 3f, 6f);
        Level(() =>
        {
            fx = new[]
            {
                Thing("Fog", Vector3.zero, typeof(MeshRenderer), typeof(FogOffsetScript)), Thing("Smoke", Vector3.zero, typeof(MeshRenderer), typeof(SmokePT3Script)),
                Thing("HighLight", Vector3.zero, typeof(MeshRenderer), typeof(HighLightScript)), Thing("Brilho", Vector3.zero, typeof(MeshRenderer), typeof(BrilhoScript)),
                Thing("Rotate", Vector3.zero, typeof(RotateScript)), Thing("Sprites", Vector3.zero, typeof(SpriteRenderer), typeof(SpriteAnimation)),
            };
            // Both scroll speeds are 0.2, so each texture offset's x should be time × 0.2.
            fx[0].GetComponent<FogOffsetScript>().Speed = fx[1].GetComponent<SmokePT3Script>().Speed = 0.2f;
            fx[2].GetComponent<HighLightScript>().OffsetLoop = 1.2f;
            // 90 degrees a second for both rotations.
            fx[3].GetComponent<BrilhoScript>().rotateSpeed = fx[4].GetComponent<RotateScript>().speed = 90f;
            fx[3].GetComponent<BrilhoScript>().scaleSpeed = 0.5f;
            // Four 8 × 8 sprites played at 10 frames a second.
            fx[5].GetComponent<SpriteAnimation>().spritesheet = Enumerable.Range(0, 4).Select(i => Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero)).ToArray();
            fx[5].GetComponent<SpriteAnimation>().fps = 10;

            var canvas = Thing("Blood", Vector3.zero, typeof(RectTransform), typeof(BloodCanvas)).GetComponent<BloodCanvas>();
            blood = canvas.images = Enumerable.Range(0, 2).Select(i => Thing("Splash", Vector3.zero, typeof(RectTransform), typeof(Image)).GetComponent<Image>()).ToArray();
            // Both splashes start fully transparent, with half-second show and hide times.
            foreach (var image in blood) image.color = new Color(1f, 0f, 0f, 0f);
            canvas.previousImageHideDuration = canvas.currentImageShowDuration = 0.5f;

            var zombie = Thing("Zombie Look", Vector3.zero, typeof(ZombieRandomizator));
            parts = Enumerable.Range(0, 16).Select(i => Thing("Part", Vector3.zero)).ToArray();
            // Sixteen parts go into ZombieRandomizator's field partsToToggle, set by name.
            zombie.GetComponent<ZombieRandomizator>().Set("partsToToggle", parts);

            // The raven starts at (2, 0, 1), nearest the node (3, 2, 2), so node is the one it
            // must fly to.
            raven = Raven(new Vector3(2f, 0f, 1f), new Vector3(3f, 2f, 2f), node);
            var path = Thing("Rat Path", Vector3.zero).transform;
            Thing("Point", new Vector3(4f, 0f, -1f)).transform.SetParent(path);
            Thing("Point", new Vector3(4f, 0f, 3f)).transform.SetParent(path);
            // The rat starts half a unit before its first point at z = -1. The second point is at
            // z = 3.
            rat = Thing("Rat", new Vector3(4f, 0f, -1.5f)).AddComponent<Rat>().Set("pathV2", path);
        }, wait: false);

        var sprites = new List<Sprite>();
        // 90 frames, keeping every sprite the renderer shows. The type pattern skips frames with
        // no sprite.
        for (var i = 0; i < 90; i++, Host.Frame()) if (fx[5].GetComponent<SpriteRenderer>().sprite is Sprite sprite) sprites.Add(sprite);
        // Time.time after those frames is the reference for all the formulas below.
        var time = Time.time;
        Assert.AreEqual(time * 0.2f, fx[0].GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x, 1e-4f);
        Assert.AreEqual(time * 0.2f, fx[1].GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x, 1e-4f);
        // (time - 1.2) × 0.4 means the highlight's offset began again from zero once the 1.2 loop
        // had passed.
        Assert.AreEqual((time - 1.2f) * 0.4f, fx[2].GetComponent<Renderer>().sharedMaterial.GetTextureOffset("_MainTex").x, 0.03f, "restarted after its loop");
        // eulerAngles.y wraps at 360, so this holds only while time × 90 stays under 360, meaning
        // under 4 seconds.
        Assert.AreEqual(time * 90f, fx[3].transform.eulerAngles.y, 2f);
        // The glow's scale goes back and forth between 0 and 1 at half a unit a second.
        Assert.AreEqual(Mathf.PingPong(time * 0.5f, 1f), fx[3].transform.localScale.x, 0.02f);
        Assert.AreEqual(time * 90f, fx[4].transform.eulerAngles.y, 2f);
        // Zip pairs each sprite with the next one seen, so the second number counts how often the
        // sprite changed between frames, and the first checks that all four sprites appeared.
        Assert.AreEqual((4, 12), (sprites.Distinct().Count(), sprites.Zip(sprites.Skip(1), (a, b) => a != b).Count(c => c)));
        Assert.AreEqual((0f, 1f), (blood[0].color.a, blood[1].color.a), "the second splash replaced the first after a second");
        // Randomising the look leaves some of the 16 parts on and some off, neither all nor none.
        Assert.That(parts.Count(p => p.activeSelf), Is.InRange(1, 15));
        // The first second covers the half unit to the point at z = -1, then the rat moves at half
        // a unit a second toward z = 3. For example, at time 1.5, z = -1 + 0.5 × 0.5 = -0.75.
        Assert.AreEqual(-1f + 0.5f * (time - 1f), rat.transform.position.z, 0.05f, "to its first point, then on");
        // It faces +z, the way to its second point.
        Near(Vector3.forward, rat.transform.forward);

        // The player stands within the raven's safe distance: it flies from its closest node to the other one.
        Assert.IsTrue(Host.RunUntil(() => raven.isFlying, 2f));
        Assert.IsTrue(Host.RunUntil(() => !raven.isFlying, 5f));
        Near(node, raven.transform.position, 0.1f);
    }
}
