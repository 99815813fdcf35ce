/*
 * Keeps a text label showing the localized, upper-cased word for day and the player's "day" state
 * value, and rewrites it each time that state changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DayCounter : MonoBehaviour
{

    private Text m_text;
    private State m_dayState;
    private void Awake()
    {
        this.m_text = GetComponent<Text>();

        m_dayState = Player.Instance.GetPlayerState("day");
        // The text is written only on a change, so the label keeps its scene text until the first
        // day change.
        m_dayState.OnStateChanged += OnDayStateChange;
    }

    private void OnDayStateChange(State s)
    {
        m_text.text = string.Format("{0:0,#}: {1}", LanguageController.GetStringByID("day").ToUpper(), m_dayState.Value);
    }
}
