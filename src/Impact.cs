/*
 * Models a timed effect that runs its commands once per day while days remain. AddImpact and
 * RemoveImpact lengthen or shorten the remaining days by the configured Duration, and OnDay spends
 * one. The DurationLeft setter raises events when the count starts from zero or runs out. The
 * remaining days live in a duration_left State that is written to and read from the save system
 * under a key built from the type name, id and state name.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Impact
{
    public enum ImpactType
    {
        positive,
        negative,
        none
    }

    public delegate void ImpactEvent(Impact i);
    public event ImpactEvent OnImpactDurationAdd;
    public event ImpactEvent OnImpactEnd;

    public string ID { get; private set;}
    public ImpactType Type {get ; private set;}
    public List<Command> Commands { get; private set; }
    public int Duration { get; private set; }
    public int DurationLeft 
    { 
        get
        {
            return (int)GetState("duration_left").Value;
        }

        // The events fire only when crossing zero, e.g. 0 -> 5 raises OnImpactDurationAdd and 1 ->
        // 0 raises OnImpactEnd; 3 -> 8 raises neither.
        private set
        {
            int oldValue = (int)GetState("duration_left").Value;
            if (oldValue <= 0 && value > 0)
            {
                if (OnImpactDurationAdd != null)
                {
                    OnImpactDurationAdd(this);
                }
            }

            if (oldValue > 0 && value <= 0)
            {
                if (OnImpactEnd != null)
                {
                    OnImpactEnd(this);
                }
            }

            GetState("duration_left").Value = value; 
        } 
    }
    public Dictionary<string, State> States { get { return m_states; } }
    
    private readonly Dictionary<string, State> m_states = new Dictionary<string, State>();

    public Impact(string ID, ImpactType type, int duration)
    {
        InitBasicStates();

        this.ID = ID;
        Type = type;
        Commands = new List<Command>();
        Duration = duration;
    }

    public void InitBasicStates()
    {
        State durationLeft = new State("duration_left", 0);
        // Replacing copies 0 into an existing duration_left State, so calling this again clears
        // the remaining days without swapping the State object.
        AddState(durationLeft, true);

        SaveGameSystem.OnSave += OnSave;
        SaveGameSystem.OnLoad += OnLoad;
    }

    /// <summary>
    /// With Duration 3 added once, OnDay runs the commands on three days; the third call takes
    /// DurationLeft from 1 to 0 and raises OnImpactEnd. Commands run before the decrement.
    /// </summary>
    public void OnDay()
    {
        if (DurationLeft > 0)
        {
            DoCommands();
            DurationLeft--;
        }
    }

    void DoCommands()
    {
        foreach (var command in Commands)
        {
            command.Execute();
        }
    }

    public void AddImpact()
    {
        // Adding stacks: from 0 with Duration 5 the result is 5 and OnImpactDurationAdd fires,
        // while from 2 it becomes 7 with no event.
        DurationLeft += Duration;
    }

    public void RemoveImpact()
    {
        // Removal takes off one Duration and clamps at zero; for example, 3 - 5 gives 0 and raises
        // OnImpactEnd, while 7 - 5 leaves 2.
        int durationLeft = DurationLeft - Duration;
        if (durationLeft < 0) durationLeft = 0;

        DurationLeft = durationLeft;

    }

    public void AddCommand(Command c)
    {
        if (!Commands.Contains(c))
        {
            Commands.Add(c);
        }
        else
        {
            Debug.Log("Impact already have this Command");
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
                States[s.Name].Value = s.Value;
            }
        }
    }

    public virtual void OnSave()
    {
        foreach (var pair in States)
        {
            // Keys look like "impact.poison.duration_left" for an impact with id poison.
            SaveGameSystem.Instance.AddState( string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, pair.Value.Name), pair.Value);
        }
    }

    public virtual void OnLoad()
    {
        foreach (var pair in States)
        {
            float value;
            if (SaveGameSystem.Instance.GetLoadedStates(string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, pair.Value.Name), out value))
            {
                pair.Value.Value = value;
            }
        }
    }
}
