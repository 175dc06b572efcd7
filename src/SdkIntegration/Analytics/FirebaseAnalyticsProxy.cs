/*
 * Forwards each IAnalytics call unchanged to the matching static FirebaseAnalytics method, adding
 * no state, checks or buffering. The LogEvent overloads with a parameter differ only in the
 * parameter value's type (string, double or int), and that type picks the matching Firebase
 * overload.
 */
using Firebase.Analytics;

namespace SdkIntegration.Analytics {
    public sealed class FirebaseAnalyticsProxy : IAnalytics {
        public void SetUserId(string userId) {
            FirebaseAnalytics.SetUserId(userId);
        }
        
        public void SetUserProperty(string name, string property) {
            FirebaseAnalytics.SetUserProperty(name, property);
        }
        
        public void SetCurrentScreen(string screenName, string screenClass) {
            FirebaseAnalytics.SetCurrentScreen(screenName, screenClass);
        }
        
        public void LogEvent(string name) {
            FirebaseAnalytics.LogEvent(name);
        }
        
        public void LogEvent(string name, string parameterName, string parameterValue) {
            FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
        }
        
        public void LogEvent(string name, string parameterName, double parameterValue) {
            FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
        }
        
        public void LogEvent(string name, string parameterName, int parameterValue) {
            FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
        }
    }
}
