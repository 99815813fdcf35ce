/// <summary>
/// Checks a job requirement: the no_job operation is evaluated directly against the player's
/// current job, and other operations resolve the job by ID and use the cached base check.
/// </summary>
public class JobRequirement : EntityRequirement
{
    private bool m_initialized = false;

    public JobRequirement(string ID, string operation)
        : base(ID, operation)
    {
    }

    private void InitNoJobOperation()
    {
        // The flag keeps handlers from being added again on every no_job check.
        if (!m_initialized)
        {
            foreach (var kv in GameData.Jobs)
                kv.Value.States["count"].OnStateChanged += state =>
                {
                    if (state.Name == "count")
                        OnResultChanged();
                };
            m_initialized = true;
        }
    }

    public override bool Check(int count = 1)
    {
        if (Operation == "no_job")
        {
            InitNoJobOperation();
            var j = Player.Instance.CurrentJob;
            // True when there is no current job or its count is zero; this path bypasses the
            // cached result.
            return j == null || (float)j.States["count"].Value == 0;
        }
        if (!ResultChanged)
            return CachedResult;

        if (m_entity == null)
            SetEntity(GameData.GetJob(ID));
        return base.Check(count);
    }
}
