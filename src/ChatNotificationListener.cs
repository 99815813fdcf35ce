/*
 * Shows a notification for a chat message that mentions the logged-in player as @name, matched
 * case-insensitively, but only while the chat panel is closed. It hooks the chat's new-message
 * callback in Awake and colours the sender name with SenderColor.
 */
using UnityEngine;
using LS2Client;

public class ChatNotificationListener : MonoBehaviour
{
	public Color SenderColor = Color.white;

	private void Awake()
	{
		MonoBehaviourSingleton<Chat>.Instance.OnNewMessages += OnNewMessages;
	}

	void OnNewMessages(LS2ServerLib.ChatMessage msg)
	{
		if (MonoBehaviourSingleton<Chat>.Instance.IsOpen)
			return;
		if (msg.Text.ToLower().Contains("@" + LoginController.GetName().ToLower()))
		{
			MonoBehaviourSingleton<NotificationCenter>.Instance.MakeCommonNotification(
				string.Format("<b><color=#{0}>{1}:</color></b> {2}", DescriptionHelpers.ColorToHex(SenderColor), msg.PlayerName, msg.Text));
		}
	}
}
