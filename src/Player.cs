/*
 * Keeps the one player's numeric states, owned items and activities, and a single current job. The
 * first read of Instance builds the object, hooks NextDay to GameController.OnNextDay and runs
 * Init. Init adds the default states, registers the save and load handlers, and adds gold and
 * total_score read from ObscuredPrefs. Other code reads and changes states by name through
 * GetPlayerState. OnSave and OnLoad move state values through SaveGameSystem, while gold and
 * total_score are also kept in ObscuredPrefs apart from the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class Player
{
    #region Singleton
    private static Player m_instance = null;
    public static Player Instance
    {
        get
        {
            // The instance is stored before Init runs, so anything Init sets off that reads
            // Instance gets this object rather than building another one.
            if (m_instance == null)
            {
                m_instance = new Player();
                GameController.OnNextDay += m_instance.NextDay;
                m_instance.Init();
            }
            return m_instance;
        }
        private set
        {
            m_instance = value;
        }
    }

    #endregion

    public Dictionary<string, State> States
    {
        get { return m_states; }
    }

    public Dictionary<string, Item> Items
    {
        get { return m_items; }
    }

    public Dictionary<string, Activity> Activities
    {
        get { return m_activities; }
    }

    public Job CurrentJob { get; private set; }

    public int Day
    {
        // The stored value is read as a float and truncated to a whole day, e.g. 3.9 gives day 3.
        get { return (int)(float)GetPlayerState("day").Value; }
    }

    Command m_nextDayCommand = null;

    void Init()
    {
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.preservePlayerPrefs = true;
        InitStates();

        // InitStates has to run first, because GetPlayerState returns null for a missing name and
        // subscribing to null would fail.
        GetPlayerState("money").OnStateChanged += OnMoneyChange;

        m_nextDayCommand = new PlayerCommand(PlayerCommandType.Change, "day", "1", true);

        SaveGameSystem.OnSave += OnSave;
        SaveGameSystem.OnLoad += OnLoad;

        // gold and total_score come from ObscuredPrefs rather than InitStates, so OnRestart leaves
        // them alone. The handler is attached before adding, since AddPlayerState keeps the passed
        // object only when the name is new.
        var goldState = new State("gold", ObscuredPrefs.GetInt("gold", 0));
        goldState.OnStateChanged += OnGoldStateChange;

        AddPlayerState(goldState, true);
        AddPlayerState(new State("total_score", ObscuredPrefs.GetFloat("total_score", 0)), true);
    }

    /// <summary>
    /// Every call passes replace, so on a restart the existing State objects keep their subscribers
    /// and only their values go back to these defaults.
    /// </summary>
    void InitStates()
    {
        AddPlayerState(new State("day", 1), true);
        AddPlayerState(new State("money", 200), true);
        AddPlayerState(new State("total_money", 0), true);
        AddPlayerState(new State("max_energy", 100), true);
        AddPlayerState(new State("energy", 100), true);
        AddPlayerState(new State("max_mood", 100), true);
        AddPlayerState(new State("mood", 100), true);
        AddPlayerState(new State("max_hunger", 100), true);
        AddPlayerState(new State("hunger", 100), true);
        AddPlayerState(new State("taps", 0), true);
    }

    /// <summary>
    /// Drops owned items, activities and the job, then resets the default states; gold and
    /// total_score are not reset.
    /// </summary>
    public void OnRestart()
    {
        Items.Clear();
        Activities.Clear();
        CurrentJob = null;
        InitStates();
    }

    /// <summary>
    /// Each state goes into the save under "player.&lt;name&gt;", e.g. money as "player.money".
    /// </summary>
    public void OnSave()
    {
        foreach (var state in States)
        {
            SaveGameSystem.Instance.AddState(string.Concat("player", ".", state.Value.Name), state.Value);
        }

        ObscuredPrefs.SetFloat("total_score", (float)GetPlayerState("total_score").Value);

        if (Application.platform == RuntimePlatform.WindowsPlayer && Debug.isDebugBuild)
        {
            ObscuredPrefs.SetFloat("total_score", 0f);
        }
        // Convert.ToInt32 rounds to the nearest whole number, with halves going to the even one,
        // e.g. 2.5 gives 2.
        ObscuredPrefs.SetInt("gold", Convert.ToInt32((float)GetPlayerState("gold").Value));
    }

    public void OnLoad()
    {
        // States missing from the loaded data keep their current values.
        foreach (var state in States)
        {
            float f = 0;
            if (SaveGameSystem.Instance.GetLoadedStates(string.Concat("player", ".", state.Value.Name), out f))
            {
                state.Value.Value = f;
            }
        }

        // An item, activity or job counts as owned when its loaded "<kind>.<id>.count" entry is
        // above zero; the object added back is the one held in GameData.
        foreach (var item in GameData.Items)
        {
            float f = 0;
            if (SaveGameSystem.Instance.GetLoadedStates(string.Format("item.{0}.count", item.Value.ID), out f) && f > 0)
            {
                if (!Items.ContainsKey(item.Value.ID))
                {
                    Items.Add(item.Value.ID, item.Value as Item);
                }
            }
        }

        foreach (var activity in GameData.Activities)
        {
            float f = 0;
            if (SaveGameSystem.Instance.GetLoadedStates(string.Format("activity.{0}.count", activity.Value.ID), out f) && f > 0)
            {
                if (!Activities.ContainsKey(activity.Value.ID))
                {
                    Activities.Add(activity.Value.ID, activity.Value as Activity);
                }
            }
        }

        foreach (var job in GameData.Jobs)
        {
            float f = 0;
            if (SaveGameSystem.Instance.GetLoadedStates(string.Format("job.{0}.count", job.Value.ID), out f) && f > 0)
            {
                // Only one job is kept: the first owned one the loop meets becomes CurrentJob.
                if (CurrentJob == null)
                {
                    CurrentJob = job.Value as Job;
                }
            }
        }

        // Runs last, so the ObscuredPrefs score replaces whatever the save held under
        // "player.total_score".
        GetPlayerState("total_score").Value = (ObscuredFloat)ObscuredPrefs.GetFloat("total_score", 0);
    }

    public void OnMoneyChange(State s)
    {
        var diff = (float)s.Value - s.PreviousValue;
        if (s.Name == "money")
        {
        }
    }

    /// <summary>
    /// Writes gold to ObscuredPrefs on every change, not only when saving.
    /// </summary>
    private void OnGoldStateChange(State s)
    {
        ObscuredPrefs.SetInt("gold", Convert.ToInt32((float)s.Value));
    }

    /// <summary>
    /// Advances day first, then runs the daily commands of each owned item, then of each activity,
    /// then of the current job if one is held.
    /// </summary>
    public void NextDay()
    {
        m_nextDayCommand.Execute(1);

        for (int i = 0; i < Items.Count; i++)
        {
            Items.ElementAt(i).Value.DoDailyCommands();
        }

        for (int i = 0; i < Activities.Count; i++)
        {
            Activities.ElementAt(i).Value.DoDailyCommands();
        }

        if (CurrentJob != null)
        {
            CurrentJob.DoDailyCommands();
        }
    }

    /// <summary>
    /// A new name stores the passed object. For an existing name, replace copies only the value
    /// into the stored State, so the passed object and any handlers on it are dropped; without
    /// replace nothing changes.
    /// </summary>
    public void AddPlayerState(State s, bool replace = false)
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

    /// <summary>
    /// Logs and returns null for an unknown name; callers such as Day and Money use the result
    /// without checking it.
    /// </summary>
    public State GetPlayerState(string name)
    {
        if (States.ContainsKey(name))
        {
            return States[name];
        }
        else
        {
            Debug.Log(string.Format("Player has no State: {0}", name));
        }
        return null;
    }

    public static float Money()
    {
        return (float)Instance.GetPlayerState("money").Value;
    }

    #region Items
    /// <summary>
    /// Each call raises the owned count by one; the first call also stores the GameData object
    /// under itemID.
    /// </summary>
    public void AddItem(string itemID)
    {
        var item = GameData.GetItem(itemID);

        if (Items.ContainsKey(item.ID))
        {
            Items[item.ID].IncreaseCount();
        }
        else
        {
            Items.Add(itemID, item);
            Items[item.ID].IncreaseCount();
        }
    }

    /// <summary>
    /// Lowers the count and drops the entry once it reaches zero, e.g. a count of 1 goes to 0 and
    /// the item is no longer owned; an unowned ID is only logged.
    /// </summary>
    public void RemoveItem(string itemID)
    {
        if (Items.ContainsKey(itemID))
        {
            Items[itemID].DecreaseCount();

            if (Items[itemID].Count() == 0)
            {
                Items.Remove(itemID);
            }
        }
        else
        {
            Debug.Log(string.Format("Player doesn't have item {0}", itemID));
        }
    }

    public Item GetItem(string itemID)
    {
        if (Items.ContainsKey(itemID))
        {
            return Items[itemID];
        }
        return null;
    }

    #endregion

    #region Activities

    public void AddActivity(string activityID)
    {
        var activity = GameData.GetActivity(activityID);

        if (Activities.ContainsKey(activity.ID))
        {
            Activities[activity.ID].IncreaseCount();
        }
        else
        {
            Activities.Add(activityID, activity);
            Activities[activity.ID].IncreaseCount();
        }
    }

    public void RemoveActivity(string activityID)
    {
        if (Activities.ContainsKey(activityID))
        {
            Activities[activityID].DecreaseCount();

            if (Activities[activityID].Count() == 0)
            {
                Activities.Remove(activityID);
            }
        }
        else
        {
            Debug.Log(string.Format("Player doesn't have activity {0}", activityID));
        }
    }

    public Activity GetActivity(string activityID)
    {
        if (Activities.ContainsKey(activityID))
        {
            return Activities[activityID];
        }
        return null;
    }

    #endregion

    #region Jobs

    /// <summary>
    /// One job at a time: while a job is held, the call does nothing.
    /// </summary>
    public void AddJob(string jobID)
    {
        if (CurrentJob == null)
        {
            CurrentJob = GameData.GetJob(jobID);
            CurrentJob.IncreaseCount();
        }
    }

    public void RemoveJob()
    {
        CurrentJob.DecreaseCount();
        CurrentJob = null;
    }

    public void RemoveJob(string jobID)
    {
        if (CurrentJob != null && CurrentJob.ID == jobID)
        {
            RemoveJob();
        }
    }

    #endregion

    /// <summary>
    /// Readonly, so the dictionaries exposed by States, Items and Activities stay the same objects
    /// and OnRestart empties them in place.
    /// </summary>
    readonly Dictionary<string, Activity> m_activities = new Dictionary<string, Activity>();
    readonly Dictionary<string, Item> m_items = new Dictionary<string, Item>();
    readonly Dictionary<string, State> m_states = new Dictionary<string, State>();
}
