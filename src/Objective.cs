/*
 * Models an objective whose open and achieved flags are stored as named State values, 1 for true
 * and 0 for false. Requirements report result changes; the objective then re-checks its full
 * lists, opens when every open requirement passes, and achieves when every achieve requirement
 * passes too. Achieving checks each command's requirement, sets the flag, sends an analytics event
 * and runs the commands. States are saved and loaded under keys built from the lower-cased type
 * name, the ID and the state name, and the open and achieve checks re-run after loading.
 */
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;

public class Objective
{
	public delegate void ObjectiveEvent(Objective o);

	public string ID { get; private set; }
	public bool IsVisible { get; private set; }

	readonly List<Command> m_commands = new List<Command>();
	readonly List<Requirement> m_requirementsToAchieve = new List<Requirement>();
	readonly List<Requirement> m_requirementsToOpen = new List<Requirement>();

	/// <summary>
	/// Keyed by state name. The two basic states must be present before the Open and Achieved
	/// properties are used.
	/// </summary>
	readonly Dictionary<string, State> m_states = new Dictionary<string, State>();

	public Objective(string ID, bool IsVisible = true)
	{
		// Must run before the GetState calls below, which would otherwise return null.
		InitBasicStates();

		GetState("open").OnStateChanged += OnStateChanged;
		GetState("achieved").OnStateChanged += OnStateChanged;

		this.ID = ID;
		Achieved = false;

		this.IsVisible = IsVisible;

		SaveGameSystem.OnSave += OnSave;
		SaveGameSystem.OnLoad += OnLoad;
	}

	public virtual void InitBasicStates()
	{
		// With replace set, a state that already exists has its value reset instead of being added
		// again.
		AddState(new State("open"), true);
		AddState(new State("achieved"), true);
	}

	public virtual void OnSave()
	{
		foreach (KeyValuePair<string, State> kvp in States)
			SaveGameSystem.Instance.AddState(string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, kvp.Value.Name), kvp.Value);
	}

	public virtual void OnLoad()
	{
		foreach (KeyValuePair<string, State> kvp in States)
		{
			float loadedState;
			// States missing from the save keep their current value.
			if (SaveGameSystem.Instance.GetLoadedStates(string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, kvp.Value.Name), out loadedState))
				kvp.Value.Value = loadedState;
		}

		// Проверяем открытость
		if (!Achieved && !Open)
			Open = CheckRequirementsToOpen();
		// Проверяем, можно ли завершить
		if (Open && CheckRequirementsToAchieve())
			Achieve();
	}

	public Dictionary<string, State> States { get { return m_states; } }
	public List<Command> Commands { get { return m_commands; } }
	public List<Requirement> RequirementsToOpen { get { return m_requirementsToOpen; } }
	public List<Requirement> RequirementsToAchieve { get { return m_requirementsToAchieve; } }

	public bool Achieved
	{
		// Only an exact value of 1 counts as true.
		get { return GetState("achieved").Value == 1; }
		protected set { GetState("achieved").Value = value ? 1 : 0; }
	}

	public bool Open
	{
		get { return GetState("open").Value == 1; }
		protected set { GetState("open").Value = value ? 1 : 0; }
	}

	/// <summary>
	/// Forwards changes of the two basic states to the matching public event; other states are not
	/// forwarded.
	/// </summary>
	private void OnStateChanged(State s)
	{
		if (s.Name == "open")
		{
			if (OnOpenChanged != null)
				OnOpenChanged(this);
		}
		else if (s.Name == "achieved")
		{
			if (OnAchieveChanged != null)
				OnAchieveChanged(this);
		}
	}

	public void AddState(State s, bool replace = false)
	{
		// An existing name keeps its stored State object; with replace, only the value is copied
		// onto it.
		if (!States.ContainsKey(s.Name))
			States.Add(s.Name, s);
		else if (replace)
			States[s.Name].Value = s.Value;
	}

	public State GetState(string name)
	{
		if (States.ContainsKey(name))
			return States[name];
		else
			return null;
	}

	public void AddCommand(Command c)
	{
		// Duplicates are logged and not added.
		if (!Commands.Contains(c))
			Commands.Add(c);
		else
			Debug.Log("Objective already have this Command");
	}

	public void AddRequirementToOpen(Requirement r)
	{
		// The objective listens for result changes only if it is not already achieved when the
		// requirement is added.
		if (!RequirementsToOpen.Contains(r))
		{
			// Добавляем
			RequirementsToOpen.Add(r);

			// Приконективаем евент для нотификации об открытости
			if (!Achieved)
				r.OnRequirementResultChanged += OnOpenRequirementChanged;

		}
		else
			Debug.Log("Objective already have this requirement to open");
	}

	private void OnOpenRequirementChanged(Requirement r)
	{
		// Changes are ignored once the objective is open or achieved, and also during loading,
		// since OnLoad re-runs the checks itself.
		if (Achieved || Open)
			return;

		if (SaveGameSystem.Instance.IsLoading)
			return;

		// Open is recomputed from every open requirement, not only the one that changed.
		bool newOpen = CheckRequirementsToOpen();
		Open = newOpen;

		// Если открылась, проверяем, на полноту
		if (Open)
		{
			if(CheckRequirementsToAchieve())
				Achieve();
		}
	}

	public void AddRequirementToAchieve(Requirement r)
	{
		if (!RequirementsToAchieve.Contains(r))
		{
			// Добавляем
			RequirementsToAchieve.Add(r);

			// Приконективаем евент для нотификации об открытости
			if (!Achieved)
				r.OnRequirementResultChanged += OnAchieveRequirementChanged;
		}
		else
			Debug.Log("Objective already have this requirement to achieve");
	}

	private void OnAchieveRequirementChanged(Requirement r)
	{
		if (SaveGameSystem.Instance.IsLoading)
			return;

		if (Achieved)
			return;

		if(ID == "win_picture_exhibition")
			Debug.Log("Achieve requirements changed: " + ID);

		// An achieve requirement may change before the objective is open. Retrying the open check
		// here lets the objective open and achieve in one step.
		if (!Open)
		{
			Open = CheckRequirementsToOpen();
			if (!Open)
				return;
		}

		// The changed requirement is checked first as a quick exit, before every achieve
		// requirement is evaluated.
		if (r.Check())
		{
			// Проверяем все ли требования выполнены
			if (CheckRequirementsToAchieve())
			{
				// Говорим, что выполнено
				Achieve();
			}
		}
	}

	public bool CheckCommandsRequirements()
	{
		foreach (Command c in Commands)
		{
			if (!c.CheckRequirement())
				return false;
		}

		return true;
	}

	/// <summary>
	/// An empty list passes, so an objective with no requirements opens at the first check.
	/// </summary>
	public bool CheckRequirementsToOpen()
	{
		foreach (Requirement r in RequirementsToOpen)
		{
			if (!r.Check())
				return false;
		}
		return true;
	}

	public bool CheckRequirementsToAchieve()
	{
		foreach (Requirement r in RequirementsToAchieve)
		{
			if (!r.Check())
				return false;
		}
		return true;
	}

	/// <summary>
	/// Returns true if already achieved. Returns false, leaving the flag unset, when any command's
	/// requirement fails. Commands run only after the flag is set.
	/// </summary>
	public bool Achieve()
	{
		if (Achieved)
			return true;

		if (!CheckCommandsRequirements())
			return false;

		Achieved = true;

		// The current in-game day is sent as the event value.
		GameAnalytics.NewDesignEvent("Objective:Achieved:" + ID, Player.Instance.Day);

		foreach (Command c in Commands)
			c.Execute();

		return true;
	}

	public bool HaveOpenRequirements()
	{
		return RequirementsToOpen.Count > 0;
	}

	public event ObjectiveEvent OnAchieveChanged;
	public event ObjectiveEvent OnOpenChanged;
}
