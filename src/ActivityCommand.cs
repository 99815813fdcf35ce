/*
 * Applies commands to a player activity by ID: it can add or remove the activity, level it up, set
 * its level, or change one of its states. InitRequirement attaches preconditions that depend on
 * the command type. DoCommand carries the command out and UndoCommand reverses it. Both act on
 * Player.Instance and log an error instead of throwing when the activity or state is missing.
 */
using UnityEngine;

public class ActivityCommand : EntityCommand
{
    public ActivityCommand(EntityCommandType commandType, string activityID, string state = "", GameExpression exp = null)
        : base(commandType, activityID, state, exp)
    {
    }

    protected override void InitRequirement()
    {
        switch (CommandType)
        {
            case EntityCommandType.Change:
			// Only a negative change gets the extra check, which compares the negated state with
			// the command's expression text.
			if(Value < 0)
			{
                AddRequirement(new Requirement(string.Format("-1 * activity.{0}.{1}<={2}", ID, State, GameExpressionValue.ExpressionString)));  
			}
            // Every Change command also needs the activity to exist, whatever its sign.
            AddRequirement(new ActivityRequirement(ID, "exist")); 
            break;

            // Set, ChangePercent and SetPercent add no requirement of their own.
            case EntityCommandType.Set:
            break;

            case EntityCommandType.Add:
            AddRequirement(new ActivityRequirement(ID, "add")); 
            break;

            case EntityCommandType.Remove:
            AddRequirement(new ActivityRequirement(ID, "remove")); 
            break;

            case EntityCommandType.LevelUp:
            AddRequirement(new ActivityRequirement(ID, "levelup"));
            break;

            case EntityCommandType.ChangePercent:
            break;

            case EntityCommandType.SetLevel:
            // The target level comes from the expression text, so it is checked against max_level
            // when the requirement is evaluated.
            AddRequirement(new Requirement(string.Format("activity.{0}.max_level>={1}", ID, GameExpressionValue.ExpressionString)));
            break;

            case EntityCommandType.SetPercent:
            break;
        }
    }
    protected override void DoCommand(int count)
    {
        switch (CommandType)
        {
            case EntityCommandType.Add:
            // Add and Remove repeat once per count, so a count of 3 adds the activity three times.
            for (int i = 0; i < count; i++)
                Player.Instance.AddActivity(ID);
            break;

            case EntityCommandType.Remove:
            for (int i = 0; i < count; i++)
                Player.Instance.RemoveActivity(ID);
            break;
            default:
            // A missing key is skipped with no log, while a key that maps to null logs an error.
            if (!Player.Instance.Activities.ContainsKey(ID)) break;
            Activity activity = Player.Instance.Activities[ID];
            if (activity == null)
            {
                Debug.LogError(string.Format("Player doesn't have activity: {0}", ID));
                break;
            }
            // LevelUp ignores count and raises the level by at most one per call.
            if (CommandType == EntityCommandType.LevelUp)
            {
                if (activity.IsMaxLevel())
                {
                    Debug.LogError(string.Format("{0} activity level already max", ID));
                    break;
                }
                activity.LevelUp();
                break;
            }
            if (CommandType == EntityCommandType.SetLevel)
            {
                if (activity.MaxLevel() < Value)
                {
                    Debug.LogError(string.Format("{0} can't set level {1}", ID, Value));
                    break;
                }
                // Experience is reset to the threshold of the new level, so Levels must have an
                // entry at index Value.
                activity.SetLevel((int)Value, false);
                activity.Experience = activity.Levels[(int)Value].requireExperience;
                break;
            }
            State state = activity.GetState(State);
            if (state == null)
            {
                Debug.LogError(string.Format("Activity {0} doesn't have state: {1}", ID, State));
                break;
            }
            // Every other type, including Set and the percent types, goes through Calc with the
            // current value and count.
            state.Value = Calc(state.Value, count);
            break;
        }

        
    }
    protected override void UndoCommand(int count)
    {
        switch (CommandType)
        {
            case EntityCommandType.Add:
            for (int i = 0; i < count; i++)
                Player.Instance.RemoveActivity(ID);
            break;

            case EntityCommandType.Remove:
            for (int i = 0; i < count; i++)
                Player.Instance.AddActivity(ID);
            break;
            default:
            // Undo looks up the activity through GetActivity, not the dictionary that DoCommand
            // uses.
            Activity activity = Player.Instance.GetActivity(ID);
            if (activity == null)
            {
                Debug.LogError(string.Format("Player doesn't have acitivity: {0}", ID));
                break;
            }
            if (CommandType == EntityCommandType.LevelUp)
            {
                // One LevelDown per call mirrors the single LevelUp in DoCommand.
                activity.LevelDown();
                break;
            }
            // The state lookup runs before the Set check, so a missing state logs an error rather
            // than the undo warning.
            State state = activity.GetState(State);
            if (state == null)
            {
                Debug.LogError(string.Format("Activity {0} doesn't have state: {1}", ID, State));
                break;
            }
            // These types only log a warning, while the rest pass true as Calc's third argument.
            if (CommandType == EntityCommandType.Set || CommandType == EntityCommandType.SetPercent || CommandType == EntityCommandType.SetLevel)
            {
                Debug.LogWarning("Command cannot be undo");
            }
            else
            {
                state.Value = Calc(state.Value, count, true);
            }
            break;
        }
    }
}
