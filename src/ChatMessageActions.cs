/*
 * Both button handlers read the message stored by SetChatMessage, so it must be set before either
 * is clicked. Each handler acts on that message and then hides this object. Open and Close only
 * toggle the object's active state.
 */
using LS2ServerLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu for another player's chat message: open their profile or mention them.
/// </summary>
public class ChatMessageActions : MonoBehaviour
{
    [SerializeField]
    private Button m_profileButton;
    [SerializeField]
    private Button m_mentionButton;

    private ChatMessage m_message;

    private void Awake()
    {
        m_profileButton.onClick.AddListener(() =>
        {
            PlayerInfoScreen.Instance.Show(m_message.PlayerID);
            Close();
        });
        m_mentionButton.onClick.AddListener(() =>
        {
            // The mention ends with a space, so whatever is typed next stays apart from the name.
            Chat.Instance.InsertIntoInputField("@" + m_message.PlayerName + " ");
            Close();
        });
    }

    public void SetChatMessage(ChatMessage msg)
    {
        m_message = msg;
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
