// Stand-in for UnityEngine.TestTools.LogAssert (Unity Test Framework): an error or exception logged during a [UnityTest] fails it unless ignoreFailingMessages is set.
using System.Collections.Generic;
using NUnit.Framework;

namespace UnityEngine.TestTools
{
    /// <summary>
    /// There is no Expect method here, so a test cannot declare an error message as expected; only
    /// setting ignoreFailingMessages lets it log errors without failing.
    /// </summary>
    public static class LogAssert
    {
        static readonly List<string> failingMessages = new List<string>();
        static bool hooked;

        public static bool ignoreFailingMessages { get; set; }

        internal static void BeginTest()
        {
            ignoreFailingMessages = false;
            failingMessages.Clear();
            if (hooked) return;
            hooked = true;
            Application.logMessageReceived += (condition, stackTrace, type) =>
            {
                if (!ignoreFailingMessages && (type == LogType.Error || type == LogType.Exception || type == LogType.Assert))
                    failingMessages.Add($"[{type}] {condition}");
            };
        }

        internal static void EndTest()
        {
            var messages = failingMessages.ToArray();
            failingMessages.Clear();
            if (!ignoreFailingMessages && messages.Length > 0) Assert.Fail("Unhandled log message: " + string.Join("\n", messages));
        }
    }
}
