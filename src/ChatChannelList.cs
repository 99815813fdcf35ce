/*
 * Builds one toggle per chat channel that the server reports. When enabled it listens for server
 * messages and requests the channel list. Each list response adds toggles for channels that are
 * public, or for any channel if the player's privilege is 1 or higher. The first toggle created is
 * switched on, which selects that channel in the chat.
 */
using System.Collections.Generic;
using UnityEngine;
using LS2Client;
using LS2ServerLib;
using Newtonsoft.Json;

public class ChatChannelList : MonoBehaviour
{
	List<ChatChannelList> m_list = new List<ChatChannelList>();
	List<ChatChannelToggle> m_togglesList = new List<ChatChannelToggle>();

	[SerializeField] private ChatChannelToggle m_togglePrefab;
	[SerializeField] private RectTransform m_parent;

	void OnEnable()
	{
		Client.OnServerMessage += OnMessage;
		MonoBehaviourSingleton<Client>.Instance.SendServerMessage(new Message(MessageType.RequestChannelsList));
	}

	void OnDisable()
	{
		Client.OnServerMessage -= OnMessage;
	}

	private void CreateChannel(ChatChannelInfo c)
	{
		ChatChannelToggle chat = Instantiate<ChatChannelToggle>(m_togglePrefab, m_parent, false);
		chat.ToggleChannel = c;
		if (m_togglesList.Count == 0)
			chat.SetToggled();
		m_togglesList.Add(chat);
	}

	#region Messages handling
	public void OnMessage(Message msg)
	{
		if (msg.Type == MessageType.ChannelsListResponse)
		{
			List<ChatChannelInfo> channels = JsonConvert.DeserializeObject<List<ChatChannelInfo>>(msg.DataAsString);
			foreach (ChatChannelInfo c in channels)
			{
				if (c.IsPublic || LoginController.GetPrivilegies() >= 1)
				{
					// Matching by channel ID means repeated list responses never add a second
					// toggle for the same channel.
					if (m_togglesList.Find(r => r.ToggleChannel.ID == c.ID) == null)
					{
						CreateChannel(c);
					}
				}
			}
		}
	}
	#endregion
}
