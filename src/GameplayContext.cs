/*
 * Gameplay installer. It binds UI, game manager, menus, camera controller and player as single
 * components found in the hierarchy, along with the main camera and the gameplay and temporary
 * inventories, and declares the turn and movement signals.
 */
using AudioSystemV2;
using Firebase.RemoteConfig;
using SdkIntegration;
using UnityEngine;
using Zenject;

[CreateAssetMenu(menuName = "Installers/InGameInstaller")]
public class GameplayContext : ScriptableObjectInstaller<GameplayContext>
{
    public override void InstallBindings()
    {
        Container.Bind<InGameUI>()
            .FromComponentInHierarchy()
            .AsSingle();

         // The key button object is read from the resolved InGameUI on first request, so an
         // InGameUI must exist in the hierarchy.
         Container.Bind<GameObject>()
            .WithId("ui.keyButton")
            .FromMethod(context => {
                return Container.Resolve<InGameUI>().keyImage.gameObject;
            })
            .AsSingle("ui.keyButton");
        


        Container.Bind<IGameManager>()
            .To<GameManager>()
            .FromComponentInHierarchy()
            .AsSingle();

        Container.Bind<MenuManager>()
            .FromComponentInHierarchy()
            .AsSingle()
            ;

        Container.Bind<CameraController>()
            .FromComponentInHierarchy()
            .AsSingle();

        Container.Bind<Camera>()
            .FromMethod(_ => Camera.main)
            .AsSingle();
            
        Container.Bind<Player>()
            .FromComponentInHierarchy()
            .AsSingle();


        // GameplayInventory is bound under both IInventory and IDisposable; AsSingle shares one
        // instance between them, so disposal reaches the same inventory that is injected.
        Container.Bind<IInventory>()
            .To<GameplayInventory>()
            .AsSingle();

        Container.Bind<System.IDisposable>()
            .To<GameplayInventory>()
            .AsSingle();

        Container.Bind<TemporaryInventory>()
            .AsSingle();

        Container.DeclareSignal<EntityMoveSignal>();

        Container.DeclareSignal<TurnChangedSignal>();

        Container.DeclareSignal<PlayerDieSignal>();

        Container.DeclareSignal<PlayerEndTurnSignal>();
        
        Container.DeclareSignal<PlayerStopsAtEndTriggerSignal>();
    }
}
