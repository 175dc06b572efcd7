// Stand-in for Zenject 5 binding syntax: Bind<T>().WithId().To<T>().FromX().AsSingle/AsCached/AsTransient().NonLazy().
using System;
using System.Collections.Generic;

namespace Zenject
{
    internal enum FromKind { New, Instance, Method, Hierarchy, NewPrefab, Resource }
    internal enum ScopeKind { Transient, Cached, Single }

    internal class BindInfo
    {
        public readonly List<Type> Contracts = new List<Type>();
        public object Id, Arg, ConcreteId, Cache;
        public Type Concrete;
        public FromKind From;
        public Func<InjectContext, object> Method;
        public ScopeKind Scope;
        public bool NonLazy, HasCache, Building, Queued;
    }

    public class NonLazyBinder
    {
        internal readonly BindInfo Info;
        internal NonLazyBinder(BindInfo info) { Info = info; }
        public void NonLazy() { Info.NonLazy = true; }
    }

    /// <summary>
    /// Only the scope methods exist on this binder here. Zenject's binder of this name also offers
    /// WithConcreteId, WithArguments, the When conditions and CopyIntoAllSubContainers, so none of
    /// those can be chained.
    /// </summary>
    public class ScopeConcreteIdArgConditionCopyNonLazyBinder : NonLazyBinder
    {
        internal ScopeConcreteIdArgConditionCopyNonLazyBinder(BindInfo info) : base(info) { }
        NonLazyBinder Scope(ScopeKind scope, object concreteId = null)
        {
            Info.Scope = scope;
            Info.ConcreteId = concreteId;
            return this;
        }
        public NonLazyBinder AsSingle(object concreteId = null) { return Scope(ScopeKind.Single, concreteId); }
        public NonLazyBinder AsCached() { return Scope(ScopeKind.Cached); }
        public NonLazyBinder AsTransient() { return Scope(ScopeKind.Transient); }
    }

    public class FromBinderGeneric<TConcrete> : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal FromBinderGeneric(BindInfo info) : base(info) { }
        ScopeConcreteIdArgConditionCopyNonLazyBinder From(FromKind kind, object arg = null)
        {
            Info.From = kind;
            Info.Arg = arg;
            return this;
        }
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNew() { return From(FromKind.New); }
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(TConcrete instance)
        {
            Info.Concrete = instance != null ? instance.GetType() : Info.Concrete;
            return From(FromKind.Instance, instance);
        }
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethod(Func<InjectContext, TConcrete> method)
        {
            Info.Method = ctx => method(ctx);
            return From(FromKind.Method, method);
        }
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInHierarchy() { return From(FromKind.Hierarchy); }
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefab(UnityEngine.Object prefab) { return From(FromKind.NewPrefab, prefab); }
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromResource(string resourcePath) { return From(FromKind.Resource, resourcePath); }
    }

    public class ConcreteBinderGeneric<TContract> : FromBinderGeneric<TContract>
    {
        internal ConcreteBinderGeneric(BindInfo info) : base(info) { }
        public FromBinderGeneric<TConcrete> To<TConcrete>() where TConcrete : TContract
        {
            Info.Concrete = typeof(TConcrete);
            return new FromBinderGeneric<TConcrete>(Info);
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : ConcreteBinderGeneric<TContract>
    {
        internal ConcreteIdBinderGeneric(BindInfo info) : base(info) { }
        public ConcreteBinderGeneric<TContract> WithId(object identifier)
        {
            Info.Id = identifier;
            return this;
        }
    }
}
