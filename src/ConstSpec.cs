/*
 * Describes one constant load in a game method's IL and tests whether the instruction at a given
 * index matches it. The value is checked by type: an exact ldc.r4 for FloatValue, else
 * DoubleValue, else IntValue. After that, only the first neighbour condition that is set
 * (NextCall, NextConst, NextOp or VarMul) is checked against the following instructions.
 */
using HarmonyLib;
using LootClicker.Entities.Characters;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace CalveTo
{
    internal class ConstSpec
    {
        public Type Class;
        public string Method;
        public int PassiveId;
        public long IntValue;
        public double? DoubleValue;      // ldc.r8
        public float? FloatValue;        // ldc.r4
        public double? Over;
        public string AscRef, NextCall;
        public long? NextConst;
        public OpCode? NextOp;
        public bool VarMul;
        public int Occurrence = -1;
        public int Expected = 1;

        public string Label => $"{Class.Name}.{Method}: passive {PassiveId}";

        public bool Matches(List<CodeInstruction> l, int i)
        {
            bool hit = FloatValue != null ? (l[i].opcode == OpCodes.Ldc_R4 && l[i].operand is float f && f == FloatValue.Value)
                  : DoubleValue != null ? l[i].LoadsConstant(DoubleValue.Value)
                  : l[i].LoadsConstant(IntValue);
            if (!hit) return false;
            // Here and for NextConst and NextOp, l[i + 1] is read without a length check, so the
            // index passed must not be the last one. Only VarMul checks the bounds.
            if (NextCall != null) return l[i + 1].operand is MethodInfo mi && mi.Name == NextCall;
            if (NextConst != null) return l[i + 1].LoadsConstant(NextConst.Value);
            if (NextOp != null) return l[i + 1].opcode == NextOp.Value;
            if (VarMul) return i + 2 < l.Count && (l[i + 1].IsLdloc() || l[i + 1].IsLdarg()) && l[i + 2].opcode == OpCodes.Mul;
            return true;
        }
    }
}
