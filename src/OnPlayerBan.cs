/*
 * Handles a ban message from the server by disconnecting, fading the screen and showing the ban
 * panel with the reason from the message's JSON. It also logs the device identifier.
 */
using System;
using UnityEngine;
using LS2Client;
using LS2ServerLib;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

public class OnPlayerBan : MonoBehaviour
{
	[SerializeField] public GameObject m_content;
	[SerializeField] public Text m_text;

	void OnEnable()
	{
		Client.OnServerMessage += OnMessage;
	}

	void OnDisable()
	{
		Client.OnServerMessage -= OnMessage;
	}

	public void OnMessage(Message msg)
	{
		if (msg.Type == MessageType.BanPlayer)
		{
			Client.Instance.Disconnect();
			ScreenFader.Instance.FadeIn();
			m_content.SetActive(true);
			m_text.text = "You are banned\n" + JObject.Parse(msg.DataAsString)["Reason"];
			Debug.Log(SystemInfo.deviceUniqueIdentifier);
		}
	}
}
