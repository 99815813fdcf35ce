/*
 * Models a game object that has a count, a level, experience and named numeric states, and drives
 * commands from them. States live in a dictionary keyed by name, and each added state reports its
 * changes to OnStateChanged. That handler feeds experience changes into UpdateExperience and
 * forwards changes through OnStateChangedEvent, but while count is 0 it passes on only changes to
 * count itself. Per-level LevelData supplies the receive and daily command lists that SetLevel
 * swaps in, so level 1 data must be registered through AddLevelData before any level can be set.
 * Saving and loading run from the static SaveGameSystem events subscribed at construction.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Entity
{
    #region Delegates and Events

    /// <summary>
    /// Not raised while count is 0.
    /// </summary>
    public event GameExpression.ExpressionChangedEvent OnDailyExpressionUpdate;
    public event State.StateChangedEvent OnStateChangedEvent;

    #endregion

    /// <summary>
    /// Per-level configuration: commands run per unit gained, commands run daily, commands run when
    /// leaving this level upward, and requirements that gate the next level.
    /// </summary>
    public class LevelData
    {
        /// <summary>
        /// Each Add method skips an item its list already contains (by Contains equality) and only
        /// logs it.
        /// </summary>
        public void AddReceiveCommand(Command c)
        {
            if (!receiveCommands.Contains(c))
                receiveCommands.Add(c);
            else
                Debug.Log("LevelData already have this Command");
        }

        public void AddDailyCommand(Command c)
        {
            if (!dailyCommands.Contains(c))
                dailyCommands.Add(c);
            else
                Debug.Log("LevelData already have this Command");
        }

        public void AddLevelUpCommand(Command c)
        {
            if (!onLevelUpCommands.Contains(c))
                onLevelUpCommands.Add(c);
            else
                Debug.Log("LevelData already have this Command");
        }

        public void AddLevelUpRequirement(Requirement r)
        {
            if (!levelUpRequirements.Contains(r))
                levelUpRequirements.Add(r);
            else
                Debug.Log("LevelData already have this requirement");
        }

        public List<Command> dailyCommands = new List<Command>();
        public List<Command> receiveCommands = new List<Command>();
        public List<Command> onLevelUpCommands = new List<Command>();
        public List<Requirement> levelUpRequirements = new List<Requirement>();

        public string name = "";
        /// <summary>
        /// Experience needed to reach this level; -1 means the level cannot be reached through
        /// experience, which CanGetExperience checks.
        /// </summary>
        public float requireExperience = -1;
    }

    #region Fields

    public string ID { get; private set; }
    public bool IsVisible { get; private set; }

    private readonly List<Command> m_dailyCommands = new List<Command>();
    /// <summary>
    /// Level number to data; AddLevelData assigns keys 1, 2, 3… in order unless a key is given.
    /// </summary>
    private readonly Dictionary<int, LevelData> m_levelsData = new Dictionary<int, LevelData>();

    /// <summary>
    /// Commands of the current level that run once per unit gained or lost; SetLevel replaces the
    /// whole list.
    /// </summary>
    private readonly List<Command> m_receiveCommands = new List<Command>();
    private readonly Dictionary<string, State> m_states = new Dictionary<string, State>();
    /// <summary>
    /// Only states added with visible set to true, in the order they were added.
    /// </summary>
    private List<State> m_visibleStates = new List<State>();

    #endregion

    /// <summary>
    /// A maxCount of -1 means IncreaseCount never refuses.
    /// </summary>
    public Entity(string id, int maxCount = -1, int maxLevel = 1, bool isVisible = true)
    {
        ID = id;
        IsVisible = isVisible;
        AddState(new State("max_count", maxCount), true);

        AddState(new State("max_level", maxLevel), true);
        InitBasicStates();

        SaveGameSystem.OnSave += OnSave;
        SaveGameSystem.OnLoad += OnLoad;
    }

    #region Data Saving

    /// <summary>
    /// Passing replace means a repeat call resets count, level and experience to 0 on the existing
    /// State objects.
    /// </summary>
    public virtual void InitBasicStates()
    {
        AddState(new State("count", 0), true);
        AddState(new State("level", 0), true);
        AddState(new State("experience", 0), true);
        // SetLevel acts only once level 1 data exists, so an entity without level data keeps level
        // 0.
        if (MaxLevel() > 0 && Level() != 1)
            SetLevel(1);
    }

    public virtual void OnSave()
    {
        foreach (var state in States)
        {
            // Limits and the starting sell price are configuration, not progress, so they are
            // neither saved nor loaded.
            if (state.Value.Name == "max_count" || state.Value.Name == "max_level" ||
                state.Value.Name == "start_sell_price")
                continue;
            // Key example: a global-namespace type Farm with ID "f1" and state "count" gives
            // "farm.f1.count".
            SaveGameSystem.Instance.AddState(
                string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, state.Value.Name), state.Value);
        }
    }

    public virtual void OnLoad()
    {
        foreach (var state in States)
        {
            float val;
            if (state.Value.Name == "max_count" || state.Value.Name == "max_level" ||
                state.Value.Name == "start_sell_price")
                continue;
            // Only states present in the loaded data are overwritten; the others keep their
            // current values.
            if (SaveGameSystem.Instance.GetLoadedStates(
                string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, state.Value.Name), out val))
            {
                state.Value.Value = val;
                if (state.Value.Name == "level")
                {
                    // A saved level above max_level is clamped, e.g. saved 7 with max 5 loads as
                    // 5. SetLevel then swaps in that level's commands without executing or undoing
                    // any.
                    if (val > (float) GetState("max_level").Value)
                        state.Value.Value = GetState("max_level").Value;
                    SetLevel((int) (float) state.Value.Value, false);
                }
            }
        }
    }

    #endregion

    #region Command and States

    public List<Command> ReceiveCommands
    {
        get { return m_receiveCommands; }
    }

    public List<Command> DailyCommands
    {
        get { return m_dailyCommands; }
    }

    public Dictionary<string, State> States
    {
        get { return m_states; }
    }

    public List<State> VisibleStates
    {
        get { return m_visibleStates; }
    }

    public Dictionary<int, LevelData> Levels
    {
        get { return m_levelsData; }
    }

    /// <summary>
    /// A negative count is repaired to 0 and nothing runs, and a count of 0 runs nothing. Otherwise
    /// each daily command runs scaled by count, but only if all of them pass their requirements, so
    /// one failing command blocks them all.
    /// </summary>
    public virtual void DoDailyCommands()
    {
        var c = Count();
        if (c < 0)
        {
            States["count"].Value = 0f;
            return;
        }
        if (c == 0)
            return;
        if (CheckDailyCommandsRequirements())
            for (var i = 0; i < DailyCommands.Count; i++)
                DailyCommands[i].Execute(c);
    }

    /// <summary>
    /// The subscription made here is paired with the one removed in RemoveAllDailyCommands; adding
    /// straight to DailyCommands would skip expression forwarding.
    /// </summary>
    public void AddDailyCommand(Command c)
    {
        if (!DailyCommands.Contains(c))
        {
            DailyCommands.Add(c);
            c.OnExpressionChangedEvent += OnDailyCommandExpressionChanged;
        }
        else
            Debug.Log("Entity already have this Command");
    }

    public void RemoveAllDailyCommands()
    {
        foreach (var com in DailyCommands)
            com.OnExpressionChangedEvent -= OnDailyCommandExpressionChanged;
        DailyCommands.Clear();
    }

    /// <summary>
    /// An empty list passes.
    /// </summary>
    public bool CheckDailyCommandsRequirements()
    {
        var c = Count();
        foreach (var com in DailyCommands)
            if (!com.CheckRequirement(c)) return false;
        return true;
    }

    /// <summary>
    /// Applies one unit's effect; IncreaseCount calls it once per unit gained and
    /// UndoReceiveCommands reverses one unit.
    /// </summary>
    public void DoReceiveCommands()
    {
        foreach (var com in ReceiveCommands)
        {
            com.Execute(1);
        }
    }

    public void UndoReceiveCommands()
    {
        foreach (var com in ReceiveCommands)
            com.UnExecute(1);
    }

    public void AddReceiveCommand(Command c)
    {
        if (!ReceiveCommands.Contains(c))
            ReceiveCommands.Add(c);
        else
            Debug.Log("Entity already have this Command");
    }

    /// <summary>
    /// For an existing name, replace copies the value into the existing State object, which keeps
    /// its subscription and visibility; without replace the call is ignored and the passed State is
    /// never subscribed.
    /// </summary>
    public void AddState(State s, bool replace = false, bool visible = false)
    {
        if (!States.ContainsKey(s.Name))
        {
            // start_sell_price records the first sell_price so SetLevel(1) can restore it. It is
            // created only when sell_price itself is new.
            if (s.Name == "sell_price")
                AddState(new State("start_sell_price", (float) s.Value));

            States.Add(s.Name, s);
            if (visible && !VisibleStates.Contains(s))
                VisibleStates.Add(s);
            s.OnStateChanged += OnStateChanged;
        }
        else if (replace)
            States[s.Name].Value = s.Value;
    }

    /// <summary>
    /// Returns null for unknown names, whereas Count and the other accessors index States directly
    /// and throw KeyNotFoundException.
    /// </summary>
    public State GetState(string name)
    {
        return States.ContainsKey(name) ? States[name] : null;
    }

    #endregion

    #region Count management

    public virtual int Count()
    {
        // The cast to int truncates, e.g. 2.9 becomes 2.
        return (int) (float) States["count"].Value;
    }

    public virtual int MaxCount()
    {
        return (int) (float) States["max_count"].Value;
    }

    public virtual void IncreaseCount()
    {
        // Refused at the limit, e.g. max 3 with count 3. Receive commands run before count rises.
        if (MaxCount() == -1 || MaxCount() > Count())
        {
            DoReceiveCommands();
            States["count"].Value = ((float) States["count"].Value + 1);
        }
    }

    public virtual void DecreaseCount()
    {
        if (Count() > 0)
        {
            // Commands are undone before the decrement. Reaching 0 then restores default values
            // and returns the entity to level 1 with no experience.
            UndoReceiveCommands();
            States["count"].Value = ((float) States["count"].Value - 1);
            if (Count() == 0)
            {
                foreach (var state in States)
                {
                    // Only states whose DefaultValue is set are restored.
                    if (state.Value.DefaultValue != null)
                        state.Value.Value = state.Value.DefaultValue.Value;
                }

                if (MaxLevel() > 0)
                {
                    // Count is already 0 here, so SetLevel undoes and re-executes receive commands
                    // with a count of 0.
                    SetLevel(1);
                    Experience = 0;
                }
            }
        }
    }

    #endregion

    #region Entity levels

    /// <summary>
    /// Current Level.
    /// </summary>
    /// <returns>Current entity's level.</returns>
    public int Level()
    {
        return (int) (float) States["level"].Value;
    }

    /// <summary>
    /// Set specific level.
    /// </summary>
    /// <param name="i">Level input.</param>
    /// <param name="doRecieveCommands">
    /// Do command get will do command for tile if when lvl up,
    /// but when load or lvl down no needed that level up get commands executes.
    /// </param>
    public virtual void SetLevel(int i, bool doRecieveCommands = true)
    {
        // Silently ignored when i is above max_level, is 0, or has no LevelData.
        if (i <= MaxLevel() && i != 0 && m_levelsData.ContainsKey(i))
        {
            if (i == 1 && States.ContainsKey("sell_price"))
                States["sell_price"].Value = States["start_sell_price"].Value;
            // Old receive commands are undone and new ones executed with the same count, so each
            // existing unit moves to the new level's effect. For example, with count 3, the old
            // level's effect is undone for 3 units and the new one applied for 3.
            if (doRecieveCommands)
                foreach (var com in m_receiveCommands)
                {
                   com.UnExecute(Count());
                }
            m_receiveCommands.Clear();
            foreach (var com in m_levelsData[i].receiveCommands)
            {
                m_receiveCommands.Add(com);
                if (doRecieveCommands)
                    com.Execute(Count());
            }

            // Daily commands go through RemoveAll/AddDailyCommand so their expression
            // subscriptions follow the level.
            RemoveAllDailyCommands();
            foreach (var com in m_levelsData[i].dailyCommands)
                AddDailyCommand(com);

            // Level is written last, so listeners of the level change already see the new level's
            // commands in place.
            States["level"].Value = (float) i;
        }
    }

    public virtual void LevelUp()
    {
        if (!IsMaxLevel())
        {
            // The current level's onLevelUpCommands run before the move, scaled by count.
            foreach (var com in Levels[Level()].onLevelUpCommands)
                com.Execute(Count());
            SetLevel(Level() + 1);
        }
    }

    public virtual void LevelDown()
    {
        if (MaxLevel() > 0 && Level() > 1)
            SetLevel(Level()-1);
    }

    public virtual bool IsMaxLevel()
    {
        return Level() == MaxLevel();
    }

    public virtual void SetMaxLevel(int l)
    {
        States["max_level"].Value = (float) l;
    }

    public virtual int MaxLevel()
    {
        return (int) (float) States["max_level"].Value;
    }

    public void AddLevelData(LevelData data)
    {
        // The key is Count + 1: with levels 1 and 2 present, the next key is 3.
        AddLevelData(data, m_levelsData.Count + 1);
    }

    public void AddLevelData(LevelData data, int i)
    {
        // A duplicate key makes Dictionary.Add throw ArgumentException.
        m_levelsData.Add(i, data);
        if (MaxLevel() < i)
            SetMaxLevel(i);
        // Registering level 1 moves the entity to level 1 at once.
        if (i == 1)
            SetLevel(1);
    }

    public string GetCurrentLevelName()
    {
        return m_levelsData[Level()].name;
    }

    public string GetNextLevelName()
    {
        // Returns an empty string at max level.
        return IsMaxLevel() ? "" : m_levelsData[Level() + 1].name;
    }

    #endregion

    #region Entity Experience

    public float Experience
    {
        get { return (float) GetState("experience").Value; }
        // The setter goes through State, so OnStateChanged runs UpdateExperience unless count is
        // 0.
        set { GetState("experience").Value = value; }
    }

    private void UpdateExperience()
    {
        // Trace: at level 1 with thresholds of 100 for level 2 and 250 for level 3, experience 300
        // levels up twice, provided both gates pass. If a gate fails, experience is capped at the
        // next threshold and the loop stops.
        while (CanGetExperience() && (Levels[Level() + 1].requireExperience <= Experience))
        {
            if (CheckLevelUpRequirement())
                LevelUp();
            else
            {
                Experience = Levels[Level() + 1].requireExperience;
                break;
            }
        }
    }

    public float CurrentLevelExperience()
    {
        // Level 1 reports 0 whatever its own threshold; other levels report the threshold used to
        // enter them.
        var val = m_levelsData[Level()].requireExperience;
        if (Level() == 1)
            val = 0;
        return val;
    }

    public float NextLevelExperience()
    {
        return CanGetExperience() ? m_levelsData[Level() + 1].requireExperience : -1;
    }

    public bool CanGetExperience()
    {
        // IsMaxLevel is tested first, so the level above max is never looked up.
        return (!IsMaxLevel() && (Levels.Count != 0) && (Levels[Level() + 1].requireExperience != -1));
    }

    public bool CheckLevelUpRequirement()
    {
        // Reads the current level's requirements, the gate to the next level; an empty list
        // passes.
        foreach (var req in Levels[Level()].levelUpRequirements)
        {
            if (!req.Check())
                return false;
        }
        return true;
    }

    #endregion

    #region State changed\initial

    private void OnStateChanged(State s)
    {
        // While count is 0, only count changes pass; experience changes cause no level-up and no
        // event.
        if (Count() == 0 && s.Name != "count")
            return;
        if ((s != null) && s.Name == "experience")
            UpdateExperience();
        if (OnStateChangedEvent != null) OnStateChangedEvent(s);
    }

    private void OnDailyCommandExpressionChanged(GameExpression e)
    {
        if (Count() == 0)
            return;
        if (OnDailyExpressionUpdate != null) OnDailyExpressionUpdate(e);
    }

    #endregion
}
