/*
 * A Requirement built from a game expression, adding no behaviour.
 */
using UnityEngine;

public class PlayerRequirement : Requirement
{
    public PlayerRequirement(GameExpression exp) : base(exp) { }
}
