/*
 * An activity entity is capped at one: MaxCount writes 1 into its max_count state and returns 1.
 */
using UnityEngine;

public class Activity : Entity
{
    public Activity(string id, int maxLevel = 0, bool isVisible = true)
        : base(id, 1, maxLevel, isVisible)
    {
    }

    public override int MaxCount()
    {
        States["max_count"].Value = 1f;
        return 1;
    }
}
