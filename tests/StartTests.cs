/*
 * Checks what start-up leaves in the fixture's log and config: settings read and written, the cap
 * raised from 50 to 120, and patches applied once.
 */
using System.Text.RegularExpressions;
using LootClicker;
using Xunit;

namespace CalveTo.Tests
{
    [Collection("plugin")]
    public class StartTests
    {
        private readonly PluginFixture plugin;

        public StartTests(PluginFixture plugin) => this.plugin = plugin;

        [Fact]
        public void Awake_ReadsEditedSettingsAndWritesMissingOnesWithDefaults()
        {
            Assert.Contains("Beyond 150 loaded: max level 220, passive rank 10, class passive rank 5", plugin.Log);
            Assert.Contains("MaxAscendancyLevel = 120", plugin.ConfigText);
            // The newline makes the match require exactly 1 and not a longer value.
            Assert.Contains("KillXpMultiplier = 1\n", plugin.ConfigText);
            Assert.Contains("OPMode = False", plugin.ConfigText);
            Assert.Contains("ClassPassiveRankStep = 0.5", plugin.ConfigText);
            // Multiline mode anchors the pattern at each line start, so only setting lines are
            // counted: ten in all.
            Assert.Equal(10, Regex.Matches(plugin.ConfigText, @"^\w+ = ", RegexOptions.Multiline).Count);
        }

        [Fact]
        public void SetupLocale_AppliesEveryPatchOnceWithoutWarnings()
        {
            Assert.Equal(50, plugin.CapBeforeLocale);
            Assert.Equal(120, Tasks.GetAscendancyLevelCap());
            // SetupLocale ran twice, yet only one patching summary may appear, and it must report
            // 0 failed.
            Assert.Single(Regex.Matches(plugin.Log, @"Patching done: \d+ patch classes applied, 0 failed"));
            Assert.DoesNotContain("[Warning", plugin.Log);
            Assert.DoesNotContain("[Error", plugin.Log);
        }
    }
}
