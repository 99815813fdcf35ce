/*
 * Displays one game entity as a UI row: a letter-spaced name with level and count, a rich-text
 * description from localized strings, states and commands, a next-level progress bar, and sell and
 * sell-all buttons. Assigning CurrentEntity subscribes to the entity's events, and each event
 * redraws the row through UpdateElement while the row is active in the hierarchy; OnEnable redraws
 * it after it was hidden. State changes are also forwarded through OnElementStateChanged. Selling
 * runs two commands, built the first time the sell button is refreshed for the current entity: one
 * pays the sell price as money and one removes the entity.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EntityElement : MonoBehaviour
{
    /// <summary>
    /// Raised with the changed state and this element before the row redraws, even while the row is
    /// inactive.
    /// </summary>
    public delegate void ElementStateChanged(State s, EntityElement e);
    public event ElementStateChanged OnElementStateChanged;

    [SerializeField]
    protected Text m_description;

    [SerializeField]
    protected Color m_descriptionNegativeColor;

    [SerializeField]
    protected Color m_descriptionPositiveColor;

    [SerializeField]
    protected Text m_text;

    [SerializeField]
    protected ProgressBar m_progressBar;

    [SerializeField]
    protected Image m_leftLine;

    [SerializeField]
    protected Image m_rightLine;

    [SerializeField]
    protected Button m_sellAllButton;

    [SerializeField]
    protected Text m_sellAllButtonText;

    [SerializeField]
    protected Button m_sellButton;

    [SerializeField]
    protected Text m_sellButtonText;

    [SerializeField]
    protected Color m_statesColor = Color.white;

    protected Entity m_entity;
    /// <summary>
    /// Sell commands for the current entity; they stay null until SetSellButton builds them, and
    /// are reset whenever the entity is replaced.
    /// </summary>
    protected Command m_sellCommandDecrease;
    protected Command m_sellCommandGiveMoney;

    public Entity CurrentEntity
    {
        get
        {
            return m_entity;
        }

        set
        {
            // Assigning the same entity again does not subscribe twice; a previous entity's
            // handlers and sell commands are dropped.
            if (m_entity != value)
            {
                if (m_entity != null)
                {
                    m_entity.OnDailyExpressionUpdate -= OnDailyExpressionUpdate;
                    m_entity.OnStateChangedEvent -= OnStateChanged;
                }
                m_entity = value;
                // Clearing the commands makes the next SetSellButton rebuild them for the new
                // entity's ID and type.
                m_sellCommandDecrease = m_sellCommandGiveMoney = null;
                // Setting null leaves the element detached, with no subscriptions.
                if (m_entity == null)
                    return;
                
                m_entity.OnDailyExpressionUpdate += OnDailyExpressionUpdate;
                m_entity.OnStateChangedEvent += OnStateChanged;
            }
        }
    }

    private void OnEnable()
    {
        // Events that arrived while the row was inactive did not redraw it, so it is redrawn here.
        if (CurrentEntity != null)
            UpdateElement();
    }

    /// <summary>
    /// Unsubscribing stops the entity from calling back into a destroyed element.
    /// </summary>
    private void OnDestroy()
    {
        if (m_entity == null)
            return;

        m_entity.OnDailyExpressionUpdate -= OnDailyExpressionUpdate;
        m_entity.OnStateChangedEvent -= OnStateChanged;
    }

    private void OnDailyExpressionUpdate(GameExpression e)
    {
        if (this.gameObject.activeInHierarchy)
            UpdateElement();
    }

    private void OnStateChanged(State state)
    {
        if (OnElementStateChanged != null)
            OnElementStateChanged(state, this);
        
        if (this.gameObject.activeInHierarchy)
            UpdateElement();
    }

    private void Awake()
    {
        // Both buttons start hidden, and SetSellButton and SetSellAllButton decide later whether
        // to show them.
        if (m_sellButton != null)
        {
            m_sellButton.gameObject.SetActive(false);
            m_sellButton.onClick.AddListener(SellButtonClick);
        }
        if (m_sellAllButton != null)
        {
            m_sellAllButton.gameObject.SetActive(false);
            m_sellAllButton.onClick.AddListener(SellAllButtonClick);
        }

        // The description stays hidden until SetDescription receives non-empty text.
        m_description.gameObject.SetActive(false);
    }

    /// <summary>
    /// CurrentEntity must be set. Order matters: SetSellButton builds the sell commands under the
    /// same price condition that shows the sell-all button, so both click handlers find the
    /// commands set.
    /// </summary>
    public virtual void UpdateElement()
    {
        SetName(GenerateName(CurrentEntity));
        SetDescription(GenerateDescription(CurrentEntity));

        SetSellButton(CurrentEntity);
        SetSellAllButton(CurrentEntity);

        SetProgressBar(CurrentEntity);
    }

    public virtual void SetName(string s)
    {
        // Puts a space after every character of the upper-cased name, so "Car" becomes "C A R "
        // with a trailing space; the label is assigned only when this text differs.
        var updatedName = Regex.Replace(s.ToUpper(), "(.{1})", "$1 ");

        if (updatedName != m_text.text)
            m_text.text = updatedName;
    }

    public virtual void SetDescription(string s)
    {
        // An empty string hides a visible description, and an empty string on a hidden one does
        // nothing; non-empty text is assigned and shown only when the text or the visibility
        // differs.
        if (s == "" && m_description.gameObject.activeSelf)
        {
            m_description.gameObject.SetActive(false);
            return;
        }
        else if (s != "" && (m_description.text != s || !m_description.gameObject.activeSelf))
        {
            m_description.gameObject.SetActive(true);
            m_description.text = s;
        }
    }

    public virtual void SetBorderColor(Color c)
    {
        m_leftLine.color = m_rightLine.color = c;
        m_progressBar.SetColor(c);
    }

    protected virtual void SetSellButton(Entity i)
    {
        // A missing sell_price state or a negative value hides the button; zero makes it a remove
        // button, and a positive price is shown as currency.
        var priceState = i.GetState("sell_price");
        if (priceState != null && priceState.Value >= 0.0f)
        {
            if (!m_sellButton.gameObject.activeSelf)
            {
                m_sellButton.gameObject.SetActive(true);
            }

            if (priceState.Value == 0.0f)
            {
                m_sellButtonText.text = string.Format("{0}", LanguageController.GetStringByID("remove").ToUpper());
            }
            else
            {
                // The price is rounded to whole dollars with group separators, so in an English
                // culture 1500.4 shows as $1,500.
                m_sellButtonText.text = string.Format("{0}: {1:$#,0;-$#,0}", LanguageController.GetStringByID("sell").ToUpper(), priceState.Value);
            }

            // Commands are built once for the current entity, and are reused afterwards.
            if (m_sellCommandDecrease == null)
            {
                // Only the exact types Item, Activity and Job get a remove command; any other
                // runtime type leaves it null.
                if (i.GetType() == typeof(Item))
                    m_sellCommandDecrease = new ItemCommand(EntityCommandType.Remove, i.ID, "");
                else if (i.GetType() == typeof(Activity))
                    m_sellCommandDecrease = new ActivityCommand(EntityCommandType.Remove, i.ID, "");
                else if (i.GetType() == typeof(Job))
                    m_sellCommandDecrease = new JobCommand(EntityCommandType.Remove, i.ID, "");
            }
            
            if (m_sellCommandGiveMoney == null)
            {
                // The money change points at the entity's own price through the lowercased type
                // name, ID and sell_price, so an Item with ID Car refers to item.car.sell_price.
                m_sellCommandGiveMoney = new PlayerCommand(PlayerCommandType.Change, "money", i.GetType().ToString().ToLower() + "." + i.ID.ToLower() + ".sell_price", true);
            }
        }
        else
        {
            if (m_sellButton.gameObject.activeSelf)
            {
                m_sellButton.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void SetSellAllButton(Entity i)
    {
        
        var priceState = i.GetState("sell_price");
        if (priceState != null && priceState.Value >= 0.0f)
        {
            // Sell-all appears only with two or more copies, and its price is the unit price times
            // the count, e.g. 3 copies at 200 show $600.
            int entityCount = i.Count();
            if (entityCount <= 1)
            {
                if (m_sellAllButton.gameObject.activeSelf)
                {
                    m_sellAllButton.gameObject.SetActive(false);
                }
                return;
            }
            else
            {
                if (!m_sellAllButton.gameObject.activeSelf)
                {
                    m_sellAllButton.gameObject.SetActive(true);
                }

                if (priceState.Value == 0.0f)
                {
                    m_sellAllButtonText.text = string.Format("{0}", LanguageController.GetStringByID("remove_all").ToUpper());
                }
                else
                {
                    m_sellAllButtonText.text = string.Format("{0}: {1:$#,0;-$#,0}", LanguageController.GetStringByID("sell_all").ToUpper(), priceState.Value * entityCount);
                }
            }
        }
        else
        {
            if (m_sellAllButton.gameObject.activeSelf)
            {
                m_sellAllButton.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void SetProgressBar(Entity i)
    {
        if (i.CanGetExperience())
        {
            if (!m_progressBar.gameObject.activeSelf)
            {
                m_progressBar.gameObject.SetActive(true);
            }

            // Progress is the share of experience gained within the current level: with 150
            // experience, the current level at 100 and the next at 300, the bar is at (150 - 100)
            // / (300 - 100) = 0.25, while the label shows the raw totals 150 / 300.
            float currentLevelExperience = i.Experience;
            float prevLevelExperience = i.CurrentLevelExperience();
            float nextLevelExperience = i.NextLevelExperience();

            float progress = (currentLevelExperience - prevLevelExperience) / (nextLevelExperience - prevLevelExperience);
            string nextLevelName = i.GetNextLevelName();
            // Without a localized next-level name the label falls back to the localized word for
            // level and the next level number, so an entity at level 3 shows level 4.
            var nextLevelLocalized = LanguageController.GetStringByID(nextLevelName, true) == "" ? (LanguageController.GetStringByID("level", true) + " " + (i.Level() + 1)) : LanguageController.GetStringByID(nextLevelName, true);
            m_progressBar.SetText(string.Format("{0} ( {1:#,0} / {2:#,0} )", nextLevelLocalized.ToUpper(), currentLevelExperience, nextLevelExperience));
            m_progressBar.SetProgress(progress);
        }
        else
        {
            if (m_progressBar.gameObject.activeSelf)
            {
                m_progressBar.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void SellButtonClick()
    {
        // Both commands must pass for the given amount before either runs; the money is given
        // first and then the entity is removed.
        if (m_sellCommandDecrease.CheckRequirement(1) && m_sellCommandGiveMoney.CheckRequirement(1))
        {
            m_sellCommandGiveMoney.Execute(1);
            m_sellCommandDecrease.Execute(1);
        }
    }

    protected virtual void SellAllButtonClick()
    {
        // Sell all uses the count read at click time, not the count shown on the button.
        int entityCount = CurrentEntity.Count();
        if (m_sellCommandDecrease.CheckRequirement(entityCount) && m_sellCommandGiveMoney.CheckRequirement(entityCount))
        {
            m_sellCommandGiveMoney.Execute(entityCount);
            m_sellCommandDecrease.Execute(entityCount);
        }
    }

    protected virtual string GenerateName(Entity i)
    {
        string name = GetName(i);
        // Entities with levels get their level name appended before the count text, giving for
        // example Name: Level 2 (3).
        if (i.MaxLevel() > 0)
        {
            name += ": " + GetLevelName(i);
        }

        name += GenerateCountText(i);

        return name;
    }

    protected virtual string GetName(Entity i)
    {
        return LanguageController.GetStringByID(i.ID);
    }

    protected virtual string GetLevelName(Entity i)
    {
        if (i.MaxLevel() > 0)
        {
            var currentLevelId = i.GetCurrentLevelName();
            return LanguageController.GetStringByID(currentLevelId, true) == "" ? (LanguageController.GetStringByID("level", true) + " " + (i.Level())) : LanguageController.GetStringByID(currentLevelId, true);
        }
        return "";
    }

    protected virtual string GenerateCountText(Entity i)
    {
        var max = i.MaxCount();
        // A max count of -1 or 1 shows only a count above one, as " (3)"; any other max shows
        // count and max with a backslash, as " (3\5)".
        if (max == -1 || max == 1)
        {
            if (i.Count() <= 1)
                return "";
            
            return string.Format(" ({0})", i.Count());
        }
        return string.Format(" ({0}\\{1})", i.Count(), i.MaxCount());
    }

    /// <summary>
    /// Builds the description line by line: the entity text, the current-level text, visible
    /// states, visible receive commands, then visible daily commands in the positive or negative
    /// color. Empty lookups add no line.
    /// </summary>
    private string GenerateDescription(Entity i)
    {
        string result = "";

        result += LanguageController.GetStringByID(i.ID + "_desc", false, false);
        if (result != "")
        {
            result += "\n";
        }

        // The level text key has the form ID_level_N_desc, e.g. car_level_2_desc for ID car at
        // level 2.
        string levelDescriptionKey = i.ID + "_level_" + i.Level() + "_desc";
        string levelDescription = LanguageController.GetStringByID(levelDescriptionKey, false, false);
        if (levelDescription != "")
        {
            result += levelDescription + "\n";
        }

        foreach (var state in i.VisibleStates)
        {
            string stateText = "";

            string stateName, maxStateName;
            // A state with a matching _max state is shown as value over max, so fuel 30 with
            // fuel_max 50 gives ( 30 / 50 ); any other state shows its value alone.
            if (i.States.ContainsKey(state.Name + "_max"))
            {
                stateName = LanguageController.GetStringByID(state.Name, true);
                // The first letter is capitalized when there is a localized name.
                if (stateName != "")
                    stateName = char.ToUpper(stateName[0]) + stateName.Substring(1);
                stateText = string.Format("<color=#{0}>\t • {1}: ( {2:#,0} / {3:#,0} )</color>",
                    DescriptionHelpers.ColorToHex(m_statesColor),
                    stateName,
                    state.Value,
                    i.States[state.Name + "_max"].Value);
            }
            else
            {
                stateName = LanguageController.GetStringByID(state.Name, true);
                if (stateName != "")
                    stateName = char.ToUpper(stateName[0]) + stateName.Substring(1);
                stateText = string.Format("<color=#{0}>\t • {1}: {2:#,0}</color>",
                    DescriptionHelpers.ColorToHex(m_statesColor),
                    stateName,
                    state.Value);
            }

            if (stateText != "")
            {
                result += stateText + "\n";
            }
        }

        foreach (var cr in i.ReceiveCommands)
        {
            if (cr.IsVisible)
            {
                string resultLine = string.Format("\t • {0}", DescriptionHelpers.GetCommandDescription(cr, i.Count()));
                if (resultLine != "")
                {
                    result += resultLine + "\n";
                }
            }
        }

        foreach (var dc in i.DailyCommands)
        {
            var entityCommand = dc as EntityCommand;
            // Daily EntityCommands of type Set are left out of the description; every other
            // visible daily command is listed as a per-day amount.
            if (entityCommand == null || entityCommand.CommandType != EntityCommandType.Set)
            {
                if (dc.IsVisible)
                {
                    // The separator goes before each daily line, and only when the result is
                    // non-empty, so the description does not end in a newline after these lines.
                    result += result == "" ? "" : "\n";
                    result += string.Format("<color=#{0}>\t • {1} / {2}</color>",
                        DescriptionHelpers.ColorToHex(DescriptionHelpers.IsCommandPositive(dc) ? m_descriptionPositiveColor : m_descriptionNegativeColor),
                        DescriptionHelpers.GetCommandDescription(dc, i.Count()),
                        LanguageController.GetStringByID("day", true));
                }
            }
        }

        return result;
    }
}
