// Stand-in for UniRx.Triggers.ObservableTriggerTrigger: OnTriggerEnter/OnTriggerExit messages as observables.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// Only enter and exit are forwarded here; UniRx's trigger also has OnTriggerStayAsObservable.
    /// </summary>
    public class ObservableTriggerTrigger : ObservableTriggerBase
    {
        [NonSerialized] Subject<Collider> onTriggerEnter, onTriggerExit;
        void OnTriggerEnter(Collider other) => onTriggerEnter?.OnNext(other);
        void OnTriggerExit(Collider other) => onTriggerExit?.OnNext(other);
        public IObservable<Collider> OnTriggerEnterAsObservable() => onTriggerEnter ?? (onTriggerEnter = new Subject<Collider>());
        public IObservable<Collider> OnTriggerExitAsObservable() => onTriggerExit ?? (onTriggerExit = new Subject<Collider>());
        protected override void RaiseOnCompletedOnDestroy()
        {
            onTriggerEnter?.OnCompleted();
            onTriggerExit?.OnCompleted();
        }
    }

    public static partial class ObservableTriggerExtensions
    {
        public static IObservable<Collider> OnTriggerEnterAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Collider>();
            return GetOrAdd<ObservableTriggerTrigger>(component.gameObject).OnTriggerEnterAsObservable();
        }

        public static IObservable<Collider> OnTriggerExitAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Collider>();
            return GetOrAdd<ObservableTriggerTrigger>(component.gameObject).OnTriggerExitAsObservable();
        }
    }
}
