// Stand-in for UniRx.ObservableWWW and WWWErrorException: downloads through the WWW stand-in as observables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace UniRx
{
    public static class ObservableWWW
    {
        public static IObservable<string> Get(string url, IProgress<float> progress = null) =>
            Observable.FromCoroutine<string>((observer, cancel) => FetchText(new WWW(url), observer, progress, cancel));

        static IEnumerator FetchText(WWW www, IObserver<string> observer, IProgress<float> progress, CancellationToken cancel)
        {
            using (www)
            {
                while (!www.isDone && !cancel.IsCancellationRequested)
                {
                    // A throwing progress handler is not caught here, unlike UniRx, which sends
                    // the exception to observer.OnError.
                    progress?.Report(www.progress);
                    yield return null;
                }
                if (cancel.IsCancellationRequested) yield break;
                progress?.Report(www.progress);
                if (!string.IsNullOrEmpty(www.error)) observer.OnError(new WWWErrorException(www, www.text));
                else { observer.OnNext(www.text); observer.OnCompleted(); }
            }
        }
    }

    public class WWWErrorException : Exception
    {
        public string RawErrorMessage { get; private set; }
        public bool HasResponse { get; private set; }
        public string Text { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public Dictionary<string, string> ResponseHeaders { get; private set; }
        public WWW WWW { get; private set; }

        public WWWErrorException(WWW www, string text)
        {
            WWW = www;
            RawErrorMessage = www.error;
            Text = text;
            ResponseHeaders = new Dictionary<string, string>();
            // The error reads like "404 Not Found" when the server answered.
            var head = RawErrorMessage.Split(' ')[0];
            if (int.TryParse(head, out var code)) { HasResponse = true; StatusCode = (HttpStatusCode)code; }
        }

        public override string ToString() => string.IsNullOrEmpty(Text) ? RawErrorMessage : RawErrorMessage + " " + Text;
    }
}
