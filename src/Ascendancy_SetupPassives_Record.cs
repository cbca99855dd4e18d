/*
 * Reroutes each Ascendancy subclass's passive setup so that description formatting calls and
 * description assignments reach DescSlots recorders. Harmony calls TargetMethods to get the
 * targets, then runs Transpiler once per target, and each run adds to shared DescSlots counters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Skills;
using LootClicker.Services;

namespace CalveTo
{
    // Patches SetupAscendancyPassives in every concrete Ascendancy subclass.
    // The transpiler redirects the TextHelper formatting calls and the
    // Passive.Description setter to the DescSlots recorders of the same
    // signatures, and counts the recorded descriptions per class.
    [HarmonyPatch]
    internal static class Ascendancy_SetupPassives_Record
    {
        private static IEnumerable<MethodBase> TargetMethods()
        {
            // Subclasses that do not declare SetupAscendancyPassives yield null and are skipped.
            return Compat.ConcreteSubclasses<Ascendancy>()
                .Select(t => Compat.DeclaredMethodQuiet(t, "SetupAscendancyPassives"))
                .Where(m => m != null);
        }

        private static IEnumerable<CodeInstruction> Transpiler(
            IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            Dictionary<MethodInfo, MethodInfo> map = new Dictionary<MethodInfo, MethodInfo>
            {
                { AccessTools.Method(typeof(TextHelper), "GetTooltipPercent"), AccessTools.Method(typeof(DescSlots), "Percent") },
                { AccessTools.Method(typeof(TextHelper), "GetTooltipDuration"), AccessTools.Method(typeof(DescSlots), "Duration") },
                { AccessTools.Method(typeof(TextHelper), "GetHtmlText"), AccessTools.Method(typeof(DescSlots), "Html") },
                { AccessTools.PropertySetter(typeof(Passive), "Description"), AccessTools.Method(typeof(DescSlots), "SetDescription") },
            };
            // Resolved separately so that only description assignments, not the formatting calls,
            // are counted.
            MethodInfo setDescription = AccessTools.PropertySetter(typeof(Passive), "Description");

            // Instructions are edited in place, and the same list is returned.
            List<CodeInstruction> list = instructions.ToList();
            int setCount = 0;
            foreach (CodeInstruction code in list)
            {
                // Instructions without a method operand yield null and pass through unchanged.
                MethodInfo call = code.operand as MethodInfo;
                if (call != null && map.TryGetValue(call, out MethodInfo repl))
                {
                    // Static recorders must be invoked with call, not callvirt; the values already
                    // on the stack, instance first, become their arguments.
                    code.opcode = OpCodes.Call;
                    code.operand = repl;
                    if (call == setDescription) setCount++;
                }
            }

            // A count other than 20 only logs a warning; the rewritten body is still returned.
            if (setCount == 20)
                Plugin.Logger.LogDebug(original.DeclaringType?.Name + ".SetupAscendancyPassives: 20 descriptions recorded");
            else
                Plugin.Logger.LogWarning($"{original.DeclaringType?.Name}.SetupAscendancyPassives: expected 20 descriptions, found {setCount}");

            // These totals accumulate across all patched subclasses.
            DescSlots.Classes++;
            DescSlots.Descriptions += setCount;
            return list;
        }
    }
}
