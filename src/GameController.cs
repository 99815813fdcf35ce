/*
 * Singleton that starts the game and runs its clock. Awake sets the color scheme, loads data files
 * and player states, schedules DayTick every two seconds and loads the save. Each unpaused tick
 * advances impacts, raises OnNextDay, fires random events and OnGameUpdate, saves every fifth day
 * and shows an interstitial every 300th. Saving also records the played time gathered in Update
 * and reports a stored cheat flag to the server. Restarting resets the player and data and leaves
 * the game paused.
 */
using System;
using System.Linq;
using System.Globalization;

using CodeStage.AntiCheat.ObscuredTypes;
using GameAnalyticsSDK;
using LS2Client;
using LS2ServerLib;
using UnityEngine;


public class GameController : MonoBehaviourSingleton<GameController>
{
    /// <summary>
    /// Passed to GameDataFileLoader on every InitData call, including restarts.
    /// </summary>
    [SerializeField] private TextAsset[] m_dataFilesAssets;

    [SerializeField] private bool m_loadSavedGame = true;

    private bool m_pause;

    #region Delegates and Events

    public static event Action OnNextDay;
    public static Action OnGameUpdate;
    public static Action OnGameRestart;
    public static Action<ColorScheme> ColorSchemeChanged;
    #endregion

    /// <summary>
    /// Seconds of game time since the last Save, accumulated each frame in Update.
    /// </summary>
    private float m_timeFromLastSave = 0;

    public bool ForceLightScheme;
    public ColorScheme Light;
    public ColorScheme Dark;
    public ColorScheme CurrentColorScheme;

    // Use this for initialization

    #region Other

    private void Awake()
    {


        GameAnalytics.Initialize();
        // The saved scheme defaults to "Dark"; any other stored value leaves CurrentColorScheme
        // unchanged, and ForceLightScheme overrides it.
        var skin = PlayerPrefs.GetString("ColorScheme", "Dark");
        if (ForceLightScheme)
            SetColorScheme(Light);
        else
            switch (skin)
            {
                case "Light":
                    SetColorScheme(Light);
                    break;
                case "Dark":
                    SetColorScheme(Dark);
                    break;
            }
        Application.targetFrameRate = 60;
        // Data and player states are created before LoadGame so that loading finds states to
        // overwrite.
        InitData();

        // The first tick runs immediately, then every 2 seconds of scaled game time.
        InvokeRepeating("DayTick", 0, 2.0f);
        SaveGameSystem.Instance.LoadGame();

        // Only events that are visible and have happened produce a notification.
        foreach (var ev in GameData.Events)
        {
            ev.Value.OnEvent += (e =>
            {
                if (e.IsVisible && e.IsHappened)
                    NotificationCenter.Instance.MakeEventNotification(e.ID, e.Great);
            });
        }
    }

    public void SetColorScheme(ColorScheme c)
    {
        CurrentColorScheme = c;
        if (ColorSchemeChanged != null) ColorSchemeChanged(CurrentColorScheme);
    }

    public void InjectionDetected()
    {
    }

    public void CheatDetected()
    {
        Debug.LogWarning("Cheat detected!");

        GameAnalytics.NewDesignEvent("cheating:cheat_detected");
        ObscuredPrefs.SetInt("cheat_detected", 1);
    }

    public void Save()
    {
        // Only whole seconds are added and the fraction is dropped by the reset below: 12.7 s adds
        // 12.
        ObscuredPrefs.SetInt("played_time", ObscuredPrefs.GetInt("played_time", 0) + (int) m_timeFromLastSave);
        if (RuntimePlatform.WindowsPlayer == Application.platform && Debug.isDebugBuild)
        {
            ObscuredPrefs.SetInt("played_time", 999999999);
        }
        m_timeFromLastSave = 0;
        // The flag set by CheatDetected stays in prefs, so every later save sends the message
        // again.
        if (ObscuredPrefs.GetInt("cheat_detected", 0) == 1)
            Client.Instance.SendServerMessage(new Message(MessageType.CHEAT_DETECT));
        SaveGameSystem.Instance.SaveGame();
    }

    public void RestartGame()
    {
        // The game stays paused afterwards; UnPause is not called here.
        Pause();
        Player.Instance.OnRestart();
        InitData();
        if (OnGameRestart != null)
            OnGameRestart();
        UpdateGame();
        Save();
    }

    #endregion

    #region Pause and Unpause

    public void InitData()
    {
        GameDataFileLoader.Init(m_dataFilesAssets);
        foreach (var s in GameData.PlayerStates)
        {
            Player.Instance.AddPlayerState(s, true);
        }
        // While the stored flag is set, each InitData call executes an Add item command for
        // time_machine.
        if (ObscuredPrefs.GetBool("permanent_time_machine", false))
        {
            new ItemCommand(EntityCommandType.Add, "time_machine").Execute(1);
        }
    }

    public void Pause()
    {
        // Pause state lives on the singleton instance, whichever object the call is made on.
        Instance.m_pause = true;
    }

    public void UnPause()
    {
        Instance.m_pause = false;
    }

    public bool IsPaused()
    {
        return Instance.m_pause;
    }

    #endregion

    #region Day management

    public void UpdateGame()
    {
        if (OnGameUpdate != null) OnGameUpdate();
    }

    private static CultureInfo GetCultureDefualt()
    {
        var language = Application.systemLanguage;
        // SystemLanguage.German, for example, matches the culture whose English name is "German";
        // FirstOrDefault returns null when no culture matches.
        return CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(
                               x => x.EnglishName == Enum.GetName(language.GetType(), language));
    }

    private void DayTick()
    {
        if (IsPaused())
            return;
        foreach (var imp in GameData.Impacts)
        {
            // Only impacts with duration left are advanced.
            if (imp.Value.DurationLeft > 0)
                imp.Value.OnDay();
        }
        if (OnNextDay != null) OnNextDay();
        foreach (var ev in GameData.Events)
        {
            if (ev.Value.IsRandom)
                ev.Value.Do();
        }
        UpdateGame();
        // Day 300 is also divisible by 5, so that tick both saves and shows an ad; day 0 passes
        // both checks too.
        if (Player.Instance.Day % 5 == 0)
        {
            LoginController.UpdateAllPlayerInfoOnServer();
            Save();
        }

        if (Player.Instance.Day % 300 == 0)
        {
            AdController.Instance.ShowInterstitial();
        }
    }

    #endregion

    #region Pause/focus

    public void ExitGame()
    {
        Save();
        Debug.Log("Application quit");
        Application.Quit();
    }

    public void OnApplicationPause(bool pause)
    {
        // The game is saved when the app moves to the background; resuming does nothing here.
        if (pause)
            Save();
    }

    #endregion

    private void Update()
    {
        m_timeFromLastSave += Time.deltaTime;
    }
}
