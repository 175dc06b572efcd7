namespace SdkIntegration.Analytics {
    /// <summary>
    /// Analytics as the game sees it; FirebaseAnalyticsProxy forwards to Firebase.
    /// </summary>
    public interface IAnalytics {
        void SetUserId(string userId);
        void SetUserProperty(string name, string property);
        void SetCurrentScreen(string screenName, string screenClass);
        void LogEvent(string name);
        void LogEvent(string name, string parameterName, string parameterValue);
        void LogEvent(string name, string parameterName, double parameterValue);
        void LogEvent(string name, string parameterName, int parameterValue);
    }
}
