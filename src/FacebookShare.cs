/*
 * Button that shares the platform's store page through the Facebook SDK share dialog and rewards
 * one gold for a completed share. It hides itself in Start, so it can be clicked only after other
 * code activates it. A failed or cancelled share shows it again for another try, while success
 * hides it.
 */
using System;

using Facebook.Unity;

using GameAnalyticsSDK;

using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Button))]
public class FacebookShare : MonoBehaviour
{
    private static string GooglePlayLink = "https://store.example/android/app";
    private static string AppStore = "https://store.example/ios/app";

    private Button m_btn;

    private string m_text = "";

    public void Start()
    {
        m_btn = GetComponent<Button>();
        m_btn.onClick.AddListener(OnClick);
        gameObject.SetActive(false);
    }

    public void SetText(string t)
    {
        m_text = t;
    }

    private void OnClick()
    {
        // iPhone builds share the iOS store link; every other platform shares the Android one.
        FB.ShareLink(new Uri(Application.platform == RuntimePlatform.IPhonePlayer ? AppStore : GooglePlayLink), "", "",
            null, ShareResult);
    }

    private void ShareResult(IShareResult result)
    {
        // A cancelled share is treated the same as an error: no gold, and the button returns.
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            Debug.LogWarning("Failed to facebook share " + result.Error);
            GameAnalytics.NewDesignEvent("social:FacebookShareFailed");
            gameObject.SetActive(true);
        }
        else
        {
            GameAnalytics.NewDesignEvent("social:FacebookShare");
            var g = Player.Instance.GetPlayerState("gold");
            g.Value++;
            gameObject.SetActive(false);
        }
    }
}
