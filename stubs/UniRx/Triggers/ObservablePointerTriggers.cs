// Stand-in for UniRx.Triggers pointer triggers (ObservablePointerDownTrigger, ObservablePointerUpTrigger) on UI behaviours.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
    {
        [NonSerialized] Subject<PointerEventData> onPointerDown;
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => onPointerDown?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerDownAsObservable() => onPointerDown ?? (onPointerDown = new Subject<PointerEventData>());
        protected override void RaiseOnCompletedOnDestroy() => onPointerDown?.OnCompleted();
    }

    public class ObservablePointerUpTrigger : ObservableTriggerBase, IPointerUpHandler
    {
        [NonSerialized] Subject<PointerEventData> onPointerUp;
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) => onPointerUp?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerUpAsObservable() => onPointerUp ?? (onPointerUp = new Subject<PointerEventData>());
        protected override void RaiseOnCompletedOnDestroy() => onPointerUp?.OnCompleted();
    }

    public static partial class ObservableTriggerExtensions
    {
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAdd<ObservablePointerDownTrigger>(component.gameObject).OnPointerDownAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this UIBehaviour component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAdd<ObservablePointerUpTrigger>(component.gameObject).OnPointerUpAsObservable();
        }
    }
}
