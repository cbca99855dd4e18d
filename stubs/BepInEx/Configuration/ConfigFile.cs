/*
 * Stand-in for BepInEx's config file: a text file of [Section] headers and "Key = Value" lines.
 * Values present when the file is opened are kept; Bind returns the kept value for its key (or the
 * default when it is missing or can't be read) and writes the file anew with every bound entry,
 * each under its description and default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;

        private readonly Dictionary<(string, string), string> saved = new Dictionary<(string, string), string>();
        private readonly List<(string Section, string Key, string Description, object Default, Func<object> Value)> bound =
            new List<(string, string, string, object, Func<object>)>();

        public ConfigFile(string configPath)
        {
            path = configPath;
            if (!File.Exists(configPath)) return;
            string section = "";
            foreach (var raw in File.ReadAllLines(configPath))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2).Trim();
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    int eq = line.IndexOf('=');
                    saved[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T>(defaultValue);
            if (saved.TryGetValue((section, key), out var text))
            {
                try { entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture); }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { }
            }
            bound.Add((section, key, description, defaultValue, () => entry.Value));
            Save();
            return entry;
        }

        private void Save()
        {
            var text = new StringBuilder();
            foreach (var group in bound.GroupBy(b => b.Section))
            {
                text.AppendLine("[" + group.Key + "]").AppendLine();
                foreach (var b in group)
                {
                    text.AppendLine("## " + b.Description);
                    text.AppendLine("# Default value: " + Format(b.Default));
                    text.AppendLine(b.Key + " = " + Format(b.Value())).AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }

        private static string Format(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
