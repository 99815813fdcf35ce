/*
 * Treats a game expression as a yes/no condition and caches its result until the expression
 * reports a change. Check evaluates only while the change flag is set. Each change also raises
 * OnRequirementResultChanged for listeners.
 */
using System;
using UnityEngine;

public class Requirement
{
    public delegate void RequirementResultChanged(Requirement e);
    public event RequirementResultChanged OnRequirementResultChanged;
    public GameExpression GameExpressionValue { get; private set; }

    /// <summary>
    /// Starts true so the first Check evaluates the expression.
    /// </summary>
    protected bool ResultChanged = true;
    protected bool CachedResult = false;

    protected Requirement()
    {
        GameExpressionValue = null;
    }

    /// <summary>
    /// Joins the parts with no spaces, e.g. "money", "&gt;=", "50" gives "money&gt;=50".
    /// </summary>
    public Requirement(string l, string o, string r)
        : this(string.Concat(l, o, r))
    {

    }

    public Requirement(GameExpression exp)
    {
        GameExpressionValue = exp;

        if (GameExpressionValue != null)
        {
            GameExpressionValue.OnExpressionChanged += OnExpressionChanged;
        }
    }

    public virtual bool Check(int count = 1)
    {
        if (GameExpressionValue == null)
        {
            // With no expression the requirement never passes.
            return false;
        }

        if (ResultChanged)
        {
            CachedResult = Convert.ToBoolean(GameExpressionValue.Value);
            ResultChanged = false;
        }

        return CachedResult;
    }

    protected virtual void OnResultChanged()
    {
        ResultChanged = true;
        if (OnRequirementResultChanged != null)
        {
            OnRequirementResultChanged(this);
        }
    }

    private void OnExpressionChanged(GameExpression e)
    {
        OnResultChanged();
    }
}
