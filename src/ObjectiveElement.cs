/*
 * UI row for one Objective. Assigning CurrentObjective moves the OnOpenChanged and
 * OnAchieveChanged subscriptions to the new objective, fills in the spaced-out name and the
 * coloured description, and shows the achieved stamp if the objective is already achieved. Open
 * changes show or hide the row and raise an "objective_open" notification. Achievement dims the
 * row to alpha 0.4, shows the stamp, and raises a great "objective_achieved" notification for
 * visible objectives.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveElement : MonoBehaviour
{
    [SerializeField]
    protected Image m_leftLine;
    [SerializeField]
    protected Image m_rightLine;
    [SerializeField]
    protected Text m_text;
    [SerializeField]
    protected Text m_description;
    [SerializeField]
    protected Text m_achieveText;
    [SerializeField]
    protected CanvasGroup m_achieveCanvasGroup;
    [SerializeField]
    protected Color m_descriptionNegativeColor;
    [SerializeField]
    protected Color m_descriptionPositiveColor;

    private Objective m_currentObjective;

    public Objective CurrentObjective
    {
        get { return m_currentObjective; }
        set
        {
            // Assigning the same objective again does nothing, so its handlers are not subscribed
            // a second time.
            if(m_currentObjective != value)
            {
                if (m_currentObjective != null)
                {
                    m_currentObjective.OnOpenChanged -= OnOpen;
                    m_currentObjective.OnAchieveChanged -= OnAchieveChanged;
                }
                m_currentObjective = value;
                InitObjective();
            }
        }
    }


    private void InitObjective()
    {
        // set base info
        CurrentObjective.OnOpenChanged += OnOpen;
        CurrentObjective.OnAchieveChanged += OnAchieveChanged;

        SetName(GenerateName(m_currentObjective));
        SetDescription(GenerateDescription(m_currentObjective));
        // The stamp is hidden first so a row does not keep the previous objective's achieved
        // state; SetAchieve shows it again when it applies.
        m_achieveText.gameObject.SetActive(false);

        if (CurrentObjective.Achieved)
        {
            SetAchieve();
        }
    }

    private void OnOpen(Objective o)
    {
        
        // A closed objective hides the whole row, including the stamp, even when it is achieved.
        if(o.Open == false)
        {
            gameObject.SetActive(false);
            m_achieveText.gameObject.SetActive(false);
            return;
        }


        // A hidden row reappears, with an "objective_open" notification, only when the objective
        // is visible and HaveOpenRequirements returns true.
        if(!gameObject.activeSelf)
        {
            if (o.Open || o.Achieved)
            {
                if (o.IsVisible)
                {
                    if (o.IsVisible && o.HaveOpenRequirements())
                    {
                        gameObject.SetActive(true);
                        MonoBehaviourSingleton<NotificationCenter>.Instance.MakeEventNotification("objective_open", o.ID);
                    }
                }
            }
        }
        else
        {
            if(gameObject.activeSelf && !o.Open && !o.Achieved)
            {
                gameObject.SetActive(false);
            }
        }

        
        // Full opacity is restored for unachieved objectives, undoing the 0.4 dimming that
        // SetAchieve applies.
        if(!o.Achieved)
        {
            if(m_achieveCanvasGroup.alpha != 1)
            {
                m_achieveCanvasGroup.alpha = 1;
            }
        }
    }

    private void OnAchieveChanged(Objective o)
    {
        if (!o.Achieved)
        {
            m_achieveText.gameObject.SetActive(false);
            return;
        }
        SetAchieve();
        if (o.IsVisible)
        {
            MonoBehaviourSingleton<NotificationCenter>.Instance.MakeEventNotification("objective_achieved", o.ID, true);
        }
    }

    public virtual void SetName(string s)
    {
        // Every character is followed by a space, so "goal" becomes "G O A L " with a trailing
        // space.
        m_text.text = Regex.Replace(s.ToUpper(), "(.{1})", "$1 ");
    }

    public virtual void SetDescription(string s)
    {
        // An empty string hides the description. Non-empty text is set and shown when it differs
        // from the current text or the description is hidden.
        if (s == "" && m_description.gameObject.activeSelf)
        {
            m_description.gameObject.SetActive(false);
            return;
        }
        if (s != "" && (m_description.text != s || !m_description.gameObject.activeSelf))
        {
            m_description.gameObject.SetActive(true);
            m_description.text = s;
        }
    }

    public virtual void SetBorderColor(Color c)
    {
        m_leftLine.color = m_rightLine.color = c;
        Color c1 = c;
        // The achieved stamp takes the border colour at 10% opacity.
        c1.a = 0.1f;
        m_achieveText.color = c1;
    }

    protected virtual string GenerateName(Objective i)
    {
        return LanguageController.GetStringByID(i.ID);
    }

    private void SetAchieve()
    {
        // Nothing happens for an unachieved or hidden objective; otherwise the row and the stamp
        // are forced visible.
        if(CurrentObjective.Achieved && CurrentObjective.IsVisible)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            if (!m_achieveText.gameObject.activeSelf)
            {
                m_achieveText.gameObject.SetActive(true);
            }

            if (m_achieveCanvasGroup.alpha != 0.4f)
            {
                m_achieveCanvasGroup.alpha = 0.4f;
            }
        }
    }

    private string GenerateDescription(Objective i)
    {
        string descStr = "";

        // Check for name_desc
        descStr += LanguageController.GetStringByID(i.ID + "_desc", false);

        // With a description and two commands, the result is the description, a blank line, then
        // one bullet line per command. The blank line comes from the newline added here plus the
        // one the loop adds before the first command.
        if (descStr != "")
        {
            descStr += "\n";
        }

        foreach (var com in i.Commands)
        {
            descStr += descStr == "" ? "" : "\n";
            // Each command line is wrapped in a rich-text color tag. Its hex value is the positive
            // or negative colour, chosen by DescriptionHelpers.IsCommandPositive.
            descStr += string.Format(
                "<color=#{0}>\t • {1}</color>", DescriptionHelpers.ColorToHex(DescriptionHelpers.IsCommandPositive(com) ? m_descriptionPositiveColor : m_descriptionNegativeColor),
                DescriptionHelpers.GetCommandDescription(com));
        }

        return descStr;
    }
}
