/*
 * A promo button that stays only on Android when ads are allowed, and when clicked hides itself,
 * logs an event and opens a store page.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossGameAd : MonoBehaviour {

    public Button DownloadButton;
    public string marketLink = "market://details?id=com.belsara.drivingschool";
	public void Awake()
    {
        // Destroying the object here means the listener is never attached.
        if (!AdController.Instance.AllowAD || Application.platform != RuntimePlatform.Android)
        {
            Destroy(gameObject);
            return;
        }
        DownloadButton.onClick.AddListener(OnDownloadGameClick);
    }

    private void OnDownloadGameClick()
    {
        gameObject.SetActive(false);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ad:DownloadGameClick");
        Application.OpenURL(marketLink);
    }
}
