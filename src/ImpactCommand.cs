/// <summary>
/// Adds or removes an impact's duration once per count; undo does the reverse.
/// </summary>
public class ImpactCommand : Command
{
    public ImpactCommand(ImpactCommandType commandType, string id)
    {
        CommandType = commandType;
        ID = id;
    }

    public ImpactCommandType CommandType { get; private set; }

    public string ID { get; private set; }

    protected override void DoCommand(int count)
    {
        Apply(CommandType == ImpactCommandType.add, count);
    }

    protected override void UndoCommand(int count)
    {
        // Undoing an add removes and undoing a remove adds, count times either way.
        Apply(CommandType != ImpactCommandType.add, count);
    }

    private void Apply(bool add, int count)
    {
        var impact = GameData.GetImpact(ID);
        // With an unknown impact id, both doing and undoing do nothing.
        if (impact == null)
            return;
        // A count of 0 or less runs no iteration.
        for (int i = 0; i < count; i++)
        {
            if (add)
                impact.AddImpact();
            else
                impact.RemoveImpact();
        }
    }
}
