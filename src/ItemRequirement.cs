/// <summary>
/// Returns the cached result unless it is flagged as changed, resolving the item by ID on first
/// evaluation before using the base check.
/// </summary>
public class ItemRequirement : EntityRequirement
{
    public ItemRequirement(string ID, string operation)
        : base(ID, operation)
    {
    }

    public override bool Check(int count = 1)
    {
        if (!ResultChanged)
            return CachedResult;

        if (m_entity == null)
            SetEntity(GameData.GetItem(ID));
        return base.Check(count);
    }
}
