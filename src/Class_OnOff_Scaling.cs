/*
 * Patches game methods with Harmony so that chosen numeric constants in their IL pass through a
 * ClassScaling call. TargetMethods hands Harmony each class and method named in Specs that
 * AccessTools can resolve. Harmony then runs Transpiler on each of them, which finds the
 * instructions each spec matches, checks the count against that spec's Expected value and inserts
 * a scaling call after each hit. Mismatch counts build up in Mismatches for LogSummary, and
 * ScaledWhat returns the note text for a passive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using LootClicker.Entities.Characters;

namespace CalveTo;

[HarmonyPatch]
internal static partial class Class_OnOff_Scaling
{
    private const string MoreDmg  = "AddMoreDamageOverride";
    private const string SetValue = "set_Value";
    private const string Proc     = "CheckProc";
    private const string ReduceCd = "ReduceCooldown";
    private const string Stacks   = "AddStackValue";

    /// <summary>
    /// Summed over all transpiler runs, with one added for each spec whose hit count differed from
    /// Expected; LogSummary subtracts it from Specs.Length.
    /// </summary>
    internal static int Mismatches;

    /// <summary>
    /// Builds an integer spec for a type given directly; Transpiler reads Occurrence and Expected,
    /// and the other fields are stored as given.
    /// </summary>
    private static ConstSpec I(Type t, string m, int id, long v, string call = null, long? next = null,
        OpCode? op = null, bool varMul = false, int occ = -1, int exp = 1) => new()
    {
        Class = t, Method = m, PassiveId = id, IntValue = v, NextCall = call, NextConst = next,
        NextOp = op, VarMul = varMul, Occurrence = occ, Expected = exp
    };

    private static ConstSpec D(Type t, string m, int id, double v, int occ = -1, int exp = 1) => new()
    {
        Class = t, Method = m, PassiveId = id, DoubleValue = v, Occurrence = occ, Expected = exp
    };

    /// <summary>
    /// The E variants resolve the class by name through Compat.ErType and can also set Over, which
    /// makes ScaleCall pick an Over method, and AscRef, which changes where the ascendancy is
    /// loaded from.
    /// </summary>
    private static ConstSpec EI(string t, string m, int id, long v, string call = null, long? next = null,
        OpCode? op = null, bool varMul = false, int occ = -1, int exp = 1, double? over = null,
        string asc = null) => new()
    {
        Class = Compat.ErType(t), Method = m, PassiveId = id, IntValue = v, NextCall = call,
        NextConst = next, NextOp = op, VarMul = varMul, Occurrence = occ, Expected = exp,
        Over = over, AscRef = asc
    };

    private static ConstSpec EF(string t, string m, int id, float v, int occ = -1, int exp = 1,
        double? over = null, string asc = null) => new()
    {
        Class = Compat.ErType(t), Method = m, PassiveId = id, FloatValue = v, Occurrence = occ,
        Expected = exp, Over = over, AscRef = asc
    };

    private static ConstSpec ED(string t, string m, int id, double v, int occ = -1, int exp = 1,
        string asc = null) => new()
    {
        Class = Compat.ErType(t), Method = m, PassiveId = id, DoubleValue = v, Occurrence = occ,
        Expected = exp, AscRef = asc
    };

    /// <summary>
    /// Distinct collapses specs that share a method so it is patched once, and names AccessTools
    /// cannot resolve are dropped instead of being passed to Harmony.
    /// </summary>
    private static IEnumerable<MethodBase> TargetMethods() => Specs
        .Select(s => (s.Class, s.Method))
        .Distinct()
        .Select(x => AccessTools.Method(x.Class, x.Method))
        .Where(m => m != null);

    // inserts a rank-scaling call right after each matched constant
    private static IEnumerable<CodeInstruction> Transpiler(
        IEnumerable<CodeInstruction> instructions, MethodBase original)
    {
        var code = instructions.ToList();
        var edits = new List<(int Pos, ConstSpec Spec)>();
        foreach (var spec in Specs.Where(s => s.Class == original.DeclaringType && s.Method == original.Name))
        {
            var occurrence = 0;
            var edited = 0;
            // Stops one short of the end, so the final instruction is never tried as the start of
            // a match.
            for (var i = 0; i < code.Count - 1; i++)
            {
                if (!spec.Matches(code, i)) continue;
                // With Occurrence set, only the match at that zero-based index is kept; e.g.
                // Occurrence 1 keeps the second match and skips all others. The counter only
                // advances when Occurrence is set.
                if (spec.Occurrence >= 0 && occurrence++ != spec.Occurrence) continue;
                edits.Add((i, spec));
                edited++;
            }

            if (edited == spec.Expected)
            {
                Plugin.Logger.LogDebug($"{spec.Label} now rank-scaling");
            }
            else
            {
                // Edits are still applied on a mismatch; only this counter and the warning record
                // it.
                Mismatches++;
                Plugin.Logger.LogWarning($"{spec.Label} expected {spec.Expected} match(es), found {edited}");
            }
        }

        // Inserting from the highest position down keeps the recorded indices of earlier edits
        // valid.
        foreach (var (pos, spec) in edits.OrderByDescending(x => x.Pos))
            code.InsertRange(pos + 1, ScaleCall(spec));
        return code;
    }

    // specs with an AscRef load their ascendancy from that argument or local; the rest load this
    private static List<CodeInstruction> ScaleCall(ConstSpec spec)
    {
        // The matched constant is already on the stack, so the call receives it, then the
        // ascendancy and passive id, then Over when present.
        var code = new List<CodeInstruction> { LoadAscendancy(spec.AscRef), new(OpCodes.Ldc_I4, spec.PassiveId) };
        string method;
        // Float is tested before Over, so a float spec with Over gets Over as a float; a double
        // spec never reaches the Over branches.
        if (spec.FloatValue is not null && spec.Over is not null)
        {
            code.Add(new CodeInstruction(OpCodes.Ldc_R4, (float)spec.Over.Value));
            method = nameof(ClassScaling.ScaleFloatOver);
        }
        else if (spec.FloatValue is not null) method = nameof(ClassScaling.ScaleFloat);
        else if (spec.DoubleValue is not null) method = nameof(ClassScaling.ScaleDouble);
        else if (spec.Over is not null)
        {
            code.Add(new CodeInstruction(OpCodes.Ldc_I4, (int)spec.Over.Value));
            method = nameof(ClassScaling.ScaleIntOver);
        }
        else method = nameof(ClassScaling.ScaleInt);

        code.Add(new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(ClassScaling), method)));
        return code;
    }

    private static CodeInstruction LoadAscendancy(string where)
    {
        // No reference means argument 0, the patched method's own instance.
        if (string.IsNullOrEmpty(where)) return new CodeInstruction(OpCodes.Ldarg_0);
        // Skips a four-character prefix; e.g. "arg:5" gives slot 5 and Ldarg_S 5, while any prefix
        // other than "arg:" loads a local.
        var slot = int.Parse(where[4..]);
        var arg = where.StartsWith("arg:");
        return slot switch
        {
            0 => new CodeInstruction(arg ? OpCodes.Ldarg_0 : OpCodes.Ldloc_0),
            1 => new CodeInstruction(arg ? OpCodes.Ldarg_1 : OpCodes.Ldloc_1),
            2 => new CodeInstruction(arg ? OpCodes.Ldarg_2 : OpCodes.Ldloc_2),
            3 => new CodeInstruction(arg ? OpCodes.Ldarg_3 : OpCodes.Ldloc_3),
            _ => new CodeInstruction(arg ? OpCodes.Ldarg_S : OpCodes.Ldloc_S, (byte)slot)
        };
    }

    internal static string ScaledWhat(Ascendancy asc, int id)
    {
        // The exact type key is tried first, then the type's full name in ErNotes; a null
        // ascendancy or no entry in either gives the generic word.
        if (asc is null || !Notes.TryGetValue((asc.GetType(), id), out var note)
            && !ErNotes.TryGetValue((asc.GetType().FullName!, id), out note))
            return "values";
        return note;
    }

    /// <summary>
    /// A spec counts as matched unless it added to Mismatches.
    /// </summary>
    internal static void LogSummary() => Plugin.Logger.LogInfo(
        $"Class passive scaling: {Specs.Length - Mismatches}/{Specs.Length} value specs matched" +
        (Mismatches > 0 ? " (see warnings above)" : ""));
}
