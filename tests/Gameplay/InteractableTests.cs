// Issue 5: level objects and scripts, the player walking to them over real tiles; the exit in the example's level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Entities.Human;
using Interactables;
using NUnit.Framework;
using Renbevan.LocalizationTool;
using SdkIntegration;
using Services;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// The level is made of tiles and prefabs placed in a container from EntityIntegrationTest_Base,
/// and the player walks over it with that base's waypoint and run helpers.
/// </summary>
public class InteractableTests : EntityIntegrationTest_Base
{
    Tile[] tiles;

    public override void Init()
    {
        new GameObject("MenuManager").AddComponent<MenuManager>(); // the level's; the HUD prefab has none
        base.Init();
        // FromMethod reads InGameUI.instance when the binding is resolved, not while this Init
        // runs.
        Container.Bind<GameObject>().WithId("ui.keyButton").FromMethod(_ => InGameUI.instance.keyImage.gameObject).AsSingle("ui.keyButton");
        Container.DeclareSignal<PlayerStopsAtEndTriggerSignal>();
        player.position = Vector3.zero;
        // Ten tiles along z, one per unit, so tiles[z] stands at z = 0 to 9 and z can be used both
        // as an index and as a position.
        tiles = Enumerable.Range(0, 10).Select(z => CreateTile(Vector3.forward * z)).ToArray();
    }

    // A placed prefab; a pickup gets an id of its own, as collected ids outlive a test.
    T Spawn<T>(float z, float x = 0f) where T : Component
    {
        // The prefab is looked up by the type's name and instantiated through the container, so
        // its injected fields are filled.
        var c = Container.InstantiatePrefab(Resources.Load<GameObject>("Prefabs/" + typeof(T).Name), new Vector3(x, 0, z), Quaternion.identity, null).GetComponent<T>();
        if (c is Collectable pickup) pickup.id = Guid.NewGuid().ToString();
        return c;
    }

    // The path from where the player stands over tiles[from..to].
    void Plan(int from, int to)
    {
        // Both ends are included: Plan(0, 2) adds tiles 0, 1, 2, and Plan(5, 3) adds 5, 4, 3. With
        // from equal to to, step is 0 and the loop adds nothing.
        for (int z = from, step = Math.Sign(to - from); z != to + step; z += step) Player_AddWaypoint(tiles[z]);
    }

    // A frame (placed objects start), then the walk.
    IEnumerator Walk(int from, int to)
    {
        yield return null;
        Plan(from, to);
        yield return Player_Run();
    }

    // Next to the object on tiles[z], the player uses it.
    IEnumerator Use(int z)
    {
        // The player is placed on the tile before the object, then walks those two tiles.
        player.position = tiles[z - 1].position;
        return Walk(z - 1, z);
    }

    /// <summary>
    /// This is internal so that InteractableExitTests can read private fields with it.
    /// </summary>
    internal static T F<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    // The item ItemShowOffMenu shows ends its flight on the button's screen point.
    static IEnumerator FliesTo(Component button)
    {
        // The flying item is the camera's last child. Its offset from the button, on screen, is
        // sampled every frame until the item is destroyed.
        var (item, last) = (Camera.main.transform.GetChild(Camera.main.transform.childCount - 1), Vector3.zero);
        while (item != null)
        {
            last = Camera.main.WorldToScreenPoint(item.position) - button.transform.position;
            yield return null;
        }
        // The last offset sampled before the item is destroyed must be under one pixel.
        Assert.Less(((Vector2)last).magnitude, 1f);
    }

    [UnityTest]
    public IEnumerator Box_SlidesToTheEndWhileItsSoundLoops()
    {
        var box = Spawn<BoxDraggable>(2);
        var (plays, was) = (0, false);
        // Only rising edges are counted, frames where the box begins dragging with its sound
        // playing, so each restart of the sound counts once.
        Observable.EveryUpdate().Subscribe(_ => { var now = box.isDragging && box.moveBoxAudio.isPlaying; plays += now && !was ? 1 : 0; was = now; });
        yield return Walk(0, 2);
        // A push from tile 1 slides the box to the last tile, 9. The player ends one tile behind
        // it and the drag has finished.
        Assert.AreEqual((9f, 8f, false), (box.position.z, player.position.z, box.isDragging));
        Assert.GreaterOrEqual(plays, 3); // 7 tiles in 2.8 s, clips of 0.7 to 0.8 s
    }

    [UnityTest]
    public IEnumerator Brick_IsPickedUpOnceAndFliesToItsButton()
    {
        var brick = Spawn<Brick>(2);
        yield return Walk(0, 3);
        // A second interaction after the pickup must not add another brick: the count stays 1.
        brick.InteractObservable().Subscribe();
        Assert.AreEqual((1, 3f, false), (player.brickCount, player.position.z, brick.brickTransform.gameObject.activeSelf));
        yield return FliesTo(F<Button>(InGameUI.instance, "useBrickButton"));
    }

    [UnityTest]
    public IEnumerator Collectables_GiveTheirRewardsAndRepeatsPayLess()
    {
        var (inventory, progress) = ((Inventory)Container.Resolve<IInventory>(), Container.Resolve<ICollectableProgress>());
        inventory.hasInfiniteLives = false;
        var (life, bullets, gains, menus) = (inventory.life, inventory.bullets, new List<int>(), new List<string>());
        // Use teleports the player before each object, so the walks are independent of one
        // another.
        var c = new[] { 2, 4, 6, 8, 9 }.Select(z => Spawn<Collectable>(z)).ToArray(); // money, a life taken before, clue, life, bullets
        (c[1].rewardType, c[2].rewardType, c[2].clueFile, c[3].rewardType, c[4].rewardType, c[4].bullets) = (Collectable.RewardType.Life,
            Collectable.RewardType.Clue, IntegrationTestUtil.GetAllStages().chapters[0].stages[0].clueFile, Collectable.RewardType.Life, Collectable.RewardType.Bullet, 2);
        // A life placed without coin particles or a shine, taken before, still pays and rewinds.
        (c[1].moneyCollectionParticle, c[1].brilhoGameObject) = (null, null);
        c[1].SaveTurnData();
        // The life's key is stored before the walk, so this pickup counts as one already taken.
        progress.StoreKey(c[1].id);
        foreach (var z in new[] { 2, 4, 6, 8, 9 })
        {
            var money = inventory.money;
            yield return Use(z);
            // 1.6 s is allowed for each pickup's show and menu before the money is read.
            yield return new WaitForSeconds(1.6f);
            gains.Add(inventory.money - money);
            menus.Add(MenuManager.instance.topMenu.GetType().Name);
        }
        Assert.That(gains[0], Is.InRange(32, 45));
        // The life taken before pays a small amount of money, and no life.
        Assert.That(gains[1], Is.InRange(3, 5));
        // Only the new life adds one life, the bullets add 2 and the clue is marked as found.
        Assert.AreEqual((life + 1, bullets + 2, true), (inventory.life, inventory.bullets, Container.Resolve<TemporaryInventory>().clueFound));
        CollectionAssert.AreEqual(new[] { "InGameUI", "InGameUI", "ClueFoundMenu", "LifeFoundMenu", "BulletFoundMenu" }, menus);
        Assert.AreSame(c[2].clueFile, ClueFoundMenu.instance.clueFile);
        // Keys are stored right away only for the pickups checked true here. The money and the
        // clue wait for stage completion, which then stores every key.
        Assert.AreEqual(new[] { false, true, false, true, true }, c.Select(x => progress.HasKey(x.id)));
        // The life without its particle or glow must still rewind without throwing.
        Assert.DoesNotThrow(c[1].UndoLastTurn);
        Container.Resolve<StageCompletedSignal>().Fire();
        Assert.IsTrue(c.All(x => progress.HasKey(x.id)));
    }

    [UnityTest]
    public IEnumerator Doors_OpenAndThePadlockWantsAKey()
    {
        var (door, zombie, padlock) = (Spawn<Door>(1), Spawn<Zombie>(2), Spawn<DoorWithPadlock>(3));
        // A padlock door that opens by its animation has no door transform to save or restore.
        var animated = Spawn<DoorWithPadlock>(6);
        (animated.openMode, animated.doorTransform) = (DoorWithPadlock.OpenMode.Animation, null);
        // Saving and rewinding the animated door, which has no transform, must not throw.
        Assert.DoesNotThrow(() => { animated.SaveTurnData(); animated.UndoLastTurn(); });
        var icons = F<GameIcons>(padlock, "icons");
        yield return null;
        Plan(0, 4); // a kill on the way does not keep the padlock door from its icon
        // Once the path is planned, and before the run, the icon stands on the padlock's tile with
        // the padlock shown, although a kill lies on the way.
        Assert.AreEqual((tiles[3].position, true), (icons.transform.position, F<GameObject>(icons, "padlockGO").activeSelf));
        yield return Player_Run();
        // Without a key the player stops at 2: the door is open, the zombie dead, and the padlock
        // door left untouched, with its locked sound playing.
        Assert.AreEqual((2f, true, true, false), (player.position.z, door.isOpen, zombie.isDead, padlock.alreadyInteracted));
        Assert.IsTrue(Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip?.name == "DoorLocked"));
        player.keyCount = 1;
        yield return Walk(2, 4);
        yield return new WaitForSeconds(0.3f);
        Assert.AreEqual(4f, player.position.z, 0.01f);
        // With one key the player reaches 4, and both doors have swung to 90°.
        Assert.That(new[] { door.doorTransform, padlock.doorTransform }.Select(t => t.eulerAngles.y), Is.All.EqualTo(90f).Within(0.1f));
    }

    [UnityTest]
    public IEnumerator Key_FliesToTheHudAndUndoPutsItBack()
    {
        var key = Spawn<KeyCollectable>(2);
        // Both states are saved first, so the rewind below has a turn to go back to.
        player.SaveTurnData(); key.SaveTurnData(); // as GameManager saves a turn
        yield return Walk(0, 2);
        Assert.AreEqual((1, false), (player.keyCount, key.brilhoGameObject.activeSelf));
        yield return FliesTo(InGameUI.instance.keyImage);
        player.UndoLastTurn(); key.UndoLastTurn();
        // The rewind takes the key back, marks it as not taken and shows its glow again.
        Assert.AreEqual((0, false, true), (player.keyCount, key.alreadyInteracted, key.brilhoGameObject.activeSelf));
        // A key placed without its glow saves and rewinds all the same.
        var plain = Spawn<KeyCollectable>(5);
        plain.brilhoGameObject = null;
        Assert.DoesNotThrow(() => { plain.SaveTurnData(); plain.UndoLastTurn(); });

        // A show of the caller's own object that asks to keep it leaves it there.
        var own = new GameObject("Own");
        // DestroyOnEnd(false) keeps the shown object after the show ends, while the menu itself
        // closes.
        ItemShowOffMenu.Show().SetItem(own, false).SetFinalUIPos(() => InGameUI.instance.keyImage.transform.position).DestroyOnEnd(false).Run();
        yield return new WaitForSeconds(3f);
        Assert.IsTrue(own != null && ItemShowOffMenu.instance == null);
    }

    [UnityTest]
    public IEnumerator Pistol_GoesToTheTemporaryInventoryAndTheHudThenItsDialogShows()
    {
        Spawn<CollectPistolTrigger>(2);
        var done = false;
        yield return null;
        Plan(0, 2);
        // The walk observable completes only when the whole walk has finished, and that sets done.
        Player_RunAsObservable().Subscribe(_ => { }, () => done = true);
        while (ItemShowOffMenu.instance == null) yield return null;
        var temp = Container.Resolve<TemporaryInventory>();
        Assert.AreEqual((true, 3), (temp.gotPistol, temp.bullets));
        yield return FliesTo(InGameUI.instance.usePistolButton);
        yield return null;
        // After the item's flight the walk has still not finished. It waits on the pistol dialog.
        Assert.IsFalse(done);
        Host.Click(F<Button>(DialogMenu.instance, "nextButton").gameObject);
        yield return new WaitForSeconds(0.5f);
        // Half a second after the dialog's next button, the walk has ended on tile 2.
        Assert.AreEqual((true, 2f), (done, player.position.z));
    }

    [UnityTest]
    public IEnumerator ScriptedObjects_RunTheirCutscenesAndCommands()
    {
        var main = Camera.main;
        var panel = Spawn<PainelIndustria>(2).Set("mainCamera", main);
        var (pc, lever) = (Spawn<PcHospitalTrigger>(4), Spawn<GenericInteractableTrigger>(6));
        var (door, brick, proxy) = (Spawn<Door>(8, 2), Spawn<Brick>(8, -2), new GameObject("Proxy", typeof(BoxCollider)));
        (proxy.layer, proxy.transform.position) = (Layers.interactable, tiles[8].position);
        // The proxy stands on tiles[8] on the interactable layer, so using it opens the door and
        // the brick it points to.
        proxy.AddComponent<InteractableProxy>().Set("outlineRenderes", new Renderer[0]).Set("targetObject", door).Set("targetInteractables", new Interactable[] { brick });
        var (calls, shown) = (0, new HashSet<Transform>());
        // The PC and the lever each add 1 through their observables, and the lever's UnityEvent
        // adds 10. Each is used once, so the total is 12.
        pc.OnInteractedAsObservable.Merge(lever.OnInteractedAsObservable).Subscribe(_ => calls++);
        lever.OnInteract.AddListener(() => calls += 10);
        // Every frame, the parent of each active camera other than the main one is recorded. That
        // is how the cutscenes that ran are seen.
        Observable.EveryUpdate().Subscribe(_ => shown.UnionWith(Object.FindObjectsOfType<Camera>().Where(c => c != main && c.isActiveAndEnabled).Select(c => c.transform.parent)));
        foreach (var z in new[] { 2, 4, 6, 8 }) yield return Use(z);
        yield return null;
        // Cutscene cameras appeared only under the panel, the PC and the lever.
        CollectionAssert.AreEquivalent(new[] { panel.transform, pc.transform, lever.transform }, shown);
        // After its cutscene, the main camera is back on and the panel's kill collider and
        // particle emission are off.
        Assert.AreEqual((true, false, false), (main.enabled, F<Collider>(panel, "killCollider").enabled, F<ParticleSystem[]>(panel, "particles")[0].enableEmission));
        Assert.AreEqual((false, true, false), (F<GameObject>(F<ControlPanelLegacyAnimation>(panel, "otherAnim"), "disableGameObject").activeSelf, pc.triggerData.endStageTrigger.activeSelf, pc.glowGameObject.activeSelf));
        Assert.AreEqual((12, true, true, 8f), (calls, door.isOpen, brick.alreadyInteracted, player.position.z));

        // An animation event and a state machine track call Command on the animated object.
        var (host, received, track) = (new GameObject(), new List<string>(), ScriptableObject.CreateInstance<InvokeOnHostStateMachine>());
        host.AddComponent<CommandsFromAnimation>().On("FIRE").Subscribe(args => received.Add(string.Join(" ", args)));
        JsonUtility.FromJsonOverwrite("{\"invokeTracks\":[{\"normalizedTime\":0.5,\"method\":\"Command\",\"stringParam\":\"fire 3 up\"}]}", track);
        // The state is 1 s long and loops. Its events give "fire 2" at 0.2 and "reload" at 0.3,
        // and the track gives "fire 3 up" at 0.5.
        host.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Aim").State("Aim", 1f, true).AddBehaviour("Aim", track)
            .Event("Aim", 0.2f, "Command", "fire 2").Event("Aim", 0.3f, "Command", "reload");
        yield return new WaitForSeconds(1.6f); // a looping state fires its track once per entry
        // Up to 1.6 s: fire 2, reload, fire 3 up, then on the second loop fire 2 and reload. The
        // track does not run again. Only commands matching "FIRE", with any case, reach the
        // subscriber, as their remaining words joined by spaces.
        CollectionAssert.AreEqual(new[] { "2", "3 up", "2" }, received);
    }

    [UnityTest]
    public IEnumerator LevelScripts_FollowTheirTriggers()
    {
        // The interior on x-ray while the player is in the zone on tiles[1].
        var zone = new GameObject("Zone", typeof(BoxCollider)).AddComponent<EntityDetector>();
        (zone.transform.position, zone.GetComponent<BoxCollider>().isTrigger, zone.entitiesInside) = (tiles[1].position, true, new List<Entity>());
        var wall = new GameObject().AddComponent<MeshRenderer>();
        wall.sharedMaterial = new Material(Shader.Find("X-Ray"));
        // The detectors list holds a null next to the zone, and the script is expected to work
        // anyway.
        Container.Inject(wall.gameObject.AddComponent<ToggleInteriorV2>().Set("detectors", new[] { zone, null }).Set("xRayRenderers", new Renderer[] { wall }));
        // A dialog after the key, then the timeline once a dialog closes.
        var keyDialog = new GameObject().AddComponent<DialogAfterKeyCollected>();
        (keyDialog.keyCollectable, keyDialog.dialogData) = (Spawn<KeyCollectable>(2).Set("m_canJoinTile", true), ScriptableObject.CreateInstance<DialogData>());
        keyDialog.dialogData.dialogs = new[] { new LocalizedString { key = "Dialogs/pistol found" } };
        var director = new GameObject().AddComponent<PlayableDirector>();
        (director.playableAsset = ScriptableObject.CreateInstance<PlayableAsset>()).duration = 5;
        director.gameObject.AddComponent<Road8PostDialogTrigger>().playableDirector = director;
        // The lever that opens the prison gates.
        var (cutscene, zombie) = (new GameObject().AddComponent<CutscenePrision8>(), Spawn<Zombie>(7));
        (cutscene.alavancaTrigger, cutscene.zombiesToForceWalk, cutscene.roofGameObject) = (Spawn<GenericInteractableTrigger>(5), new[] { zombie }, new GameObject());
        var gates = (cutscene.topMetalGridDoorTransform, cutscene.bottomMetalGridDoorTransform) = (new GameObject().transform, new GameObject().transform);
        Container.Inject(cutscene);
        // Standing in the zone on tiles[1] sets the wall's transparency to 1.
        yield return Walk(0, 1);
        Assert.AreEqual(1f, wall.material.GetFloat("_Transparency"));
        yield return Walk(1, 5); // over the key, up to the lever
        // The player stops at 4, next to the lever on 5. Away from the zone the wall's
        // transparency is back to 0, and the lever has hidden the roof.
        Assert.AreEqual((4f, 0f, false), (player.position.z, wall.material.GetFloat("_Transparency"), cutscene.roofGameObject.activeSelf));
        Assert.IsTrue(ItemShowOffMenu.instance == null && DialogMenu.instance != null); // the dialog after the key's show
        // The lever moved the gates to x = -1 and 1 and walked the zombie from 7 to 8. The
        // timeline has not started while the key's dialog is open.
        Assert.AreEqual((-1f, 1f, 8f, 0d), (gates.Item1.position.x, gates.Item2.position.x, zombie.position.z, director.time));
        Host.Click(F<Button>(DialogMenu.instance, "nextButton").gameObject);
        yield return null;
        yield return null;
        // Two frames after the dialog closes, the timeline is playing.
        Assert.Greater(director.time, 0d);

        // Page markers: a tap on one selects its page.
        var pages = UiPrefab.Canvas<IndexManager>("Pages");
        var marks = new[] { 0, 1 }.Select(i => UiPrefab.Add<Indexer>(pages, "Page").Set("onImage", UiPrefab.Image(pages, "On"))
            .Set("offImage", UiPrefab.Image(pages, "Off")).Set("numberText", UiPrefab.Tmp(pages, "Number"))).ToArray();
        marks[1].indexNumber = 1;
        // Page 0 is selected first, so the click below has to change the selection.
        pages.SetIndex(0);
        Host.Click(marks[1].gameObject);
        // The click selects page 1: the first marker turns off and the second one's on-image is
        // shown.
        Assert.AreEqual((1, false, true), (pages.currentIndex, marks[0].isOn, F<Image>(marks[1], "onImage").enabled));
    }

    // Rules the jobs rest on.
    [UnityTest]
    public IEnumerator Exit_OnlyWhereAPlayerTurnEnds()
    {
        var exits = 0;
        Spawn<EndStageTrigger>(3).OnPlayerExitAsObservable().Subscribe(_ => exits++);
        // Walking over the exit on tile 3 without stopping there does not trigger it.
        yield return Walk(0, 5);
        yield return new WaitForSeconds(1f);
        Assert.AreEqual(0, exits);
        yield return Walk(5, 3);
        yield return new WaitForSeconds(1f);
        // Ending the walk on tile 3 triggers the exit once and moves the player on to tile 4.
        Assert.AreEqual((1, 4f), (exits, player.position.z)); // out to the exit point, a tile along the trigger
    }
}

// The exit of the example's level, with its GameManager, HUD and menus.
public class InteractableExitTests
{
    [SetUp]
    public void SetUp()
    {
        // A new player: no save, no cloud copy, no cached inventory.
        PlayerPrefs.DeleteAll();
        File.Delete(Path.Combine(Application.persistentDataPath, "CloudServices.json"));
        // The cached inventory is cleared by reflection, so the next GetInventory call builds it
        // from the emptied prefs and file.
        typeof(Dependency).GetField("inventory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Dependency.GetInventory().life = 3;
    }

    [TearDown]
    public void TearDown() => Host.Reset();

    /// <summary>
    /// Restart stays on the level with reason None, and score 0 is read for the stage. Continue and
    /// home go through the load screen, and score 2 is read.
    /// </summary>
    [TestCase("restartButton", QuitReason.None, 0)]
    [TestCase("continueButton", QuitReason.Continue, 2)]
    [TestCase("homeButton", QuitReason.Quit, 2)]
    public void Exit_CompletesTheStageAndItsReportClosesIt(string button, QuitReason reason, int storedScore)
    {
        DemoLevel.Load();
        var level = Object.FindObjectOfType<SceneContext>().Container;
        var (temp, player, completed) = (level.Resolve<TemporaryInventory>(), level.Resolve<Player>(), 0);
        (temp.gotPistol, temp.bullets) = (true, 3);
        level.Resolve<StageCompletedSignal>().Listen(() => completed++);
        // As the example plays it: a step, the zombie killed from behind, then into the exit.
        foreach (var path in new[] { new[] { 1 }, new[] { 2, 3 }, new[] { 4, 5 } })
        {
            DemoLevel.WalkPath(path.Select(z => new Vector3(1, 0, z)).ToArray());
            // The result of RunUntil is not checked here. A failed walk shows up as the report
            // never opening.
            Host.RunUntil(() => player.isMyTurn, 10f);
        }
        Assert.IsTrue(Host.RunUntil(() => StageScoreReportMenuInGame.instance != null, 10f));
        var saved = Inventory.Load();
        // The saved inventory is loaded fresh from storage, so it proves that completion wrote the
        // pistol and bullets.
        Assert.AreEqual((1, true, 3, 6f), (completed, saved.gotPistol, saved.bullets, player.position.z));
        Host.Frame();
        Host.Click(InteractableTests.F<Button>(StageScoreReportMenuInGame.instance, button).gameObject);
        Host.Frame();
        // After the click the player compares equal to null, whether the level was left or
        // reloaded.
        Assert.IsTrue(player == null); // the level was left or loaded again
        Assert.AreEqual(reason == QuitReason.None ? DemoLevel.SceneName : "load screen", SceneManager.GetActiveScene().name);
        Assert.AreEqual(reason, ProjectContext.Instance.Container.Resolve<QuitToMainMenuService>().lastQuitReason);
        Assert.AreEqual(storedScore, IntegrationTestUtil.GetAllStages().chapters[0].stages[0].GetScoreData(Dependency.GetInventory()).score);
    }
}
