/*
 * Holds the game's loaded definitions in static, process-wide collections keyed by string id, with
 * player states kept as a plain list. GameDataFileLoader adds to these collections directly
 * through the properties, and the rest of the game reads them back through the Get methods. Those
 * methods return null for a missing id, and most of them also log the miss. Each collection object
 * is created once and never replaced, so a reference taken from a property stays tied to the live
 * data.
 */
using System.Collections.Generic;


/// <summary>
/// Класс игровой базы. Не содержит функций. Хранит в себе только данные предварительно загруженные из игровых файлов.
/// GameDataFileLoader заполняет класс в соответствии с данным из файлов.
/// </summary>
public class GameData
{

    /// <summary>
    /// Clears the listed collections in place rather than allocating new ones, so references
    /// obtained earlier through the properties see the emptied contents. A later load into cleared
    /// collections creates fresh entries; where entries are still present, the loader skips or
    /// merges those ids instead.
    /// </summary>
    public static void ClearData()
    {
        PlayerStates.Clear();
        Actions.Clear();
        Items.Clear();
        Activities.Clear();
        Jobs.Clear();
        Objectives.Clear();
        Events.Clear();
    }

    /// <summary>
    /// The readonly fields fix the collection instances; only their contents change, through the
    /// properties below.
    /// </summary>
    private static readonly Dictionary<string, GameAction> m_actions = new Dictionary<string, GameAction>();
    private static readonly Dictionary<string, Entity> m_items = new Dictionary<string, Entity>();
    private static readonly Dictionary<string, Entity> m_activities = new Dictionary<string, Entity>();
    private static readonly Dictionary<string, Entity> m_jobs = new Dictionary<string, Entity>();
    private static readonly Dictionary<string, Objective> m_objectives = new Dictionary<string, Objective>();
    private static readonly Dictionary<string, GameEvent> m_events = new Dictionary<string, GameEvent>();
    private static readonly Dictionary<string, Impact> m_impacts = new Dictionary<string, Impact>();
    private static readonly List<State> m_playerStates = new List<State>();


    public static List<State> PlayerStates
    {
        get { return m_playerStates; }
    }

    public static Dictionary<string, GameAction> Actions
    {
        get { return m_actions; }
    }

    public static Dictionary<string, Entity> Items
    {
        get { return m_items; }
    }

    public static Dictionary<string, Entity> Activities
    {
        get { return m_activities; }
    }

    public static Dictionary<string, Entity> Jobs
    {
        get { return m_jobs; }
    }

    public static Dictionary<string, Objective> Objectives
    {
        get { return m_objectives; }
    }

    public static Dictionary<string, GameEvent> Events
    {
        get { return m_events; }
    }

    public static Dictionary<string, Impact> Impacts
    {
        get { return m_impacts; }
    }

    /// <summary>
    /// Returns the stored action. For an unknown name it logs the name and returns null, so callers
    /// must check for null.
    /// </summary>
    public static GameAction GetAction(string name)
    {
        if (Actions.ContainsKey(name))
        {
            return Actions[name];
        }

        UnityEngine.Debug.Log(string.Format("GameDatabase: Action {0} doesn't exist", name));
        return null;
    }

    /// <summary>
    /// Unlike the other getters, this one returns null silently for an unknown id; the as cast also
    /// yields null if the Entity stored under the id is not an Item.
    /// </summary>
    public static Item GetItem(string id)
    {
        if (Items.ContainsKey(id))
        {
            return Items[id] as Item;
        }

        return null;
    }

    public static Activity GetActivity(string id)
    {
        if (Activities.ContainsKey(id))
        {
            return Activities[id] as Activity;
        }

        UnityEngine.Debug.Log(string.Format("GameDatabase: Activity {0} doesn't exist", id));
        return null;
    }

    public static Job GetJob(string id)
    {
        if (Jobs.ContainsKey(id))
        {
            return Jobs[id] as Job;
        }

        UnityEngine.Debug.Log(string.Format("GameDatabase: Job {0} doesn't exist", id));
        return null;
    }

    public static Objective GetObjective(string id)
    {
        if (Objectives.ContainsKey(id))
        {
            return Objectives[id];
        }

        UnityEngine.Debug.Log(string.Format("GameDatabase: Objective {0} doesn't exist", id));
        return null;
    }

    public static GameEvent GetEvent(string id)
    {
        if (Events.ContainsKey(id))
        {
            return Events[id];
        }

        UnityEngine.Debug.Log(string.Format("GameDatabase: GameEvent {0} doesn't exist", id));
        return null;
    }

    public static Impact GetImpact(string id)
    {
        if (Impacts.ContainsKey(id))
        {
            return Impacts[id];
        }
        UnityEngine.Debug.Log(string.Format("GameDatabase: Impact {0} doesn't exist", id));
        return null;
    }
}
