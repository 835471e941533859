// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs: the saved keys, kept as plain key=value lines in one file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// The file is GAME_PREFS_FILE (default "game.prefs" in the current directory). It is read on
    /// first use and again whenever that setting names another file; every Set writes it whole.
    /// </summary>
    public static class ObscuredPrefs
    {
        static readonly object sync = new object();
        static readonly SortedDictionary<string, string> values = new SortedDictionary<string, string>(StringComparer.Ordinal);
        static string loadedPath;

        public static void SetBool(string key, bool value) { Set(key, value ? "true" : "false"); }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static bool GetBool(string key) => Get(key) == "true";

        public static int GetInt(string key)
        {
            return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;
        }

        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
                return string.IsNullOrEmpty(path) ? "game.prefs" : path;
            }
        }

        static string Get(string key)
        {
            lock (sync)
            {
                Load();
                return values.TryGetValue(key, out string v) ? v : null;
            }
        }

        static void Set(string key, string value)
        {
            lock (sync)
            {
                Load();
                values[key] = value;
                var lines = new List<string>();
                foreach (var pair in values) lines.Add(pair.Key + "=" + pair.Value);
                File.WriteAllLines(loadedPath, lines);
            }
        }

        static void Load()
        {
            string path = FilePath;
            if (path == loadedPath) return;
            values.Clear();
            loadedPath = path;
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }
    }
}
