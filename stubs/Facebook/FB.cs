// Stand-in for the Facebook SDK (Facebook.Unity): init, login and app links answer locally with success; canvas pay
// answers every payment cancelled (unpaid).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IAppLinkResult : IResult { }
    public interface IPayResult : IResult { }

    sealed class Result : ILoginResult, IAppLinkResult, IPayResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        static FB() { Host.WorldReset += () => IsInitialized = IsLoggedIn = false; }

        /// <summary>
        /// Before Init this throws InvalidOperationException, whereas the Facebook SDK throws a
        /// NullReferenceException there, so a catch keyed on the exception type behaves
        /// differently.
        /// </summary>
        static void Require() { if (!IsInitialized) throw new InvalidOperationException("FB.Init() has not been called."); }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Require();
            // Login succeeds at once with no dialog and never gives an error or a cancel, and
            // every requested permission is reported as granted.
            IsLoggedIn = true;
            callback?.Invoke(new Result { RawResult = "{\"granted_permissions\":\"" + string.Join(",", permissions ?? new string[0]) + "\"}" });
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            Require();
            callback?.Invoke(new Result { RawResult = "{\"url\":\"\"}" });
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                Require();
                callback?.Invoke(new Result { RawResult = "{\"url\":\"\"}" });
            }
        }

        public static class Canvas
        {
            // Host-facing: every pay call as "product x quantity (action)".
            public static readonly List<string> Payments = new List<string>();

            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, FacebookDelegate<IPayResult> callback = null)
            {
                Require();
                Payments.Add(product + " x" + quantity + " (" + action + ")");
                callback?.Invoke(new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" });
            }
        }
    }
}
