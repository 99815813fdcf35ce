/*
 * Drives the game through its built scene: StartGame builds it and runs one frame, Click presses a
 * named object, Days runs two seconds of host time per day, and checks read game state or the
 * host's printed lines. Shown returns the last printed line for a path, so each HUD check sees the
 * latest redraw. Tests pin random events by setting an event's chance state to 0 or 1. Save tests
 * write or edit savegame.json in the test's own save folder, and Restart quits and starts again on
 * it.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityStub;
using Xunit;

/// <summary>The core game (days, actions, levels, objectives, events, impacts, save and restart), each through the start's scene.</summary>
public class CoreTests : GameTest
{
    /// <summary>
    /// Reads a player state's current value by name; RuleTests uses it through a static import.
    /// </summary>
    internal static float S(string name) { return PlayerState(name).Value; }
    internal static Job Courier { get { return GameData.GetJob("courier"); } }
    internal static State EventState(string id, string state) { return GameData.Events[id].GetState(state); }
    /// <summary>
    /// A path counts as visible when Host.Find gives an object for it, so an inactive or destroyed
    /// object reads as not visible.
    /// </summary>
    static bool Visible(string path) { return Host.Find(path) != null; }
    /// <summary>
    /// True when any printed line holds the text anywhere in it.
    /// </summary>
    static bool Logged(string text) { return Host.Output.Any(l => l.Contains(text)); }

    [Fact]
    public void StartLoadsDataAndSaveAndShowsTheHud()
    {
        Directory.CreateDirectory(SaveFolder);
        // The file sets only three states: day 8 shows as DAY: 9 once the first frame has run, and
        // every state it leaves out, such as reputation, takes its starting value.
        File.WriteAllText(Path.Combine(SaveFolder, "savegame.json"), "{\"States\":{\"player.day\":8,\"player.money\":345,\"player.max_mood\":120}}");
        StartGame();
        // These counts pin the contents of the data folder; adding or removing an entry there
        // changes this assert.
        Assert.Equal(new[] { 3, 1, 2, 2, 3, 3, 16 }, new[] { GameData.Items.Count, GameData.Activities.Count, GameData.Jobs.Count,
            GameData.Impacts.Count, GameData.Events.Count, GameData.Objectives.Count, GameData.Actions.Count });
        Assert.Equal(0f, S("reputation"));
        Assert.Equal("[HUD/Day] DAY: 9", Shown("HUD/Day"));
        Assert.Equal("[HUD/Money] $345", Shown("HUD/Money"));
        foreach (var s in new[] { "Energy", "Mood", "Hunger" })
        {
            Assert.Equal("[HUD/" + s + "/Name] " + s.ToUpper(), Shown("HUD/" + s + "/Name"));
            Assert.Equal("[HUD/" + s + "/Value] 100", Shown("HUD/" + s + "/Value"));
            // Only Mood's max comes from the save (120); the other two keep 100.
            Assert.Equal("[HUD/" + s + "/Max] " + (s == "Mood" ? "120" : "100"), Shown("HUD/" + s + "/Max"));
        }
    }

    [Fact]
    public void DaysRunDailyCommandsImpactsEventsHudAndSaveEveryFifthDay()
    {
        StartGame();
        // Chance 0 keeps caught_cold from rolling during the three days, so the energy and mood
        // values below hold; it is set to 1 again before the last day.
        EventState("caught_cold", "chance").Value = 0;
        foreach (var a in new[] { "take_courier_job", "buy_phone", "start_gym", "party" })
            Click(a);
        // Start money 200, +100 on taking the job, -150 for the phone, -90 for gym and party
        // together.
        Assert.Equal(60f, Money);
        // StartGame's first frame already ran day 2, so three days end on day 5, a fifth day,
        // which writes the save checked below.
        Days(3);
        Assert.Equal(5, Player.Instance.Day);
        // The job pays a net 48 a day here, which the HUD shows as +$48 / day and 60 + 144 = 204.
        Assert.Equal(60f + 3 * 48, Money);
        // Mood stays at 110, the max_mood the phone raised it to.
        Assert.Equal(new[] { 84f, 94f, 110f, 3f }, new[] { S("energy"), S("hunger"), S("mood"), S("days_worked") });
        Assert.Equal(3f, Courier.Experience);
        Assert.Equal(3f, Player.Instance.GetActivity("gym").Experience);
        // A party gives motivated 5 days, and three days take it to 2.
        Assert.Equal(2, GameData.Impacts["motivated"].DurationLeft);
        Assert.Equal("[HUD/Day] DAY: 5", Shown("HUD/Day"));
        Assert.Equal("[HUD/Money] $204", Shown("HUD/Money"));
        Assert.True(Visible("HUD/Money/Arrows/Up"));
        Assert.Equal("[HUD/MoneyChange] +$48 / day", Shown("HUD/MoneyChange"));
        Assert.Equal("[HUD/Energy/Value] 84", Shown("HUD/Energy/Value"));
        Assert.True(Visible("HUD/Hunger/Arrows/Down"));
        Assert.Contains("\"player.day\":5.0", File.ReadAllText(Path.Combine(SaveFolder, "savegame.json")));
        // Port 1 has no server, so the daily player update is dropped and logged.
        Assert.True(Logged("Client: not connected, UpdatePlayerInfo message dropped"));
        EventState("caught_cold", "chance").Value = 1;
        Days(1);
        Assert.Equal(1f, (float)EventState("caught_cold", "happened").Value);
    }

    [Fact]
    public void ActionButtonsRunActionsOnlyWhenTheirRequirementsHold()
    {
        StartGame();
        Click("buy_phone");
        // The phone costs 150 of the starting 200 and raises max_mood from 100 to 110.
        Assert.Equal(new[] { 50f, 110f }, new[] { Money, S("max_mood") });
        // With 50 left, neither the bicycle nor a second phone is bought; the buttons still take
        // the click, but the action's requirements fail.
        Click("buy_bicycle");
        Click("buy_phone");
        Click("take_courier_job");
        // 50 + 100 from the get_a_job reward, as the objectives test traces.
        Assert.Equal(150f, Money);
        Assert.Equal(1, Player.Instance.GetItem("phone").Count());
        Assert.Null(Player.Instance.GetItem("bicycle"));
        // The clerk job is refused while the courier job is held.
        Click("take_clerk_job");
        Assert.Equal("courier", Player.Instance.CurrentJob.ID);
        Click("quit_courier_job");
        Assert.Null(Player.Instance.CurrentJob);
        Click("start_gym");
        Click("party");
        // Gym and party together cost 90, so 150 becomes 60.
        Assert.Equal(60f, Money);
        Assert.NotNull(Player.Instance.GetActivity("gym"));
        Assert.Equal(5, GameData.Impacts["motivated"].DurationLeft);
    }

    [Fact]
    public void ExperienceLevelsUpWhenTheLevelRequirementsHold()
    {
        StartGame();
        Click("take_courier_job");
        Days(1);
        // A day on the job gives 1 experience, toward the 10 that senior courier needs.
        Assert.Equal("[HUD/JobScreen/Jobs/courier/Progress/Text] SENIOR COURIER ( 1 / 10 )", Shown("Progress/Text"));
        // From 9, the next day reaches 10 and level 2, which adds 5 reputation and 10 max_energy.
        Courier.Experience = 9;
        Days(1);
        Assert.Equal(2, Courier.Level());
        Assert.Equal(new[] { 5f, 110f }, new[] { S("reputation"), S("max_energy") });
        Assert.Equal("[HUD/JobScreen/Jobs/courier/Progress/Text] CHIEF COURIER ( 10 / 30 )", Shown("Progress/Text"));
        // Two days from 29 stop at 30, and the level stays 2 until a bicycle is held, so the third
        // level needs more than experience.
        Courier.Experience = 29;
        Days(2);
        Assert.Equal(2, Courier.Level());
        Assert.Equal(30f, Courier.Experience);
        Click("buy_bicycle");
        var money = Money;
        Days(1);
        Assert.Equal(3, Courier.Level());
        // On the day level 3 is reached, money gains the level 2 pay of 70 and 100 more.
        Assert.Equal(money + 70 + 100, Money);
        // 100 + 20 for the bicycle + 10 per level above 1.
        Assert.Equal(140f, S("max_energy"));
        // No progress bar is shown once the job is at its top level.
        Assert.False(Visible("courier/Progress"));
    }

    [Fact]
    public void JobScreenShowsTheHeldJobOrTheNoJobText()
    {
        StartGame();
        Assert.True(Visible("JobScreen/NoJob"));
        Assert.False(Visible("Jobs/courier"));
        Click("take_courier_job");
        // A frame runs so the screen's new row and texts are printed before they are read.
        Host.Frame();
        Assert.False(Visible("JobScreen/NoJob"));
        Assert.Equal("[HUD/JobScreen/Jobs/courier/Name] C O U R I E R :   T R A I N E E   C O U R I E R ", Shown("courier/Name"));
        var description = Shown("courier/Description");
        Assert.StartsWith("[HUD/JobScreen/Jobs/courier/Description] delivers parcels around town", description);
        Assert.Contains("\t • +$50 / day</color>", description);
        Assert.Contains("\t • -2 energy / day</color>", description);
        Assert.Equal("[HUD/JobScreen/Jobs/courier/Progress/Text] SENIOR COURIER ( 0 / 10 )", Shown("courier/Progress/Text"));
        Click("quit_courier_job");
        Assert.True(Visible("JobScreen/NoJob"));
        Assert.False(Visible("Jobs/courier"));
    }

    /// <summary>
    /// JobScreen lists only jobs and jobs have no sell_price, so no part of the scene offers a sell
    /// button: the row is made from JobScreen's own element prefab, as JobScreen makes its rows.
    /// </summary>
    [Fact]
    public void EntityElementSellsOneOrAll()
    {
        StartGame();
        var screen = Find<JobScreen>();
        // Reads JobScreen's private fields by name, so renaming m_elementPrefab or m_parent breaks
        // this test.
        var field = (System.Func<string, object>)(n => typeof(JobScreen).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen));
        var row = Object.Instantiate((EntityElement)field("m_elementPrefab"));
        row.transform.SetParent((RectTransform)field("m_parent"));
        row.name = "bicycle";
        // The row is made inactive while its entity is set and then enabled again.
        row.gameObject.SetActive(false);
        row.CurrentEntity = GameData.Items["bicycle"];
        row.gameObject.SetActive(true);
        // 300 buys exactly three bicycles at 100 each and leaves 0.
        PlayerState("money").Value = 300;
        for (var i = 0; i < 3; i++)
            Click("buy_bicycle");
        Host.Frame();
        // Sell shows one bicycle's sell_price of 60, and Sell All shows that price times the three
        // held, 180.
        Assert.Equal("[HUD/JobScreen/Jobs/bicycle/Sell/Label] SELL: $60", Shown("bicycle/Sell/Label"));
        Assert.Equal("[HUD/JobScreen/Jobs/bicycle/SellAll/Label] SELL ALL: $180", Shown("bicycle/SellAll/Label"));
        // Each bicycle adds 20 to max_energy: 100 + 3 × 20.
        Assert.Equal(160f, S("max_energy"));
        Click("bicycle/Sell");
        Assert.Equal(new[] { 60f, 140f }, new[] { Money, S("max_energy") });
        Assert.Equal(2, Player.Instance.GetItem("bicycle").Count());
        Click("bicycle/SellAll");
        // Selling the two left brings 120 more (60 + 120 = 180) and takes max_energy back to 100.
        Assert.Equal(new[] { 180f, 100f }, new[] { Money, S("max_energy") });
        Assert.Null(Player.Instance.GetItem("bicycle"));

        // A data file with a comment among its commands, and a visible state with no text.
        GameDataFileLoader.Init(new[] { new TextAsset("<ItemsData><item id=\"watch\"><states><state name=\"sell_price\" value=\"40\"/>" +
            "<state name=\"shine\" value=\"3\" visible=\"true\"/></states><commands><!-- daily --><player state=\"mood\" value=\"1\"/></commands></item></ItemsData>") });
        // The watch was loaded at runtime by the call just above, and the same row now shows it.
        row.CurrentEntity = GameData.Items["watch"];
        new ItemCommand(EntityCommandType.Add, "watch").Execute();
        Host.Frame();
        // The XML comment among the commands is skipped, and the mood command still becomes a
        // daily line.
        Assert.Contains("\t • +1 mood / day", Shown("bicycle/Description"));
        Click("bicycle/Sell");
        // The watch sells for its sell_price of 40: 180 + 40.
        Assert.Equal(220f, Money);
        Assert.Null(Player.Instance.GetItem("watch"));
    }

    [Fact]
    public void ObjectivesOpenAndAreAchievedWithRewardsRowsAndNotifications()
    {
        StartGame();
        Assert.True(Visible("Objectives/get_a_job"));
        Assert.False(Visible("Objectives/courier_career"));
        Assert.False(Visible("ObjectivesList/NoObjectives"));
        // The first objective is opened and announced at start.
        Assert.Equal("[NotificationCenter/objective_open/Text] NEW OBJECTIVE: get a job", Shown("objective_open/Text"));
        Click("take_courier_job");
        Host.Frame();
        Assert.True(GameData.Objectives["get_a_job"].Achieved);
        // Taking the job achieves get_a_job, whose reward takes 200 to 300.
        Assert.Equal(300f, Money);
        Assert.True(Visible("Objectives/get_a_job/Achieved"));
        // An achieved row stays in the list, dimmed to alpha 0.4.
        Assert.Equal(0.4f, Host.Find("Objectives/get_a_job").GetComponent<CanvasGroup>().alpha);
        Assert.True(Visible("NotificationCenter/objective_achieved"));
        Assert.Equal("[NotificationCenter/objective_achieved/Text] OBJECTIVE ACHIEVED: get a job", Shown("objective_achieved/Text"));
        Assert.True(Visible("Objectives/courier_career"));
        Assert.Equal("[NotificationCenter/objective_open/Text] NEW OBJECTIVE: courier career", Shown("objective_open/Text"));
        // A row given another objective no longer follows the first one.
        Host.Find("ObjectivesList/Objectives").transform.GetChild(2).GetComponent<ObjectiveElement>().CurrentObjective = GameData.Objectives["courier_career"];
        // total_money 300 opens first_fortune, yet no row for it is shown.
        PlayerState("total_money").Value = 300;
        Assert.True(GameData.Objectives["first_fortune"].Open);
        Assert.False(Visible("Objectives/first_fortune"));
    }

    [Fact]
    public void EventsRollByChanceMaxCountAndRequirementsNotifyAndAreLogged()
    {
        StartGame();
        EventState("lottery_win", "chance").Value = 0;
        // A ticket costs 10; with chance 0 the win can't happen, so money goes from 200 to 190.
        Click("buy_lottery_ticket");
        Assert.Equal(190f, Money);
        EventState("lottery_win", "chance").Value = 1;
        Click("buy_lottery_ticket");
        // With chance 1 the win comes on the same click: 190 - 10 + 150 = 330.
        Assert.Equal(330f, Money);
        Host.Frame();
        Assert.EndsWith("] you won the lottery", Host.Output.Last(l => l.StartsWith("[NotificationCenter/")));
        EventState("caught_cold", "chance").Value = 1;
        // Even at chance 1, caught_cold doesn't happen on days 3 and 4, since its requirements
        // don't hold yet.
        Days(2);
        Assert.Equal(0f, (float)EventState("caught_cold", "happened").Value);
        Days(4);
        // It happens on days 5, 6 and 7 and then stops at a count of 3, though the days run on to
        // 8.
        Assert.Equal(3f, (float)EventState("caught_cold", "happened").Value);
        Assert.Equal(new[] { 5, 6, 7 }, Find<NotificationCenter>().EventLogs.Where(l => l.TextID1 == "caught_cold").Select(l => l.Day));
        Assert.Contains("{\"TextID1\":\"caught_cold\",\"TextID2\":\"\",\"Day\":7}", File.ReadAllText(Path.Combine(SaveFolder, "savegame.json")));
        PlayerState("total_money").Value = 995;
        // The false argument leaves out the money multiplier, as RuleTests traces; 10 takes
        // total_money from 995 to 1005, and celebration happens on the next frame.
        new PlayerCommand(PlayerCommandType.Change, "money", 10, false).Execute();
        Assert.Equal(374f, Money, 3);
        Host.Frame();
        Assert.Equal(1f, (float)EventState("celebration", "happened").Value);
        Assert.EndsWith("] time to celebrate", Shown(Find<GreatNotification>().name + "/Text"));
    }

    [Fact]
    public void ImpactsRunDailyStackAndEndWhenRemoved()
    {
        StartGame();
        Click("party");
        Click("party");
        // Two parties stack 5 days each.
        Assert.Equal(10, GameData.Impacts["motivated"].DurationLeft);
        var cold = GameData.Impacts["cold"];
        var ended = 0;
        cold.OnImpactEnd += i => ended++;
        // Two colds stack; one day later 5 days are left, so each cold gives 3.
        new ImpactCommand(ImpactCommandType.add, "cold").Execute(2);
        Days(1);
        Assert.Equal(new[] { 9, 5 }, new[] { GameData.Impacts["motivated"].DurationLeft, cold.DurationLeft });
        Assert.Equal(new[] { 77f, 97f }, new[] { S("energy"), S("mood") });
        Click("buy_medicine");
        // Each medicine takes 3 days off: 5 becomes 2, and then 2 reaches 0, which ends the impact
        // and raises OnImpactEnd just once.
        Assert.Equal(2, cold.DurationLeft);
        Click("buy_medicine");
        Assert.Equal(0, cold.DurationLeft);
        Assert.Equal(1, ended);
        Days(1);
        // With the cold gone, a day adds 2 energy and 3 mood.
        Assert.Equal(new[] { 79f, 100f }, new[] { S("energy"), S("mood") });
    }

    [Fact]
    public void SaveAndLoadBringBackTheWholeGame()
    {
        StartGame();
        EventState("lottery_win", "chance").Value = 1;
        foreach (var a in new[] { "take_courier_job", "buy_bicycle", "start_gym", "party", "buy_lottery_ticket" })
            Click(a);
        PlayerState("gold").Value = 3;
        Courier.Experience = 10;
        Days(2);
        // Pausing writes the save and the played_time pref that Restart must keep.
        Host.ApplicationPause(true);
        var saved = new[] { Player.Instance.Day, S("money"), S("total_score"), Courier.Experience, GameData.Impacts["motivated"].DurationLeft };
        var playedTime = PlayerPrefs.GetInt("played_time", 0);
        Assert.True(playedTime > 0);
        Restart();
        // The first day tick runs on the first frame, right after the load.
        Assert.Equal(new[] { saved[0] + 1, saved[1] + 70, saved[2] + 70, saved[3] + 1, saved[4] - 1 }, new[] { Player.Instance.Day,
            S("money"), S("total_score"), Courier.Experience, GameData.Impacts["motivated"].DurationLeft });
        // Experience 10 gave level 2 before the save, and the load keeps that level.
        Assert.Equal(2, Courier.Level());
        // max_energy 130 = 100 + 20 for the bicycle + 10 for level 2; gold and reputation come
        // back from the save.
        Assert.Equal(new[] { 130f, 3f, 5f }, new[] { S("max_energy"), S("gold"), S("reputation") });
        Assert.Equal(1, Player.Instance.GetItem("bicycle").Count());
        Assert.Equal(3f, Player.Instance.GetActivity("gym").Experience);
        Assert.Equal("courier", Player.Instance.CurrentJob.ID);
        Assert.True(GameData.Objectives["get_a_job"].Achieved);
        Assert.True(GameData.Objectives["courier_career"].Open);
        Assert.Equal(1f, (float)EventState("lottery_win", "happened").Value);
        Assert.Contains(Find<NotificationCenter>().EventLogs, l => l.TextID1 == "lottery_win" && l.Day == 2);
        // Quitting and starting again leaves played_time as the pause wrote it.
        Assert.Equal(playedTime, PlayerPrefs.GetInt("played_time", 0));

        // A saved level above max_level (as after an update lowers it) loads as max_level with that
        // level's commands, and an objective that this completes is achieved on load.
        var file = Path.Combine(SaveFolder, "savegame.json");
        // Only the saved courier level is edited, to 5, above the courier's top level of 3.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"job.courier.level\":2.0", "\"job.courier.level\":5.0"));
        Restart();
        Assert.Equal(3, Courier.Level());
        // The loaded level's daily commands are those of level 3, not kept from level 2.
        Assert.Equal(Courier.Levels[3].dailyCommands, Courier.DailyCommands);
        Assert.True(GameData.Objectives["courier_career"].Achieved);
    }

    [Fact]
    public void RestartButtonAsksAndYesStartsANewGameKeepingGoldAndScore()
    {
        StartGame();
        Click("take_courier_job");
        Click("buy_bicycle");
        PlayerState("gold").Value = 2;
        Click("Restart");
        Host.Frame();
        Assert.Equal("[ActionConfirmation/ConfirmWindow/Question] ARE YOU SURE?", Shown("Question"));
        // While the confirmation window is open, other buttons take no click.
        Assert.False(Host.Click("buy_phone"));
        Click("No");
        // Answering No leaves the game running: the job stays and days go on to 3.
        Days(1);
        Assert.Equal(3, Player.Instance.Day);
        Assert.Equal("courier", Player.Instance.CurrentJob.ID);
        Click("Restart");
        Click("Yes");
        Assert.False(Visible("ConfirmWindow"));
        // A new game restarts on day 1 with 200 money, and gold and total_score carry over.
        Assert.Equal(new[] { 1f, 200f, 2f, 150f }, new[] { S("day"), Money, S("gold"), S("total_score") });
        Assert.Empty(Player.Instance.Items);
        Assert.Null(Player.Instance.CurrentJob);
        // The courier job's count is back to 0 in the game data, not just dropped by the player.
        Assert.Equal(0, Courier.Count());
        Days(1);
        // Days run again after the restart, so the new game's first day comes next.
        Assert.Equal(2, Player.Instance.Day);
    }
}
