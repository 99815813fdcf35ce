/*
 * One-time share button: it opens the web share page for the platform's store link, grants one
 * gold and records the share in ObscuredPrefs. Later sessions then destroy the button in Start.
 * Until a share happens it stays hidden and appears once the player's day state goes above 15.
 */
using CodeStage.AntiCheat.ObscuredTypes;

using GameAnalyticsSDK;

using UnityEngine;
using UnityEngine.UI;


public class FacebookShareButton : MonoBehaviour
{
    private static string GooglePlayLink = "https://store.example/android/app";
    private static string AppStore = "https://store.example/ios/app";
    private State m_dayState;

    private bool m_shared;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
        m_shared = ObscuredPrefs.GetBool("facebook_shared", false);
        if (m_shared)
        {
            // The button is destroyed before subscribing to the day state, so no handler is left
            // behind.
            Destroy(gameObject);
            return;
        }

        m_dayState = Player.Instance.GetPlayerState("day");
        m_dayState.OnStateChanged += OnDayChange;
        gameObject.SetActive(false); 
    }

    private void OnDayChange(State s)
    {
        // Checked on each day change: day 16 shows the button, day 15 does not.
        if (!m_shared && ((float) m_dayState.Value > 15))
            gameObject.SetActive(true);
    }

    private void OnClick()
    {
        var url = "https://www.facebook.com/sharer/sharer.php?u=";
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            url += AppStore;
        else
            url += GooglePlayLink;
        // Gold and the stored flag are set as soon as the page opens; this path receives no share
        // result.
        Application.OpenURL(url);
        GameAnalytics.NewDesignEvent("Facebook Share");
        m_shared = true;
        var g = Player.Instance.GetPlayerState("gold");
        g.Value++;
        ObscuredPrefs.SetBool("facebook_shared", true);
        gameObject.SetActive(false);
    }
}
