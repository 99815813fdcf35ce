/*
 * A requirement whose check passes for any count.
 */
using UnityEngine;

public class AlwaysTrueRequirement : Requirement
{
	public override bool Check(int count = 1)
	{
		return true;
	}
}
