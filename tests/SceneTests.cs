/*
 * Drives the game's scene features on a started game, through clicks, frame, time and day
 * advances, and checks the results in scene objects, player state and the host's output lines.
 * Count, Hidden and PauseAndResume are shared helpers for these checks. Many tests call Restart to
 * see what survives a relaunch. Restart evidently empties Host.Output: after it, counts that were
 * already above zero are asserted as 0 or 1. Checks on Output.Last() must come right after the
 * action that writes the line.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using Xunit;

/// <summary>
/// The scene parts (pause, exit, colours, sound, notifications, ads, social, checks and UI helpers),
/// each through the game's own components on the start's scene.
/// </summary>
public class SceneTests : GameTest
{
    /// <summary>
    /// Counts matching lines, not occurrences. The total covers every line since the output was
    /// last emptied, so a count adds up through the whole test.
    /// </summary>
    static int Count(string text)
    {
        return Host.Output.Count(l => l.Contains(text));
    }

    static T Hidden<T>() where T : Component
    {
        // Passing true includes inactive objects, so this also finds components hidden at start.
        // It gives the first match under HUD, or null when there is none, as the restart check in
        // the share test needs.
        return Host.Find("HUD").GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// Each pass is one pause and one resume. The ad test counts pauses this way: 1 + 10 pauses
    /// show no interstitial, and the 12th shows one.
    /// </summary>
    static void PauseAndResume(int times)
    {
        for (var i = 0; i < times; i++)
        {
            Click("Pause");
            Click("Unpause");
        }
    }

    [Fact]
    public void PauseStopsDaysAndBackgroundingSavesAndPauses()
    {
        StartGame();
        var day = Player.Instance.Day;
        Click("Pause");
        // Three day ticks while paused leave the day unchanged.
        Days(3);
        Assert.Equal(day, Player.Instance.Day);
        // Host.Click returns false when the button can't be clicked, and Restart is not clickable
        // while paused.
        Assert.False(Host.Click("Restart"));
        Click("Unpause");
        Days(1);
        Assert.Equal(day + 1, Player.Instance.Day);

        // Backgrounding both pauses and saves. Later day ticks leave the day alone, and the
        // Unpause button appears.
        Host.ApplicationPause(true);
        Days(2);
        Assert.Equal(day + 1, Player.Instance.Day);
        Assert.NotNull(Host.Find("Unpause"));
        // The first day tick of a start runs on the loaded game.
        Restart();
        // Worked example: with day 4 at the start, day 5 is saved on backgrounding, and the
        // reloaded game's first tick makes it 6 (day + 2).
        Assert.Equal(day + 2, Player.Instance.Day);
    }

    [Fact]
    public void ExitSavesThenQuits()
    {
        StartGame();
        Days(1);
        var day = Player.Instance.Day;
        Click("Exit");
        // The quit request is only seen after a frame.
        Host.Frame();
        Assert.True(Host.QuitRequested);
        Restart();
        // The saved day plus the loaded start's first tick gives day + 1.
        Assert.Equal(day + 1, Player.Instance.Day);
    }

    [Fact]
    public void ColourSchemeFromPrefsAndButtons()
    {
        // The pref is set before the game starts, so the start picks Light.
        PlayerPrefs.SetString("ColorScheme", "Light");
        StartGame();
        var game = GameController.Instance;
        var background = Host.Find("HUD/Background").GetComponent<Image>();
        var pause = Host.Find("HUD/Pause").GetComponent<Button>();
        Assert.Equal("background_light", background.sprite.name);
        Assert.Equal(game.Light.Header_btn_normal, pause.colors.normalColor);

        Click("DarkScheme");
        Assert.Equal("background_dark", background.sprite.name);
        Assert.Equal(game.Dark.Header_btn_normal, pause.colors.normalColor);
        Assert.Equal(game.Dark.Header_btn_pressed, pause.colors.pressedColor);
        Assert.Equal(game.Dark.Line, pause.colors.disabledColor);
        // With the background removed, switching the scheme must still recolour the buttons.
        Object.DestroyImmediate(background.gameObject);
        Click("LightScheme");
        Assert.Equal(game.Light.Header_btn_normal, pause.colors.normalColor);
    }

    [Fact]
    public void SoundSwitchAndRotationLockAreKept()
    {
        StartGame();
        Click("Sound");
        // The click on Sound is still heard, because it plays before sound is switched off.
        Assert.Equal("Sound: click from HUD/Sound", Host.Output.Last());
        Click("Pause");
        Click("Unpause");
        // With sound off, the pause and unpause clicks add no line, so the count stays at 1.
        Assert.Equal(1, Count("Sound: "));
        Click("Rotation");
        Assert.False(Screen.autorotateToPortrait);

        Restart();
        Assert.EndsWith("SOUNDS OFF", Shown("HUD/Sound/Label"));
        Assert.EndsWith("ROTATION LOCKED", Shown("HUD/Rotation/Label"));
        Assert.False(Screen.autorotateToPortrait);
        // Sound comes back on with this click, so the Rotation click after it is the one that is
        // heard.
        Click("Sound");
        Click("Rotation");
        Assert.True(Screen.autorotateToPortrait);
        Assert.Equal("Sound: click from HUD/Rotation", Host.Output.Last());
        // A button that is not interactable stays silent.
        Host.Find("HUD/Pause").GetComponent<Button>().interactable = false;
        Assert.False(Host.Click("Pause"));
        // The disabled button's click is refused and adds no sound line.
        Assert.Equal(1, Count("Sound: "));
    }

    [Fact]
    public void NotificationsShowFadeAndAreReused()
    {
        StartGame();
        Assert.EndsWith("NEW OBJECTIVE: get a job", Shown("NotificationCenter/objective_open/Text"));
        var center = NotificationCenter.Instance;
        Assert.Equal(("objective_open", "get_a_job"), (center.EventLogs[0].TextID1, center.EventLogs[0].TextID2));
        center.MakeCommonNotification("hello");
        var common = Host.Find("NotificationCenter/CommonNotification(Clone)");
        Host.Frame();
        Assert.EndsWith("hello", Shown("CommonNotification(Clone)/Text"));
        // After 4.5 s the common notification has faded and is inactive.
        Host.Run(4.5f);
        Assert.False(common.activeSelf);
        center.MakeCommonNotification("again");
        // The inactive instance is shown again instead of creating a new one.
        Assert.True(common.activeSelf);
        Assert.Single(center.transform.Cast<Transform>(), t => t.name == common.name);
        // The pool grows only while every instance is shown.
        center.MakeCommonNotification("third");
        Assert.Equal(2, center.transform.Cast<Transform>().Count(t => t.name == common.name));

        // Passing true shows the GreatNotification. Its log entry records the current day.
        center.MakeEventNotification("lottery_win", true);
        Host.Frame();
        Assert.EndsWith("you won the lottery", Shown("NotificationCenter/GreatNotification/Text"));
        var log = center.EventLogs.Last();
        Assert.Equal(("lottery_win", Player.Instance.Day), (log.TextID1, log.Day));
    }

    [Fact]
    public void RewardedVideoDoublesMoneyGainsForFiveMinutes()
    {
        StartGame();
        Click("take_courier_job");
        Days(1);
        // The first job day is left out, so the gain is measured over an ordinary day.
        var money = Money;
        Days(1);
        var gain = Money - money;
        Click("WatchVideo");
        Host.Frame();
        // The bonus lasts 300 s, shown as 05:00.
        Assert.EndsWith("05:00", Shown("WatchVideo/Timer"));
        money = Money;
        Days(1);
        Assert.Equal(2 * gain, Money - money);
        // The next video waits until the bonus ends.
        Assert.False(Host.Click("WatchVideo"));

        // After the full 300 s the multiplier is back at 1.
        Host.Run(300);
        Assert.Equal(1f, (float)PlayerCommand.MoneyMultiplier);
        Click("WatchVideo");
        // The multiplier is 2 again within 3 s of starting the second video.
        Host.Run(3);
        Assert.Equal(2f, (float)PlayerCommand.MoneyMultiplier);
        // Destroying the button ends the bonus at once.
        Object.DestroyImmediate(Host.Find("HUD/WatchVideo"));
        Assert.Equal(1f, (float)PlayerCommand.MoneyMultiplier);
    }

    [Fact]
    public void InterstitialsBannerAndAdsOff()
    {
        StartGame();
        Click("Pause");
        // Fading in again while shown is ignored: it counts as one show.
        for (var i = 0; i < 12; i++)
            ScreenFader.Instance.FadeIn();
        Click("Unpause");
        PauseAndResume(10);
        Assert.Equal(0, Count("InterstitialAd: shown"));
        Click("Pause");
        Assert.Equal(1, Count("InterstitialAd: shown"));
        Click("Unpause");
        // Ticking from day 299 to 300 shows the second interstitial.
        PlayerState("day").Value = 299;
        Days(1);
        Assert.Equal(2, Count("InterstitialAd: shown"));

        var ads = AdController.Instance;
        ads.RequestBanner();
        ads.ShowBanner();
        ads.HideBanner();
        // While a banner exists it reports the screen width by 50 px. Once destroyed it reports
        // zero.
        Assert.Equal(new Vector2(Screen.width, 50), ads.GetBannerSizeInPixels());
        ads.DestroyBanner();
        Assert.Equal(Vector2.zero, ads.GetBannerSizeInPixels());
        Assert.All(new[] { "shown", "hidden", "destroyed" }, w => Assert.Equal(1, Count("BannerView: " + w)));

        // Ads are switched off before the restart, so the reloaded scene has no promotion objects.
        // Twelve pause cycles, which showed an ad before, show none, and a banner request logs
        // nothing.
        ads.AllowAD = false;
        Restart();
        Assert.Null(Find<CrossGameAd>());
        Assert.Null(Host.Find("DownloadGame"));
        PauseAndResume(12);
        ads = AdController.Instance;
        ads.RequestBanner();
        Assert.Equal(0, Count("InterstitialAd: shown") + Count("BannerView"));
    }

    [Fact]
    public void CrossPromotionOpensTheStoreOnce()
    {
        StartGame();
        Click("CrossGameAd/Download");
        // A second click on either download button is refused, so each store link is opened
        // exactly once.
        Assert.False(Host.Click("CrossGameAd/Download"));
        Click("DownloadGame");
        Assert.False(Host.Click("DownloadGame"));
        Assert.Equal(1, Count("OpenURL: market://details?id=com.belsara.drivingschool"));
        Assert.Equal(1, Count("OpenURL: market://details?id=com.belsara.RoadDraw"));
    }

    [Fact]
    public void FacebookEventsAndShares()
    {
        StartGame();
        Host.ApplicationPause(true);
        Host.ApplicationPause(false);
        // The start logs game_start. Backgrounding logs game_end, and returning logs game_start
        // again.
        Assert.Equal(2, Count("FB: app event game_start"));
        Assert.Equal(1, Count("FB: app event game_end"));
        // Backgrounding left the game paused.
        Click("Unpause");

        // FacebookShare's Start hides it; here the test is what shows it.
        var share = Hidden<FacebookShare>().gameObject;
        share.SetActive(true);
        Click("Share");
        // Sharing hides the panel and gives 1 gold.
        Assert.False(share.activeSelf);
        Assert.Equal(1, Count("FB: shared https://store.example/android/app"));
        Assert.Equal(1f, (float)PlayerState("gold").Value);

        Assert.False(Hidden<FacebookShareButton>().gameObject.activeSelf);
        // The share button stays hidden at first and can be clicked after 15 days. After a click
        // and one more day it is hidden again, and gold rises to 2.
        Days(15);
        Click("ShareButton");
        Days(1);
        Assert.False(Hidden<FacebookShareButton>().gameObject.activeSelf);
        Assert.Equal(1, Count("OpenURL: https://www.facebook.com/sharer/sharer.php?u=https://store.example/android/app"));
        Assert.Equal(2f, (float)PlayerState("gold").Value);

        Restart();
        // After the restart the button is gone from HUD entirely. Quitting logs a single game_end.
        Assert.Null(Hidden<FacebookShareButton>());
        Host.Quit();
        Assert.Equal(1, Count("FB: app event game_end"));
    }

    [Fact]
    public void AnalyticsAndAttribution()
    {
        StartGame();
        var initialized = Host.Output.IndexOf("Log: GameAnalytics: initialized");
        // The initialized line must come before the first design event. If either line is missing,
        // an index of -1 makes the range fail.
        Assert.InRange(initialized, 0, Host.Output.FindIndex(l => l.Contains("design event")) - 1);
        Assert.Equal(1, Count("AppsFlyer: initialized, callbacks to AppsFlyerTrackerCallbacks"));
        Click("take_courier_job");
        // The event's value is the current day.
        Assert.Equal(1, Count("GameAnalytics: design event Objective:Achieved:get_a_job = " + Player.Instance.Day));
    }

    [Fact]
    public void StoreInstallCheckHoldsTheGame()
    {
        // The scene is built directly with 1 instead of through StartGame. In this run the store
        // notice appears after 4 s.
        SceneBuilder.Build(DataFolder, 1);
        Host.Run(4);
        Assert.EndsWith("PLEASE INSTALL THE GAME FROM GOOGLE PLAY TO PLAY IT.", Shown("StoreNotice/Text"));
        Assert.False(Host.Click("Pause"));
        Assert.False(Host.Click("buy_bicycle"));
        Host.ApplicationPause(true);
        Host.ApplicationPause(false);
        // A window over the fader can't lift it either: the notice takes its clicks.
        ActionConfirmation.Confirm(null, null);
        Assert.False(Host.Click("Yes"));
        Host.Run(4);
        Assert.Equal(1, Player.Instance.Day);
        // After all of this the game is still on day 1 with its starting $200.
        Assert.Equal(200f, Money);
    }

    [Fact]
    public void PlatformOnlyObjects()
    {
        StartGame();
        var hud = Host.Find("HUD");
        Host.Child(hud, "AndroidOnly").AddComponent<CheckPlatform>().m_requiredPlatform = RuntimePlatform.Android;
        Host.Child(hud, "IosOnly").AddComponent<CheckPlatform>().m_requiredPlatform = RuntimePlatform.IPhonePlayer;
        // The components act after one frame. The iOS-only objects are removed and the
        // Android-only object is kept, so the host runs as Android.
        Host.Frame();
        Assert.Null(Host.Find("IosRate"));
        Assert.Null(Host.Find("IosOnly"));
        Assert.NotNull(Host.Find("AndroidOnly"));
    }

    [Fact]
    public void ShownWhileTheRequirementHolds()
    {
        StartGame();
        var hint = Hidden<EnableRequirement>().gameObject;
        PlayerState("money").Value = 499;
        Assert.False(hint.activeSelf);
        // The hint turns on exactly at 500, during the state change, with no frame needed. The
        // text only shows after a frame.
        PlayerState("money").Value = 500;
        Assert.True(hint.activeSelf);
        Host.Frame();
        Assert.EndsWith("YOU CAN AFFORD A TIME MACHINE NOW", Shown("TimeMachineHint/Text"));
        PlayerState("money").Value = 100;
        Assert.False(hint.activeSelf);
    }

    [Fact]
    public void ProgressViewsById()
    {
        StartGame();
        var first = ProgressView.Get("gym");
        // Get returns the same view for an id and creates it under ProgressViews.
        Assert.Same(first, ProgressView.Get("gym"));
        Assert.Equal("ProgressViews", first.transform.parent.name);
        first.DelayHide(2f);
        var second = ProgressView.Get("courier");
        Host.Frame();
        // After a frame the second view sits 80 × 1.07 = 85.6 below the first, checked to 3
        // decimals.
        Assert.Equal(first.transform.localPosition.y - 80f * 1.07f, second.transform.localPosition.y, 3);

        Host.Run(1.5f);
        // Passing false only looks the view up. The courier view, never told to hide, is gone
        // after 1.5 s.
        Assert.Null(ProgressView.Get("courier", false));
        Assert.Same(first, ProgressView.Get("gym", false));
        Host.Run(2f);
        // The gym view outlives the courier view and is gone by 3.5 s, after which no child views
        // remain.
        Assert.Null(ProgressView.Get("gym", false));
        Assert.Equal(0, Host.Find("ProgressViews").transform.childCount);
    }

    [Fact]
    public void ErrorShowsOverTheFader()
    {
        StartGame();
        var day = Player.Instance.Day;
        ErrorNotify.Instance.ShowError("CONNECTION LOST");
        Host.Frame();
        Assert.EndsWith("CONNECTION LOST", Shown("ErrorNotify/ErrorContainer/Text"));
        // The error blocks Pause and stops the days.
        Assert.False(Host.Click("Pause"));
        Days(2);
        Assert.Equal(day, Player.Instance.Day);
    }

    [Fact]
    public void UiHelpers()
    {
        StartGame();
        // ObjectsVirtualParent: the action buttons follow the panel's enable state.
        var panel = Host.Find("HUD/ActionsPanel");
        panel.SetActive(false);
        // With the panel inactive, eat can't be clicked. Once it is active again, eat can be
        // clicked.
        Assert.False(Host.Click("eat"));
        panel.SetActive(true);
        Click("eat");

        // DisabledButtonColorExtend: the video button greys out while it is not interactable.
        var image = Host.Find("WatchVideo").GetComponent<Image>();
        var label = Host.Find("WatchVideo/Label").GetComponent<Text>();
        Assert.Equal((Color.white, 1f), (image.color, label.color.a));
        Click("WatchVideo");
        Host.Frame();
        // While a video plays, the button is greyed to 0.5 with alpha 0.6 and the label alpha
        // drops to 0.2.
        Assert.Equal((new Color(0.5f, 0.5f, 0.5f, 0.6f), 0.2f), (image.color, label.color.a));

        // ColorSchemeButton's picker: an empty name gives DefaultColor, an unknown one black.
        var scheme = GameController.Instance.CurrentColorScheme;
        Assert.Equal(scheme.DefaultColor, new ColorSchemeColorPicker { ColorName = "" }.GetColor());
        Assert.Equal(Color.black, new ColorSchemeColorPicker { ColorName = "Nope" }.GetColor());

        // ProgressBar: the job row's bar fills with experience, from the low colour to the screen's.
        Click("take_courier_job");
        Days(2);
        var bar = Host.Find("JobScreen/Jobs").GetComponentInChildren<ProgressBar>();
        var fill = bar.transform.GetChild(0).GetComponent<Image>();
        // Worked example: experience 5 gives a fill of 0.5.
        Assert.Equal(Player.Instance.CurrentJob.Experience / 10f, fill.fillAmount);
        // At a fill of 0.5 the colour is (0.55, 0.55, 0.6).
        Assert.Equal(Color.Lerp(new Color(0.9f, 0.5f, 0.3f), new Color(0.2f, 0.6f, 0.9f), fill.fillAmount), fill.color);

        // EventElement: setting the day writes its label.
        var row = Host.Child(Host.Find("HUD"), "EventRow");
        var element = row.AddComponent<EventElement>();
        var dayText = Host.Child(row, "Day").AddComponent<Text>();
        // A row made by hand has no day text, so the element's m_dayText is wired to the new Text.
        SceneBuilder.Set(element, "m_dayText", dayText);
        element.Day = 7;
        Assert.Equal("DAY: 7", dayText.text);
    }
}
