/*
 * Confirm stores both callbacks on the single instance, shows the window and calls FadeIn on the
 * fader; either button later runs its stored callback, then hides the window and calls FadeOut.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A yes/no window over the screen fader. Either answer closes it and fades the screen back in.
/// </summary>
public class ActionConfirmation : MonoBehaviourSingleton<ActionConfirmation>
{
    [SerializeField]
    private GameObject m_window;
    [SerializeField]
    private Button m_yesButton;
    [SerializeField]
    private Button m_noButton;

    private UnityAction m_onYes;
    private UnityAction m_onNo;

    private void Awake()
    {
        m_yesButton.onClick.AddListener(() => Answer(m_onYes));
        m_noButton.onClick.AddListener(() => Answer(m_onNo));
    }

    public static void Confirm(UnityAction onYes, UnityAction onNo)
    {
        // A second Confirm before an answer replaces the first pair of callbacks.
        Instance.m_onYes = onYes;
        Instance.m_onNo = onNo;
        Instance.m_window.SetActive(true);
        ScreenFader.Instance.FadeIn();
    }

    private void Answer(UnityAction action)
    {
        if (action != null)
            action();
        m_window.SetActive(false);
        ScreenFader.Instance.FadeOut();
    }
}
