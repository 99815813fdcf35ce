/*
 * Turns a command on an owned entity into requirement checks and into changes to that entity, each
 * with an undo. InitRequirement builds the checks as expression strings from Kind, ID, State and
 * the value expression. DoCommand applies the command and UndoCommand reverses it: Add and Remove
 * undo each other count times, and level and state commands reach the entity through Owned.
 * Subclasses supply Kind, the named requirements, the lookup and the single add and remove.
 */
using UnityEngine;

/// <summary>
/// The command of an entity the player owns (an item or the current job). It works as
/// ActivityCommand does for activities: Add and Remove repeat count times, the other types act on
/// the entity the player owns.
/// </summary>
public abstract class OwnedEntityCommand : EntityCommand
{
    protected OwnedEntityCommand(EntityCommandType commandType, string id, string state, GameExpression exp)
        : base(commandType, id, state, exp)
    {
    }

    /// <summary>
    /// The lower-case type name used in expressions, e.g. "item".
    /// </summary>
    protected abstract string Kind { get; }

    /// <summary>
    /// Builds the subclass's requirement for an operation name; InitRequirement passes "exist",
    /// "add", "remove" or "levelup".
    /// </summary>
    protected abstract Requirement CreateRequirement(string operation);

    /// <summary>
    /// The player's entity with this ID, or null.
    /// </summary>
    protected abstract Entity Owned();

    protected abstract void Add();

    protected abstract void Remove();

    protected override void InitRequirement()
    {
        switch (CommandType)
        {
            // Take a decrease where Value is -3 and the expression also reads -3. It gives "-1 *
            // item.X.S<=-3", which holds only when the state is 3 or more, so the state stays at
            // zero or above. An increase adds no such floor.
            case EntityCommandType.Change:
                // A decrease must not take the state below zero.
                if (Value < 0)
                    AddRequirement(new Requirement(string.Format("-1 * {0}.{1}.{2}<={3}", Kind, ID, State, GameExpressionValue.ExpressionString)));
                AddRequirement(CreateRequirement("exist"));
                break;
            case EntityCommandType.Add:
                AddRequirement(CreateRequirement("add"));
                break;
            case EntityCommandType.Remove:
                AddRequirement(CreateRequirement("remove"));
                break;
            case EntityCommandType.LevelUp:
                AddRequirement(CreateRequirement("levelup"));
                break;
            case EntityCommandType.SetLevel:
                // Matches the check in DoCommand: a SetLevel value above the entity's max_level
                // fails here before the command runs.
                AddRequirement(new Requirement(string.Format("{0}.{1}.max_level>={2}", Kind, ID, GameExpressionValue.ExpressionString)));
                break;
        }
    }

    /// <summary>
    /// count repeats Add and Remove. LevelUp and SetLevel run once whatever count is, and a state
    /// change passes count on to Calc.
    /// </summary>
    protected override void DoCommand(int count)
    {
        switch (CommandType)
        {
            case EntityCommandType.Add:
                for (int i = 0; i < count; i++)
                    Add();
                break;
            case EntityCommandType.Remove:
                for (int i = 0; i < count; i++)
                    Remove();
                break;
            default:
                var entity = Owned();
                // Without the entity, a level or state command does nothing and logs nothing,
                // unlike UndoCommand.
                if (entity == null)
                    break;
                if (CommandType == EntityCommandType.LevelUp)
                {
                    if (entity.IsMaxLevel())
                        Debug.LogError(string.Format("{0} {1} level already max", Kind, ID));
                    else
                        entity.LevelUp();
                    break;
                }
                if (CommandType == EntityCommandType.SetLevel)
                {
                    if (entity.MaxLevel() < Value)
                    {
                        Debug.LogError(string.Format("{0} can't set level {1}", ID, Value));
                        break;
                    }
                    // (int)Value drops the fraction, so 2.7 sets level 2; the experience then
                    // becomes the requireExperience of Levels at that same index.
                    entity.SetLevel((int)Value, false);
                    entity.Experience = entity.Levels[(int)Value].requireExperience;
                    break;
                }
                var state = entity.GetState(State);
                if (state == null)
                {
                    Debug.LogError(string.Format("{0} {1} doesn't have state: {2}", Kind, ID, State));
                    break;
                }
                state.Value = Calc(state.Value, count);
                break;
        }
    }

    /// <summary>
    /// LevelUp is undone by one LevelDown whatever count is; a state change is reversed through
    /// Calc with its last argument true.
    /// </summary>
    protected override void UndoCommand(int count)
    {
        switch (CommandType)
        {
            case EntityCommandType.Add:
                for (int i = 0; i < count; i++)
                    Remove();
                break;
            case EntityCommandType.Remove:
                for (int i = 0; i < count; i++)
                    Add();
                break;
            default:
                var entity = Owned();
                if (entity == null)
                {
                    Debug.LogError(string.Format("Player doesn't have {0}: {1}", Kind, ID));
                    break;
                }
                if (CommandType == EntityCommandType.LevelUp)
                {
                    entity.LevelDown();
                    break;
                }
                var state = entity.GetState(State);
                if (state == null)
                {
                    Debug.LogError(string.Format("{0} {1} doesn't have state: {2}", Kind, ID, State));
                    break;
                }
                // Set, SetPercent and SetLevel keep no earlier value to restore, so they only
                // warn. SetLevel still needs its named state to exist to reach this warning.
                if (CommandType == EntityCommandType.Set || CommandType == EntityCommandType.SetPercent || CommandType == EntityCommandType.SetLevel)
                    Debug.LogWarning("Command cannot be undo");
                else
                    state.Value = Calc(state.Value, count, true);
                break;
        }
    }
}
