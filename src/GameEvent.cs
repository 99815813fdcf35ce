/*
 * Represents a game event that may happen when Do is called: a chance roll, a cap on occurrences
 * and a set of requirements gate a list of commands. Its numeric data lives in named State
 * objects, with chance and max_count set at construction and the happened counter kept up by Do.
 * Each instance subscribes to the save system's save and load notifications on construction. It
 * stores and restores every state other than chance and max_count under a key built from its type
 * name, id and state name.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using GameAnalyticsSDK;
using UnityEngine;

public class GameEvent
{
    public delegate void GameEventDelegate(GameEvent e);
    public event GameEventDelegate OnEvent;
    public bool Great = false;
    public bool IsRandom;

    private readonly List<Command> m_commands = new List<Command>();
    private readonly List< Requirement> m_requirements = new List< Requirement>();
    private readonly Dictionary<string, State> m_states = new Dictionary<string, State>();

    public bool IsVisible{ get; private set; }

    public string ID { get; private set; }

    public Dictionary<string, State> States { get { return m_states; } }
    public List<Command> Commands { get { return m_commands; } }
    public List< Requirement> Requirements { get { return m_requirements; } }

    public bool IsHappened { get { return GetState("happened").Value > 0; } }

	
    public GameEvent(string ID, float chance = 0, int maxCount = -1, bool IsVisible = true, bool great = false, bool random = false)
	{
        InitBasicStates();
        AddState(new State("chance", chance));
        AddState(new State("max_count", maxCount));

        this.ID = ID;
        this.IsVisible = IsVisible;
        Great = great;
        IsRandom = random;

        SaveGameSystem.OnSave += OnSave;
        SaveGameSystem.OnLoad += OnLoad;
	}

    public virtual void InitBasicStates()
    {
        // Replacing writes 0 into the existing happened State instead of swapping objects, so
        // references already held to it stay valid; the loader calls this for repeated ids.
        AddState(new State("happened", 0), true);
    }

    public virtual void OnSave()
    {
        foreach (var pair in States)
        {
            if ((pair.Value.Name != "chance") && (pair.Value.Name != "max_count"))
            {
                // Keys look like "gameevent.storm.happened" for a GameEvent with id storm. chance
                // and max_count are left out because they come from the data files.
                SaveGameSystem.Instance.AddState(string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, pair.Value.Name), pair.Value);
            }
        }
    }

    public virtual void OnLoad()
    {
        foreach (var pair in States)
        {
            if ((pair.Value.Name == "chance") || (pair.Value.Name == "max_count"))
            {
                continue;
            }

            float value;
            // States missing from the loaded data keep their current value.
            if (SaveGameSystem.Instance.GetLoadedStates(string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, pair.Value.Name), out value))
            {
                pair.Value.Value = value;
            }
        }
    }

    public void AddState(State s, bool replace = false)
    {
        if (!States.ContainsKey(s.Name))
        {
            States.Add(s.Name, s);
        }
        else
        {
            if (replace)
            {
                // Only the value is copied into the existing State, so the object already stored
                // under that name stays the one callers hold.
                States[s.Name].Value = s.Value;
            }
        }
    }

    public State GetState(string name)
    {
        if (States.ContainsKey(name))
        {
            return States[name];
        }
        else
        {
            return null;
        }
    }

	public void AddCommand(Command c)
	{
	    if (!Commands.Contains(c))
	    {
            Commands.Add(c);
        }
	    else
	    {
	        Debug.Log("GameEvent already have this Command");
	    }
	}

    public void AddRequirement(Requirement r)
    {
        if (!Requirements.Contains(r))
        {
            Requirements.Add(r);
        }
        else
        {
            Debug.Log("GameEvent already have this requirement to open");
        }
    }

    public bool CheckRequirements()
    {
        foreach (var requirement in Requirements)
        {
            if (!requirement.Check())
            {
                return false;
            }
        }

        return true;
    }

	public void Do()
    {
        float chance = GetState("chance").Value;
        int maxCount = (int)GetState("max_count").Value;
        if (chance <= 0)
        {
            return;
        }
        
        // maxCount -1 means no cap; with max_count 2, once happened reaches 2 further calls return
        // here.
        if ((GetState("happened").Value >= maxCount) && (maxCount != -1))
        {
            return;
        }
	
        // The roll comes first, and requirements are checked only when it passes. Commands run
        // before happened is increased and OnEvent is raised, so listeners see the updated count.
        if ((UnityEngine.Random.Range(0.000001f, 1)) <= chance && CheckRequirements())
        {
	        foreach (var command in Commands)
	        {
		        command.Execute();
	        }

            var happenedState = GetState("happened");
            happenedState.Value = happenedState.Value + 1;
            GameAnalytics.NewDesignEvent("Event:happened:" + ID, (float)Player.Instance.Day);

            if (OnEvent != null)
            {
                OnEvent(this);
            }
            
        }
    }
}
