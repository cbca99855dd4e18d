/*
 * Stand-in for the game's localisation: SetupLocale loads the texts, GetText looks one up by key
 * (an unknown key comes back as it is).
 */
using System.Collections.Generic;

namespace LootClicker.Services
{
    public static class Locale
    {
        private static Dictionary<string, string> texts = new Dictionary<string, string>();

        public static void SetupLocale()
        {
            texts = new Dictionary<string, string>
            {
                ["passive_nextRank"] = "Next rank:",
            };
        }

        public static string GetText(string key) => texts.TryGetValue(key, out var text) ? text : key;
    }
}
