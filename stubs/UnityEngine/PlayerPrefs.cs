// Stand-in for the Unity engine's PlayerPrefs: kept in a text file under persistentDataPath, read
// on first use (and again after EngineHost.Reset), written by Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _prefs;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        // One entry per line: a type letter (i, f, s), the key and the value, escaped and tab-separated.
        private static Dictionary<string, object> Prefs
        {
            get
            {
                if (_prefs == null)
                {
                    _prefs = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            string value = Uri.UnescapeDataString(parts[2]);
                            _prefs[Uri.UnescapeDataString(parts[1])] = parts[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
                                : parts[0] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
                        }
                    }
                }
                return _prefs;
            }
        }

        internal static void Reload()
        {
            _prefs = null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return Prefs.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value;
            return Prefs.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return Prefs.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static void SetFloat(string key, float value) { Prefs[key] = value; }
        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }

        public static void DeleteAll()
        {
            Prefs.Clear();
        }

        public static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pref in Prefs)
            {
                string type = pref.Value is int ? "i" : pref.Value is float ? "f" : "s";
                string value = pref.Value is float ? ((float)pref.Value).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(pref.Value, CultureInfo.InvariantCulture);
                text.Append(type).Append('\t').Append(Uri.EscapeDataString(pref.Key)).Append('\t')
                    .Append(Uri.EscapeDataString(value)).Append('\n');
            }
            File.WriteAllText(FilePath, text.ToString());
        }
    }
}
