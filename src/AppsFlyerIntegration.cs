/*
 * On start, sets the AppsFlyer key and app ID, then initializes tracking with a callback object
 * name.
 */
using UnityEngine;

public class AppsFlyerIntegration : MonoBehaviour
{
	private void Start()
	{
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");     
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY","AppsFlyerTrackerCallbacks"); 
	}
}
