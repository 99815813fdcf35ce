/// <summary>
/// Fits OwnedEntityCommand to items. Kind is "item", requirements are ItemRequirements on the same
/// id, and finding, adding and removing the owned item all go through Player's item methods with
/// this ID.
/// </summary>
public class ItemCommand : OwnedEntityCommand
{
    public ItemCommand(EntityCommandType commandType, string itemID, string state = "", GameExpression exp = null)
        : base(commandType, itemID, state, exp)
    {
    }

    protected override string Kind
    {
        get { return "item"; }
    }

    protected override Requirement CreateRequirement(string operation)
    {
        return new ItemRequirement(ID, operation);
    }

    protected override Entity Owned()
    {
        return Player.Instance.GetItem(ID);
    }

    protected override void Add()
    {
        Player.Instance.AddItem(ID);
    }

    protected override void Remove()
    {
        Player.Instance.RemoveItem(ID);
    }
}
