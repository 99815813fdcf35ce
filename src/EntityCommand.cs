/*
 * Base for commands that change a named entity: it stores the command type, the entity ID, the
 * target state name and an optional expression. Calc turns a state's current value into its new
 * one for a unit count and direction, and the constructor runs the InitRequirement hook through
 * Init.
 */
using CodeStage.AntiCheat.ObscuredTypes;



public abstract class EntityCommand : Command
{
    /// <summary>
    /// InitRequirement is virtual and is called from this constructor, so a subclass override runs
    /// before the subclass's own constructor body.
    /// </summary>
    protected EntityCommand(EntityCommandType commandType, string id, string state = "", GameExpression exp = null)
    {
        ID = id;
        CommandType = commandType;
        State = state;
        GameExpressionValue = exp;
        Init();
    }

    #region Fields

    public EntityCommandType CommandType { get; private set; }
    public string ID { get; private set; }

    #endregion

    protected void Init()
    {
        InitRequirement();
    }

    protected virtual void InitRequirement()
    {
    }

    /// <summary>
    /// Trace with Value 10 and input 100: Change gives 120 for count 2, or 80 inverted.
    /// ChangePercent gives 110, and inverted maps 110 back to 100. Set and SetPercent give 10 ×
    /// count and ignore invert, and unknown types return the input unchanged.
    /// </summary>
    protected virtual float Calc(float inputValue, int count = 1, bool invert = false)
    {
        switch (CommandType)
        {
            case EntityCommandType.Change:
                inputValue += Value*count*(invert ? -1 : 1);
                break;
            case EntityCommandType.ChangePercent:
                inputValue = invert ? inputValue / (1 + Value / 100f * count) : inputValue + (inputValue/100f*Value)*count;
                break;
            case EntityCommandType.Set:
                inputValue = Value*count;
                break;
            case EntityCommandType.SetPercent:
                inputValue = (inputValue/100f*Value)*count;
                break;
        }
        return inputValue;
    }
}
