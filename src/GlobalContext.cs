/*
 * Project-wide installer. It binds stages, audio, analytics, store, ads, cloud save, localization,
 * notifications, promotions, input, remote settings and sync services, plus the inventory as save
 * data, and declares the shared signals. NonLazy services are built when the container starts
 * rather than on first injection. Life production comes from a factory that resolves the inventory
 * and analytics and loads the object before returning it. Game icons use a transient factory that
 * spawns a fresh prefab at the requesting object's position.
 */
using AudioSystem;
using DynamicPromotion.Cache;
using DynamicPromotion.Service.Implementation;
using Entities.Human;
using SdkIntegration;
using SdkIntegration.Ads;
using SdkIntegration.Analytics;
using SdkIntegration.CloudSave;
using SdkIntegration.Store;
using Services;
using UnityEngine;
using Zenject;
using ApplicationSetup;
using ApplicationSetup.Stages;
using Renbevan.LocalizationTool;
using NotificationManager;

[CreateAssetMenu(fileName = "GlobalContext", menuName = "Installers/GlobalContext")]
public class GlobalContext : ScriptableObjectInstaller<GlobalContext>
{
    [SerializeField]
    private AudioSystem.AudioManager audioSystem = null;
    [SerializeField]
    private AllStages allStages = null;

    [Header("Prefabs")]
    [SerializeField]
    private GameIcons iconsPrefab = null;
    [SerializeField]
    private GameObject keyPrefab = null;

    public override void InstallBindings()
    {
        Container.Bind<AllStages>()
            .FromInstance(allStages)
            .AsSingle();

        // BindInterfacesAndSelfTo exposes the class under every interface it implements as well as
        // under its own type.
        Container.BindInterfacesAndSelfTo<BackgroundMusicSystem>()
            .AsSingle()
            .NonLazy();

        Container.BindInterfacesAndSelfTo<RateMyFuckingAppMessageFixer>()
            .AsSingle()
            .NonLazy();

        Container.BindInterfacesAndSelfTo<NotificationManager.NotificationManager>()
            .AsSingle()
            .NonLazy();

        Container.BindInterfacesAndSelfTo<CollectableProgress>()
            .AsSingle()
            .NonLazy();

        Container.Bind<CollectableMigration>()
            .AsSingle();

        Container.Bind<DailyRewardSystem>()
            .FromNew()
            .AsSingle();

        // GetLifeProduction builds this binding, and NonLazy creates and loads it when the
        // container starts.
        Container.Bind<LifeProduction>()
            .FromMethod(GetLifeProduction)
            .AsSingle()
            .NonLazy()
            ;

        // ISaveData and Inventory are separate AsCached bindings, each calling
        // Dependency.GetInventory once; they share an object only if that method returns the same
        // one.
        Container.Bind<ISaveData>()
            .To<Inventory>()
            .FromMethod(_ => Dependency.GetInventory())
            .AsCached();

        Container.Bind<Inventory>()
            .FromMethod(_ => Dependency.GetInventory())
            .AsCached()
            ;


        // The audio manager prefab is instantiated once, and its AudioManager component is the
        // bound instance.
        Container.Bind<AudioSystem.AudioManager>()
            .FromComponentInNewPrefab(audioSystem)
            .AsSingle();

        Container.Bind<ClueNotification>()
            .AsSingle()
            ;

        Container.Bind<IAnalytics>()
            .To<FirebaseAnalyticsProxy>()
            .AsSingle()
            ;

        // This is loaded from a Resources asset named BuildInfo.
        Container.Bind<BuildInfo>()
            .FromResource("BuildInfo")
            .AsSingle();

        Container.Bind<GameObject>()
            .WithId("keyPrefab")
            .FromInstance(keyPrefab)
            .AsSingle("keyPrefab");

        // Transient: every injection spawns a new icons object through CreateNewIcon.
        Container.BindInterfacesAndSelfTo<GameIcons>()
            .FromMethod(CreateNewIcon)
            .AsTransient();

        Container.Bind<SceneBuildIndexUtilService>()
            .AsSingle();

        Container.Bind<QuitToMainMenuService>()
            .AsSingle();

        Container.Bind<OpenGameCounterService>()
            .AsSingle()
            .NonLazy();

        // Reuses the existing static LocalizationService instance rather than creating a new one.
        Container.Bind<LocalizationService>()
            .FromInstance(LocalizationService.instance)
            .AsCached();

        Container.Bind<INotificationService>()
            .To<NotificationService.NotificationService>()
            .AsSingle();

        Container.Bind<DynamicPromotion.Cache.IFileCachero>()
            .To<DynamicPromotion.Cache.FileCachero>()
            .AsSingle();

        Container.BindInterfacesAndSelfTo<InputService>()
            .AsSingle()
            .NonLazy()
            ;

        Container.BindInterfacesAndSelfTo<RemoteSettings>()
            .AsSingle()
            .NonLazy()
            ;

        Container.BindInterfacesAndSelfTo<PromotionService>()
            .AsSingle();

        Container.BindInterfacesAndSelfTo<InventorySyncService>()
            .AsSingle()
            .NonLazy()
            ;

        Container.BindInterfacesAndSelfTo<CollectableProgressSyncService>()
            .AsSingle()
            .NonLazy()
            ;

        // Signals must be declared before they can be fired or subscribed; DailyRewardSystem fires
        // RewardCollectedSignal.
        Container.DeclareSignal<DoubleKillSignal>();
        Container.DeclareSignal<PlayerKillsSignal>();
        Container.DeclareSignal<StageCompletedSignal>();
        Container.DeclareSignal<RewardCollectedSignal>();
        Container.DeclareSignal<MenuStateChangedSignal>();
        Container.DeclareSignal<FacebookLoginChangedSignal>();

        Container.Bind<IStore>()
            .To<RealStore>()
            .AsSingle();

        Container.Bind<IAdsManager>()
            .To<AdsManager_Appodeal>()
            .AsSingle()
            .NonLazy();

        Container.Bind<ICloudSave>()
            .To<CloudSave>()
            .AsSingle();
    }

    private LifeProduction GetLifeProduction(InjectContext injectContext)
    {
        var inventory = Container.Resolve<Inventory>();
        var analytics = Container.Resolve<IAnalytics>();

        var mgr = new LifeProduction(inventory, analytics);

        // Load runs before the instance is handed out, so consumers never receive an unloaded
        // LifeProduction.
        mgr.Load();

        return mgr;
    }

    private GameIcons CreateNewIcon(InjectContext context)
    {
        // ObjectInstance is the object receiving the injection; if it is not a MonoBehaviour, the
        // icons spawn at the origin.
        var gameObjectSource = context.ObjectInstance as MonoBehaviour;
        var position = Vector3.zero;

        if (gameObjectSource != null)
        {
            position = gameObjectSource.transform.position;
        }

        // InstantiatePrefab also injects the new object's components, and the null parent leaves
        // it at the scene root.
        return Container.InstantiatePrefab(iconsPrefab, position, Quaternion.identity, null).GetComponent<GameIcons>();
    }
}
