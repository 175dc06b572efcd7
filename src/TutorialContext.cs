/*
 * Tutorial installer that mirrors the gameplay setup, with scene components found in the hierarchy
 * as singles. The inventory is a TutorialInventory and IGameManager resolves to a
 * TutorialGameManager. The tutorial controller and end stage trigger are also bound, and each
 * icons request spawns a new prefab.
 */
using Entities.Human;
using Tutorial;
using Zenject;
using UnityEngine;
using Interactables;

public class TutorialContext : MonoInstaller<TutorialContext>
{
    [SerializeField]
    private GameIcons iconsPrefab = null;

    public override void InstallBindings()
    {
        Container.Bind<InGameUI>()
            .FromComponentInHierarchy()
            .AsSingle();

        // GameManager is bound under its own type here, separately from the IGameManager binding
        // to TutorialGameManager below.
        Container.Bind<GameManager>()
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


        Container.Bind<IInventory>()
            .To<TutorialInventory>()
            .AsSingle();

        Container.Bind<TutorialController>()
            .FromComponentInHierarchy()
            .AsSingle()
            ;

        Container.Bind<IGameManager>()
            .To<TutorialGameManager>()
            .FromComponentInHierarchy()
            .AsSingle()
            ;

        Container.Bind<EndStageTrigger>()
            .FromComponentInHierarchy()
            .AsSingle()
            ;

        // Unlike the global factory, these icons spawn at the prefab's own position, with no
        // requester position applied.
        Container.BindInterfacesAndSelfTo<GameIcons>()
            .FromComponentInNewPrefab(iconsPrefab)
            .AsTransient();

        Container.DeclareSignal<EntityMoveSignal>();

        Container.DeclareSignal<TurnChangedSignal>();

        Container.DeclareSignal<PlayerDieSignal>();

        Container.DeclareSignal<PlayerEndTurnSignal>();
        
        Container.DeclareSignal<PlayerStopsAtEndTriggerSignal>();
    }
}
