// Stand-in for UniRx's uGUI bindings (UnityUIComponentExtensions.OnClickAsObservable, ReactiveCommandExtensions.BindToButtonOnClick).
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using RxDisposable = System.Reactive.Disposables.Disposable;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => Observable.Create<Unit>(o =>
        {
            UnityAction h = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(h);
            return RxDisposable.Create(() => button.onClick.RemoveListener(h));
        });
    }

    public static class ReactiveCommandExtensions
    {
        // The button is interactable while the source's latest value is true; a click then runs onClick.
        public static IDisposable BindToButtonOnClick(this IObservable<bool> canExecuteSource, Button button, Action<Unit> onClick, bool initialValue = true)
        {
            var canExecute = initialValue;
            button.interactable = canExecute;
            var source = canExecuteSource.Subscribe(x => { canExecute = x; button.interactable = x; });
            var clicks = button.OnClickAsObservable().Subscribe(x => { if (canExecute) onClick(x); });
            return new CompositeDisposable(source, clicks);
        }
    }
}
