/*
 * Checks the rules under the core game directly on its objects after StartGame, building and
 * running commands instead of clicking: expressions and the requirements that watch them, each
 * command kind with its multiplier, caps, limits and undo, level-ups, impacts, events, objectives
 * and command descriptions. Most numbers follow from the start data (money 200, energy and
 * max_energy 100, day 2) and from the data values that CoreTests also relies on, such as a bicycle
 * costing 100, selling for 60 and adding 20 max_energy.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityStub;
using Xunit;
using static CoreTests;

/// <summary>The rules that the core game rests on, through the game's objects after StartGame.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// GetItem gives null for an item the player doesn't hold, which counts as 0.
    /// </summary>
    static float Count(string item) { var i = Player.Instance.GetItem(item); return i == null ? 0 : i.Count(); }

    [Fact]
    public void ExpressionsComputeEachOperatorAndNameKindAtFullPrecision()
    {
        StartGame();
        // 1234567.5 is exact as a float, so the compares below show whether the expression keeps
        // full precision.
        PlayerState("money").Value = 1234567.5f;
        var cases = new (string, object)[]
        {
            ("7 / 2", 3.5f), ("7 % 3", 1f), ("2 + 3 * 4 - 1", 13f), ("(2 + 3) * 4", 20f), ("0.5 + 0.25", 0.75f),
            ("player.money == 1234567.5", true), ("player.money * 2", 2469135f), ("player.money != 1234568", true),
            ("player.day >= 2 && player.day < 3", true), ("player.day > 2 || player.day <= 1", false), ("!(player.day == 2)", false),
            ("item.bicycle.sell_price + activity.gym.level + job.courier.max_level", 64f), ("player.fame + 1", 1f),
        };
        foreach (var (text, value) in cases)
        {
            var result = new GameExpression(text).Value;
            // Bool results are compared as bools, and every other result as a float.
            Assert.Equal(value, value is bool ? Convert.ToBoolean(result) : (object)Convert.ToSingle(result));
        }
        // A float converts straight into a GameExpression whose value is that number.
        Assert.Equal(2.5f, Convert.ToSingle(((GameExpression)2.5f).Value));
        Assert.Contains("Log: GameExpression: player.fame doesn't exist, counted as 0", Host.Output);
    }

    [Fact]
    public void ExpressionsAndRequirementsFollowTheStatesTheyRead()
    {
        StartGame();
        var expression = new GameExpression("player.money + item.bicycle.count");
        var changes = 0;
        expression.OnExpressionChanged += e => changes++;
        // Hunger isn't read by the expression, so changing it raises no change event.
        PlayerState("hunger").Value = 50;
        Assert.Equal(0, changes);
        PlayerState("money").Value = 20;
        new ItemCommand(EntityCommandType.Add, "bicycle").Execute();
        // The money change and the added bicycle raise one event each, and the value becomes 20 +
        // 1.
        Assert.Equal(2, changes);
        Assert.Equal(21f, Convert.ToSingle(expression.Value));

        var requirement = new Requirement("player.money >= 100");
        var resultChanges = 0;
        requirement.OnRequirementResultChanged += r => resultChanges++;
        Assert.False(requirement.Check());
        PlayerState("money").Value = 150;
        // The event fires when the result flips from false to true at money 150.
        Assert.Equal(1, resultChanges);
        Assert.True(requirement.Check());

        var owned = new ItemRequirement("bicycle", "exist");
        Assert.True(owned.Check());
        new ItemCommand(EntityCommandType.Remove, "bicycle").Execute();
        Assert.False(owned.Check());
        // No watch is defined in this test's data, so its exist check is false.
        Assert.False(new ItemRequirement("watch", "exist").Check());
    }

    [Fact]
    public void PlayerCommandsChangeSetAndPercentWithMultiplierCapsAndUndo()
    {
        StartGame();
        PlayerCommand.MoneyMultiplier = 2;
        // Execute(2) runs the change twice, each doubled by the multiplier: 200 + 2 × 100 = 400;
        // 25% of 400 is 100, doubled to 200, giving 600; the last 50, with false, isn't doubled,
        // giving 650, and total_money gains the same 450.
        new PlayerCommand(PlayerCommandType.Change, "money", "50").Execute(2);
        new PlayerCommand(PlayerCommandType.ChangePercent, "money", "25").Execute();
        new PlayerCommand(PlayerCommandType.Change, "money", "50", false).Execute();
        Assert.Equal(new[] { 650f, 450f }, new[] { Money, S("total_money") });
        PlayerCommand.MoneyMultiplier = 1;
        new PlayerCommand(PlayerCommandType.SetPercent, "money", "50").Execute();
        new PlayerCommand(PlayerCommandType.Change, "money", "-400").Execute();
        // SetPercent 50 halves 650 to 325; the -400 change would take money below 0 and leaves
        // 325.
        Assert.Equal(325f, Money);
        new PlayerCommand(PlayerCommandType.Set, "energy", "150").Execute();
        // Set is capped at max_energy, so 150 gives 100.
        Assert.Equal(100f, S("energy"));
        new PlayerCommand(PlayerCommandType.Change, "max_energy", "-30").Execute();
        // Lowering max_energy to 70 brings energy down to 70 with it.
        Assert.Equal(new[] { 70f, 70f }, new[] { S("max_energy"), S("energy") });
        var change = new PlayerCommand(PlayerCommandType.Change, "energy", "-20") { AllowUndo = true };
        change.Execute(2);
        // The -20 change runs twice (70 → 30), and UnExecute(2) undoes both.
        Assert.Equal(30f, S("energy"));
        change.UnExecute(2);
        Assert.Equal(70f, S("energy"));
        var set = new PlayerCommand(PlayerCommandType.Set, "energy", "5") { AllowUndo = true };
        set.Execute();
        set.UnExecute();
        // Undoing a Set doesn't bring back the earlier 70; energy stays at 5.
        Assert.Equal(5f, S("energy"));
    }

    [Fact]
    public void ItemCommandsAddRemoveAndChangeWithinTheirLimits()
    {
        StartGame();
        var add = new ItemCommand(EntityCommandType.Add, "bicycle") { AllowUndo = true };
        add.Execute(3);
        // Three bicycles add 20 max_energy each.
        Assert.Equal(new[] { 3f, 160f }, new[] { Count("bicycle"), S("max_energy") });
        var price = GameData.Items["bicycle"].GetState("sell_price");
        new ItemCommand(EntityCommandType.Change, "bicycle", "sell_price", "-100").Execute();
        // Taking 100 from a sell_price of 60 would go below 0, so the price stays at 60.
        Assert.Equal(60f, (float)price.Value);
        new ItemCommand(EntityCommandType.Change, "bicycle", "sell_price", "-10").Execute(2);
        // Two steps of -10 give 40, +50% gives 60, and Set puts 7 in place.
        Assert.Equal(40f, (float)price.Value);
        new ItemCommand(EntityCommandType.ChangePercent, "bicycle", "sell_price", "50").Execute();
        Assert.Equal(60f, (float)price.Value);
        new ItemCommand(EntityCommandType.Set, "bicycle", "sell_price", "7").Execute();
        Assert.Equal(7f, (float)price.Value);
        add.UnExecute(2);
        // Undoing two of the three adds leaves one bicycle and 100 + 20 max_energy.
        Assert.Equal(new[] { 1f, 120f }, new[] { Count("bicycle"), S("max_energy") });
        new ItemCommand(EntityCommandType.Remove, "bicycle").Execute(2);
        // Removing two with one held is refused as a whole.
        Assert.Equal(1f, Count("bicycle"));
        new ItemCommand(EntityCommandType.Remove, "bicycle").Execute();
        // Removing the last bicycle brings sell_price back to its data value of 60.
        Assert.Equal(new[] { 0f, 60f, 100f }, new[] { Count("bicycle"), (float)price.Value, S("max_energy") });
        new ItemCommand(EntityCommandType.Add, "phone").Execute(2);
        // Two phones pass the phone's limit, so neither is added.
        Assert.Equal(0f, Count("phone"));
    }

    [Fact]
    public void JobAndActivityCommandsHoldOneJobAndLevelWithinRange()
    {
        StartGame();
        new ActivityCommand(EntityCommandType.Add, "gym").Execute();
        new ActivityCommand(EntityCommandType.LevelUp, "gym").Execute();
        // Gym level 2 adds 10 max_energy.
        Assert.Equal(new[] { 2f, 110f }, new[] { Player.Instance.GetActivity("gym").Level(), S("max_energy") });
        new JobCommand(EntityCommandType.Add, "courier").Execute();
        new JobCommand(EntityCommandType.Add, "clerk").Execute();
        // A second job is refused while one is held.
        Assert.Equal("courier", Player.Instance.CurrentJob.ID);
        var up = new JobCommand(EntityCommandType.LevelUp, "courier") { AllowUndo = true };
        up.Execute();
        Assert.Equal(new[] { 2f, 120f, 5f }, new[] { Courier.Level(), S("max_energy"), S("reputation") });
        up.Execute();
        // Level 3 also needs a bicycle, so a second LevelUp does nothing.
        Assert.Equal(2, Courier.Level());
        up.UnExecute();
        Assert.Equal(new[] { 1f, 110f }, new[] { Courier.Level(), S("max_energy") });
        new JobCommand(EntityCommandType.SetLevel, "courier", "", "4").Execute();
        // Level 4 is past max_level 3 and is ignored; level 3 is set with its threshold of 30
        // experience.
        Assert.Equal(1, Courier.Level());
        new JobCommand(EntityCommandType.SetLevel, "courier", "", "3").Execute();
        Assert.Equal(new[] { 3f, 30f }, new[] { Courier.Level(), Courier.Experience });
        new JobCommand(EntityCommandType.Change, "clerk", "experience", "5").Execute();
        // The clerk job isn't held, so its experience doesn't change.
        Assert.Equal(0f, GameData.Jobs["clerk"].Experience);
        new JobCommand(EntityCommandType.Remove, "clerk").Execute();
        new JobCommand(EntityCommandType.Remove, "courier").Execute();
        Assert.Null(Player.Instance.CurrentJob);
        // Removing the held job sets its level back to 1 and its experience to 0.
        Assert.Equal(new[] { 1f, 0f }, new[] { Courier.Level(), Courier.Experience });
        var training = new ActivityCommand(EntityCommandType.Change, "gym", "experience", "5") { AllowUndo = true };
        training.Execute();
        new ActivityCommand(EntityCommandType.Remove, "gym").Execute();
        training.UnExecute();
        // Undoing the training after the activity is removed doesn't bring the activity back.
        Assert.Null(Player.Instance.GetActivity("gym"));
    }

    [Fact]
    public void OneExperienceGainCanPassSeveralLevels()
    {
        StartGame();
        Click("take_courier_job");
        Click("buy_bicycle");
        new JobCommand(EntityCommandType.Change, "courier", "experience", "40").Execute();
        Assert.Equal(new[] { 3f, 40f }, new[] { Courier.Level(), Courier.Experience });
        // 200 + 100 for get_a_job - 100 for the bicycle + 100 on reaching level 3 gives 300, and
        // max_energy 100 + 20 + 10 + 10 gives 140.
        Assert.Equal(new[] { 300f, 140f }, new[] { Money, S("max_energy") });
        Assert.Equal(5f + 10f + 20f, S("reputation"));
    }

    [Fact]
    public void ImpactAndEventCommandsStackClampUndoAndKeepMaxCount()
    {
        StartGame();
        var motivated = GameData.Impacts["motivated"];
        int added = 0, ended = 0;
        motivated.OnImpactDurationAdd += i => added++;
        motivated.OnImpactEnd += i => ended++;
        var add = new ImpactCommand(ImpactCommandType.add, "motivated") { AllowUndo = true };
        add.Execute(2);
        add.UnExecute();
        // Two adds give 10 days, and one undo takes back one add, leaving 5.
        Assert.Equal(5, motivated.DurationLeft);
        new ImpactCommand(ImpactCommandType.remove, "motivated").Execute(3);
        new ImpactCommand(ImpactCommandType.add, "unknown").Execute();
        // Removing more than once still ends it at 0 with a single end event; the unknown impact
        // is ignored.
        Assert.Equal(new[] { 0, 1, 1 }, new[] { motivated.DurationLeft, added, ended });
        var celebrate = new EventCommand(EventCommandType.Do, "celebration");
        celebrate.Execute();
        celebrate.Execute();
        // Celebration runs once only, adding 20 money and a 5-day motivated; the second Execute
        // does nothing.
        Assert.Equal(new[] { 1f, 220f }, new[] { (float)EventState("celebration", "happened").Value, Money });
        Assert.Equal(5, motivated.DurationLeft);
        EventState("lottery_win", "chance").Value = 1;
        for (var i = 0; i < 3; i++)
            new EventCommand(EventCommandType.Do, "lottery_win").Execute();
        // With chance 1, each of the three runs of lottery_win happens.
        Assert.Equal(3f, (float)EventState("lottery_win", "happened").Value);
    }

    [Fact]
    public void AnAchievedObjectiveStaysAchievedAndRewardsOnce()
    {
        StartGame();
        Click("take_courier_job");
        Click("quit_courier_job");
        Click("take_courier_job");
        Assert.True(GameData.Objectives["get_a_job"].Achieved);
        // Taking the job a second time gives no second 100.
        Assert.Equal(300f, Money);
    }

    [Fact]
    public void DescriptionsNameEachCommandKindWithItsSign()
    {
        StartGame();
        var cases = new (Command, string, bool)[]
        {
            (new PlayerCommand(PlayerCommandType.ChangePercent, "money", "10"), "+20% money", true),
            (new PlayerCommand(PlayerCommandType.Set, "energy", "50"), "energy = 100", true),
            (new PlayerCommand(PlayerCommandType.SetPercent, "money", "50"), "money × 100%", true),
            (new ItemCommand(EntityCommandType.Add, "bicycle"), "+2 bicycle", true),
            (new ItemCommand(EntityCommandType.Remove, "bicycle"), "-2 bicycle", false),
            (new ItemCommand(EntityCommandType.ChangePercent, "bicycle", "sell_price", "-10"), "-20% bicycle sell price", false),
            (new ItemCommand(EntityCommandType.Set, "bicycle", "sell_price", "10"), "bicycle sell price = 20", true),
            (new ActivityCommand(EntityCommandType.LevelUp, "gym"), "gym: level +1", true),
            (new JobCommand(EntityCommandType.SetLevel, "courier", "", "2"), "courier: level 2", true),
            (new ImpactCommand(ImpactCommandType.add, "cold"), "+cold", false),
            (new ImpactCommand(ImpactCommandType.remove, "cold"), "-cold", true),
            (new EventCommand(EventCommandType.Do, "celebration"), "time to celebrate", true),
        };
        // The count of 2 doubles each value in the text: 10% shows as +20% and Set 50 as 100;
        // adding cold or removing a bicycle counts as not positive.
        foreach (var (command, text, positive) in cases)
            Assert.Equal((text, positive), (DescriptionHelpers.GetCommandDescription(command, 2), DescriptionHelpers.IsCommandPositive(command)));
        // Channels go as RRGGBBAA: 0.5 × 255 rounds to 80 hex, and 0.2 × 255 is 51, which is 33
        // hex.
        Assert.Equal("FF800033", DescriptionHelpers.ColorToHex(new Color(1f, 0.5f, 0f, 0.2f)));
        Assert.Equal("", LanguageController.GetStringByID("nope_desc", false, false));
        Assert.Equal("", LanguageController.GetStringByID("nope"));
        // A missing ID gives an empty string either way, but only the call with default flags logs
        // it, so the nope_desc call logs nothing.
        Assert.Equal(new[] { "Log: LanguageController: no text for nope" }, Host.Output.Where(l => l.Contains("no text for nope")));
    }
}
