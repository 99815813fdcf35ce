/// <summary>
/// Acts on the player's current job, when it is this one.
/// </summary>
public class JobCommand : OwnedEntityCommand
{
    public JobCommand(EntityCommandType commandType, string jobID, string state = "", GameExpression exp = null)
        : base(commandType, jobID, state, exp)
    {
    }

    protected override string Kind
    {
        get { return "job"; }
    }

    protected override Requirement CreateRequirement(string operation)
    {
        // Requirements built for this command check against the same job id.
        return new JobRequirement(ID, operation);
    }

    protected override Entity Owned()
    {
        var job = Player.Instance.CurrentJob;
        // Returns null when the player has no job or holds a different one, so a command for
        // another job finds nothing owned.
        return job != null && job.ID == ID ? job : null;
    }

    protected override void Add()
    {
        Player.Instance.AddJob(ID);
    }

    protected override void Remove()
    {
        Player.Instance.RemoveJob(ID);
    }
}
