public enum PlayerCommandType
{
    Change,
    ChangePercent,
    Set,
    SetPercent
}

public enum EntityCommandType
{
    Change,
    ChangePercent,
    Set,
    SetPercent,
    Add,
    Remove,
    LevelUp,
    SetLevel
}

public enum EventCommandType
{
    Do
}

/// <summary>
/// Lower case, as the loader parses the lowered type attribute.
/// </summary>
public enum ImpactCommandType
{
    add,
    remove
}
