/*
 * Lifts the mastery level cap by passing each patched game method to Util.SwapConst with the
 * literal 30 and the configured maximum. It also scales the experience needed above level 30. The
 * postfix runs after SetupExperience has filled MaxExperience and multiplies it by a configurable
 * growth for each level past 29.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using LootClicker.Entities.Skills;
using LootClicker.Services;

namespace CalveTo
{
    [HarmonyPatch(typeof(MasterySkill), nameof(MasterySkill.SetupExperience))]
    static class Mastery_SetupExperience
    {
        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> ins) =>
            Util.SwapConst(ins, "MasterySkill.SetupExperience", Util.VanillaMasteryCap, Plugin.MaxMasteryLevel.Value, 1);

        static void Postfix(MasterySkill __instance)
        {
            int level = __instance.BaseMasteryLevel;
            if (level < Util.VanillaMasteryCap) return;
            int max = Plugin.MaxMasteryLevel.Value;
            int gainsUsed = Math.Min(level, max - 1);
            // Example: MaxExperience 1000, growth 0.1, max 50 and level 35 give gainsUsed 35 and
            // 1000 * (1 + 0.1 * 6) = 1600. From level 49 upward gainsUsed stays at 49, so the
            // factor stops at 3.0. A negative growth counts as 0.
            double exp = __instance.MaxExperience * (1d + Math.Max(0f, Plugin.MasteryXpGrowthPerLevel.Value) * (gainsUsed - 29));
            // The product is clamped while still a double, so a huge value cannot wrap when cast
            // to int. The result is also floored at 1.
            __instance.MaxExperience = exp >= int.MaxValue - 1 ? int.MaxValue - 1 : Math.Max(1, (int)exp);
            // At the cap, the bar is set to show as full.
            if (level >= max) __instance.CurrentExperience = __instance.MaxExperience;
        }
    }

    [HarmonyPatch(typeof(MasterySkill), nameof(MasterySkill.AddMasteryExperience))]
    static class Mastery_AddMasteryExperience
    {
        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> ins) =>
            Util.SwapConst(ins, "MasterySkill.AddMasteryExperience", Util.VanillaMasteryCap, Plugin.MaxMasteryLevel.Value, 2);
    }

    [HarmonyPatch(typeof(MasteryPassivePanelController), "UpdateSkillInfoPanel")]
    static class Mastery_InfoPanel
    {
        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> ins) =>
            Util.SwapConst(ins, "MasteryPassivePanelController.UpdateSkillInfoPanel", Util.VanillaMasteryCap, Plugin.MaxMasteryLevel.Value, 1);
    }

    [HarmonyPatch(typeof(SaveFile), nameof(SaveFile.LoadMasterySkill))]
    static class Mastery_LoadMasterySkill
    {
        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> ins) =>
            Util.SwapConst(ins, "SaveFile.LoadMasterySkill", Util.VanillaMasteryCap, Plugin.MaxMasteryLevel.Value, 1);
    }

    [HarmonyPatch(typeof(SaveFile), "LoadFactionCooldown")]
    static class Mastery_LoadFactionCooldown
    {
        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> ins) =>
            Util.SwapConst(ins, "SaveFile.LoadFactionCooldown", Util.VanillaMasteryCap, Plugin.MaxMasteryLevel.Value, 1);
    }
}
