// Stand-in for Zenject's ZenjectIntegrationTestFixture: a fresh world and SceneContext per test, installed around the test's own bindings.
using NUnit.Framework;
using UnityEngine;

namespace Zenject
{
    public abstract class ZenjectIntegrationTestFixture
    {
        SceneContext sceneContext;
        bool hasStartedInstall;

        protected DiContainer Container
        {
            get
            {
                if (!hasStartedInstall) throw new ZenjectException("Call PreInstall() before using the Container.");
                return sceneContext.Container;
            }
        }

        protected SceneContext SceneContext => sceneContext;

        [SetUp]
        public virtual void Setup()
        {
            Host.Reset();
            hasStartedInstall = false;
            sceneContext = null;
        }

        // Creates the SceneContext (under the ProjectContext) whose container the test then fills with bindings.
        protected void PreInstall()
        {
            hasStartedInstall = true;
            ProjectContext.Instance.EnsureIsInitialized();
            sceneContext = SceneContext.Create();
            sceneContext.Install();
        }

        // Like a scene start: injects the scene's MonoBehaviours and this fixture, builds NonLazy bindings, runs IInitializables.
        protected void PostInstall()
        {
            sceneContext.Resolve();
            Container.Inject(this);
        }

        [TearDown]
        public virtual void Teardown()
        {
            Host.Reset();
        }
    }
}
