/// <summary>
/// Command that, for the Do type, looks up the game event with its ID and runs it; other types and
/// an ID with no event do nothing, and undo has no effect.
/// </summary>
public class EventCommand : Command
{
    public EventCommand(EventCommandType commandType, string id)
    {
        CommandType = commandType;
        ID = id;        
    }

    public EventCommandType CommandType { get; private set; }

    public string ID { get; private set; }

    protected override void DoCommand(int count)
    {
        var e = GameData.GetEvent(ID);
        if ((CommandType == EventCommandType.Do) && (e != null))
            e.Do();
    }

    protected override void UndoCommand(int count)
    {
    }
}
