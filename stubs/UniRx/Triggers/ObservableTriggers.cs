// Stand-in for UniRx.Triggers (core part): trigger components that turn MonoBehaviour messages into observables, and the destroy trigger behind AddTo.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// Unlike UniRx's base, this one offers no AwakeAsObservable, StartAsObservable or
    /// OnDestroyAsObservable, and its OnDestroy only completes the subclass's own subject.
    /// </summary>
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        protected void OnDestroy() => RaiseOnCompletedOnDestroy();
        protected abstract void RaiseOnCompletedOnDestroy();
    }

    public class ObservableUpdateTrigger : ObservableTriggerBase
    {
        [NonSerialized] Subject<Unit> update;
        void Update() => update?.OnNext(Unit.Default);
        public IObservable<Unit> UpdateAsObservable() => update ?? (update = new Subject<Unit>());
        protected override void RaiseOnCompletedOnDestroy() => update?.OnCompleted();
    }

    public class ObservableEnableTrigger : ObservableTriggerBase
    {
        [NonSerialized] Subject<Unit> onEnable;
        void OnEnable() => onEnable?.OnNext(Unit.Default);
        public IObservable<Unit> OnEnableAsObservable() => onEnable ?? (onEnable = new Subject<Unit>());
        protected override void RaiseOnCompletedOnDestroy() => onEnable?.OnCompleted();
    }

    /// <summary>
    /// Unlike UniRx's ObservableDestroyTrigger, this one offers no OnDestroyAsObservable, so
    /// destruction only disposes what AddDisposableOnDestroy collected.
    /// </summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        readonly List<IDisposable> disposables = new List<IDisposable>();
        bool destroyed;
        public bool IsActivated { get; private set; }
        [NonSerialized] internal bool IsMonitored;

        void Awake() => IsActivated = true;
        void OnDestroy() => ForceRaiseOnDestroy();

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (destroyed) disposable.Dispose(); else disposables.Add(disposable);
        }

        public void ForceRaiseOnDestroy()
        {
            if (destroyed) return;
            destroyed = true;
            foreach (var d in disposables.ToArray()) d.Dispose();
            disposables.Clear();
        }
    }

    public static partial class ObservableTriggerExtensions
    {
        static T GetOrAdd<T>(GameObject gameObject) where T : Component
        {
            var trigger = gameObject.GetComponent<T>();
            if (trigger == null) trigger = gameObject.AddComponent<T>();
            return trigger;
        }

        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAdd<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
        }

        public static IObservable<Unit> OnEnableAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAdd<ObservableEnableTrigger>(component.gameObject).OnEnableAsObservable();
        }
    }
}
