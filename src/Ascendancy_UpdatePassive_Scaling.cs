/*
 * Rewrites the UpdateAscendancyPassive method declared by each concrete Ascendancy subclass.
 * Wherever a constant is multiplied by argument 2, the multiply becomes a call to
 * ClassScaling.ScaleByRank. It then logs how many sites changed in each class.
 */
using HarmonyLib;
using LootClicker.Entities.Characters;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace CalveTo
{
    [HarmonyPatch]
    internal static class Ascendancy_UpdatePassive_Scaling
    {
        /// <summary>
        /// Subclasses that don't declare the method themselves come back null and are dropped, so
        /// only classes with their own body are patched.
        /// </summary>
        private static IEnumerable<MethodBase> TargetMethods() =>
            Compat.ConcreteSubclasses<Ascendancy>()
                .Select(t => Compat.DeclaredMethodQuiet(t, "UpdateAscendancyPassive"))
                .Where(m => m != null);

        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            var list = instructions.ToList();
            var scale = AccessTools.Method(typeof(ClassScaling), nameof(ClassScaling.ScaleByRank));
            int n = 0;
            for (int i = 1; i < list.Count - 1; i++)
            {
                // The pattern is constant, ldarg.2, mul. The call that replaces mul consumes the
                // same two stack values and leaves one, so the stack stays balanced.
                if (list[i - 1].LoadsConstant() && list[i].IsLdarg(2) && list[i + 1].opcode == OpCodes.Mul)
                {
                    // Labels and exception blocks are carried over, so branches that targeted the
                    // mul still land on the call.
                    list[i + 1] = new CodeInstruction(OpCodes.Call, scale) { labels = list[i + 1].labels, blocks = list[i + 1].blocks };
                    n++;
                }
            }
            Plugin.Logger.LogInfo($"{original.DeclaringType?.Name}.UpdateAscendancyPassive: {n} rank-scaled value(s)");
            return list;
        }
    }
}
