/*
 * Builds the shared start-up state once for the "plugin" collection. It keeps the console log, the
 * rewritten config text and the Ascendancy cap read before Awake, for the start tests to inspect.
 */
using System;
using System.IO;
using System.Reflection;
using LootClicker;
using LootClicker.Services;
using Xunit;

namespace CalveTo.Tests
{
    // Starts the plugin once for all tests as the loader and the game do: a config file with an
    // edited MaxAscendancyLevel, the DLC installed, Awake, then SetupLocale twice.
    public sealed class PluginFixture
    {
        public string Log { get; }
        public string ConfigText { get; }
        public int CapBeforeLocale { get; }

        public PluginFixture()
        {
            string path = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config", Plugin.GUID + ".cfg");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Only MaxAscendancyLevel is written, so Awake must read that edit and add every other
            // setting with its default.
            File.WriteAllText(path, "[Levels]\nMaxAscendancyLevel = 120\n");
            Assembly.Load("ExpandedRoster");

            TextWriter console = Console.Out;
            var log = new StringWriter();
            // Console output goes to a StringWriter so the start messages can be checked; the
            // finally block restores the real console even if Awake throws.
            Console.SetOut(log);
            try
            {
                // Read before Awake, so it holds the unpatched cap.
                CapBeforeLocale = Tasks.GetAscendancyLevelCap();
                typeof(Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new Plugin(), null);
                Locale.SetupLocale();
                Locale.SetupLocale();
            }
            finally
            {
                Console.SetOut(console);
            }
            Log = log.ToString();
            // Read after Awake, so it includes the settings Awake added.
            ConfigText = File.ReadAllText(path);
        }
    }

    /// <summary>
    /// xUnit creates one PluginFixture and shares it with every class marked
    /// [Collection("plugin")].
    /// </summary>
    [CollectionDefinition("plugin")]
    public class PluginCollection : ICollectionFixture<PluginFixture> { }
}
