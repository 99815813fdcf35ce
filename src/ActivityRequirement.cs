/*
 * Checks this requirement against an activity, fetched by ID from GameData on first use, returning
 * CachedResult while ResultChanged is false.
 */
using UnityEngine;

public class ActivityRequirement : EntityRequirement
{
	public ActivityRequirement(string ID, string operation) : base(ID, operation)
	{
	}

	public override bool Check(int count=1)
	{
		if (!ResultChanged)
		{
			return CachedResult;
		}
		// The lookup happens after the cache test, so an unchanged result never triggers it.
		if (m_entity==null)
		{
			SetEntity(GameData.GetActivity(ID));
		}
		return base.Check(count);
	}
}
