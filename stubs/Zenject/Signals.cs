// Stand-in for Zenject 5 signals: Signal<TDerived>, Signal<TDerived,TParam>, Signal<TDerived,TParam1,TParam2>, SignalManager.
using System;
using System.Collections.Generic;
using UniRx;

namespace Zenject
{
    /// <summary>
    /// Each signal is a plain object. Fire runs a copy of its Listen list and then its AsObservable
    /// subscribers, each in the order they were added. SignalManager holds nothing.
    /// </summary>
    public interface ISignal { }

    // Bound by the entity test base; the stand-in signals need nothing from it.
    public class SignalManager { }

    // Listeners and AsObservable subscribers of one signal, called in subscription order.
    internal sealed class SignalStream<T> : IObservable<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            return new Unsubscriber(() => observers.Remove(observer));
        }
        public void Next(T value)
        {
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }
        sealed class Unsubscriber : IDisposable
        {
            Action action;
            public Unsubscriber(Action action) { this.action = action; }
            public void Dispose() { action?.Invoke(); action = null; }
        }
    }

    public abstract class Signal<TDerived> : ISignal where TDerived : Signal<TDerived>
    {
        readonly List<Action> listeners = new List<Action>();
        readonly SignalStream<Unit> stream = new SignalStream<Unit>();
        public IObservable<Unit> AsObservable => stream;
        public void Listen(Action listener) { listeners.Add(listener); }
        public void Unlisten(Action listener) { listeners.Remove(listener); }
        public void Fire()
        {
            foreach (var l in listeners.ToArray()) l();
            stream.Next(Unit.Default);
        }
        public static TDerived operator +(Signal<TDerived> signal, Action listener) { signal.Listen(listener); return (TDerived)signal; }
    }

    public abstract class Signal<TDerived, TParam1> : ISignal where TDerived : Signal<TDerived, TParam1>
    {
        readonly List<Action<TParam1>> listeners = new List<Action<TParam1>>();
        readonly SignalStream<TParam1> stream = new SignalStream<TParam1>();
        public IObservable<TParam1> AsObservable => stream;
        /// <summary>
        /// Unlike Zenject's, the one- and two-parameter signals here have no Unlisten, so a
        /// listener stays for the signal's whole life.
        /// </summary>
        public void Listen(Action<TParam1> listener) { listeners.Add(listener); }
        public void Fire(TParam1 p1)
        {
            foreach (var l in listeners.ToArray()) l(p1);
            stream.Next(p1);
        }
        public static TDerived operator +(Signal<TDerived, TParam1> signal, Action<TParam1> listener) { signal.Listen(listener); return (TDerived)signal; }
    }

    public abstract class Signal<TDerived, TParam1, TParam2> : ISignal where TDerived : Signal<TDerived, TParam1, TParam2>
    {
        readonly List<Action<TParam1, TParam2>> listeners = new List<Action<TParam1, TParam2>>();
        readonly SignalStream<(TParam1 Item1, TParam2 Item2)> stream = new SignalStream<(TParam1, TParam2)>();
        public IObservable<(TParam1 Item1, TParam2 Item2)> AsObservable => stream;
        public void Listen(Action<TParam1, TParam2> listener) { listeners.Add(listener); }
        public void Fire(TParam1 p1, TParam2 p2)
        {
            foreach (var l in listeners.ToArray()) l(p1, p2);
            stream.Next((p1, p2));
        }
    }
}
