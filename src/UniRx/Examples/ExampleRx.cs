/*
 * Sample scripts for UniRx, each started from its own Start or Awake. They show web requests as
 * observables with chaining, combining, progress and error handling, Update ticks from a trigger
 * component, and Unity's log callback as an event stream. They also wrap a coroutine as an
 * observable and await observables inside coroutines. Sample05 is a plain class whose static
 * GetWWW builds the observable.
 */
namespace UniRx.Examples
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx.Triggers;
    using UnityEngine;

    public class Sample01_ObservableWWW : MonoBehaviour
    {
        void Start()
        {
            // works on UnityEditor, too.

            // simple get and dispose.
            ObservableWWW.Get("http://google.co.jp/")
                .Subscribe(
                    x => Debug.Log(x.Substring(0, 100)), // onSuccess
                    ex => Debug.LogException(ex)); // onError

            // IObservable extension method, easy to use with chain operation
            var query = ObservableWWW.Get("http://google.com/")
                .SelectMany(google => ObservableWWW.Get("http://bing.com/"), (google, bing) => new { google, bing });

            // The next line disposes this subscription right after it is made, cancelling the
            // pending requests.
            var subscription = query
                .Subscribe(x => Debug.Log(x.google.Substring(0, 100) + ":" + x.bing.Substring(0, 100))); // OK, disposable.

            subscription.Dispose(); // cancel to www.

            // combinate multiple sites
            Observable.WhenAll(
                ObservableWWW.Get("http://google.com/"),
                ObservableWWW.Get("http://bing.com/"),
                ObservableWWW.Get("http://unity3d.com/"))
                .Subscribe(xs =>
                {
                    // WhenAll hands back results in the order the sources were passed, not the
                    // order they finished.
                    Debug.Log(xs[0].Substring(0, 100));
                    Debug.Log(xs[1].Substring(0, 100));
                    Debug.Log(xs[2].Substring(0, 100));
                });

            // Passing the notifier as progress makes it receive the request's download progress as
            // floats.
            var notifier = new ScheduledNotifier<float>();
            notifier.Subscribe(x => Debug.Log(x));

            ObservableWWW.Get("http://google.com/", progress: notifier)
                .Subscribe();

            // Error Handling
            ObservableWWW.Get("http://www.google.com/404")
                .CatchIgnore((WWWErrorException ex) => {
                    Debug.Log(ex.RawErrorMessage);
                    // StatusCode is read only when a response actually arrived.
                    if (ex.HasResponse)
                    {
                        Debug.Log(ex.StatusCode);
                    }
                    foreach (var item in ex.ResponseHeaders)
                    {
                        Debug.Log(item.Key + ":" + item.Value);
                    }
                })
                .Subscribe();
        }
    }

    // More useful IObservable<T> wrapping UnityEngine.Component's events


    public class Sample02_ObservableTriggers : MonoBehaviour
    {
        void Start()
        {
            // The trigger emits once per Update, and SampleFrame(30) passes one tick per 30
            // frames; the stream completes, logging "destroy", when the trigger is destroyed with
            // the cube.
            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.AddComponent<ObservableUpdateTrigger>()
                .UpdateAsObservable()
                .SampleFrame(30)
                .Subscribe(x => Debug.Log("cube"), () => Debug.Log("destroy"));

            // destroy after 3 second:)
            UnityEngine.Object.Destroy(cube, 3f);
        }
    }

    // convert Unity callback to IObservable

    public class Sample04_ConvertFromUnityCallback : MonoBehaviour
    {
        /// <summary>
        /// Bundles the three arguments of Application.logMessageReceived into one value.
        /// </summary>
        class LogCallback
        {
            public string Condition;
            public string StackTrace;
            public UnityEngine.LogType LogType;
        }

        static class LogHelper
        {
            public static IObservable<LogCallback> LogCallbackAsObservable()
            {
                // The first lambda turns an observer into a LogCallback delegate; the other two
                // attach it on subscribe and detach it on dispose.
                return Observable.FromEvent<Application.LogCallback, LogCallback>(
                    h => (condition, stackTrace, type) => h(new LogCallback { Condition = condition, StackTrace = stackTrace, LogType = type }),
                    h => Application.logMessageReceived += h,
                    h => Application.logMessageReceived -= h);
            }
        }

        void Awake()
        {
            // Each call makes its own handler. Re-logging with Debug.Log produces LogType.Log,
            // which neither filter passes, so the handlers do not feed on their own output.
            LogHelper.LogCallbackAsObservable()
                .Where(x => x.LogType == LogType.Warning)
                .Subscribe(x => Debug.Log(x));

            LogHelper.LogCallbackAsObservable()
                .Where(x => x.LogType == LogType.Error)
                .Subscribe(x => Debug.Log(x));
        }
    }

    // convert IEnumerator to IObservable

    public class Sample05_ConvertFromCoroutine
    {
        public static IObservable<string> GetWWW(string url)
        {
            // convert coroutine to IObservable
            return Observable.FromCoroutine<string>((observer, cancellationToken) => GetWWWCore(url, observer, cancellationToken));
        }

        /// <summary>
        /// Polls once per frame until the download ends or the subscription is cancelled. A
        /// cancelled run emits nothing, a failure becomes OnError, and success emits the text once
        /// and completes.
        /// </summary>
        static IEnumerator GetWWWCore(string url, IObserver<string> observer, CancellationToken cancellationToken)
        {
            var www = new WWW(url);

            while (!www.isDone && !cancellationToken.IsCancellationRequested)
            {
                yield return null;
            }

            if (cancellationToken.IsCancellationRequested) yield break;

            if (www.error != null)
            {
                observer.OnError(new Exception(www.error));
            }
            else
            {
                observer.OnNext(www.text);
                observer.OnCompleted();
            }
        }
    }

    // convert IObservable to IEnumerator and limitation.

    public class Sample06_ConvertToCoroutine : MonoBehaviour
    {
        void Start()
        {
            StartCoroutine(ComplexCoroutineTest());
        }

        /// <summary>
        /// StartAsCoroutine lets the coroutine wait for completion and passes the last value, so v
        /// is 10 after Range(1, 10) and 100 after Return(100).
        /// </summary>
        IEnumerator ComplexCoroutineTest()
        {
            yield return new WaitForSeconds(1); // Unity's Yield Instruction

            // using Observable's Coroutine with value and exeption, saftety than Coroutine.
            var v = 0;
            yield return Observable.Range(1, 10)
                .StartAsCoroutine(x => v = x);
            Debug.Log(v);

            yield return new WaitForSeconds(3);

            yield return Observable.Return(100)
                .StartAsCoroutine(x => v = x);
            Debug.Log(v);
        }

        /// <summary>
        /// ToYieldInstruction makes a coroutine wait for the observable to complete;
        /// MainThreadIgnoreTimeScale counts time regardless of Time.timeScale. The final wait
        /// checks position.y every frame and ends at the first value of 100 or more.
        /// </summary>
        IEnumerator TestNewCustomYieldInstruction()
        {
            // wait other IObservable.
            yield return Observable.Timer(TimeSpan.FromSeconds(1)).ToYieldInstruction();

            // wait using Scheduler's time
            yield return Observable.Timer(TimeSpan.FromSeconds(1), Scheduler.MainThreadIgnoreTimeScale).ToYieldInstruction();

            // manage error yourself
            var awaiter = ObservableWWW.Get("http://unity3d.com/").ToYieldInstruction(throwOnError: false);
            // With throwOnError false, a failure is kept in awaiter.Error instead of being thrown,
            // which is why HasError and HasResult are both checked.
            yield return awaiter;

            if (awaiter.HasError)
            {
                Debug.Log(awaiter.Error.ToString());
            }
            if (awaiter.HasResult)
            {
                Debug.Log(awaiter.Result);
            }

            // wait for event
            yield return this.ObserveEveryValueChanged(x => x.transform.position.y).FirstOrDefault(y => y >= 100).ToYieldInstruction();
        }
    }
}
