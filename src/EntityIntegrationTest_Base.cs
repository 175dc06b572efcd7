/*
 * Provides a shared Zenject test fixture for entity integration tests. A one-time setup loads
 * single prefabs for the player, tiles, UI, audio and icons. Before each test, setup spawns a
 * player and a main camera into the scene, then binds services, a do-nothing game manager and the
 * game's signals between PreInstall and PostInstall. Helpers let derived tests spawn tiles through
 * the container and drive the player's non-public waypoint methods by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using Entities.Human;
using NUnit.Framework;
using SdkIntegration.Analytics;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;

public class EntityIntegrationTest_Base : ZenjectIntegrationTestFixture
{
	public Player playerPrefab;
	public Tile tilePrefab;
	public BreakableTile breakableTilePrefab;
	public InGameUI inGameUiPrefab;
	public AudioSystem.AudioManager audioManagerPrefab;
	public GameIcons iconsPrefab;

	public Player player;

	public class FakeGameManager : IGameManager
	{
		public bool isStageCompleted => false;

		#region [Class methods declarations]
		public void QuitToMainMenu()
		{
		}

		public void Restart()
		{
		}

		public bool SkipEnemiesTurn()
		{
			return false;
		}

		public void StageCompleted()
		{
		}

		public void SaveTurn()
		{
		}

		public void UndoLastTurn()
		{
		}

		public bool CanSkipTurn()
		{
			return false;
		}

		public void ContinueToMainMenu()
		{
		}
		#endregion

	}


	[OneTimeSetUp]
	public virtual void Constructor()
	{
		// Single() throws unless exactly one asset of the type is found, so a missing or
		// duplicated prefab fails setup for every test.
		inGameUiPrefab = IntegrationTestUtil.FindAssets<InGameUI>().Single();
		playerPrefab = IntegrationTestUtil.FindAssets<Player>().Single();
		audioManagerPrefab = IntegrationTestUtil.FindAssets<AudioSystem.AudioManager>().Single();
		iconsPrefab = IntegrationTestUtil.FindAssets<GameIcons>().Single();
		tilePrefab = IntegrationTestUtil.GetTilePrefab();
		breakableTilePrefab = IntegrationTestUtil.GetBreakableTilePrefab();
	}

	[SetUp]
	public virtual void Init()
	{
		// The player and camera must already be in the scene before PostInstall, because the
		// FromComponentInHierarchy bindings below find them there; the player spawns at
		// (100,100,100) and derived fixtures move it.
		player = UnityEngine.Object.Instantiate(playerPrefab, Vector3.one * 100, Quaternion.identity);

		// The MainCamera tag makes Camera.main return this object.
		GameObject gmo = new GameObject("Camera", typeof(Camera), typeof(AudioListener)) { tag = "MainCamera" };
		CameraController cameraController = gmo.AddComponent<CameraController>();

		// Every binding has to sit between PreInstall and PostInstall, since PostInstall resolves
		// the container and injects the scene.
		PreInstall();
		Container.Bind<InGameUI>().FromComponentInNewPrefab(inGameUiPrefab).AsSingle().NonLazy();
		Container.Bind<IGameManager>().To<FakeGameManager>().AsSingle();
		Container.Bind<MenuManager>().FromComponentInHierarchy().AsSingle();
		Container.Bind<CameraController>().FromInstance(cameraController).AsSingle();
		Container.Bind<Camera>().FromComponentInHierarchy().AsSingle();
		Container.Bind<Player>().FromComponentInHierarchy().AsSingle();
		Container.Bind<IInventory>().To<TutorialInventory>().AsSingle();
		Container.Bind<TemporaryInventory>().AsSingle();
		// Transient, so each injection of GameIcons instantiates a fresh copy of the prefab.
		Container.Bind<GameIcons>().FromComponentInNewPrefab(iconsPrefab).AsTransient();
		Container.Bind<AudioSystem.AudioManager>().FromComponentInNewPrefab(audioManagerPrefab).AsSingle();
		Container.Bind<IAnalytics>().To<MockFirebaseAnalyticsProxy>().AsSingle();
		Container.Bind<SignalManager>().AsSingle();
		Container.DeclareSignal<PlayerKillsSignal>();
		Container.DeclareSignal<PlayerDieSignal>();
		Container.DeclareSignal<DoubleKillSignal>();
		Container.DeclareSignal<EntityMoveSignal>();
		Container.DeclareSignal<PlayerEndTurnSignal>();
		Container.DeclareSignal<TurnChangedSignal>();
		PostInstall();
	}

	public Tile CreateTile(Vector3 pos)
	{
		// Instantiating through the container rather than Object.Instantiate lets Zenject inject
		// the tile's dependencies.
		GameObject gmo = Container.InstantiatePrefab(tilePrefab, pos, Quaternion.identity, null);
		return gmo.GetComponent<Tile>();
	}

	public BreakableTile CreateBreakableTile(Vector3 pos)
	{
		GameObject gmo = Container.InstantiatePrefab(breakableTilePrefab, pos, Quaternion.identity, null);
		return gmo.GetComponent<BreakableTile>();
	}

	public void Player_AddWaypoint(Tile tile)
	{
		// Calls the player's non-public AddWaypoint by reflection; if that method is renamed,
		// GetMethod returns null and this throws NullReferenceException.
		typeof(Player).GetMethod("AddWaypoint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(player, new object[] { tile });
	}

	public Coroutine Player_Run()
	{
		// StartAsCoroutine subscribes and runs the observable as a coroutine, so a test can yield
		// on the returned Coroutine until the waypoint actions finish.
		return Player_RunAsObservable().StartAsCoroutine();
	}
	public IObservable<UniRx.Unit> Player_RunAsObservable()
	{
		return (IObservable<UniRx.Unit>)typeof(Player).GetMethod("RunWaypointActionsObservable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(player, null);
	}
}
