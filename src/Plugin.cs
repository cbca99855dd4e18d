/*
 * Registers the mod's settings and holds back all other patching until the game's locale setup has
 * run. Awake binds every setting into static fields, creates the Harmony instance and patches only
 * the locale hook. That hook's postfix calls ApplyPatches once, which scans this assembly for
 * classes marked with HarmonyPatch and patches each one, counting successes and failures. Patch
 * classes read the static settings, so binding in Awake must happen before any of them run.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.Linq;
using System.Reflection;

namespace CalveTo
{
    [BepInPlugin(GUID, MOD_NAME, VERSION)]
    [BepInDependency("com.corga.expandedroster", BepInDependency.DependencyFlags.SoftDependency)]
    public class Plugin : BaseUnityPlugin
    {
        public const string GUID = "brararo.zalsalia.beyond150";
        public const string MOD_NAME = "Beyond 150";
        public const string VERSION = "2.1.0";

        /// <summary>
        /// Assigned first thing in Awake and used by ApplyPatches and the Util helpers, so any
        /// logging before Awake would meet a null logger.
        /// </summary>
        internal static ManualLogSource Logger;
        /// <summary>
        /// Shared by Awake, which patches the locale hook, and ApplyPatches, which patches
        /// everything else under the same GUID id.
        /// </summary>
        internal static Harmony Harmony;

        // ---- configuration ----
        internal static ConfigEntry<int> MaxAscendancyLevel;
        internal static ConfigEntry<float> XpGrowthPerLevel;
        internal static ConfigEntry<float> KillXpMultiplier;
        internal static ConfigEntry<int> MaxMasteryLevel;
        internal static ConfigEntry<float> MasteryXpGrowthPerLevel;
        internal static ConfigEntry<int> PassiveMaxRank;
        /// <summary>
        /// Its description asks for a restart, so the value is taken to be read when patches apply
        /// rather than live.
        /// </summary>
        internal static ConfigEntry<bool> OPMode;
        internal static ConfigEntry<int> ClassPassiveMaxRank;
        internal static ConfigEntry<int> AscLevelsPerClassPoint;
        internal static ConfigEntry<float> ClassRankStep;

        // Called once the locale is set up.
        internal static void ApplyPatches()
        {
            // OrderBy is stable, so patch classes named Tasks_ or Points_ run first and all other
            // classes keep their assembly order.
            int patched = 0, failed = 0;
            // task prereq/points processors first
            foreach (Type t in AccessTools.GetTypesFromAssembly(typeof(Plugin).Assembly)
                .OrderBy(t => t.Name.StartsWith("Tasks_") || t.Name.StartsWith("Points_") ? 0 : 1))
            {
                // Skipped because Awake has already patched this hook, and patching it again would
                // attach its postfix a second time.
                if (t == typeof(Locale_SetupLocale_Hook)) continue;
                // With inherit set to false, only classes carrying HarmonyPatch directly are
                // processed, so plain helpers such as Util are passed over.
                if (!t.GetCustomAttributes(typeof(HarmonyPatch), false).Any()) continue;
                // A class that throws while patching is counted and logged with its exception, and
                // the loop goes on with the remaining classes.
                try {
                    Harmony.CreateClassProcessor(t).Patch();
                    patched++;
                } catch (Exception e) {
                    failed++;
                    Logger.LogError($"Patch {t.Name} failed: {e}");
                }
            }
            // These summaries run only after every patch class has been tried, so they reflect the
            // complete patching pass.
            Class_OnOff_Scaling.LogSummary();
            DescSlots.LogSummary();
            Logger.LogInfo($"Patching done: {patched} patch classes applied, {failed} failed");
        }

        /// <summary>
        /// BepInEx calls this once when the plugin loads, which is earlier than the game's locale
        /// setup.
        /// </summary>
        private void Awake()
        {
            // Must come first because the lines below log through this static field.
            Logger = base.Logger;

            // Config.Bind returns a value already saved in the config file if there is one,
            // otherwise the default shown here.
            MaxAscendancyLevel = Config.Bind("Levels", "MaxAscendancyLevel", 200,
                "Vanilla 50. Total character level = 100 + this (200 => level 300).");
            XpGrowthPerLevel = Config.Bind("Levels", "XpGrowthPerLevel", 0.0176f,
                "XP needed per level above 150 = 38M * (1 + this * (level - 150)). " +
                "0.0176 matches monster XP growth (same kills per level as at 150 when fighting your level), 0 = flat 38M per level. " +
                "The vanilla-formula continuation would be ~0.0316.");
            KillXpMultiplier = Config.Bind("Levels", "KillXpMultiplier", 1.0f,
                "Multiplies XP from kills (character and skill mastery) at every level. " +
                "2 = twice as fast, 0.5 = longer grind, 1 = vanilla. Mission completion rewards are unaffected. " +
                "At level 150 while capped by primary tasks, the extra XP goes into the vanilla Soul Orb dummy levels.");
            MaxMasteryLevel = Config.Bind("Mastery", "MaxMasteryLevel", 40,
                "Vanilla 30. Max base mastery level for skills (gems/enchants still add on top).");
            MasteryXpGrowthPerLevel = Config.Bind("Mastery", "MasteryXpGrowthPerLevel", 0.063f,
                "Mastery XP needed above level 30 = XP(29) * (1 + this * (level - 29)), XP(29) ~ 949M. " +
                "0.063 ~ continues the vanilla curve, 0 = flat ~949M per level.");
            PassiveMaxRank = Config.Bind("Passives", "PassiveMaxRank", 10,
                "New max rank for class passives (Warrior/Ranger/Mage/Paladin), generic Ascendancy passives and " +
                "skill mastery passives. Only passives that are above rank 1 in vanilla are changed; " +
                "rank-1 modifier passives (e.g. Shared Protection) always stay at 1.");
            OPMode = Config.Bind("Passives", "OPMode", false,
                "Off (default): skill passives that shorten cooldowns, durations or attack time stop at their vanilla max rank, " +
                "so skills stay balanced. On: they go up to PassiveMaxRank for near-zero cooldowns, very short durations and " +
                "very fast attacks (stopped just before a value would hit 0 or go negative). " +
                "Chances that are already 100% and passives that would only hurt stay capped either way. Restart the game after changing it.");
            ClassPassiveMaxRank = Config.Bind("Passives", "ClassPassiveMaxRank", 5,
                "New max rank for Ascendancy class passives (Barbarian Passives etc.) whose effect actually scales with rank. " +
                "On/off passives stay at 1.");
            AscLevelsPerClassPoint = Config.Bind("Passives", "AscendancyLevelsPerClassPoint", 10,
                "One extra Ascendancy class passive point every N Ascendancy levels above 50.");
            ClassRankStep = Config.Bind("Passives", "ClassPassiveRankStep", 0.5f,
                "Ascendancy class passives: each rank above 1 adds this fraction of the base value (0.5 => rank 5 = 3x base). " +
                "Applies to all classes' rank-scaling passives.");

            // The instance id is GUID, which keeps these patches apart from other mods' Harmony
            // patches.
            Harmony = new Harmony(GUID);
            // all other patches are applied after locale setup
            Harmony.CreateClassProcessor(typeof(Locale_SetupLocale_Hook)).Patch();

            // The total level shown is 100 plus the Ascendancy cap, so the default of 200 logs max
            // level 300.
            Logger.LogInfo($"{MOD_NAME} loaded: max level {100 + MaxAscendancyLevel.Value}, " +
                $"passive rank {PassiveMaxRank.Value}, class passive rank {ClassPassiveMaxRank.Value}");
        }
    }

    [HarmonyPatch(typeof(LootClicker.Services.Locale), nameof(LootClicker.Services.Locale.SetupLocale))]
    internal static class Locale_SetupLocale_Hook
    {
        /// <summary>
        /// Static, so the flag holds for the whole session.
        /// </summary>
        private static bool done;
        /// <summary>
        /// Harmony runs this after every SetupLocale call, but the flag below lets only the first
        /// call apply the patches.
        /// </summary>
        static void Postfix()
        {
            if (done) return;
            done = true;
            Plugin.ApplyPatches();
        }
    }
}
