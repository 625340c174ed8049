// Stand-in for the Xam.Plugins.Settings package (not served here): CrossSettings.Current and the
// ISettings members the app calls, with the values kept in a file in the app's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Key/value settings that survive a restart. fileName is accepted for the callers that pass
    /// it; every value goes to the one store.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        int GetValueOrDefault(string key, int defaultValue, string fileName = null);
        /// <summary>The stored value comes back as UTC.</summary>
        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);

        /// <summary>Storing null removes the key.</summary>
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
        bool AddOrUpdateValue(string key, int value, string fileName = null);
        /// <summary>Stored as UTC.</summary>
        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);

        void Remove(string key, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        // The app's data folder. On .NET for Linux, Personal is ~/Documents and reads as "" until
        // it exists, so it is created here.
        public static ISettings Current { get; } = new FileSettings(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create),
            "settings.txt"));
    }

    /// <summary>
    /// ISettings over a text file: one "key value" line per setting, both parts in Base64 so any
    /// text fits. Values are kept as invariant-culture strings; a DateTime as UTC ticks.
    /// </summary>
    internal class FileSettings : ISettings
    {
        readonly string path;
        readonly object gate = new object();
        Dictionary<string, string> values;

        public FileSettings(string path) => this.path = path;

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) =>
            TryGet(key, out var s) ? s : defaultValue;

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) =>
            TryGet(key, out var s) && bool.TryParse(s, out var b) ? b : defaultValue;

        public int GetValueOrDefault(string key, int defaultValue, string fileName = null) =>
            TryGet(key, out var s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;

        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null) =>
            TryGet(key, out var s) && long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var ticks)
                && ticks >= DateTime.MinValue.Ticks && ticks <= DateTime.MaxValue.Ticks
                ? new DateTime(ticks, DateTimeKind.Utc)
                : defaultValue;

        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Set(key, value);

        public bool AddOrUpdateValue(string key, bool value, string fileName = null) =>
            Set(key, value.ToString(CultureInfo.InvariantCulture));

        public bool AddOrUpdateValue(string key, int value, string fileName = null) =>
            Set(key, value.ToString(CultureInfo.InvariantCulture));

        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null) =>
            Set(key, value.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture));

        public void Remove(string key, string fileName = null) => Set(key, null);

        bool TryGet(string key, out string value)
        {
            lock (gate)
                return Load().TryGetValue(key, out value);
        }

        bool Set(string key, string value)
        {
            lock (gate)
            {
                var all = Load();
                if (value == null)
                    all.Remove(key);
                else
                    all[key] = value;
                Save(all);
            }
            return true;
        }

        Dictionary<string, string> Load()
        {
            if (values != null)
                return values;
            values = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path))
                {
                    var parts = line.Split(' ');
                    if (parts.Length == 2)
                        values[Decode(parts[0])] = Decode(parts[1]);
                }
            }
            return values;
        }

        void Save(Dictionary<string, string> all)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var lines = new List<string>();
            foreach (var pair in all)
                lines.Add(Encode(pair.Key) + " " + Encode(pair.Value));
            // Written beside the store, then moved over it, so a crash never leaves half a file.
            var temp = path + ".tmp";
            File.WriteAllLines(temp, lines);
            if (File.Exists(path))
                File.Replace(temp, path, null);
            else
                File.Move(temp, path);
        }

        static string Encode(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        static string Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }
}
