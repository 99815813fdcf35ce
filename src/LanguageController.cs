using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts by id, read from the strings file (a JSON object of id to text) that the scene
/// hands it.
/// </summary>
public class LanguageController : MonoBehaviour
{
    [SerializeField]
    private TextAsset m_strings;

    private static Dictionary<string, string> m_texts = new Dictionary<string, string>();

    private void Awake()
    {
        m_texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(m_strings.text);
    }

    /// <summary>
    /// A missing id gives "", logged unless logMissing is false.
    /// </summary>
    public static string GetStringByID(string id, bool lowerCase = false, bool logMissing = true)
    {
        string text;
        if (id == null || !m_texts.TryGetValue(id, out text))
        {
            if (logMissing)
                Debug.Log(string.Format("LanguageController: no text for {0}", id));
            return "";
        }
        return lowerCase ? text.ToLower() : text;
    }
}
