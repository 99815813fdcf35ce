/*
 * Shows the money change since the start of the current day, red for a loss and green for a gain,
 * and hides the text when the change is zero. Changes to both the money state and the day state
 * call OnStateChange, and a day change moves the baseline to the current money.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyChange : MonoBehaviour
{
    [SerializeField]
	private Color m_minusColor = Color.red;
    [SerializeField]
    private Color m_plusColor = Color.green;

    private float m_currentDay;
    private float m_previousDay;

    private Text m_text;
    private State m_moneyState;
    private State m_dayState;

    private void Awake()
    {
        m_text = GetComponent<Text>();

        m_moneyState = Player.Instance.GetPlayerState("money");
        m_moneyState.OnStateChanged += OnStateChange;

        m_dayState = Player.Instance.GetPlayerState("day");
        m_dayState.OnStateChanged += OnStateChange;

        GameController.OnGameRestart += OnRestart;
    }

    private void OnRestart()
    {
        m_previousDay = m_currentDay = 0;
    }

    /// <summary>
    /// Start runs after Awake, so both subscriptions already exist when the first baseline is
    /// taken.
    /// </summary>
    private void Start()
    {
        // init money state value
        m_previousDay = m_currentDay = m_moneyState.Value;

        UpdateValue();
    }

    private void UpdateValue()
    {
        // update day money
        m_currentDay = m_moneyState.Value;

        float val = m_currentDay - m_previousDay;

        if(val == 0)
        {
            m_text.enabled = false;
            return;
        }
        else
        {
            m_text.enabled = true;
        }

        var color = val < 0 ? m_minusColor : m_plusColor;
        if(m_text.color != color)
        {
            m_text.color = color;
        }

        string valueStr = string.Format("{0:+$#,0;-$#,0} / {1}", val, LanguageController.GetStringByID("day"));

        if(!string.Equals(valueStr, m_text.text))
        {
            m_text.text = valueStr;
        }
    }

    private void OnStateChange(State s)
    {
        // The text is refreshed before the baseline moves, so the finished day's total stays
        // shown. For example, from 1000, money of 1300 shows "+$300 / " plus the localised day
        // word; after a day change, a drop to 1200 shows "-$100".
        UpdateValue();

        // update value if day have changed
        if(s.Name == "day")
        {
            m_previousDay = m_currentDay;
        }
        
    }
}
