/*
 * Execute runs the subclass's DoCommand only when CheckRequirement passes for that count.
 * UnExecute runs UndoCommand only when AllowUndo is set. The amount is a GameExpression, and
 * changes to it are forwarded through OnExpressionChangedEvent.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A change to the game that runs only when its requirements pass, and can be undone when allowed.
/// </summary>
public abstract class Command
{
    public event GameExpression.ExpressionChangedEvent OnExpressionChangedEvent;

    private readonly List<Requirement> m_requirements = new List<Requirement>();
    private GameExpression m_expression;

    public string State { get; set; }

    public GameExpression GameExpressionValue
    {
        get { return m_expression; }
        set
        {
            // Unsubscribing the replaced expression stops it from raising this command's event
            // afterwards.
            if (m_expression != null)
                m_expression.OnExpressionChanged -= OnExpressionChanged;
            m_expression = value;
            if (m_expression != null)
                m_expression.OnExpressionChanged += OnExpressionChanged;
        }
    }

    public float Value
    {
        // No expression counts as 0, and a boolean result converts to 1 or 0.
        get { return m_expression == null ? 0f : Convert.ToSingle(m_expression.Value); }
    }

    public bool IsVisible { get; set; } = true;
    public bool IgnoreRequirements { get; set; }
    public bool AllowUndo { get; set; }

    public void AddRequirement(Requirement r)
    {
        m_requirements.Add(r);
    }

    public bool CheckRequirement(int count = 1)
    {
        // Requirements are checked in the order they were added and stop at the first failure;
        // with none added the check passes.
        if (IgnoreRequirements)
            return true;
        foreach (var r in m_requirements)
            if (!r.Check(count))
                return false;
        return true;
    }

    public void Execute(int count = 1)
    {
        if (CheckRequirement(count))
            DoCommand(count);
    }

    public void UnExecute(int count = 1)
    {
        if (AllowUndo)
            UndoCommand(count);
    }

    protected abstract void DoCommand(int count);

    protected abstract void UndoCommand(int count);

    private void OnExpressionChanged(GameExpression e)
    {
        if (OnExpressionChangedEvent != null)
            OnExpressionChangedEvent(e);
    }
}
