/// <summary>
/// The player holds one job at most, so a job's count is at most 1.
/// </summary>
public class Job : Entity
{
    public Job(string id, int maxLevel = 0, bool isVisible = true)
        : base(id, 1, maxLevel, isVisible)
    {
    }
}
