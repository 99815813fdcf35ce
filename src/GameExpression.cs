/*
 * Value rewrites the text for System.Data's DataTable.Compute. Each dotted name becomes its
 * state's current number in parentheses, or 0 if unresolved, and C-style operators become their
 * DataTable forms. FindStates runs in the constructor and again before each evaluation. It adds
 * each newly resolvable name once to m_states and subscribes to that state's changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// An arithmetic or boolean expression over game states, e.g. "player.money>=100" or
/// "-1 * activity.gym.energy<=5". Names are player.STATE, item.ID.STATE, activity.ID.STATE and
/// job.ID.STATE; the states found are subscribed to, so OnExpressionChanged fires when one of them
/// changes. A name not found yet is looked up again on each evaluation.
/// </summary>
public class GameExpression
{
    public delegate void ExpressionChangedEvent(GameExpression e);
    public event ExpressionChangedEvent OnExpressionChanged;

    /// <summary>
    /// Only identifiers with at least one dot match, so numbers and single words are left as they
    /// are.
    /// </summary>
    private static readonly Regex NameRegex = new Regex(@"[A-Za-z_]\w*(\.[A-Za-z_]\w*)+");
    /// <summary>
    /// A single DataTable is shared by every instance and used only for Compute.
    /// </summary>
    private static readonly DataTable Calculator = new DataTable { Locale = CultureInfo.InvariantCulture };

    private readonly Dictionary<string, State> m_states = new Dictionary<string, State>();

    public GameExpression(string expression)
    {
        ExpressionString = expression;
        FindStates();
    }

    public string ExpressionString { get; private set; }

    public static implicit operator GameExpression(string expression)
    {
        // A null string converts to a null expression rather than to an expression with no text.
        return expression == null ? null : new GameExpression(expression);
    }

    public static implicit operator GameExpression(float value)
    {
        // Uses invariant culture, so 1.5f becomes "1.5" whatever the locale.
        return new GameExpression(value.ToString(CultureInfo.InvariantCulture));
    }

    public static GameExpression CreateExpression(string expression)
    {
        return new GameExpression(expression);
    }

    /// <summary>
    /// A bool for a comparison, otherwise the number.
    /// </summary>
    public object Value
    {
        get
        {
            FindStates();
            string text = NameRegex.Replace(ExpressionString, m =>
            {
                State s;
                if (m_states.TryGetValue(m.Value, out s))
                    return "(" + double.Parse(((float)s.Value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture).ToString("0.0#########", CultureInfo.InvariantCulture) + ")";
                Debug.Log(string.Format("GameExpression: {0} doesn't exist, counted as 0", m.Value));
                return "0";
            });
            // The order matters: "!=" must become "<>" before a lone "!" is turned into NOT. For
            // example, "a==1 && b!=2" becomes a=1 AND b<>2, apart from spacing.
            text = text.Replace("!=", "<>").Replace("==", "=").Replace("&&", " AND ").Replace("||", " OR ").Replace("!", " NOT ");
            try
            {
                // Returns a bool for comparisons and a number otherwise; a failure is logged and
                // yields 0f.
                return Calculator.Compute(text, null);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("GameExpression: can't evaluate {0}: {1}", ExpressionString, e.Message));
                return 0f;
            }
        }
    }

    private void FindStates()
    {
        foreach (Match m in NameRegex.Matches(ExpressionString))
        {
            // Names already resolved are skipped, so each state is subscribed at most once per
            // expression.
            if (m_states.ContainsKey(m.Value))
                continue;
            var s = FindState(m.Value.Split('.'));
            if (s == null)
                continue;
            m_states.Add(m.Value, s);
            s.OnStateChanged += OnStateChanged;
        }
    }

    private static State FindState(string[] name)
    {
        State s;
        // Player names have two parts; the others need exactly three: kind, entity id and state.
        if (name[0] == "player" && name.Length == 2)
            return Player.Instance.States.TryGetValue(name[1], out s) ? s : null;
        if (name.Length != 3)
            return null;
        Dictionary<string, Entity> entities = null;
        if (name[0] == "item")
            entities = GameData.Items;
        else if (name[0] == "activity")
            entities = GameData.Activities;
        else if (name[0] == "job")
            entities = GameData.Jobs;
        Entity e;
        // An unknown kind or id gives null, so that name is tried again at the next FindStates.
        return entities != null && entities.TryGetValue(name[1], out e) ? e.GetState(name[2]) : null;
    }

    private void OnStateChanged(State s)
    {
        if (OnExpressionChanged != null)
            OnExpressionChanged(this);
    }
}
