/*
 * Main menu installer. It binds the inventory from Dependency.GetInventory under both IInventory
 * and its concrete type, creates the Facebook login and Tenjin integration eagerly, finds the life
 * production system in the scene, and declares the hardcore mode signal.
 */
using SdkIntegration;
using SdkIntegration.Store;
using Zenject;

namespace DependencyInjection
{
    public class MainMenuContext : MonoInstaller<MainMenuContext>
    {
        public override void InstallBindings()
        {
            // AsCached keeps one result per binding, so each of these two bindings calls
            // GetInventory once.
            Container.Bind<IInventory>()
                .To<Inventory>()
                .FromMethod(_ => Dependency.GetInventory())
                .AsCached()
                ;

            Container.Bind<Inventory>()
                .FromMethod(_ => Dependency.GetInventory())
                .AsCached();

            Container.Bind<FacebookLogin>()
                .FromNew()
                .AsSingle()
                .NonLazy()
                ;
            
            Container.Bind<TenjinIntegration>()
                .FromNew()
                .AsSingle()
                .NonLazy()
                ;

            Container.Bind<LifeProductionSystem>()
                .FromComponentInHierarchy()
                .AsSingle()
                ;

            Container.DeclareSignal<HardcoreModeChangedSignal>();
        }
    }
}
