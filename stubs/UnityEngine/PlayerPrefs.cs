// Part of the stand-in for the Unity engine: PlayerPrefs, kept in the file prefs inside Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Set keeps the value in memory; Save writes them all to the file, one "int|float<TAB>key<TAB>value" line each.
    /// The file is read on first use, and again when the host points persistentDataPath elsewhere.
    /// </summary>
    public static class PlayerPrefs
    {
        // Not a .txt: the game takes any *.txt in persistentDataPath for an old save (LoadingScreen).
        const string FileName = "prefs";

        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        static void Load()
        {
            string path = FilePath;
            if (path == loadedFrom)
                return;

            loadedFrom = path;
            values.Clear();
            if (!File.Exists(path))
                return;

            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                // kind<TAB>key<TAB>value
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                    continue;
                string key = parts[1];
                if (parts[0] == "int")
                    values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                else if (parts[0] == "float")
                    values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
            }
        }

        public static void Save()
        {
            Load();
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string kind = pair.Value is int ? "int" : "float";
                string value = pair.Value is int ? ((int)pair.Value).ToString(CultureInfo.InvariantCulture) : ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture);
                text.Append(kind).Append('\t').Append(pair.Key).Append('\t').Append(value).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, text.ToString(), Encoding.UTF8);
        }

        public static bool HasKey(string key)
        {
            Load();
            return values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Load();
            values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Load();
            values[key] = value;
        }

        /// <summary>defaultValue when the key is missing or holds a float, as in Unity.</summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            Load();
            object value;
            return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        /// <summary>defaultValue when the key is missing or holds an int, as in Unity.</summary>
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            Load();
            object value;
            return values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }
    }
}
