/*
 * Keeps one save file of named float values and the event log. SaveGame raises OnSave so that
 * listeners register their states through AddState, then writes each state's value and the logs as
 * JSON. LoadGame reads the file into memory and raises OnLoad with IsLoading true; during that
 * call listeners pull their values back by key through GetLoadedStates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Saves the states that the game's objects hand it on OnSave, and the event log, to a file in
/// Application.persistentDataPath; a load hands the saved values back to them on OnLoad.
/// </summary>
public class SaveGameSystem
{
    private class SaveData
    {
        public Dictionary<string, float> States = new Dictionary<string, float>();
        public List<NotificationCenter.EventNotificationLog> EventLogs = new List<NotificationCenter.EventNotificationLog>();
    }

    private static SaveGameSystem m_instance;

    public static event Action OnSave;
    public static event Action OnLoad;

    private readonly Dictionary<string, State> m_savedStates = new Dictionary<string, State>();
    private SaveData m_data = new SaveData();

    public static SaveGameSystem Instance
    {
        get { return m_instance ?? (m_instance = new SaveGameSystem()); }
    }

    public bool IsLoading { get; private set; }

    private static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "savegame.json"); }
    }

    public void AddState(string key, State s)
    {
        m_savedStates[key] = s;
    }

    public void SaveGame()
    {
        // Cleared first, so only the states registered during this OnSave go into the file.
        m_savedStates.Clear();
        if (OnSave != null)
            OnSave();
        // Each State's Value is copied as a float now; later changes reach the file only with the
        // next SaveGame.
        m_data.States = m_savedStates.ToDictionary(kv => kv.Key, kv => (float)kv.Value.Value);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonConvert.SerializeObject(m_data));
    }

    public void LoadGame()
    {
        // Without a file, the data in memory stays as it is and OnLoad is not raised.
        if (!File.Exists(SavePath))
            return;
        m_data = JsonConvert.DeserializeObject<SaveData>(File.ReadAllText(SavePath));
        IsLoading = true;
        try
        {
            if (OnLoad != null)
                OnLoad();
        }
        finally
        {
            IsLoading = false;
        }
    }

    public bool GetLoadedStates(string key, out float value)
    {
        return m_data.States.TryGetValue(key, out value);
    }

    public void SetEventLogs(List<NotificationCenter.EventNotificationLog> logs)
    {
        m_data.EventLogs = logs;
    }

    public List<NotificationCenter.EventNotificationLog> GetEventLogs()
    {
        return m_data.EventLogs;
    }
}
