using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Logs the player in to Facebook. Every attempt, done or not, ends by firing
/// FacebookLoginChangedSignal with the login state.
/// </summary>
public class FacebookLogin
{
    static readonly string[] ReadPermissions = { "public_profile", "email" };

    readonly FacebookLoginChangedSignal loginChangedSignal;

    public FacebookLogin(FacebookLoginChangedSignal loginChangedSignal)
    {
        this.loginChangedSignal = loginChangedSignal;
    }

    public void DoLogin()
    {
        // The SDK is started on the first login, as nothing else in the game uses it before.
        if (FB.IsInitialized)
            LogIn();
        else
            FB.Init(LogIn);
    }

    void LogIn()
    {
        FB.LogInWithReadPermissions(ReadPermissions, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
                Debug.LogError(result.Error);

            loginChangedSignal.Fire(FB.IsLoggedIn);
        });
    }
}
