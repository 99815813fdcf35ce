/*
 * Applies one change to a named player state for a count of repeats. Calc turns the current value
 * into the new one according to the command type. DoCommand scales money gains by the shared
 * MoneyMultiplier and keeps energy, mood and hunger at or below their maximums. It also pulls a
 * current value down when its maximum falls below it, and adds net money gains to total_score and
 * total_money. UndoCommand reverses Change and ChangePercent only.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PlayerCommand : Command
{
    public PlayerCommandType CommandType { get; private set; }
    public bool CanBeMultiplied = true;
    /// <summary>
    /// Static, so it scales every money gain from every command; e.g. 1.5 with count 2 passes mul
    /// 3, so a Value of 100 adds 300.
    /// </summary>
    public static ObscuredFloat MoneyMultiplier = 1;

    public PlayerCommand(PlayerCommandType commandType, string state, GameExpression exp, bool CanBeMultiplied = true)
    {
        CommandType = commandType;
        this.State = state;
        GameExpressionValue = exp;
        this.CanBeMultiplied = CanBeMultiplied;

        // A negative change gets a requirement such as "-1 * player.money<=-50", which holds only
        // while money is at least 50, so the cost can be covered.
        if (commandType == PlayerCommandType.Change && Value < 0)
        {
            AddRequirement(new Requirement(string.Concat("-1 * player.", this.State, "<=", GameExpressionValue.ExpressionString)));
        }
    }

    protected override void DoCommand(int count)
    {
        var state = Player.Instance.GetPlayerState(State);
        if (state == null)
        {
            Debug.LogError(string.Format("Player doesn't have state: {0}", State));
            return;
        }

        float val = 0;
        // Only money gains are multiplied; costs and other states use count alone.
        if (state.Name == "money" && Value > 0)
        {
            val = Calc((float)state.Value, CanBeMultiplied ? MoneyMultiplier * count : count);
        }
        else
        {
            val = Calc((float)state.Value, count);
        }

        float money = 0;
        if (state.Name == "money")
        {
            // Only the net gain counts toward total_score and total_money, e.g. 100 to 150 adds 50
            // to each. They are raised once the money is written, so a reward that their change
            // sets off adds to the new money instead of being overwritten by it.
            money = val - (float)state.Value;
        }
        else if (state.Name == "energy")
        {
            // Only the upper bound is applied here: energy 90 plus 20 with max_energy 100 ends at
            // 100.
            var maxEnergy = Player.Instance.GetPlayerState("max_energy");
            if (val > (float)maxEnergy.Value)
            {
                val = maxEnergy.Value;
            }
        }
        else if (state.Name == "mood")
        {
            var maxMood = Player.Instance.GetPlayerState("max_mood");
            if (val > (float)maxMood.Value)
            {
                val = maxMood.Value;
            }
        }
        else if (state.Name == "hunger")
        {
            var maxHunger = Player.Instance.GetPlayerState("max_hunger");
            if (val > (float)maxHunger.Value)
            {
                 val = maxHunger.Value;
            }
        }
        else if (state.Name == "max_hunger")
        {
            // Lowering a maximum pulls the current value down with it, e.g. max_hunger going to 80
            // with hunger at 90 sets hunger to 80; raising it leaves hunger as it is.
            var hunger = Player.Instance.GetPlayerState("hunger");
            if (val < (float)hunger.Value)
            {
                hunger.Value = val;
            }
        }
        else if (state.Name == "max_mood")
        {
            var mood = Player.Instance.GetPlayerState("mood");
            if (val < (float)mood.Value)
            {
                mood.Value = val;
            }
        }
        else if (state.Name == "max_energy")
        {
            var energy = Player.Instance.GetPlayerState("energy");
            if (val < (float)energy.Value)
            {
                energy.Value = val;
            }
        }

        state.Value = val;
        if (money > 0)
        {
            Player.Instance.GetPlayerState("total_score").Value += money;
            Player.Instance.GetPlayerState("total_money").Value += money;
        }
    }

    protected override void UndoCommand(int count)
    {
        var state = Player.Instance.GetPlayerState(State);
        if (state == null)
        {
            Debug.LogError(string.Format("Player doesn't have state: {0}", State));
            return;
        }

        // Set and SetPercent overwrite the value without keeping the old one, so there is nothing
        // to restore.
        if (CommandType == PlayerCommandType.Set || CommandType == PlayerCommandType.SetPercent)
        {
            Debug.LogWarning("Command cannot be undo");
            return;
        }

        var val = Calc((float)state.Value, count, true);
        state.Value = val;
    }

    float Calc(GameExpression expVal, float mul = 1, bool invert = false)
    {
        return Calc(Convert.ToSingle(expVal.Value), mul, invert);
    }

    float Calc(float inputValue, float mul = 1, bool invert = false)
    {
        switch (CommandType)
        {
            case PlayerCommandType.Change:
                // E.g. 200 with Value 10 and mul 3 gives 230; inverted it gives 170.
                inputValue = inputValue + (Value * mul * (invert ? -1 : 1));
                break;
            case PlayerCommandType.ChangePercent:
                // Percent of the current value, e.g. 200 with Value 10 and mul 1 becomes 220, and
                // its undo divides 220 back to 200.
                inputValue = invert ? inputValue / (1 + Value * mul / 100) : inputValue + ((inputValue / 100) * Value * mul);
                break;
            case PlayerCommandType.Set:
                // Ignores the current value: Value 50 with mul 2 sets 100.
                inputValue = Value * mul;
                break;
            case PlayerCommandType.SetPercent:
                // E.g. 200 with Value 50 and mul 1 gives 100.
                inputValue = (inputValue / 100) * Value * mul;
                break;
            default:
                // An unknown type returns the input unchanged.
                Debug.Log(string.Format("Player command CommandType {0} doesn't exist", CommandType));
                break;
        }

        return inputValue;
    }
}
