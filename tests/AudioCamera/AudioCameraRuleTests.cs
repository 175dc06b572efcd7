// The rules and branches that the sound, camera and visual jobs (issue 11) rest on.
using System.Collections.Generic;
using System.Linq;
using AudioSystem;
using AudioSystem.Environment;
using AudioSystem.Ground;
using AudioSystemV2;
using Entities.Human;
using NUnit.Framework;
using StateMachines.AudioSincronization;
using UnityEngine;
using static AudioCameraJobTests;
using Object = UnityEngine.Object;

#pragma warning disable 612, 618 // the legacy sound system is marked obsolete

/// <summary>
/// Checks the edge cases and branches behind the jobs, using the level helpers from
/// AudioCameraJobTests through a static import. SetUp hooks Application.logMessageReceived, so
/// error logs raised during a test collect in errors. TearDown unhooks it before resetting the
/// host, so handlers don't pile up across tests.
/// </summary>
public class AudioCameraRuleTests
{
    /// <summary>
    /// Messages of Error-level logs received while the handler is attached.
    /// </summary>
    readonly List<string> errors = new List<string>();

    void OnLog(string message, string stack, LogType type)
    {
        // Only LogType.Error is kept. Warnings, asserts and exceptions each have their own LogType
        // and are ignored.
        if (type == LogType.Error) errors.Add(message);
    }

    [SetUp]
    public void SetUp() => Application.logMessageReceived += OnLog;

    [TearDown]
    public void TearDown()
    {
        Application.logMessageReceived -= OnLog;
        Host.Reset();
    }

    [Test]
    public void LegacyAudio_UnknownNamesAndGroupOrders()
    {
        Level(wait: false);
        var manager = AudioManager.instance;
        manager.Play("nope");
        manager.GetAudioGroupOrEmpty("nope").Play();
        // Both lookups of an unknown name give null instead of throwing.
        Assert.IsTrue(manager.GetAudioClip("nope") == null && manager.GetAudioGroup("nope") == null);
        // The five calls on the unknown name must leave exactly three error logs. The messages are
        // joined into the failure text so a wrong count shows which ones fired.
        Assert.AreEqual(3, errors.Count, string.Join("\n", errors));

        // Three one-second clips named after the order and their index, such as "Random 2".
        AudioGroup Group(AudioGroup.SequenceType order) => new AudioGroup
        {
            sequenceType = order, audios = Enumerable.Range(0, 3).Select(i => new Audio { clip = AudioClip.Create(order + " " + i, 1f) }).ToArray(),
        };
        var none = Group(AudioGroup.SequenceType.None);
        var random = Group(AudioGroup.SequenceType.Random);
        // Each cast draws a clip from a group. Four draws from the None group always give its
        // first clip, while 30 random draws should reach all three of the other group's clips.
        var clips = Enumerable.Range(0, 4).Select(_ => (AudioClip)none).Concat(Enumerable.Range(0, 30).Select(_ => (AudioClip)random)).Select(c => c.name);
        CollectionAssert.AreEquivalent(new[] { "None 0", "Random 0", "Random 1", "Random 2" }, clips.Distinct());

        random.syncPitchWithTimeScale = true;
        random.Play();
        Time.timeScale = 0.5f;
        Host.Frame();
        // With pitch synced to time scale, a time scale of 0.5 gives pitch 0.5 one frame later.
        Assert.AreEqual(0.5f, random.audioSource.pitch);
    }

    [Test]
    public void AudioGroupV2_PlaysEveryClipOnceBeforeAnyRepeats()
    {
        Host.Reset();
        // Four clips at volumes 0.25, 0.5, 0.75 and 1, so each play's volume tells the clips
        // apart.
        var group = new AudioGroupV2 { clips = Enumerable.Range(1, 4).Select(i => new AudioGroupV2Clip { clip = AudioClip.Create("clip " + i, 1f), volume = i / 4f }).ToArray() };
        var played = Enumerable.Range(0, 8).Select(_ =>
        {
            group.Play();
            Assert.AreEqual(group.volume, group.audioSource.volume, "volume is the clip just played");
            return group.audioSource.clip;
        }).ToArray();
        // Four different clips in the first four plays and again in the next four: every clip
        // plays once before any repeats.
        Assert.AreEqual((4, 4), (played.Take(4).Distinct().Count(), played.Skip(4).Distinct().Count()));

        // A clip with random volume and pitch plays within their ranges, not at its fixed values.
        var random = new AudioGroupV2Clip { clip = AudioClip.Create("random", 1f), useRandomVolume = true, randomVolumeRange = new Vector2(0.2f, 0.3f), useRandomPitch = true, randomPitchRange = new Vector2(0.5f, 0.6f) };
        random.Play(group.audioSource);
        // Subtracting 0.3 from the pitch moves its 0.5 to 0.6 range onto 0.2 to 0.3, so one range
        // checks both values.
        Assert.That(new[] { group.audioSource.volume, group.audioSource.pitch - 0.3f }, Is.All.InRange(0.2f, 0.3f));
    }

    [Test]
    public void EnvironmentConditions_CombineAsWritten()
    {
        Entities.Raven raven = null;
        Level(() => raven = Raven(new Vector3(6f, 0f, 6f), new Vector3(6f, 2f, 6f)), wait: false);
        // off is a zombie condition with hasZombieAlive left false, so it fails even with a zombie
        // on the level.
        Condition zombies = new ZombieCondition { hasZombieAlive = true }, ravens = new RavenCondition { hasRavenOnScene = true }, off = new ZombieCondition();
        var results = new[]
        {
            zombies.IsValid(), ravens.IsValid(), off.IsValid(), new AndCondition { a = zombies, b = off }.IsValid(),
            new AndCondition { a = zombies }.IsValid(), new OrCondition { a = off, b = ravens }.IsValid(), new OrCondition { a = off }.IsValid(),
        };
        // An And with b missing is false even though a holds, while an Or with b missing is true
        // even though a fails.
        CollectionAssert.AreEqual(new[] { true, true, false, false, false, true, true }, results);
        Object.Destroy(raven.gameObject);
        // Unity destroys the object at the end of the frame, so the raven condition changes only
        // after Host.Frame.
        Host.Frame();
        Assert.IsFalse(ravens.IsValid());
    }

    [Test]
    public void GroundSound_ChoosesTheGuardsFootsteps()
    {
        HumanMelee guard = null;
        var player = Level(() =>
        {
            // The metal strip is 1 unit wide at x = 0 and runs from z = -0.5 to 5.5, under the
            // guard's path to the player.
            var floor = Thing("Metal Floor", new Vector3(0f, -0.1f, 2.5f), typeof(BoxCollider), typeof(GroundSound));
            floor.layer = 15;
            floor.GetComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 6f);
            floor.GetComponent<GroundSound>().soundType = GroundSoundType.Metal;
            // The zombie is moved to (1, 0, 5), out of the guard's way.
            Object.FindObjectOfType<Zombie>().transform.position = new Vector3(1f, 0f, 5f);
            // Turned 180 degrees, the guard at (0, 0, 4) faces -z, toward the player's start.
            guard = Object.Instantiate(Resources.Load<HumanMelee>("Prefabs/HumanMelee"), new Vector3(0f, 0f, 4f), Quaternion.Euler(0f, 180f, 0f));
            guard.brainLoop = new HumanBrain(Loop.Empty());
        });
        // The guard sees the player step into its row and runs over the metal floor to it.
        Walk(player, new Vector3(0f, 0f, 0f));
        Assert.IsTrue(player.isDead);
        // The prefab's last source is the one HumanMeleeAudio plays the footsteps on.
        Assert.AreEqual("melee step metal", guard.GetComponents<AudioSource>().Last().clip?.name);
    }

    [Test]
    public void AudioSync_PlaysEachTrackOnceAtItsTimeAndTheRestOnExit()
    {
        Animator door = null;
        Level(() =>
        {
            var sync = ScriptableObject.CreateInstance<AudioSyncStateMachine>();
            // The tracks fire at half and at nine tenths of the Open state, which lasts 1 second.
            sync.tracks = new[] { new SyncTrack { normalizedTime = 0.5f, audioGroupName = "abrindo porta" }, new SyncTrack { normalizedTime = 0.9f, audioGroupName = "coleta item" } };
            door = Thing("Door", Vector3.zero, typeof(Animator)).GetComponent<Animator>();
            door.runtimeAnimatorController = new RuntimeAnimatorController("Door").Trigger("close")
                .State("Open", 1f, behaviours: sync).State("Closed").Default("Open").AnyTransition("Closed", "close");
        }, wait: false);
        var manager = AudioManager.instance;
        bool Playing(string group) => manager.GetAudioGroup(group).isPlaying;

        // After 0.4 seconds the 0.5 mark has not passed. After 0.6 seconds it has, while 0.9 is
        // still ahead.
        Host.RunSeconds(0.4f);
        Assert.IsFalse(Playing("abrindo porta"));
        Host.RunSeconds(0.2f);
        Assert.AreEqual((true, false), (Playing("abrindo porta"), Playing("coleta item")));
        // Stopping the first group shows later that it is not played again on exit.
        manager.GetAudioGroup("abrindo porta").Stop();
        door.SetTrigger("close");
        Host.RunSeconds(0.1f);
        // Closing before 0.9 plays the track not yet heard as the state exits, and only that one.
        Assert.AreEqual((false, true), (Playing("abrindo porta"), Playing("coleta item")));
    }

    static Vector3 CameraAt => Camera.main.transform.position;

    [Test]
    public void Drag_NeverPansWhilePlanningAPath_AndGlidesAfterRelease()
    {
        var player = Level();
        Host.RunSeconds(1f);
        var start = CameraAt;
        // Pressing on the player's own tile starts planning a path, not a drag.
        Host.PointerDown(DemoLevel.ScreenPoint(player.position));
        foreach (var tile in new[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) })
        {
            Host.RunFrames(5);
            Host.PointerMove(DemoLevel.ScreenPoint(tile));
        }
        Host.RunFrames(5);
        Near(start, CameraAt);
        // Releasing walks the planned path. The wait and the two seconds let the camera settle
        // before the drag checks.
        Host.PointerUp();
        Assert.IsTrue(Host.RunUntil(() => player.isMyTurn, 10f));
        Host.RunSeconds(2f);

        start = CameraAt;
        // Moving the pointer 0.1 units counts as a tap and leaves the camera where it was.
        Host.Drag(DemoLevel.ScreenPoint(new Vector3(2f, 0f, 4f)), DemoLevel.ScreenPoint(new Vector3(1.9f, 0f, 4f)), 5);
        Assert.AreEqual(start.x, CameraAt.x, 0.01f, "0.1 units is a tap, not a drag");
        Host.Drag(DemoLevel.ScreenPoint(new Vector3(2f, 0f, 4f)), DemoLevel.ScreenPoint(new Vector3(1f, 0f, 4f)), 5);
        var released = CameraAt.x;
        Host.RunSeconds(1f);
        var glided = CameraAt.x;
        Host.RunSeconds(1f);
        // At release the camera has moved 1 unit. It then glides over a unit more within one
        // second and is still after another.
        Assert.AreEqual(start.x + 1f, released, 0.1f);
        Assert.Greater(glided, released + 1f, "the camera glides on");
        Assert.AreEqual(glided, CameraAt.x, 0.01f, "and stops");
    }

    [Test]
    public void Follow_DragHoldsTheCameraForTwoTurnsThenTheFollowResumes()
    {
        var player = Level();
        var follow = Object.FindObjectOfType<CameraController>().GetModule<FollowModule>();
        Walk(player, new Vector3(1f, 0f, 1f));
        // The drag moves the camera 2 units in 20 steps, far enough that the player is outside the
        // camera bounds.
        Host.Drag(DemoLevel.ScreenPoint(new Vector3(2f, 0f, 4f)), DemoLevel.ScreenPoint(new Vector3(0f, 0f, 4f)), 20);
        Host.RunSeconds(1f);
        var dragged = CameraAt;
        Assert.IsFalse(follow.IsPlayerInsideCameraBounds());
        Walk(player, new Vector3(1f, 0f, 2f));
        Host.RunSeconds(1f);
        // The first turn after the drag leaves the camera where the drag put it.
        Near(dragged, CameraAt, 0.01f, "one turn after the drag");
        Walk(player, new Vector3(1f, 0f, 3f));
        Host.RunSeconds(2f);
        // After the second turn the follow is back in Auto and brings the player inside the bounds
        // again.
        Assert.AreEqual(FollowModule.FollowMode.Auto, follow.followMode);
        Assert.IsTrue(follow.IsPlayerInsideCameraBounds(), "re-centred");
    }

    [Test]
    public void Follow_PanoramaAndTheLimiterBox()
    {
        var panorama = new Vector3(1f, 25f, -10f);
        Level(() =>
        {
            var limiter = Thing("Limiter", new Vector3(1f, 0f, 0f), typeof(BoxCollider)).GetComponent<BoxCollider>();
            // 10 units wide around x = 1, so the box spans x = -4 to 6.
            limiter.size = new Vector3(10f, 1f, 40f);
            // The limiter and panorama position go into CameraController's fields, set by name.
            Object.FindObjectOfType<CameraController>().Set("camLimiter", limiter).Set("panoramaPos", panorama);
        });
        var follow = Object.FindObjectOfType<CameraController>().GetModule<FollowModule>();
        // Half the view's width at the follow height is 3.9: the camera keeps x within -4 + 3.9 and 6 - 3.9.
        Host.Drag(DemoLevel.ScreenPoint(new Vector3(2f, 0f, 4f)), DemoLevel.ScreenPoint(new Vector3(0f, 0f, 4f)), 10);
        Host.RunSeconds(1f);
        // The drag would take the camera 2 units along x, but the limit stops it at 6 - 3.9 = 2.1.
        Assert.AreEqual(2.1f, CameraAt.x, 0.05f);

        follow.SetPanoramaMode(true);
        // Four seconds let the camera reach the panorama.
        Host.RunSeconds(4f);
        Near(panorama, CameraAt, 0.05f);
        Assert.IsTrue(follow.isOnPanoramaMode);
        Host.Drag(DemoLevel.ScreenPoint(new Vector3(2f, 0f, 4f)), DemoLevel.ScreenPoint(new Vector3(0f, 0f, 4f)), 10);
        Near(panorama, CameraAt, 0.05f, "no drag in panorama");
        follow.SetPanoramaMode(false);
        Host.RunSeconds(4f);
        Assert.IsFalse(follow.isOnPanoramaMode);
        // After leaving the panorama the camera returns to a height of 12.
        Assert.AreEqual(12f, CameraAt.y, 0.01f);
    }

    [Test]
    public void Cinematic_FramesZombieAndPlayerClearOfWallsThenReturns()
    {
        Level(() =>
        {
            var wall = Thing("Wall", new Vector3(2f, 5f, 1f), typeof(BoxCollider));
            wall.layer = LayerMask.NameToLayer("Wall");
            // The wall is 10 high and covers x = 1.5 to 2.5, z = -0.5 to 2.5, the +x side of both
            // characters.
            wall.GetComponent<BoxCollider>().size = new Vector3(1f, 10f, 3f);
        });
        var camera = Camera.main.transform;
        var (position, rotation) = (camera.position, camera.rotation);
        var cinematic = Object.FindObjectOfType<CameraController>().GetModule<CinematicModule>();
        cinematic.BeginCinematic(Object.FindObjectOfType<Zombie>().transform);
        Host.RunSeconds(3f);
        // Between the zombie (1, 0, 2) and the player (1, 0, 0), 5 units away at 60 degrees up, on
        // the side with no wall.
        var view = new Vector3(1f - 2.5f, 5f * Mathf.Sin(60f * Mathf.Deg2Rad), 1f);
        Near(view, camera.position, 0.05f);
        // The camera looks at one unit above the midpoint.
        Near((new Vector3(1f, 1f, 1f) - camera.position).normalized, camera.forward);
        Host.Drag(DemoLevel.ScreenPoint(new Vector3(2f, 0f, 4f)), DemoLevel.ScreenPoint(new Vector3(0f, 0f, 4f)), 10);
        Near(view, camera.position, 0.05f, "no drag in a cinematic");

        cinematic.EndCinematicCamera();
        // Ending must finish within 1.1 seconds, and the camera returns to its position and
        // direction from before the cinematic.
        Assert.IsTrue(Host.RunUntil(() => !cinematic.inCinematicMode, 1.1f));
        Near(position, camera.position);
        Near(rotation * Vector3.forward, camera.forward);
    }

    [Test]
    public void ScreenRatioToCameraFov_PortraitPhoneGetsItsSetup()
    {
        ScreenRatioToCameraFov ratio = null;
        Level(() =>
        {
            ratio = GameObject.Find("Main Camera").AddComponent<ScreenRatioToCameraFov>();
            // Of the two ratios only 16:9 fits the portrait screen, so its field of view of 20
            // applies.
            ratio.ratioToFovSetups = new[]
            {
                new ScreenRatioToCameraFov.RatioToFovSetup("default", 16f, 9f) { fov = 20f },
                new ScreenRatioToCameraFov.RatioToFovSetup("iPad", 4f, 3f) { fov = 26f },
            };
        }, wait: false);
        // The stand-in's screen is a 1080 x 1920 phone held upright: 16 high for 9 wide.
        Assert.AreEqual(20f, Camera.main.fieldOfView, 0.01f);
    }

    [Test]
    public void Raven_ClosestNodeThatSeesNoOtherIsWhereItLands()
    {
        Entities.Raven raven = null;
        var near = new Vector3(2f, 2f, 1f);
        Level(() =>
        {
            raven = Raven(new Vector3(2f, 0f, 1f), near, new Vector3(8f, 2f, 1f));
            var wall = Thing("Wall", new Vector3(5f, 2f, 1f), typeof(BoxCollider));
            wall.layer = 12;
            // The wall stands between the two nodes at x = 5. The raven takes off and lands on the
            // near node, 2 units above its start.
            wall.GetComponent<BoxCollider>().size = new Vector3(1f, 4f, 4f);
        }, wait: false);
        Assert.IsTrue(Host.RunUntil(() => raven.isFlying, 3f));
        Assert.IsTrue(Host.RunUntil(() => !raven.isFlying, 3f));
        Near(near, raven.transform.position, 0.1f);
    }
}
