/*
 * Implements IAnalytics by writing each call to the Unity console instead of sending it. Each line
 * shows the method name and its arguments after a red rich-text prefix. Every method funnels into
 * internal_log, and the class keeps no state.
 */
using UnityEngine;

namespace SdkIntegration.Analytics {
    public sealed class MockFirebaseAnalyticsProxy : IAnalytics {
        // ReSharper disable once InconsistentNaming
        static void internal_log(string format, params object[] args) {
            // Values are filled into fixed patterns, e.g. LogEvent("level", "id", 3) logs
            // "LogEvent(level, id, 3)"; braces inside values are not read as placeholders.
            var formattedString = string.Format(format, args);
            // The color tag is rendered as rich text in the editor console, so only the prefix
            // appears red.
            var message = "<color=red>MockFirebaseAnalyticsProxy: </color>" + formattedString;
            Debug.Log(message);
        }

        public void SetUserId(string userId) {
            internal_log("SetUserId({0})", userId);
        }

        public void SetUserProperty(string name, string property) {
            internal_log("SetUserProperty({0}, {1})", name, property);
        }

        public void SetCurrentScreen(string screenName, string screenClass) {
            internal_log("SetCurrentScreen({0}, {1})", screenName, screenClass);
        }

        public void LogEvent(string name) {
            internal_log("LogEvent({0})", name);
        }

        public void LogEvent(string name, string parameterName, string parameterValue) {
            internal_log("LogEvent({0}, {1}, {2})", name, parameterName, parameterValue);
        }

        public void LogEvent(string name, string parameterName, double parameterValue) {
            internal_log("LogEvent({0}, {1}, {2})", name, parameterName, parameterValue);
        }

        public void LogEvent(string name, string parameterName, int parameterValue) {
            internal_log("LogEvent({0}, {1}, {2})", name, parameterName, parameterValue);
        }
    }
}
