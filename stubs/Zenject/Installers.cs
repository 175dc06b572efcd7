// Stand-in for Zenject 5 installers: MonoInstaller(<T>) and ScriptableObjectInstaller(<T>) with InstallBindings and Container.
using System;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// InstallBindings throws NotImplementedException unless overridden, and Container arrives by
    /// injection.
    /// </summary>
    public interface IInstaller
    {
        void InstallBindings();
    }

    public class MonoInstaller : MonoBehaviour, IInstaller
    {
        [Inject] protected DiContainer Container { get; set; }
        public virtual void InstallBindings() { throw new NotImplementedException(); }
    }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

    public class ScriptableObjectInstaller : ScriptableObject, IInstaller
    {
        [Inject] protected DiContainer Container { get; set; }
        public virtual void InstallBindings() { throw new NotImplementedException(); }
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived> { }
}
