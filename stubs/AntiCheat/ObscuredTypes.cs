// Stand-in for CodeStage Anti-Cheat Toolkit's obscured types and prefs, written for this build:
// the values are kept plain (no obfuscation) and the prefs go through PlayerPrefs.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredFloat : System.IFormattable
    {
        private readonly float m_value;

        private ObscuredFloat(float value)
        {
            m_value = value;
        }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.m_value; }
        public static ObscuredFloat operator ++(ObscuredFloat value) { return value.m_value + 1; }
        public static ObscuredFloat operator --(ObscuredFloat value) { return value.m_value - 1; }
        public override string ToString() { return m_value.ToString(); }
        public string ToString(string format, System.IFormatProvider provider) { return m_value.ToString(format, provider); }
    }

    public struct ObscuredInt
    {
        private readonly int m_value;

        private ObscuredInt(int value)
        {
            m_value = value;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.m_value; }
        public static ObscuredInt operator ++(ObscuredInt value) { return value.m_value + 1; }
        public static ObscuredInt operator --(ObscuredInt value) { return value.m_value - 1; }
        public override string ToString() { return m_value.ToString(); }
    }

    public struct ObscuredBool
    {
        private readonly bool m_value;

        private ObscuredBool(bool value)
        {
            m_value = value;
        }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.m_value; }
        public override string ToString() { return m_value.ToString(); }
    }

    public static class ObscuredPrefs
    {
        /// <summary>Kept for the callers; plain PlayerPrefs are never deleted here.</summary>
        public static bool preservePlayerPrefs;

        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        /// <summary>
        /// Stores a bool as the int 1 or 0 under the same plain key, so PlayerPrefs.GetInt on that
        /// key reads it. The library stores its prefs encrypted under encrypted keys.
        /// </summary>
        public static bool GetBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
    }
}
