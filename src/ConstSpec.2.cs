using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using BepInEx.Logging;
using HarmonyLib;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Skills;

namespace CalveTo
{
    // Describes a vanilla constant in a passive generator's IL, optionally together with
    // what has to follow it, so that it can be matched and scaled with the rank.
    internal class ConstSpec
    {
        public Type Class;
        public string Method;
        public int PassiveId;
        public int Occurrence = -1;     // -1 = all matches
        public int Expected = 1;
        public long IntValue;
        public double? DoubleValue;     // takes precedence when set
        public string NextCall;
        public long? NextConst;
        public OpCode? NextOp;
        /// <summary>
        /// Matches a constant followed by a load of any local or argument and then mul.
        /// </summary>
        public bool VarMul;

        public string Label => $"{Class.Name}.{Method}: passive {PassiveId}";

        /// <summary>
        /// The Next* checks are tried in this order, and only the first one set applies. NextCall,
        /// NextConst and NextOp read l[i + 1] unchecked, so i must be below l.Count - 1.
        /// </summary>
        public bool Matches(List<CodeInstruction> l, int i)
        {
            if (!(DoubleValue.HasValue ? l[i].LoadsConstant(DoubleValue.Value) : l[i].LoadsConstant(IntValue)))
                return false;
            if (NextCall != null)
                return l[i + 1].operand is System.Reflection.MethodInfo m && m.Name == NextCall;
            if (NextConst.HasValue)
                return l[i + 1].LoadsConstant(NextConst.Value);
            if (NextOp.HasValue)
                return l[i + 1].opcode == NextOp.Value;
            // VarMul checks its own bound, unlike the checks above.
            if (VarMul)
                return i + 2 < l.Count && (l[i + 1].IsLdloc(null) || l[i + 1].IsLdarg()) && l[i + 2].opcode == OpCodes.Mul;
            return true;
        }
    }
}
