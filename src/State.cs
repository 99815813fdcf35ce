using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A named value of the game. Setting a different value keeps the old one in PreviousValue and
/// raises OnStateChanged; setting the same value raises nothing.
/// </summary>
public class State
{
    public delegate void StateChangedEvent(State s);
    public event StateChangedEvent OnStateChanged;

    private ObscuredFloat m_value;

    public State(string name) : this(name, 0)
    {
    }

    public State(string name, float value) : this(name, value, null)
    {
    }

    public State(string name, float value, float? defaultValue)
    {
        Name = name;
        m_value = value;
        PreviousValue = value;
        DefaultValue = defaultValue;
    }

    public string Name { get; private set; }

    public float PreviousValue { get; private set; }

    /// <summary>
    /// The value an entity's state goes back to when its last unit is removed; null keeps the value.
    /// </summary>
    public float? DefaultValue { get; private set; }

    public ObscuredFloat Value
    {
        get { return m_value; }
        set
        {
            if ((float)value == (float)m_value)
                return;
            PreviousValue = m_value;
            m_value = value;
            if (OnStateChanged != null)
                OnStateChanged(this);
        }
    }
}
