/*
 * Keeps the Facebook SDK activated and logs session-start and session-end app events across the
 * app's lifecycle.
 */
using Facebook.Unity;

using GameAnalyticsSDK;

using UnityEngine;


public class FacebookIntegration : MonoBehaviour
{
    private void Awake()
    {
        // At startup, game_start is logged only when initialization happens here; an already
        // initialized SDK is just activated.
        if (FB.IsInitialized)
            FB.ActivateApp();
        else
            FB.Init(delegate
            {
                FB.ActivateApp();
                FB.LogAppEvent("game_start");
            });
    }

    private void OnApplicationPause(bool paused)
    {
        // Resuming logs game_start, initializing first if needed; pausing logs game_end only when
        // the SDK is initialized.
        if (!paused)
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                FB.LogAppEvent("game_start");
            }
            else
                FB.Init(delegate
                {
                    FB.ActivateApp();
                    FB.LogAppEvent("game_start");
                });
        }
        else
        {
            if (FB.IsInitialized)
                FB.LogAppEvent("game_end");
        }
    }

    void OnApplicationQuit()
    {
        // Logged on quit without checking initialization.
        FB.LogAppEvent("game_end");
    }
}
