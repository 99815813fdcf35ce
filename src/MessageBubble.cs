/*
 * Shows one chat message's sender name and text; clicking the bubble passes the message last given
 * to SetMessage to Chat.Instance.OpenChatActions.
 */
using LS2ServerLib;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class MessageBubble : MonoBehaviour
{
    [SerializeField]
    private Text m_sender;
    [SerializeField]
    private Text m_text;

    public ChatMessage Message { get; private set; }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => Chat.Instance.OpenChatActions(Message));
    }

    public void SetMessage(ChatMessage m)
    {
        Message = m;
        m_sender.text = m.PlayerName;
        m_text.text = m.Text;
    }
}
