/*
 * Shared helpers for the patch classes: the vanilla cap constants, kill-XP scaling, the choice of
 * Ascendancy cap and a transpiler helper that swaps integer constants. ExtraLevels counts the
 * highest Ascendancy level above 50, which drives the extra class passive points.
 */
using HarmonyLib;
using LootClicker;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Skills;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace CalveTo
{
    internal static class Util
    {
        /// <summary>The vanilla Ascendancy level cap.</summary>
        public const int VanillaAscCap = 50;
        public const int VanillaMasteryCap = 30;
        public const int VanillaLevelCap = 150;

        /// <summary>Level used by XP-curve formulas (CalculateNextLevelExp*): levels above 150 are treated as 150.</summary>
        public static int XpPenaltyLevel(Character c) => Math.Min(c.Level, VanillaLevelCap);

        /// <summary>
        /// Rounds exp times the multiplier but never returns less than 1. For example, 1000 at 0.5
        /// gives 500, while 1 at 0.3 rounds to 0 and is raised to 1. A negative multiplier is
        /// clamped to 0, so every kill then yields 1.
        /// </summary>
        private static long ScaleKillXp(Character c, long exp)
        {
            // With no character the amount passes through unscaled.
            if (c == null) return exp;
            float m = Math.Max(0f, Plugin.KillXpMultiplier.Value);
            // A multiplier of exactly 1 returns the input untouched, so very large values never
            // take the round trip through double.
            if (m == 1f) return exp;
            return Math.Max(1L, (long)Math.Round((double)exp * m));
        }

        /// <summary>Kill XP is scaled by the KillXpMultiplier setting.</summary>
        public static void AddKillExperience(Character c, long exp, bool fromSave)
            => c.AddExperience(ScaleKillXp(c, exp), fromSave);

        public static void AddKillSkillExperience(Character c, long exp)
            => c.AddSkillExperience(ScaleKillXp(c, exp));

        /// <summary>Max Ascendancy level the game will ever reach: the vanilla job requirements (AscendancyLevelCap)
        /// while they are below 50, otherwise our configured cap.</summary>
        public static int AscendancyLevelCap()
        {
            // While the job-requirement cap is below 50 it wins, so 40 gives 40; once it reaches
            // 50 the configured cap applies, 200 by default.
            if (Tasks.AscendancyLevelCap < VanillaAscCap)
                return Math.Min(Tasks.AscendancyLevelCap, VanillaAscCap);
            // vanilla cap reached: use our config value
            return Plugin.MaxAscendancyLevel.Value;
        }

        /// <summary>Replaces integer constants inside a method via a transpiler.</summary>
        public static IEnumerable<CodeInstruction> SwapConst(IEnumerable<CodeInstruction> instructions, string where, int from, int to, int expectedHits)
        {
            // This is an iterator, so the count and the log line only appear once Harmony has
            // enumerated every instruction.
            int hits = 0;
            foreach (var c in instructions)
            {
                if (c.LoadsConstant(from))
                {
                    hits++;
                    // Carrying over labels and blocks keeps jump targets and exception regions
                    // pointing at the replacement, and Ldc_I4 can load any int value.
                    yield return new CodeInstruction(OpCodes.Ldc_I4, to) { labels = c.labels, blocks = c.blocks };
                    continue;
                }
                yield return c;
            }
            // A count mismatch only logs a warning; the replacements already yielded stay in the
            // method.
            if (hits == expectedHits)
                Plugin.Logger.LogInfo($"{where}: replaced {hits}x {from} -> {to}");
            else
                Plugin.Logger.LogWarning($"{where}: expected {expectedHits}x {from}, found {hits} (game update?)");
        }

        /// <summary>How many Ascendancy levels the player has above the vanilla job-change level (50) -> extra class passive points.</summary>
        public static int ExtraLevels(Character c)
        {
            if (c == null) return 0;
            // Takes the highest level among the current Ascendancy and every stored one, so levels
            // 30 and 72 give 72 - 50 = 22, and nothing above 50 gives 0.
            int maxLevel = c.Ascendancy?.Level ?? 0;
            if (c.Ascendancies != null)
                foreach (var asc in c.Ascendancies.Values)
                    if (asc != null && asc.Level > maxLevel) maxLevel = asc.Level;
            return Math.Max(0, maxLevel - VanillaAscCap);
        }
    }
}
