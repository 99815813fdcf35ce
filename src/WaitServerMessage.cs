/*
 * Waits for one server message type. The constructor subscribes to the client events, and each
 * matching message sets IsDone and replaces the stored message. A caller polls IsDone and reads
 * Message, and Dispose detaches the instance from the static client events.
 */
using System;
using LS2Client;
using LS2ServerLib;

public class WaitServerMessage : IDisposable
{
	private MessageType m_type;
	private bool m_isDone;
	private Message m_message;

	public bool IsDone { get { return m_isDone; } }
	public Message Message { get { return m_message; } }

	public WaitServerMessage(MessageType type)
	{
		m_type = type;
		Client.OnServerMessage += OnMessage;
		Client.OnConnectedEvent += OnConnected;
		Client.OnConnectionLostEvent += OnConnectionLost;
	}

	public void OnConnected()
	{
	}

	public void OnConnectionLost()
	{
	}

	public void OnMessage(Message msg)
	{
		// Later matches overwrite the earlier message.
		if (msg.Type == m_type)
		{
			m_isDone = true;
			m_message = msg;
		}
	}

	public void Dispose()
	{
		Client.OnServerMessage -= OnMessage;
		Client.OnConnectedEvent -= OnConnected;
		Client.OnConnectionLostEvent -= OnConnectionLost;
	}
}
