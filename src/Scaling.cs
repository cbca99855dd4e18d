/*
 * Scales Ascendancy class passives with their rank. Every concrete Ascendancy subclass's
 * UpdateAscendancyPassive is rewritten so that "constant * rank" becomes
 * ClassScaling.ScaleByRank(constant, rank). ScaleInt and ScaleDouble look the rank up from the
 * Ascendancy's passive array instead of taking it as an argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using HarmonyLib;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Skills;

namespace CalveTo
{
    // Rank scaling for Ascendancy class passives: each rank above 1 adds ClassRankStep
    // of the base value.
    internal static class ClassScaling
    {
        public static double Mult(int rank)
            => rank > 0 ? 1.0 + Plugin.ClassRankStep.Value * (rank - 1) : 0.0;

        public static int Rank(Ascendancy asc, int id)
        {
            var list = asc?.AscendancyPassives;
            if (list == null || id < 1 || id > list.Length) return 0;
            // id is 1-based. A null Ascendancy, null array, out-of-range id or null entry gives 0.
            return list[id - 1]?.CurrentRank ?? 0;
        }

        public static int ScaleByRank(int baseValue, int rank)
            => (int)Math.Round(baseValue * Mult(rank));

        /// <summary>
        /// Math.Max(1, …) scales a rank-0 passive at 1x instead of 0.
        /// </summary>
        public static int ScaleInt(int value, Ascendancy asc, int id)
            => (int)Math.Round(value * Mult(Math.Max(1, Rank(asc, id))));

        public static double ScaleDouble(double value, Ascendancy asc, int id)
            => value * Mult(Math.Max(1, Rank(asc, id)));
    }

    // In every UpdateAscendancyPassive, "constant * rank" (rank being argument 2) is
    // replaced with ClassScaling.ScaleByRank(constant, rank).
    [HarmonyPatch]
    internal static class Ascendancy_UpdatePassive_Scaling
    {
        static IEnumerable<System.Reflection.MethodBase> TargetMethods()
            => typeof(Ascendancy).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(Ascendancy)))
                .Select(t => AccessTools.DeclaredMethod(t, "UpdateAscendancyPassive"))
                .Where(m => m != null);

        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, System.Reflection.MethodBase original)
        {
            var list = instructions.ToList();
            var scale = AccessTools.Method(typeof(ClassScaling), nameof(ClassScaling.ScaleByRank));
            int hits = 0;
            // Loop bounds keep both neighbours of i in range.
            for (int i = 1; i < list.Count - 1; i++)
            {
                // Matches any constant load, then ldarg.2, then mul. Only the mul is replaced,
                // because the stack already holds (constant, rank) in ScaleByRank's parameter
                // order, and the call pops both and pushes the int result.
                if (list[i - 1].LoadsConstant() && list[i].IsLdarg(2) && list[i + 1].opcode == OpCodes.Mul)
                {
                    // Labels and blocks are copied so jumps that landed on the mul land on the
                    // call.
                    list[i + 1] = new CodeInstruction(OpCodes.Call, scale) { labels = list[i + 1].labels, blocks = list[i + 1].blocks };
                    hits++;
                }
            }
            Plugin.Logger.LogInfo($"{original.DeclaringType?.Name}.UpdateAscendancyPassive: {hits} rank-scaled value(s)");
            return list;
        }
    }
}
