/*
 * Lets characters level past the vanilla cap by rewriting game methods at load time and adjusting
 * values after they run. Two transpilers replace the constant 50 in AddExperience and
 * SetupExperience with the configured Ascendancy maximum, and SetupExperience also calls
 * Util.AscendancyLevelCap instead of the game's cap lookup. A SetupExperience postfix then sets
 * the XP needed for each level above 150 with a linear growth formula. The GrantExperience
 * transpiler sends three calls through Util, so the XP penalty uses a capped level and kill XP can
 * be multiplied.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using LootClicker;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Monsters;

namespace CalveTo
{
    // Ascendancy level cap
    [HarmonyPatch(typeof(Character), nameof(Character.AddExperience))]
    internal static class Character_AddExperience_Cap
    {
        /// <summary>
        /// Every literal 50 in AddExperience becomes MaxAscendancyLevel. One hit is expected; any
        /// other count is only logged, and the rewritten code is used anyway.
        /// </summary>
        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> ins)
            => Util.SwapConst(ins, "Character.AddExperience", 50, Plugin.MaxAscendancyLevel.Value, 1);
    }

    [HarmonyPatch(typeof(Character), nameof(Character.SetupExperience))]
    internal static class Character_SetupExperience_Cap
    {
        /// <summary>
        /// Base XP per level above 150. Postfix grows it linearly from here.
        /// </summary>
        private const double XpAt150 = 38000000;

        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> ins)
        {
            var vanillaCap = AccessTools.Method(typeof(Tasks), nameof(Tasks.GetAscendancyLevelCap));
            var ourCap = AccessTools.Method(typeof(Util), nameof(Util.AscendancyLevelCap));
            int redirected = 0;
            // SwapConst is lazy, so the constant swap and the call redirect happen in one pass.
            // The log line after the loop only runs once Harmony has read the whole sequence.
            foreach (var i in Util.SwapConst(ins, "Character.SetupExperience", 50, Plugin.MaxAscendancyLevel.Value, 1))
            {
                // Only the call target changes. The opcode, labels and blocks stay on the same
                // instruction.
                if (i.Calls(vanillaCap)) { i.operand = ourCap; redirected++; }
                yield return i;
            }
            Plugin.Logger.LogInfo($"Character.SetupExperience: redirected {redirected}x GetAscendancyLevelCap");
        }

        static void Postfix(Character __instance)
        {
            // MaxExperience is int.MaxValue once the level cap is reached.
            if (__instance.CharacterLevel < 100 || __instance.MaxExperience == int.MaxValue) return;
            int lvl = __instance.Level;
            if (lvl <= Util.VanillaLevelCap) return;
            // With growth 0.0176 at level 200: 38M * (1 + 0.0176 * 50) = 38M * 1.88 = 71.44M. A
            // negative setting is treated as 0, which gives a flat 38M.
            double next = XpAt150 * (1d + Math.Max(0f, Plugin.XpGrowthPerLevel.Value) * (lvl - Util.VanillaLevelCap));
            // The value is clamped to int.MaxValue - 1 so it never equals int.MaxValue, which the
            // check above reads as "cap reached". Math.Max keeps it at least 1.
            __instance.MaxExperience = next >= int.MaxValue - 1 ? int.MaxValue - 1 : Math.Max(1, (int)next);
        }
    }

    // Monster.GrantExperience: penalty math + character XP + skill mastery XP
    [HarmonyPatch(typeof(Monster), "GrantExperience")]
    internal static class Monster_GrantExperience_Penalty
    {
        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            var penaltyLevel = AccessTools.Method(typeof(Util), nameof(Util.XpPenaltyLevel));
            var addXp = AccessTools.Method(typeof(Util), nameof(Util.AddKillExperience));
            var addSkillXp = AccessTools.Method(typeof(Util), nameof(Util.AddKillSkillExperience));
            int level = 0, xp = 0, skillXp = 0;
            foreach (var i in instructions)
            {
                if (i.opcode == OpCodes.Callvirt || i.opcode == OpCodes.Call)
                {
                    var m = i.operand as MethodInfo;
                    // Any call named get_Level is redirected, whatever type declares it. The two
                    // XP methods are redirected only when Character declares them.
                    var repl = m == null ? null
                        : m.Name == "get_Level" ? penaltyLevel
                        : m.Name == nameof(Character.AddExperience) && m.DeclaringType == typeof(Character) ? addXp
                        : m.Name == nameof(Character.AddSkillExperience) && m.DeclaringType == typeof(Character) ? addSkillXp
                        : null;
                    if (repl != null)
                    {
                        // The replacements are static methods that take the Character first. The
                        // receiver already on the stack becomes that argument, so the opcode is
                        // forced to Call.
                        i.opcode = OpCodes.Call;
                        i.operand = repl;
                        if (repl == penaltyLevel) level++; else if (repl == addXp) xp++; else skillXp++;
                    }
                }
                yield return i;
            }
            // Each of the three calls should appear exactly once. On a mismatch the rewritten IL
            // is still returned, and only a warning is logged.
            if (level == 1 && xp == 1 && skillXp == 1)
                Plugin.Logger.LogInfo("Monster.GrantExperience: XP level penalty capped at 150, kill XP multiplier hooked");
            else
                Plugin.Logger.LogWarning($"Monster.GrantExperience: expected 1/1/1 (get_Level/AddExperience/AddSkillExperience), found {level}/{xp}/{skillXp}");
        }
    }

    // Everything that reads the Ascendancy cap at runtime
    [HarmonyPatch(typeof(Tasks), nameof(Tasks.GetAscendancyLevelCap))]
    internal static class Tasks_GetAscendancyLevelCap
    {
        /// <summary>
        /// Overwrites whatever the game computed, so every caller sees Util.AscendancyLevelCap.
        /// </summary>
        static void Postfix(ref int __result) => __result = Util.AscendancyLevelCap();
    }
}
