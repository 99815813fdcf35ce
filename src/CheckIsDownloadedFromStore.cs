/*
 * Shows a blocking content object with a screen fade when the app was installed neither from a
 * store nor run in the editor, unless the device's unique identifier is in the whitelist.
 */
using UnityEngine;

public class CheckIsDownloadedFromStore : MonoBehaviour
{
    [SerializeField]
    public GameObject m_content;

    public System.Collections.Generic.List<string> DeviceWhitelist = new System.Collections.Generic.List<string>();

    private void Start()
    {
        bool isWhitelistUser = DeviceWhitelist.Contains(SystemInfo.deviceUniqueIdentifier);
        if (Application.installMode != ApplicationInstallMode.Store && Application.installMode != ApplicationInstallMode.Editor && !isWhitelistUser)
        {
            MonoBehaviourSingleton<ScreenFader>.Instance.FadeIn();
            m_content.SetActive(true);
        }
    }

    private void Update()
    {
    }
}
