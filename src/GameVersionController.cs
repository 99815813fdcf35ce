/*
 * Blocks play on a version mismatch. When the server's client-status message reports a version
 * that differs from the application version, it disconnects, fades the screen and shows the
 * mismatch content. In the editor a mismatch is ignored.
 */
using System;
using UnityEngine;
using LS2Client;
using LS2ServerLib;
using Newtonsoft.Json.Linq;

public class GameVersionController : MonoBehaviour
{
	[SerializeField] public GameObject m_content;

	void OnEnable()
	{
		Client.OnServerMessage += OnMessage;
	}

	void OnDisable()
	{
		Client.OnServerMessage -= OnMessage;
	}

	public void Close()
	{
		ScreenFader.Instance.FadeOut();
		gameObject.SetActive(false);
	}

	public void OnMessage(Message msg)
	{
		if (msg.Type == MessageType.GetClientStatus)
		{
			string serverVersion = (string)JObject.Parse(msg.DataAsString)["version"];
			if (serverVersion != Application.version)
			{
				if (Application.isEditor)
					return;

				Client.Instance.Disconnect();
				ScreenFader.Instance.FadeIn();
				m_content.SetActive(true);
			}
		}
	}
}
