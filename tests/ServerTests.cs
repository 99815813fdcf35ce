using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using LS2Client;
using LS2ServerLib;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityStub;
using Xunit;

/// <summary>
/// The server's part of the game (chat, profiles, offline income, ban, version check, cheat
/// reports, replies and the player info of the days) against the stand-in server
/// run in this process on 127.0.0.1. The server logs to standard output, kept here in m_serverLog.
/// </summary>
public class ServerTests : GameTest
{
    sealed class LockedWriter : StringWriter
    {
        public override void WriteLine(string value) { lock (this) base.WriteLine(value); }
        public override string ToString() { lock (this) return base.ToString(); }
    }

    readonly List<GameServer.Server> m_servers = new List<GameServer.Server>();
    readonly TextWriter m_console = Console.Out;
    readonly LockedWriter m_serverLog = new LockedWriter();

    public ServerTests()
    {
        Console.SetOut(m_serverLog);
    }

    public override void Dispose()
    {
        m_servers.ForEach(s => s.Stop());
        // Each connection's last line is awaited, so that none reaches the next test's log.
        SpinWait.SpinUntil(() => ServerLogCount(" connected from ") == ServerLogCount(" disconnected"), 2000);
        Console.SetOut(m_console);
        base.Dispose();
    }

    GameServer.Server Server => m_servers.Last();

    int Serve(string version = "1.0", int privileges = 0)
    {
        m_servers.Add(new GameServer.Server(0, version, privileges));
        return Server.Start();
    }

    int ServerLogCount(string text) => Regex.Matches(m_serverLog.ToString(), Regex.Escape(text)).Count;

    /// <summary>Runs frames, with a short real sleep for the server's thread, until done (5 s at most).</summary>
    static void WaitFor(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.ElapsedMilliseconds < 5000, "timed out");
            Host.Frame();
            Thread.Sleep(5);
        }
    }

    static void StartLoggedIn(int port)
    {
        StartGame(port);
        WaitFor(() => Printed("LoginController: logged in"));
    }

    static void Relaunch(int port)
    {
        Host.Quit();
        ResetGame();
        StartGame(port);
    }

    static bool Printed(string text) => Host.Output.Any(l => l.Contains(text));

    static string TextOf(string path) => Host.Find(path).GetComponent<Text>().text;

    static string Bubbles() => string.Join(",", UnityEngine.Object.FindObjectsOfType<MessageBubble>().Select(b => b.Message.Text));

    static void Send(StreamWriter w, MessageType type, object data = null)
    {
        w.WriteLine(JsonConvert.SerializeObject(new Message(type, data == null ? null : JsonConvert.SerializeObject(data))));
    }

    /// <summary>A second device on the wire: logs in as Player2, sends the messages and returns once the server has handled them.</summary>
    static StreamWriter Peer(int port, params (MessageType, object)[] messages)
    {
        var stream = new TcpClient("127.0.0.1", port).GetStream();
        stream.ReadTimeout = 5000;
        var w = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
        foreach (var (type, data) in messages.Prepend((MessageType.Login, new { DeviceID = "peer" })).Append((MessageType.GetClientStatus, null)))
            Send(w, type, data);
        var r = new StreamReader(stream);
        while (!r.ReadLine().Contains("GetClientStatus")) { }
        return w;
    }

    /// <summary>
    /// The game's own client asks for a profile (nothing else does here) and waits for the answer:
    /// all it sent before is handled and answered.
    /// </summary>
    static void SyncWithServer(MessageType type = MessageType.PLAYER_INFO, MessageType reply = MessageType.PLAYER_INFO_SCORE)
    {
        using (var wait = new WaitServerMessage(reply))
        {
            Client.Instance.SendServerMessage(new Message(type, "{\"Player_id\":0}"));
            WaitFor(() => wait.IsDone);
        }
    }

    // Chat with privileges: both channels, sending, channel filtering and switching, the
    // server's system message and removal, and the @name notification only while closed.
    [Fact]
    public void ChatListsChannelsSendsSwitchesRemovesAndNotifiesMentions()
    {
        var port = Serve(privileges: 1);
        StartLoggedIn(port);
        var peer = Peer(port);
        Click("ChatOpen");
        WaitFor(() => Printed("Channel(Clone)/Name] MODERATORS"));
        Host.Type("ChatInput", "hello");
        Click("Send");
        WaitFor(() => Bubbles() == "hello");
        Assert.Equal("", Find<InputField>().text);

        Send(peer, MessageType.Chat, new { text = "for moderators", channel = 2 });
        Send(peer, MessageType.Chat, new { text = "@Player1 look", channel = 1 });
        WaitFor(() => Bubbles() == "hello,@Player1 look");
        Server.Command("say maintenance");
        WaitFor(() => Bubbles().EndsWith(",maintenance"));

        Click("Channel(Clone)#2");
        Assert.Equal("for moderators,maintenance", Bubbles());
        var removed = UnityEngine.Object.FindObjectsOfType<MessageBubble>().First().Message.ID;
        Server.Command("remove " + removed);
        WaitFor(() => Bubbles() == "maintenance");

        Click("ChatClose");
        Send(peer, MessageType.Chat, new { text = "no mention", channel = 2 });
        Send(peer, MessageType.Chat, new { text = "hi @player1", channel = 2 });
        WaitFor(() => Printed("<b><color=#FFCC33FF>Player2:</color></b> hi @player1"));
        Assert.Single(Host.Output, l => l.Contains("CommonNotification(Clone)/Text]"));
    }

    // Chat without privileges: only the public channel; a bubble's menu opens only for another
    // player's message; mention fills the input and profile shows that player without gold.
    [Fact]
    public void ChatWithoutPrivilegesListsPublicChannelAndOffersMentionAndProfile()
    {
        var port = Serve();
        StartLoggedIn(port);
        var peer = Peer(port);
        Click("ChatOpen");
        Send(peer, MessageType.Chat, new { text = "hi", channel = 1 });
        WaitFor(() => Bubbles() == "hi");
        Server.Command("say welcome");
        Host.Type("ChatInput", "mine");
        Click("Send");
        WaitFor(() => Bubbles() == "hi,welcome,mine");
        Assert.True(Printed("Channel(Clone)/Name] GENERAL"));
        Assert.False(Printed("MODERATORS"));

        Click("Message(Clone)#2");
        Click("Message(Clone)#3");
        Assert.Null(Host.Find("ChatMessageActions"));
        Click("Message(Clone)#1");
        Click("Mention");
        Assert.Equal("@Player2 ", Find<InputField>().text);
        Assert.Null(Host.Find("ChatMessageActions"));

        Click("Message(Clone)#1");
        Click("Profile");
        WaitFor(() => TextOf("PlayerInfo/PlayerName") == "Player2");
        Assert.Null(Host.Find("PlayerInfo/PlayerGold"));
        Assert.Null(Host.Find("PlayerInfo/PlayedTime"));
    }

    // Player profile: dashes until the reply, then the other player's stored info; gold and played time
    // with privileges; online while connected, the last login (local time) once offline.
    [Fact]
    public void PlayerProfileShowsAnotherPlayersInfo()
    {
        var port = Serve(privileges: 1);
        StartLoggedIn(port);
        var peer = Peer(port, (MessageType.UpdatePlayerInfo, new LS2Server.PlayerInfo
        {
            Money = 1234.4f, Day = 12, Gold = 3, TotalScore = 5678, JobID = "courier", JobLevel = 2, PlayedTime = 93784
        }));
        var screen = Find<PlayerInfoScreen>();
        screen.Show(2);
        foreach (var text in new[] { "PlayerName", "PlayerMoney", "PlayerDay", "PlayerJob", "TotalScore", "Country", "LastLogin" })
            Assert.Equal("-", TextOf("PlayerInfo/" + text));
        WaitFor(() => TextOf("PlayerInfo/PlayerName") == "Player2");
        Assert.Equal("$1,234", TextOf("PlayerInfo/PlayerMoney"));
        Assert.Equal("DAY 12", TextOf("PlayerInfo/PlayerDay"));
        Assert.Equal("SENIOR COURIER", TextOf("PlayerInfo/PlayerJob"));
        Assert.Equal("TOTAL SCORE 5,678", TextOf("PlayerInfo/TotalScore"));
        Assert.Equal("UNKNOWN", TextOf("PlayerInfo/Country"));
        Assert.Equal("Gold 3", TextOf("PlayerInfo/PlayerGold"));
        Assert.Equal("Played Time: 1d:02h:03m:04s", TextOf("PlayerInfo/PlayedTime"));
        Assert.NotNull(Host.Find("PlayerInfo/Online"));
        Assert.Equal("", TextOf("PlayerInfo/LastLogin"));

        screen.Close();
        peer.Dispose();
        WaitFor(() => ServerLogCount("connection 2 disconnected") == 1);
        screen.Show(2);
        WaitFor(() => TextOf("PlayerInfo/PlayerName") == "Player2");
        Assert.Null(Host.Find("PlayerInfo/Online"));
        var login = DateTime.ParseExact(TextOf("PlayerInfo/LastLogin").Substring("LAST LOGIN ".Length), "MM.dd.yyyy H:mm:ss", null);
        Assert.InRange(DateTime.Now - login, TimeSpan.Zero, TimeSpan.FromMinutes(1));
    }

    // The days' server part: on day 5 the player's info goes to the server (not on day 4); the
    // profile shows it, a job without levels by its own name.
    [Fact]
    public void PlayerInfoReachesServerEveryFifthDay()
    {
        StartLoggedIn(Serve());
        Click("buy_phone");
        Click("take_clerk_job");
        var screen = Find<PlayerInfoScreen>();
        Days(4 - Player.Instance.Day);
        screen.Show(1);
        WaitFor(() => Printed("PlayerDay] DAY 0"));
        Assert.Equal("-", TextOf("PlayerInfo/PlayerJob"));
        screen.Close();
        Days(1);
        screen.Show(1);
        WaitFor(() => Printed("PlayerDay] DAY 5"));
        Assert.Equal("CLERK", TextOf("PlayerInfo/PlayerJob"));
    }

    /// <summary>
    /// Saves, stores the server time of `minutes` ago as a previous run would have, starts again and
    /// waits until the new time reply is handled; returns the money the courier has then without
    /// offline income ($50 a day: the reply may come in the first frame, after its day).
    /// </summary>
    static float ComeBackAfter(int port, int minutes)
    {
        var saved = DateTime.Now.AddMinutes(-minutes).ToBinary().ToString();
        Host.ApplicationPause(true);
        var money = Money - 50 * Player.Instance.Day;
        ObscuredPrefs.SetBool("offlineIncome_hasSevedTime", true);
        ObscuredPrefs.SetString("offlineIncome_savedTime", saved);
        Relaunch(port);
        WaitFor(() => ObscuredPrefs.GetString("offlineIncome_savedTime", "") != saved);
        return money + 50 * Player.Instance.Day;
    }

    // Offline income: a job with daily money but no time machine pays nothing; with the time machine,
    // 20000 minutes away pays every tier (courier $50: 10×20 + 60×10 + 1440×2 + 4320 + 10080/3
    // minutes = 11360 × 50); the window shows it and closes.
    [Fact]
    public void OfflineIncomePaysTiersWithTimeMachineAndJob()
    {
        var port = Serve();
        StartGame();
        PlayerState("total_money").Value = 1000; // first_fortune done before: no reward joins the payout
        Click("take_courier_job");
        var before = ComeBackAfter(port, 20000);
        Assert.Equal(before, Money);
        Assert.Null(Host.Find("OfflineIncomeContent"));

        PlayerState("money").Value = 600;
        Click("buy_time_machine");
        before = ComeBackAfter(port, 20000);
        Assert.Equal(before + 568000, Money);
        Assert.True(Printed("[OfflineIncome/OfflineIncomeContent/Text] THE TIME MACHINE BROUGHT YOU | +$568,000"));
        Click("OfflineIncomeClose");
        Assert.Null(Host.Find("OfflineIncomeContent"));
        Assert.False(GameController.Instance.IsPaused());
    }

    // The server's ban disconnects the player and shows the reason over the fader.
    [Fact]
    public void BanDisconnectsAndShowsReason()
    {
        StartLoggedIn(Serve());
        Click("ChatOpen");
        Server.Command("ban 1 too many bots");
        WaitFor(() => Printed("[OnPlayerBan/BanContent/Text] You are banned | too many bots"));
        Assert.True(Printed("Client: disconnected"));
        // The notice takes the clicks of the window under it, which would lift the fader.
        Assert.False(Host.Click("ChatClose"));
        Assert.True(GameController.Instance.IsPaused());
    }

    // Version check: the same version changes nothing; another one disconnects and shows the notice,
    // which closes.
    [Fact]
    public void VersionCheckDisconnectsOnlyOnAnotherVersion()
    {
        StartLoggedIn(Serve());
        SyncWithServer();
        Assert.Null(Host.Find("VersionContent"));
        Assert.False(Printed("Client: disconnected"));

        Relaunch(Serve("2.0"));
        WaitFor(() => Printed("[GameVersionController/VersionContent/Text] A NEW VERSION"));
        Assert.True(Printed("Client: disconnected"));
        Click("VersionClose");
        Assert.Null(Host.Find("VersionContent"));
        Assert.False(GameController.Instance.IsPaused());
    }

    // Cheat report: after CheatDetected every save reports CHEAT_DETECT, also after a restart; a save
    // before it reports nothing.
    [Fact]
    public void CheatReportReachesServerOnEverySave()
    {
        var port = Serve();
        StartLoggedIn(port);
        Host.ApplicationPause(true);
        SyncWithServer();
        Assert.Equal(0, ServerLogCount("CHEAT_DETECT from player 1"));

        GameController.Instance.CheatDetected();
        Host.ApplicationPause(true);
        Host.ApplicationPause(true);
        SyncWithServer();
        Assert.Equal(2, ServerLogCount("CHEAT_DETECT from player 1"));

        Relaunch(port);
        WaitFor(() => Printed("LoginController: logged in"));
        Host.ApplicationPause(true);
        SyncWithServer();
        Assert.Equal(3, ServerLogCount("CHEAT_DETECT from player 1"));
    }

    // WaitServerMessage: done with the message once one of its type arrives (not another type); after
    // Dispose it no longer takes messages.
    [Fact]
    public void WaitServerMessageTakesItsTypeUntilDisposed()
    {
        StartLoggedIn(Serve());
        var score = new WaitServerMessage(MessageType.PLAYER_INFO_SCORE);
        SyncWithServer(MessageType.GetClientStatus, MessageType.GetClientStatus);
        Assert.False(score.IsDone);

        Client.Instance.SendServerMessage(new Message(MessageType.PLAYER_INFO, "{\"Player_id\":1}"));
        WaitFor(() => score.IsDone);
        Assert.Equal(MessageType.PLAYER_INFO_SCORE, score.Message.Type);
        Assert.Contains("\"Name\":\"Player1\"", score.Message.DataAsString);

        score.Dispose();
        SyncWithServer();
        Assert.Contains("Player1", score.Message.DataAsString);
    }
}
