// Stand-in for Firebase Analytics (Firebase.Analytics): records every call in FirebaseAnalytics.Logged and prints it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string Name;
        public readonly object Value;
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
        public override string ToString() => Name + "=" + Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    public static class FirebaseAnalytics
    {
        // Host-facing: one entry per call, e.g. "LogEvent gameplay stage_completed=2", cleared by Host.Reset.
        public static readonly List<string> Logged = new List<string>();
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();

        static FirebaseAnalytics()
        {
            Host.WorldReset += () => { Logged.Clear(); UserProperties.Clear(); };
        }

        /// <summary>
        /// Nothing leaves the process: each call is only added to Logged and printed, and names are
        /// not checked against Firebase's naming rules for events, parameters and user properties.
        /// </summary>
        static void Record(string entry)
        {
            Logged.Add(entry);
            Console.WriteLine("[FirebaseAnalytics] " + entry);
        }

        public static void LogEvent(string name) => Record("LogEvent " + name);
        public static void LogEvent(string name, string parameterName, string parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
        public static void LogEvent(string name, string parameterName, double parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
        public static void LogEvent(string name, string parameterName, int parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
        public static void LogEvent(string name, params Parameter[] parameters) => Record("LogEvent " + name + " " + string.Join(" ", parameters.Select(p => p.ToString())));

        public static void SetUserId(string userId) => Record("SetUserId " + userId);
        public static void SetUserProperty(string name, string property) { UserProperties[name] = property; Record("SetUserProperty " + name + "=" + property); }
        public static void SetCurrentScreen(string screenName, string screenClass) => Record("SetCurrentScreen " + screenName + " " + screenClass);
    }
}
