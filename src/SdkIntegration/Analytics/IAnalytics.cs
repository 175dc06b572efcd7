namespace SdkIntegration.Analytics {
    /// <summary>
    /// Analytics as the game sees it; FirebaseAnalyticsProxy forwards to Firebase.
    /// </summary>
    public interface IAnalytics {
        void SetUserProperty(string name, string property);
        void LogEvent(string name);
        void LogEvent(string name, string parameterName, string parameterValue);
        void LogEvent(string name, string parameterName, int parameterValue);
    }
}
