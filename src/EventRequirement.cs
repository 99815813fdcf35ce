/*
 * Requirement on whether a game event, looked up by ID on each check, has happened. Only
 * "happened" and "nothappened" are accepted; any other operation throws when checked, not when
 * constructed.
 */
using System;


public class EventRequirement : Requirement
{
    private string ID;
    private string Operation;

    public EventRequirement(string ID, string operation)
    {
        Operation = operation;
        this.ID = ID;
    }

    public override bool Check(int count = 1)
    {
        switch (Operation)
        {
            case "happened":
                return GameData.GetEvent(ID).IsHappened;
            case "nothappened":
                return !GameData.GetEvent(ID).IsHappened;
            default:
                throw new Exception("Wrong requirement operation: " + Operation);
        }
    }
}
