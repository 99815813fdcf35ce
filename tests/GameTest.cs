using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Example;
using UnityStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh process-like state: the game's statics back to their
/// initial values, an empty stand-in engine and its own save folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        ResetGame();
        Host.PersistentDataPath = SaveFolder;
    }

    public virtual void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(SaveFolder))
            Directory.Delete(SaveFolder, true);
    }

    /// <summary>
    /// As a new start of the program: the engine forgets its scene and the game's static fields
    /// get their initial values again (the save folder stays).
    /// </summary>
    protected static void ResetGame()
    {
        Host.Reset();
        Host.Echo = false;
        foreach (var pair in s_initialStatics)
        {
            (pair.Value as System.Collections.IList)?.Clear();
            (pair.Value as System.Collections.IDictionary)?.Clear();
            if (!pair.Key.IsInitOnly)
                pair.Key.SetValue(null, pair.Value);
        }
    }

    /// <summary>
    /// Reflection can't run a type initializer again (Invoke runs it once per process), so the
    /// game's static fields are read when the tests load, before any game code runs, and ResetGame
    /// puts them back; collections are emptied in place, as optimised code keeps a static readonly one.
    /// </summary>
    private static System.Collections.Generic.Dictionary<FieldInfo, object> s_initialStatics;

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void ReadInitialStatics()
    {
        s_initialStatics = typeof(GameController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral).ToDictionary(f => f, f => f.GetValue(null));
    }

    protected static string DataFolder
    {
        get
        {
            var dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "data")))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "data");
        }
    }

    /// <summary>
    /// The start's scene behind the store-install check: the check's object is removed before the
    /// first frame. Port 1 has no server, so the client only logs that it can't connect.
    /// </summary>
    protected static void StartGame(int serverPort = 1)
    {
        SceneBuilder.Build(DataFolder, serverPort);
        UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<CheckIsDownloadedFromStore>().gameObject);
        Host.Frame();
    }

    /// <summary>
    /// Quits as the program does and starts it again on the same save folder.
    /// </summary>
    protected static void Restart()
    {
        Host.Quit();
        ResetGame();
        StartGame();
    }

    protected static State PlayerState(string name)
    {
        return Player.Instance.GetPlayerState(name);
    }

    protected static float Money
    {
        get { return Player.Instance.GetPlayerState("money").Value; }
    }

    protected static void Click(string name)
    {
        Assert.True(Host.Click(name), "click " + name);
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    protected static string Shown(string path)
    {
        return Host.Output.LastOrDefault(l => l.StartsWith("[") && l.Contains(path + "] "));
    }

    /// <summary>
    /// Runs game days (a day is 2 seconds).
    /// </summary>
    protected static void Days(int days)
    {
        Host.Run(days * 2f);
    }
}
