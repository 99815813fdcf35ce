/*
 * Binds a UI Toggle to one chat channel. Setting the channel writes its upper-cased name to both
 * labels, and turning the toggle on switches the chat singleton to that channel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatChannelToggle : MonoBehaviour
{
	[SerializeField] private Text m_text;
	[SerializeField] private Text m_backgroundText;
	Toggle m_toggle;
	LS2ServerLib.ChatChannelInfo m_channel;

	public LS2ServerLib.ChatChannelInfo ToggleChannel
	{
		get { return m_channel; }
		set
		{
			m_channel = value;
			m_text.text = m_backgroundText.text = m_channel.Name.ToUpper();
		}
	}

	void Awake()
	{
		m_toggle = GetComponent<Toggle>();
		m_toggle.onValueChanged.AddListener(OnValueChnged);
	}

	public void SetToggled()
	{
		m_toggle.isOn = true;
	}

	private void OnValueChnged(bool v)
	{
		// Off transitions are ignored.
		if (v)
			MonoBehaviourSingleton<Chat>.Instance.SetChannel(m_channel);
	}
}
