/*
 * Named, categorized action that runs its commands once, but only when each command's own
 * requirement and each action requirement pass, then notifies OnAction subscribers. Commands and
 * requirements are kept once each; duplicates are logged and skipped.
 */
using System.Collections.Generic;

using UnityEngine;


public class GameAction
{
    public delegate void OnActionDelegate(GameAction a);

    /// <summary>
    /// Invoked only after a successful Do.
    /// </summary>
    public OnActionDelegate OnAction;
    private readonly List<Command> m_commands = new List<Command>();
    private readonly List<Requirement> m_requirements = new List<Requirement>();

    public GameAction(string id, string category)
    {
        ID = id;
        Category = category;
    }

    public List<Command> Commands
    {
        get { return m_commands; }
    }

    public List<Requirement> Requirements
    {
        get { return m_requirements; }
    }

    public string ID { get; private set; }
    public string Category { get; private set; }

    public void AddCommand(Command c)
    {
        if (!Commands.Contains(c))
            Commands.Add(c);
        else
            Debug.Log("GameAction already have this Command");
    }

    public void AddRequirement(Requirement r)
    {
        if (!Requirements.Contains(r))
            Requirements.Add(r);
        else
            Debug.Log("GameAction already have this requirement");
    }

    public bool CheckCommandsRequirements()
    {
        // Each command is checked for a single unit, matching the Execute(1) in Do.
        foreach (var com in Commands)
            if (!com.CheckRequirement(1)) return false;
        return true;
    }

    public bool CheckRequirements()
    {
        foreach (var com in Requirements)
            if (!com.Check()) return false;
        return true;
    }

    public void Do()
    {
        // Both checks finish before any command runs, so a failing check leaves every command
        // unexecuted.
        if (!CheckCommandsRequirements() || !CheckRequirements())
            return;
        foreach (var com in Commands)
        {
            com.Execute(1);
        }
        if (OnAction != null) OnAction(this);
    }
}
