/*
 * Runs the in-game chat panel over the server connection. It listens to client events only while
 * enabled, sends typed text as a JSON chat message tagged with the current channel, and turns
 * server chat responses into message bubbles. Every received message is kept in a set. Bubbles
 * exist only for the current channel plus channel 0 and are capped at a maximum count, with the
 * oldest removed first. Switching channel rebuilds the bubbles from the stored set, and while the
 * panel is open on Android it is lifted above the on-screen keyboard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LS2ServerLib;
using LS2Client;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

public class Chat : MonoBehaviourSingleton<Chat>
{
	/// <summary>
	/// Upper bound on live bubbles; both CreateMessage and SetChannel keep to it.
	/// </summary>
	[SerializeField] private int m_maxMessageCount = 40;

	[SerializeField] private Transform m_messagesContent;
	[SerializeField] private MessageBubble m_messagePrefab;
	[SerializeField] private InputField m_textInput;
	[SerializeField] private RectTransform m_container;
	[SerializeField] private Canvas m_canvas;
	[SerializeField] Button m_sendTextButton;
	[SerializeField] ChatMessageActions m_chatMessageActions;

	/// <summary>
	/// Live bubbles in display order, oldest first, so index 0 is the one evicted.
	/// </summary>
	List<MessageBubble> m_pool = new List<MessageBubble>();
	/// <summary>
	/// Messages from all channels. Repeats are detected by the set's equality for ChatMessage.
	/// </summary>
	HashSet<ChatMessage> m_allMessages = new HashSet<ChatMessage>();
	AudioSource m_sound;

	/// <summary>
	/// Null until SetChannel is first called. While null, incoming messages are stored but not
	/// shown, and SendText posts to channel 1.
	/// </summary>
	ChatChannelInfo m_currentChannel;
	public bool IsOpen { get; private set; }

	public Action<ChatMessage> OnNewMessages;

	void Awake()
	{
		m_sound = GetComponent<AudioSource>();
	}

	void OnEnable()
	{
		// Input and send button stay disabled until OnConnected fires.
		m_textInput.DeactivateInputField();
		m_sendTextButton.interactable = false;
		Client.OnServerMessage += OnMessage;
		Client.OnConnectedEvent += OnConnected;
		Client.OnConnectionLostEvent += OnConnectionLost;

	}

	void OnDisable()
	{
		Client.OnServerMessage -= OnMessage;
		Client.OnConnectedEvent -= OnConnected;
		Client.OnConnectionLostEvent -= OnConnectionLost;
	}

	public void Open()
	{
		// Opening is refused while the game is paused.
		if (!GameController.Instance.IsPaused())
		{
			m_container.gameObject.SetActive(true);
			ScreenFader.Instance.FadeIn();
			IsOpen = true;
		}
	}

	public void SendText()
	{
		if (string.IsNullOrEmpty(m_textInput.text))
			return;

		// Falls back to channel 1 when no channel has been selected.
		JObject parametresToSend = new JObject
		{
			{ "text", m_textInput.text },
			{ "channel", (m_currentChannel == null) ? 1 : m_currentChannel.ID }
		};

		Client.Instance.SendServerMessage(new Message(MessageType.Chat, parametresToSend.ToString()));
		m_textInput.text = "";
	}

	public void OpenChatActions(ChatMessage msg)
	{
		// Ignores messages with PlayerID 0 and the player's own messages, which are matched by
		// name.
		if (msg.PlayerID == 0 || msg.PlayerName == LoginController.GetName())
			return;
		m_chatMessageActions.SetChatMessage(msg);
		m_chatMessageActions.Open();
	}

	public void SetChannel(ChatChannelInfo c)
	{
		// Reselecting the same channel does nothing, so bubbles are not rebuilt.
		if (m_currentChannel != c)
		{
			m_currentChannel = c;

			foreach (MessageBubble mb in m_pool)
				DestroyImmediate(mb.gameObject);

			m_pool.Clear();

			// Takes the newest m_maxMessageCount matching messages by ID, then reverses them so
			// they are created oldest first. For example, with matching IDs 1 to 50 and a cap of
			// 40, bubbles for IDs 11 to 50 are created in ascending order.
			foreach (ChatMessage m in m_allMessages.OrderByDescending(p => p.ID).Where(m => m.Channel == c.ID || m.Channel == 0).Take(m_maxMessageCount).Reverse())
				CreateMessage(m);
		}
	}

	public void Close()
	{
		ScreenFader.Instance.FadeOut();
		m_container.gameObject.SetActive(false);
		m_textInput.text = "";
		IsOpen = false;
	}

	/// <summary>
	/// Moves the caret to the end one frame later. InsertIntoInputField starts this after it
	/// activates and selects the field.
	/// </summary>
	IEnumerator MoveTextEnd_NextFrame()
	{
		yield return 0; // Skip the first frame in which this is called.
		m_textInput.MoveTextEnd(false);
	}

	private void CreateMessage(ChatMessage m)
	{
		// When the pool is at the cap, the oldest bubble is destroyed before adding, so the count
		// never exceeds m_maxMessageCount.
		if (m_pool.Count >= m_maxMessageCount)
		{
			// Очищаем старые сообщения
			DestroyImmediate(m_pool[0].gameObject);
			m_pool.RemoveAt(0);
		}
		MessageBubble currentMessage = Instantiate<MessageBubble>(m_messagePrefab, m_messagesContent, false);
		m_pool.Add(currentMessage);
		currentMessage.SetMessage(m);
		// Newest bubble goes last among the content's children.
		currentMessage.transform.SetAsLastSibling();
	}

	public void InsertIntoInputField(string s)
	{
		m_textInput.text += s;
		m_textInput.ActivateInputField();
		m_textInput.Select();
		StartCoroutine(MoveTextEnd_NextFrame());
	}

	void Update()
	{
		if (IsOpen)
		{

			// While the field is focused and the panel still sits at the bottom (offset 5 or
			// less), the panel is lifted by the keyboard height in canvas units plus 30. For
			// example, a 600-pixel keyboard at scale factor 2 gives an offset of 330. Once focus
			// is lost the offset returns to 0. The 5 threshold stops each branch from repeating
			// every frame.
			if (m_textInput.isFocused && m_container.offsetMin.y <= 5f)
			{
				int value = GetKeyboardSize();
				if (value != 0)
				{
					m_container.offsetMin = new Vector2(m_container.offsetMin.x, (float)value / m_canvas.scaleFactor + 30f);
				}
			}
			else if (!m_textInput.isFocused && m_container.offsetMin.y > 5f)
			{
				m_container.offsetMin = new Vector2(m_container.offsetMin.x, 0f);
			}
		}

	}

	/// <summary>
	/// Returns the screen height minus the height of the activity view's visible display frame,
	/// which is the part covered by the keyboard. It relies on Android Java interop.
	/// </summary>
	public int GetKeyboardSize()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject CurrentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject UnityPlayer = CurrentActivity.Get<AndroidJavaObject>("mUnityPlayer"))
			using (AndroidJavaObject View = UnityPlayer.Call<AndroidJavaObject>("getView"))
			using (AndroidJavaObject Rct = new AndroidJavaObject("android.graphics.Rect"))
			{
				View.Call("getWindowVisibleDisplayFrame", Rct);

				return Screen.height - Rct.Call<int>("height");
			}
		}
	}

	#region Messages handling
	public void OnConnected()
	{
		m_sendTextButton.interactable = true;
		m_textInput.ActivateInputField();
	}

	public void OnConnectionLost()
	{
		m_sendTextButton.interactable = false;
		m_textInput.DeactivateInputField();
	}

	public void OnMessage(Message msg)
	{
		// A chat response is stored once. If a channel is selected and the message belongs to it
		// or to channel 0, it raises OnNewMessages, plays a sound when sounds are allowed, and
		// adds a bubble.
		if (msg.Type == MessageType.ChatResponse)
		{
			if (msg.HasData)
			{
				ChatMessage received = Newtonsoft.Json.JsonConvert.DeserializeObject<ChatMessage>(msg.DataAsString);
				if (!m_allMessages.Contains(received))
				{
					m_allMessages.Add(received);

					if (m_currentChannel != null && (m_currentChannel.ID == received.Channel || received.Channel == 0))
					{
						if (OnNewMessages != null)
							OnNewMessages(received);

						if (SwitchSound.AllowSounds)
							m_sound.Play();

						CreateMessage(received);
					}
				}
			}

		}
		else if (msg.Type == MessageType.RemoveChatMessage)
		{
			// The removal request carries the ID in JSON. The message leaves the store, and its
			// bubble, if live, leaves the pool and is destroyed.
			int removeID = Convert.ToInt32(JObject.Parse(msg.DataAsString)["ID"]);
			m_allMessages.RemoveWhere((x) => x.ID == removeID);
			MessageBubble mb = m_pool.FirstOrDefault(x => x.Message.ID == removeID);
			if (mb != null)
			{
				m_pool.Remove(mb);
				Destroy(mb.gameObject);
			}
		}
	}
	#endregion
}
