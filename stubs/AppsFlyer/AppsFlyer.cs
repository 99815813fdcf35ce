// Stand-in for the AppsFlyer attribution SDK, written for this build: calls are logged.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer: key set");
    }

    public static void setAppID(string appID)
    {
        Debug.Log("AppsFlyer: app id " + appID);
    }

    public static void init(string devKey, string callbackObjectName)
    {
        Debug.Log("AppsFlyer: initialized, callbacks to " + callbackObjectName);
    }
}
