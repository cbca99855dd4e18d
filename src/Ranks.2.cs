/*
 * Postfixes that raise passive ranks once the game has built passives, and that add passive points
 * for Ascendancy levels above 50. Characters, Ascendancy constructors and every concrete Skill's
 * GeneratePassives hand their passives to Ranks. The Points_ getters add to vanilla results based
 * on Util.ExtraLevels or the Ascendancy's own level. The generic-point getter replaces its result
 * outright.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Skills;

namespace CalveTo
{
    [HarmonyPatch(typeof(Character), nameof(Character.SetupPassives))]
    internal static class Character_SetupPassives_Ranks
    {
        static void Postfix(Character __instance)
            => Ranks.Boost(__instance.Passives);
    }

    [HarmonyPatch]
    internal static class Ascendancy_Ctor_Ranks
    {
        /// <summary>
        /// All constructors declared on Ascendancy get the postfix, so every construction path is
        /// covered.
        /// </summary>
        static IEnumerable<System.Reflection.MethodBase> TargetMethods()
            => AccessTools.GetDeclaredConstructors(typeof(Ascendancy));

        static void Postfix(Ascendancy __instance)
        {
            Ranks.Boost(__instance.GenericPassives);
            Ranks.BoostClassPassives(__instance);
        }
    }

    [HarmonyPatch]
    internal static class Skill_GeneratePassives_Ranks
    {
        /// <summary>
        /// Concrete Skill subclasses are used only if they declare GeneratePassives themselves.
        /// DeclaredMethod returns null for inherited ones, and the filter drops them.
        /// </summary>
        static IEnumerable<System.Reflection.MethodBase> TargetMethods()
            => typeof(Skill).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && typeof(Skill).IsAssignableFrom(t))
                .Select(t => AccessTools.DeclaredMethod(t, "GeneratePassives"))
                .Where(m => m != null);

        static void Postfix(Skill __instance)
        {
            // FactionCooldown passives are never boosted.
            if (__instance is FactionCooldown) return;
            Ranks.Boost(__instance.Passives);
        }
    }

    // Extra character passive points for levels above the vanilla Ascendancy cap
    [HarmonyPatch(typeof(Character), nameof(Character.CharacterPassivePoints), MethodType.Getter)]
    internal static class Points_Class
    {
        static void Postfix(Character __instance, ref int __result)
        {
            int x = Util.ExtraLevels(__instance);
            int pairs = x / 5, rem = x % 5;
            // Per 5 extra levels this gives 2 points, plus 1 for a remainder of 1 and 2 for a
            // remainder of 2 or more. With x = 13: 2*2 + 2 = 6. Together with the three getters
            // below, levels 1-5 of each block go to class, class, default, offensive and
            // defensive, so each extra level grants exactly one point.
            __result += 2 * pairs + (rem >= 2 ? 2 : rem >= 1 ? 1 : 0);
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.DefaultPassivePoints), MethodType.Getter)]
    internal static class Points_DefaultAttack
    {
        static void Postfix(Character __instance, ref int __result)
        {
            int x = Util.ExtraLevels(__instance);
            // +1 per 5 levels, plus 1 once the remainder reaches 3. With x = 13: 2 + 1 = 3.
            __result += x / 5 + (x % 5 >= 3 ? 1 : 0);
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.OffensivePassivePoints), MethodType.Getter)]
    internal static class Points_Offensive
    {
        static void Postfix(Character __instance, ref int __result)
        {
            int x = Util.ExtraLevels(__instance);
            // With x = 13: 2 + 0 = 2. Remainder 4 is needed for the extra point.
            __result += x / 5 + (x % 5 >= 4 ? 1 : 0);
        }
    }

    [HarmonyPatch(typeof(Character), nameof(Character.DefensivePassivePoints), MethodType.Getter)]
    internal static class Points_Defensive
    {
        static void Postfix(Character __instance, ref int __result)
            => __result += Util.ExtraLevels(__instance) / 5;
    }

    // One extra class passive point every AscLevelsPerClassPoint levels above 50
    [HarmonyPatch(typeof(Ascendancy), nameof(Ascendancy.MaxPassivePoints), MethodType.Getter)]
    internal static class Points_AscendancyClass
    {
        static void Postfix(Ascendancy __instance, ref int __result)
        {
            // Uses only this Ascendancy's level, not the highest across all of them.
            int extra = __instance.Level - 50;
            // Math.Max stops a setting of 0 or below from dividing by zero. Level 73 with N = 10
            // gives 23 / 10 = 2 extra points.
            if (extra > 0) __result += extra / Math.Max(1, Plugin.AscLevelsPerClassPoint.Value);
        }
    }

    [HarmonyPatch(typeof(Ascendancy), nameof(Ascendancy.MaxGenericPassivePoints), MethodType.Getter)]
    internal static class Points_AscendancyGeneric
    {
        static void Postfix(Ascendancy __instance, ref int __result)
        {
            int lvl = __instance.Level;
            // Replaces the vanilla value entirely: level 12 → 12 - 3 = 9, level 50 → 50 - 10 = 40,
            // level 200 → 200 - 10 = 190.
            __result = lvl <= 0
                ? 0
                : lvl - Math.Min(lvl / 5 + 1, 10);
        }
    }
}
