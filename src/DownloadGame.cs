/*
 * Hidden at start when ads are disallowed, and its click handler hides the button, logs an
 * analytics event and opens a store page.
 */
using UnityEngine;
using UnityEngine.UI;

public class DownloadGame : MonoBehaviour {
	void Start () {
        if(!AdController.Instance.AllowAD)
        {
            gameObject.SetActive(false);
        }
	}

    public void OnButtonClick()
    {
        gameObject.SetActive(false);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ad:DownloadGameClick");
        Application.OpenURL("market://details?id=com.belsara.RoadDraw");
    }
}
