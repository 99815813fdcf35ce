/*
 * Requirement that tests an entity's count or level for a named operation, caching the result
 * until it is marked changed. SetEntity binds the entity and marks the cache stale whenever level,
 * count or their limits change. UpdateLevelRequirements keeps this object subscribed to the
 * requirements that gate the entity's next level, so their changes also invalidate the cache.
 */
using System;


public abstract class EntityRequirement : Requirement
{
    #region Fields

    protected Entity m_entity;

    public string ID { get; private set; }

    protected string Operation = "";

    #endregion


    protected EntityRequirement(string ID, string operation)
    {
        // A null or empty operation throws ArgumentException.
        if (String.IsNullOrEmpty(operation))
            throw new ArgumentException("Wrong operation " + ID);
        Operation = operation;
        this.ID = ID;
    }

    public override bool Check(int count = 1)
    {
        // The result is recomputed only after ResultChanged is set; otherwise the last cached
        // value is returned.
        if (ResultChanged)
        {
            // For "add" there must be room for count more units: max 5, count 3 and asking 2 gives
            // 5 ≥ 5, so true; a max of -1 always passes.
            if (Operation == "add")
                CachedResult = (m_entity == null || ((m_entity.MaxCount() == -1) || m_entity.MaxCount() >= (m_entity.Count() + count)));
            if (Operation == "unexist")
                CachedResult = ((m_entity == null || m_entity.Count() == 0));
            // With no entity bound, every operation yields false. Operations not matched here keep
            // the previous cached value.
            if (m_entity == null)
                CachedResult = false;
            else if (Operation == "exist")
                CachedResult = (m_entity.Count() > 0);
            else if (Operation == "levelup" || Operation == "can_update")
                CachedResult = (m_entity.Level() < m_entity.MaxLevel() && m_entity.CheckLevelUpRequirement());
            else if (Operation == "not_maxlevel")
                CachedResult = (m_entity.Level() < m_entity.MaxLevel());
            else if (Operation == "remove")
                CachedResult = m_entity.Count() >= count;

            ResultChanged = false;
        }
        return CachedResult;
    }

    protected virtual void SetEntity(Entity e)
    {
        // Binding null or the already-bound entity does nothing.
        if ((e != null) && !ReferenceEquals(m_entity, e))
        {
            m_entity = e;
            UpdateLevelRequirements();
            m_entity.OnStateChangedEvent += (s=> 
            {
                if (s.Name == "level" || s.Name == "count" || s.Name == "max_level" || s.Name == "max_count")
                {
                    OnResultChanged();
                    if (s.Name == "level")
                        UpdateLevelRequirements();
                }
            });
            OnResultChanged();
        }
    }

    protected virtual void UpdateLevelRequirements()
    {
        if (m_entity.Levels.Count == 0)
            return;
        try
        {
            // Unsubscribes from the previous level's gates and subscribes to the current level's
            // gates, matching CheckLevelUpRequirement, which reads Levels[Level()].
            if (m_entity.Level() != 1)
            {
                foreach (var r in m_entity.Levels[m_entity.Level() - 1].levelUpRequirements)
                    r.OnRequirementResultChanged -= OnLevelRequirementResultChanged;
            }
            if (m_entity.Level() < m_entity.MaxLevel())
            {
                foreach (var r in m_entity.Levels[m_entity.Level()].levelUpRequirements)
                    r.OnRequirementResultChanged += OnLevelRequirementResultChanged;
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
            throw;
        } 
        
    }

    protected virtual void OnLevelRequirementResultChanged(Requirement r)
    {
        OnResultChanged();
    }
}
