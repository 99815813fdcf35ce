/// <summary>
/// An Entity with a category label; the count and level limits are passed on to Entity.
/// </summary>
public class Item : Entity
{
    public Item(string id, int maxCount = -1, int maxLevel = 0, bool isVisible = true, string category = "")
        : base(id, maxCount, maxLevel, isVisible)
    {
        Category = category;
    }

    public string Category { get; private set; }
}
