/*
 * Entry point and shared helpers of the mod. Awake binds the config entries and patches only
 * Locale_SetupLocale_Hook. When Locale.SetupLocale first finishes, that hook calls ApplyPatches,
 * which applies every other patch class in the assembly. Patches read the static ConfigEntry
 * fields, so these must be bound before ApplyPatches runs, and Awake does that first. Util holds
 * caps, kill-XP scaling, the constant-swapping IL helper and the extra-level count. Ranks raises
 * MaxRank on passive objects and records each one it handles in a shared set.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using LootClicker;
using LootClicker.Services;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Monsters;
using LootClicker.Entities.Skills;

namespace CalveTo
{
    [BepInPlugin("brararo.zalsalia.beyond150", "Beyond 150", "1.0.2")]
    public class Plugin : BaseUnityPlugin
    {
        internal static ManualLogSource Logger;
        internal static Harmony Harmony;

        internal static ConfigEntry<int> MaxAscendancyLevel;
        internal static ConfigEntry<float> XpGrowthPerLevel;
        internal static ConfigEntry<float> KillXpMultiplier;
        internal static ConfigEntry<int> MaxMasteryLevel;
        internal static ConfigEntry<float> MasteryXpGrowthPerLevel;
        internal static ConfigEntry<int> PassiveMaxRank;
        internal static ConfigEntry<int> ClassPassiveMaxRank;
        internal static ConfigEntry<int> AscLevelsPerClassPoint;
        internal static ConfigEntry<float> ClassRankStep;

        internal static void ApplyPatches()
        {
            var ok = 0;
            var fail = 0;
            // OrderBy is a stable sort, so Tasks_ and Points_ classes are patched first and the
            // rest keep their assembly order.
            foreach (var type in AccessTools.GetTypesFromAssembly(typeof(Plugin).Assembly)
                         .OrderBy(t => t.Name.StartsWith("Tasks_") || t.Name.StartsWith("Points_") ? 0 : 1))
            {
                // Already patched in Awake, so it is left out here.
                if (type == typeof(Locale_SetupLocale_Hook))
                    continue;
                // Only types that carry [HarmonyPatch] themselves are patched (inherit is false).
                // Helper classes such as Util, Ranks and ClassScaling drop out here.
                if (!type.GetCustomAttributes(typeof(HarmonyPatch), false).Any())
                    continue;
                // Each class is patched in its own try block, so one failing target is counted and
                // logged without stopping the others.
                try
                {
                    Harmony.CreateClassProcessor(type).Patch();
                    ok++;
                }
                catch (Exception e)
                {
                    fail++;
                    Logger.LogError($"Patch {type.Name} failed: {e}");
                }
            }
            // Runs after every patch class has been attempted, whether it succeeded or failed.
            Class_OnOff_Scaling.LogSummary();
            Logger.LogInfo($"Patching done: {ok} patch classes applied, {fail} failed");
        }

        private void Awake()
        {
            Logger = base.Logger;
            // The default is 150 + 50 = 200 Ascendancy levels. Transpilers read this value when
            // they run, so a change needs a restart to affect the patched IL.
            MaxAscendancyLevel = Config.Bind("Levels", "MaxAscendancyLevel", Util.VanillaLevelCap + 50,
                "Vanilla 50. Total character level = 100 + this (200 => level 300).");
            XpGrowthPerLevel = Config.Bind("Levels", "XpGrowthPerLevel", 0.0176f,
                $"XP needed per level above {Util.VanillaLevelCap} = 38M * (1 + this * (level - {Util.VanillaLevelCap})). " +
                $"0.0176 matches monster XP growth (same kills per level as at {Util.VanillaLevelCap} when fighting your level), 0 = flat 38M per level. " +
                "The vanilla-formula continuation would be ~0.0316.");
            KillXpMultiplier = Config.Bind("Levels", "KillXpMultiplierAbove150", 1f,
                $"Multiplies XP from kills (character and skill mastery) while a character is above level {Util.VanillaLevelCap}. " +
                $"2 = twice as fast, 0.5 = longer grind. Levels 1-{Util.VanillaLevelCap} and mission completion rewards are unaffected.");
            // Default 30 + 10 = 40.
            MaxMasteryLevel = Config.Bind("Mastery", "MaxMasteryLevel", Util.VanillaMasteryCap + 10,
                $"Vanilla {Util.VanillaMasteryCap}. Max base mastery level for skills (gems/enchants still add on top).");
            MasteryXpGrowthPerLevel = Config.Bind("Mastery", "MasteryXpGrowthPerLevel", 0.063f,
                "Mastery XP needed above level 30 = XP(29) * (1 + this * (level - 29)), XP(29) ~ 949M. " +
                "0.063 ~ continues the vanilla curve, 0 = flat ~949M per level.");
            PassiveMaxRank = Config.Bind("Passives", "PassiveMaxRank", 10,
                "New max rank for class passives (Warrior/Ranger/Mage/Paladin), generic Ascendancy passives and skill mastery passives. " +
                "Only passives that are above rank 1 in vanilla are changed; rank-1 modifier passives (e.g. Shared Protection) always stay at 1.");
            ClassPassiveMaxRank = Config.Bind("Passives", "ClassPassiveMaxRank", 5,
                "New max rank for Ascendancy class passives (Barbarian Passives etc.) whose effect actually scales with rank. On/off passives stay at 1.");
            AscLevelsPerClassPoint = Config.Bind("Passives", "AscendancyLevelsPerClassPoint", 10,
                $"One extra Ascendancy class passive point every N Ascendancy levels above {Util.VanillaAscCap}.");
            ClassRankStep = Config.Bind("Passives", "ClassPassiveRankStep", 0.5f,
                "Ascendancy class passives: each rank above 1 adds this fraction of the base value (0.5 => rank 5 = 3x base). Applies to all classes' rank-scaling passives.");

            // Only one Harmony instance is created; ApplyPatches reuses it through the static
            // field.
            Harmony = new Harmony("brararo.zalsalia.beyond150");
            // Only the locale hook is patched now. Every other patch waits until
            // Locale.SetupLocale runs.
            Harmony.CreateClassProcessor(typeof(Locale_SetupLocale_Hook)).Patch();
            Logger.LogInfo($"Beyond 150 loaded: max level {100 + MaxAscendancyLevel.Value}, " +
                           $"passive rank {PassiveMaxRank.Value}, class passive rank {ClassPassiveMaxRank.Value}");
        }
    }

    // All other patches are applied once, after Locale.SetupLocale has run.
    [HarmonyPatch(typeof(Locale), nameof(Locale.SetupLocale))]
    internal static class Locale_SetupLocale_Hook
    {
        /// <summary>
        /// Static flag, so ApplyPatches runs at most once however often SetupLocale is called.
        /// </summary>
        private static bool done;
        private static void Postfix()
        {
            if (done) return;
            done = true;
            Plugin.ApplyPatches();
        }
    }

    internal static class Util
    {
        public const int VanillaAscCap = 50;
        public const int VanillaMasteryCap = 30;
        public const int VanillaLevelCap = 150;

        // The XP level penalty uses the character level capped at 150.
        public static int XpPenaltyLevel(Character c) => Math.Min(c.Level, VanillaLevelCap);

        // Kill XP is multiplied while the character is above 150. Mission completion rewards
        // go straight to AddExperience and are not scaled.
        private static long ScaleKillXp(Character c, long exp)
        {
            // Kill XP for a null character, or for one at level 150 or below, is returned
            // unchanged.
            if (c == null || c.Level <= VanillaLevelCap)
                return exp;
            var mult = Math.Max(0f, Plugin.KillXpMultiplier.Value);
            // A negative multiplier is treated as 0. The result is at least 1: with exp 1000, ×1.5
            // gives 1500, and ×0 gives 1. An exp of 0 above level 150 also becomes 1.
            return Math.Max(1, (long)Math.Round(exp * mult));
        }

        /// <summary>
        /// Its signature matches Character.AddExperience with the instance moved to the first
        /// parameter, so the GrantExperience transpiler can swap the call in place.
        /// </summary>
        public static void AddKillExperience(Character c, long exp, bool fromSave)
            => c.AddExperience(ScaleKillXp(c, exp), fromSave);

        /// <summary>
        /// Same pattern as AddKillExperience, for skill mastery XP.
        /// </summary>
        public static void AddKillSkillExperience(Character c, long exp)
            => c.AddSkillExperience(ScaleKillXp(c, exp));

        /// <summary>
        /// If the game cap is 40, this returns 40. Once the game cap reaches 50, it returns
        /// MaxAscendancyLevel (200 by default).
        /// </summary>
        public static int AscendancyLevelCap()
        {
            // Keep the game's lower cap while it is still below the vanilla maximum
            if (Tasks.AscendancyLevelCap < VanillaAscCap)
                return Math.Min(Tasks.AscendancyLevelCap, VanillaAscCap);
            return Plugin.MaxAscendancyLevel.Value;
        }

        // Replace every load of the constant 'from' with 'to'.
        // A hit count other than expected means a game update changed the method and we log it.
        public static System.Collections.Generic.IEnumerable<CodeInstruction> SwapConst(
            System.Collections.Generic.IEnumerable<CodeInstruction> instructions, string where, int from, int to, int expectedHits)
        {
            // Lazy iterator: hits is final, and the log below runs, only after the caller has read
            // every instruction.
            int hits = 0;
            foreach (var i in instructions)
            {
                if (i.LoadsConstant(from))
                {
                    hits++;
                    // The replacement is always Ldc_I4 with the new int. Labels and blocks are
                    // carried over so branches and exception regions that pointed at the old load
                    // still apply.
                    yield return new CodeInstruction(OpCodes.Ldc_I4, to) { labels = i.labels, blocks = i.blocks };
                }
                else
                {
                    yield return i;
                }
            }
            if (hits == expectedHits) Plugin.Logger.LogInfo($"{where}: replaced {hits}x {from} -> {to}");
            else Plugin.Logger.LogWarning($"{where}: expected {expectedHits}x {from}, found {hits} (game update?)");
        }

        // Highest Ascendancy level above the vanilla Ascendancy cap
        public static int ExtraLevels(Character c)
        {
            // Returns 0 for a null character.
            if (c == null) return 0;
            // Takes the highest level of the current Ascendancy and of every entry in
            // Ascendancies. With levels 30 and 72 the result is 72 - 50 = 22.
            int asc = c.Ascendancy?.Level ?? 0;
            if (c.Ascendancies != null)
                foreach (var a in c.Ascendancies.Values)
                    if (a != null && a.Level > asc) asc = a.Level;
            return Math.Max(0, asc - VanillaAscCap);
        }
    }

    // Raises the max rank of passives that already have more than one rank, and of
    // rank-scaling Ascendancy class passives.
    internal static class Ranks
    {
        /// <summary>
        /// Shared by Boost and BoostClassPassives. An instance added here is never changed again,
        /// even if its MaxRank was left alone the first time.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<Passive> Done = new System.Collections.Generic.HashSet<Passive>();

        /// <summary>
        /// Only raises MaxRank when 1 &lt; MaxRank &lt; PassiveMaxRank, and never lowers it.
        /// Done.Add runs before the MaxRank check, so rank-1 passives are still recorded.
        /// </summary>
        public static void Boost(System.Collections.Generic.IEnumerable<Passive> passives)
        {
            if (passives == null) return;
            int max = Plugin.PassiveMaxRank.Value;
            foreach (var p in passives)
                if (p != null && Done.Add(p) && p.MaxRank > 1 && p.MaxRank < max)
                    p.MaxRank = max;
        }

        // Class passives whose generator multiplies the value (GetPassive(number, currentRank) * n)
        private static readonly System.Collections.Generic.Dictionary<AscendancyClass, System.Collections.Generic.HashSet<int>> ScalingClassPassives
            = new System.Collections.Generic.Dictionary<AscendancyClass, System.Collections.Generic.HashSet<int>>
        {
            { AscendancyClass.BARBARIAN, new System.Collections.Generic.HashSet<int>{ 1, 2, 3, 4, 5, 6, 7, 9, 10, 11, 13, 14, 15, 16, 17, 18, 19 } },
            { AscendancyClass.CLERIC, new System.Collections.Generic.HashSet<int>{ 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 14, 16, 18, 19 } },
            { AscendancyClass.COMMANDER, new System.Collections.Generic.HashSet<int>{ 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18 } },
            { AscendancyClass.COMMON, new System.Collections.Generic.HashSet<int>{ 1, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 15, 16, 18, 20 } },
            { AscendancyClass.MERCHANT, new System.Collections.Generic.HashSet<int>{ 1, 2, 3, 4, 5, 6, 7, 8, 9, 11, 12, 13, 14, 15, 16, 17, 18, 19 } },
            { AscendancyClass.NATURE, new System.Collections.Generic.HashSet<int>{ 1, 2, 3, 4, 5, 6, 8, 10, 12, 14, 16, 17, 20 } },
            { AscendancyClass.NECRO, new System.Collections.Generic.HashSet<int>{ 1, 2, 4, 5, 6, 8, 9, 10, 11, 12, 13, 14, 15, 17, 19 } },
            { AscendancyClass.OCCULT, new System.Collections.Generic.HashSet<int>{ 1, 3, 5, 7, 8, 9, 11, 12, 13, 14, 15, 16, 20 } },
            { AscendancyClass.RANGER, new System.Collections.Generic.HashSet<int>{ 3, 5, 6, 7, 9, 10, 12, 13, 14, 15, 16, 17, 18, 20 } },
            { AscendancyClass.SCOUNDREL, new System.Collections.Generic.HashSet<int>{ 1, 2, 4, 5, 7, 9, 10, 12, 13, 14, 16, 17, 18, 19 } },
            { AscendancyClass.SHAMAN, new System.Collections.Generic.HashSet<int>{ 1, 3, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 19, 20 } },
            { AscendancyClass.TEMPLAR, new System.Collections.Generic.HashSet<int>{ 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 18, 19 } },
        };

        public static bool IsScalingClassPassive(AscendancyClass cls, int id)
            => ScalingClassPassives.TryGetValue(cls, out var s) && s.Contains(id);

        /// <summary>
        /// Passive at index i has id i + 1. A listed id gets ClassPassiveMaxRank if its MaxRank is
        /// lower, whatever its vanilla MaxRank was, unless Boost already recorded that instance.
        /// </summary>
        public static void BoostClassPassives(Ascendancy asc)
        {
            if (asc?.AscendancyPassives == null)
                return;
            if (!ScalingClassPassives.TryGetValue(asc.Class, out var scaling))
                return;
            int max = Plugin.ClassPassiveMaxRank.Value;
            for (int i = 0; i < asc.AscendancyPassives.Length; i++)
            {
                var p = asc.AscendancyPassives[i];
                if (p == null) continue;
                int id = i + 1;
                if (scaling.Contains(id) && Done.Add(p) && p.MaxRank < max)
                    p.MaxRank = max;
            }
        }
    }
}
