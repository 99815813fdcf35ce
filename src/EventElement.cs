/*
 * Shows one event as a row with its text, a localized, upper-cased day label and a colored pair of
 * side lines.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventElement : MonoBehaviour
{

    [SerializeField]
    protected Image m_leftLine;

    [SerializeField]
    protected Image m_rightLine;

    [SerializeField]
    protected Text m_text;

    [SerializeField]
    protected Text m_dayText;

    private int m_day;

    public int Day
    {
        get
        {
            return m_day;
        }
        // Setting Day rewrites the day label at once; 12 gives the upper-cased day word, a colon
        // and 12.
        set
        {
            m_day = value;
            m_dayText.text = string.Format("{0}: {1}", LanguageController.GetStringByID("day").ToUpper(), m_day);
        }
    }

    public void SetText(string s)
    {
        if (s != m_text.text)
            m_text.text = s;
    }

    public void SetBorderColor(Color c)
    {
        m_leftLine.color = m_rightLine.color = c;
    }
}
