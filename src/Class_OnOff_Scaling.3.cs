using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using LootClicker.Data.Stats;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Skills;

namespace CalveTo
{
    /// <summary>
    /// rank scaling for the constants inside the class passives;
    /// found by position and operand, and a spec that doesn't match is only logged.
    /// </summary>
    [HarmonyPatch]
    internal static class Class_OnOff_Scaling
    {
        // `call` is the call that follows the constant (null when none), `next` an optional
        // constant after it, `op` an optional opcode after it
        private static readonly OpCode Add = OpCodes.Add, Mul = OpCodes.Mul;
        /// <summary>
        /// nameof ties these to the game's members, so a rename there stops the build. "set_Value"
        /// is a plain string, as are "Min" and "set_Heal" in the table, and a rename of those would
        /// not be caught at build time.
        /// </summary>
        private const string MoreDmg = nameof(SkillStats.AddMoreDamageOverride),
                             SetValue = "set_Value",
                             Proc = nameof(AffixStats.CheckProc),
                             ReduceCd = nameof(SkillStats.ReduceCooldown),
                             Stacks = nameof(BuffOrDebuffStats.AddStackValue);
        /// <summary>
        /// Short aliases for the table. Each must be the type that declares the patched method,
        /// since specs are compared with DeclaringType.
        /// </summary>
        private static readonly System.Type Barb = typeof(Barbarian), Temp = typeof(Templar), Jugg = typeof(Juggernaut),
            Ward = typeof(Warden), Assa = typeof(Assassin), Mark = typeof(Marksman), Rene = typeof(Renegade),
            Arch = typeof(Archmage), Vizi = typeof(Vizier), Batt = typeof(Battlemage), Crus = typeof(Crusader),
            Inqu = typeof(Inquisitor);
        /// <summary>
        /// Integer spec. occ picks the zero-based match to keep among several, and -1 keeps every
        /// match; exp is how many kept matches make the spec count as matched.
        /// </summary>
        private static ConstSpec I(System.Type t, string m, int id, long v, string call = null,
                                    long? next = null, OpCode? op = null, bool varMul = false, int occ = -1, int exp = 1)
            { return new ConstSpec { Class = t, Method = m, PassiveId = id, IntValue = v, NextCall = call,
                                     NextConst = next, NextOp = op, VarMul = varMul, Occurrence = occ, Expected = exp }; }
        /// <summary>
        /// Double spec with no call, next or op check. Its fifth positional argument is occ, so
        /// D(..., 0.03, 1) keeps only the second match; it is not a count.
        /// </summary>
        private static ConstSpec D(System.Type t, string m, int id, double v, int occ = -1, int exp = 1)
            { return new ConstSpec { Class = t, Method = m, PassiveId = id, DoubleValue = v, Occurrence = occ, Expected = exp }; }

        /// <summary>
        /// One entry per constant to rescale. Two specs that land on the same instruction both wrap
        /// it, scaling that value twice. An entry with occ set can keep at most one match, so its
        /// exp must stay 1.
        /// </summary>
        private static readonly ConstSpec[] Specs =
        {
            I(Barb, "OnTargetAttacked",  1, 100, MoreDmg),        // "Immense power": "+100% damage" const
            I(Barb, "OnTargetAttacked",  2, 100, SetValue),       // redirect-crit reaches that const
            I(Barb, "OnTargetAttacked",  6, 200, Proc),           // rampage 200% proc chance
            I(Barb, "OnTargetAttacked",  7,   3, null, next: 5),  // rampage AoE 3 + 5 (the 5 doesn't lift)
            I(Barb, "OnTargetAttacked",  9, 120, MoreDmg),        // "Backlash": "+20% increased damage" (+base inside)
            I(Barb, "OnTargetHit", 3, 30, Stacks),             // bloodthirst stack increase
            I(Barb, "OnTargetHit", 18, 50, ReduceCd, occ: 0),  // frenzy CD, own hit
            I(Barb, "OnTargetHit", 19, 50, ReduceCd, occ: 1),  // frenzy CD, other skills'
            I(Barb, "OnSkillCompleted", 10, 1000),            // protective fury 10s duration
            D(Barb, "OnSkillCast", 14, 0.2),                  // blessed strike +20% skill damage
            D(Barb, "OnMonsterSlain", 4, 0.1),                // blood rage +10% damage per stack
            I(Barb, "OnHealthChanged",  11, 1000, SetValue),  // retribution instance timeout
            I(Barb, "OnHealthChanged",  17,  200, SetValue),  // raging storm duration
            // Templar: Focus School of Protection
            I(Temp, "OnEquip", 1, 100),                       // bolstered recovery: "+100% healing" const
            D(Temp, "OnBlock", 4, 0.02, occ: 0),              // diligent attitude +2% block chance
            D(Temp, "OnBlock", 8, 0.02, occ: 1),              // untouchable fortification +2% flat
            I(Temp, "OnBlock", 7, 250, SetValue),             // vengeful barrier duration
            I(Temp, "OnBlock", 7, 100, SetValue),             // shield of piety duration
            I(Temp, "OnBlock", 9, 500, ReduceCd, occ: 0),     // diligent attitude CD
            I(Temp, "OnBlock", 10, 500, ReduceCd, occ: 1),    // untouchable fortification CD
            I(Temp, "OnBlock", 11, 80, next: 10000),          // resilient fortification: "-20% damage" = 100-20
            I(Temp, "OnBlock", 16, 4, next: 10000),           // resilient fortification: "25% chance to not preserve"
            I(Temp, "OnTargetAttacked", 5, 100, MoreDmg, occ: 0),  // mighty obstruction: "+100% damage"
            I(Temp, "OnTargetAttacked", 6, 100, MoreDmg, occ: 1),  // armed and ready: "+100% increased damage"
            D(Temp, "OnTargetAttacked", 14, 0.03),            // shield projection +3% flat per shield kind
            D(Temp, "OnTargetAttacked", 18, 0.25),            // bolstered recovery +25% flat
            D(Temp, "OnThornsAttack", 18, 0.25),              // bolstered recovery thorns
            D(Temp, "OnMaxHealthChanged", 19, 0.02),          // bolstered recovery max-health scaling
            // Juggernaut: Focus School of Health
            I(Jugg, "OnTickUpdate",  1, 500, SetValue),       // add 2 seconds (per 2s tick)
            I(Jugg, "OnTickUpdate",  5, 250, SetValue),       // endurance lost 2/sec = 250/tick
            I(Jugg, "OnTickUpdate",  5, 1250, SetValue),      // endurance restored 10/sec = 1250/tick
            I(Jugg, "OnTargetAttacked",  2, 100, MoreDmg),    // stampede: "+100% damage"
            I(Jugg, "OnTargetAttacked",  6, 500, MoreDmg),    // brutal slam: "+400%" + the 100% dmg
            I(Jugg, "OnTargetAttacked", 13, 250, MoreDmg),    // lacerate +150% to next
            I(Jugg, "OnTargetAttacked", 18, 150, MoreDmg),    // fortified stance +50% increased
            D(Jugg, "OnTargetAttacked", 17, 0.03),            // juggernaut's fury +3% flat per 10 endurance
            I(Jugg, "OnDamageTaken",  3, 10, SetValue),
            I(Jugg, "OnDamageTaken",  7, 10, Stacks),
            I(Jugg, "OnDamageTaken", 11, 150, SetValue),      // inflexible: "-50% damage"
            I(Jugg, "OnHealthChanged",  8, -100, SetValue),   // overcharged leech caps at -100
            I(Jugg, "OnHealthChanged", 16, 500, SetValue),    // battle hardened duration
            D(Jugg, "OnMaxHealthChanged", 12, 0.01),          // battle hardened per stack
            D(Jugg, "OnMaxHealthChanged", 15, 0.03),          // colossus +3% flat
            I(Jugg, "OnSkillCompleted", 10, 20, Proc),        // kneecapping proc (skill+spell)
            I(Jugg, "OnSkillCastFinal", 14, 30, Proc),        // momentum flurry proc
            // Ward School of Protection
            I(Ward, "OnBlock",  1, 300, SetValue),            // raging retaliation +300%
            I(Ward, "OnBlock",  5, 250, SetValue, occ: 0),    // immortal spirit duration
            I(Ward, "OnBlock",  5, 1250, SetValue),
            D(Ward, "OnBlock",  3, 0.03, 0),                  // unstoppable volatility per shield kind
            D(Ward, "OnBlock",  7, 0.03, 1),
            I(Ward, "OnBlock",  6, 200),                      // damage to shield conversion
            I(Ward, "OnBlock",  9, 10, Stacks),               // adrenaline per shield kind
            I(Ward, "OnBlock", 11, 100, Proc, occ: 0),        // relentless adrenaline per kind
            I(Ward, "OnBlock", 15, 100, Proc, occ: 1),
            I(Ward, "OnBlock", 12, 250, SetValue, occ: 1),    // undying stars duration +250% applied...
            I(Ward, "OnBlock", 16, 100, SetValue),            // ...and max-10
            I(Ward, "OnBlock", 18, 1000, ReduceCd),           // undying stars CD
            I(Ward, "OnTargetHit",  4, 20, "Min"),            // argus two-level-up threshold
            I(Ward, "OnTargetAttacked", 10, 250, MoreDmg),    // inviolable protector +150 then +100
            I(Ward, "OnTargetAttacked", 13, 100, MoreDmg),    // frenzy from pain [sic]
            D(Ward, "OnDamageTaken", 20, 0.1),                // protective invocation +10% flat
            // Assassin: Focus School of Thieves' Cunning
            I(Assa, "OnTargetAttacked",  1, 100, MoreDmg),    // subterfuge +100% (a one-upgrade passive)
            I(Assa, "OnTargetAttacked",  2, 150, op: Add),    // flow strike +2 per decay
            I(Assa, "OnTargetAttacked",  6, 300, MoreDmg),    // opportunist: const is the 200
            I(Assa, "OnTargetAttacked",  9, 200, Proc),       // covetous frequency
            I(Assa, "OnTargetAttacked", 18, 100, op: Add),    // bladework +1 charge (1 inside)
            I(Assa, "OnTargetAttacked", 18, 500, op: Add),    // blossoming bladework +5 (5 inside)
            I(Assa, "OnThornsAttack",   18, 100, op: Add),
            I(Assa, "OnThornsAttack",   18, 500, op: Add),
            I(Assa, "OnTargetHit",  3, 30, Stacks),           // humiliating barrage
            I(Assa, "OnTargetHit",  7, 100, SetValue),        // humiliating barrage duration
            D(Assa, "OnMonsterSlain",  4, 0.1, 0),            // bloodthirsty +5% per stack
            D(Assa, "OnMonsterSlain",  8, 0.1, 1),            // light footed +10% per stack
            I(Assa, "OnMonsterSlain", 12, -150, SetValue),    // light footed guarantee floor
            I(Assa, "OnMonsterSlain", 16, 100, SetValue),     // fleet of foot duration
            I(Assa, "OnMonsterSlain", 16, 50, SetValue),      // fleet of foot bonus/stack
            I(Assa, "OnMonsterSlain", 14, 2000, ReduceCd),    // fleet of foot CD
            D(Assa, "OnDodge", 11, 0.05, exp: 2),             // light footed +5% per stack; we have two of them
            D(Assa, "OnEvade", 11, 0.05, exp: 2),             // ...to OnDodge + OnEvade (v0.17.1 split)
            I(Assa, "OnDodge", 15, 1000, ReduceCd),           // clean getaway CD on dodge and on evade
            I(Assa, "OnEvade", 15, 1000, ReduceCd),
            I(Assa, "OnSkillCompleted", 19, 500),             // slippery style
            // Marksman: Focus School of Marksmanship
            I(Mark, "OnSkillCast",  1, 15, next: 0),          // ready aim charges
            I(Mark, "OnTargetFirstHit",  5, 5, next: 0),      // one target at a time charges
            I(Mark, "OnTargetAttacked",  6, 100, MoreDmg),    // bullseye: "+100% damage" const
            I(Mark, "ApplyFocusStacks",  2, 5, varMul: true, occ: 0),
            I(Mark, "ApplyFocusStacks", 10, 5, varMul: true, occ: 1),
            I(Mark, "ApplyFocusStacks", 12, 15, varMul: true),
            I(Mark, "ApplyFocusStacks", 20, 2, varMul: true, exp: 2), // precision tracking overflow cap
            I(Mark, "LoseFocusStacks",  3, 120, SetValue, occ: 0),    // ambidextrous max-stacks
            I(Mark, "LoseFocusStacks", 17, 120, SetValue, occ: 1),    // inexhaustable max-stacks
            I(Mark, "LoseFocusStacks",  4, 100, SetValue),
            I(Mark, "LoseFocusStacks", 14, 50, occ: 0, op: Mul), // refocused instinct: "+50% to focus loss"
            I(Mark, "LoseFocusStacks", 16, 50, occ: 1, op: Mul), // aimless impulse +50%
            I(Mark, "OnDamageTaken",  8, 5, varMul: true),
            // Renegade: Focus School of Desolation
            I(Rene, "OnStaggerChanged",  1, 120, SetValue),            // optimistic desolation max
            I(Rene, "OnStaggerChanged", 10, 20, varMul: true, occ: 0),
            I(Rene, "OnStaggerChanged", 19, 20, varMul: true, occ: 1),
            I(Rene, "ApplySwiftReflexes",  2, 10, Stacks),             // attention span per stack
            I(Rene, "ApplySwiftReflexes",  6, 100, SetValue),          // hair trigger
            I(Rene, "OnEncounterLoopStart",  5, 40, SetValue, exp: 2), // herald of chaos counters
            I(Rene, "OnEncounterLoopStart",  9, 50, SetValue),         // flurry of the void -50
            I(Rene, "OnDotStacksRemoved",  4, 50, varMul: true, exp: 2),  // bitter end: "150%"
            I(Rene, "OnDotStacksRemoved", 12, 100, SetValue),             // hungry wounds
            I(Rene, "OnDotStacksRemoved", 13, 100, varMul: true, occ: 0), // tolling of the void "300%" (v0.13.2)
            I(Rene, "OnDotStacksRemoved", 15, 100, varMul: true, occ: 1), // finishing flourish "300%"
            I(Rene, "OnHealthChanged", 11, 5, op: Mul),       // spiteful conclusion proc scale
            I(Rene, "OnTargetAttacked", 14, 100, MoreDmg),    // my, that's me! +100% only
            I(Rene, "OnTargetAttacked", 17, 200, MoreDmg),    // ...and unravel more (= 100+200)
            // Archmage School of Destruction
            I(Arch, "ApplyElementalBlastSuccess",  1, 100, SetValue, occ: 0),
            I(Arch, "ApplyElementalBlastSuccess",  5, 100, SetValue, occ: 1),
            I(Arch, "ApplyElementalBlastSuccess", 20, 100, SetValue, occ: 2),
            D(Arch, "ApplyElementalBlastSuccess",  3, 0.025),
            D(Arch, "ApplyElementalBlastSuccess", 16, 0.05),
            I(Arch, "ApplyElementalBlastSuccess", 14, 150, ReduceCd, occ: 0),
            I(Arch, "ApplyElementalBlastSuccess", 15, 150, ReduceCd, occ: 1),
            I(Arch, "ApplyElementalBlastTargetHit", 13, -150, SetValue),
            I(Arch, "OnTargetAttacked", 7, 100, MoreDmg),
            I(Arch, "OnChilled", 11, 100, SetValue),
            I(Arch, "OnShocked", 12, 100, SetValue),
            I(Arch, "OnSkillCompleted", 8, 5),
            // Vizier School of Destruction
            D(Vizi, "ApplyVizierTargetHit",  3, 0.01, 0),
            D(Vizi, "ApplyVizierTargetHit",  7, 0.01, 1),
            I(Vizi, "ApplyVizierTargetHit", 17, 50, ReduceCd, occ: 0),
            I(Vizi, "ApplyVizierTargetHit", 20, 50, ReduceCd, occ: 1),
            I(Vizi, "OnTargetAttacked",  5, 250, MoreDmg, occ: 0),
            I(Vizi, "OnTargetAttacked",  6, 250, MoreDmg, occ: 1),
            I(Vizi, "OnTargetAttacked", 13, 1500, MoreDmg),   // shimmering light limit-break
            I(Vizi, "OnTargetAttacked", 15, 100, MoreDmg),
            I(Vizi, "OnTargetAttacked", 18, 120, MoreDmg),
            I(Vizi, "AddPowerCharges",  9, 200, SetValue),    // power surge
            I(Vizi, "AddPowerCharges", 14, 120, SetValue),    // endless power
            I(Vizi, "AddPowerCharges", 16, 100, SetValue),    // major arcana
            I(Vizi, "AddMirrorImageStacks", 12, 100, "set_Heal"), // power tutelage heal +100 flat
            // Battlemage School of Endurance
            I(Batt, "OnBarrierChanged", 1, 100, SetValue, occ: 0),
            I(Batt, "OnBarrierChanged", 9, 100, SetValue, occ: 1),  // increased barrier 9(=25) and 17(=200)
            I(Batt, "OnBarrierChanged", 17, 100, SetValue, occ: 2),
            I(Batt, "OnBarrierChanged", 7, 400, SetValue),
            D(Batt, "OnTargetHit",  4, 0.005, exp: 2),        // bonus barrier per stack
            I(Batt, "OnTargetHit", 14, 50, ReduceCd),         // unmovable CD
            I(Batt, "OnDamageTaken",  5, 500, SetValue),      // in my element: "-50% damage"
            I(Batt, "OnDamageTaken", 16, 100, SetValue),
            I(Batt, "OnTargetAttacked", 13, 100, MoreDmg),    // defensive strike
            D(Batt, "OnTargetAttacked", 18, 0.01),            // barrier amplification % per barrier
            D(Batt, "OnMaxBarrierChanged", 19, 0.01, exp: 2), // feat of endurance (shares these constants)
            D(Batt, "OnRegenTick", 10, 0.1),                  // unending guard +10% barrier
            // Crusader School of Endurance
            I(Crus, "OnTargetAttacked",  1, 120, MoreDmg),    // that which blesses me
            I(Crus, "OnTargetAttacked",  7, 30, op: Mul),     // core of the order +7% barrier (v0.18.2)
            I(Crus, "OnTargetAttacked",  7, 150, op: Mul),    // ...of unity +15%
            I(Crus, "OnThornsAttack",    7, 30, op: Mul),
            I(Crus, "OnThornsAttack",    7, 150, op: Mul),
            I(Crus, "OnTargetAttacked",  8, 200, Proc),       // blood ritual
            I(Crus, "OnTargetAttacked", 11, 150, op: Add),    // exemplar +150 decaying
            I(Crus, "UpdateBlessingStrength",  9, 300, op: Add),  // exemplar: "strength +300"
            I(Crus, "UpdateBlessingStrength", 10, 50, op: Add, occ: 0),
            I(Crus, "UpdateBlessingStrength", 12, 50, op: Add, occ: 1),
            I(Crus, "UpdateBlessingStrength", 13, 50, op: Add, occ: 2),
            I(Crus, "UpdateBlessingStrength", 16, 50, op: Add, occ: 3),
            I(Crus, "OnSkillCast", 10, 50, Proc, occ: 0),     // crusader's assembly flurry/massacre/valor
            I(Crus, "OnSkillCast", 12, 50, Proc, occ: 1),
            I(Crus, "OnSkillCast", 13, 50, Proc, occ: 2),
            I(Crus, "OnSkillCast", 16, 50, Proc, occ: 3),
            D(Crus, "OnSkillCast",  3, 0.004, exp: 2),        // inward way per skill cast, 2 procs
            D(Crus, "OnSkillCast", 20, 0.02, exp: 2),         // flourish +2% CDR per skill cast
            I(Crus, "OnSkillCast", 14, 250, ReduceCd, occ: 0),  // vigor / its hidden unification path
            I(Crus, "OnSkillCast", 15, 250, ReduceCd, occ: 1),
            D(Crus, "OnMaxHealthChanged", 19, 0.03),          // righthandedness +3% flat
            // Inquisitor School of Purification
            I(Inqu, "OnTargetAttacked",  1, 100, MoreDmg, occ: 0),
            I(Inqu, "OnTargetAttacked", 13, 100, MoreDmg, occ: 1),
            I(Inqu, "OnTargetAttacked",  6, 200, Proc),       // just deserts 200% chance
            I(Inqu, "OnTargetAttacked", 10, 100, op: Add),    // redemption
            I(Inqu, "OnTargetAttacked", 10, 500, op: Add),    // righteous quintuplet
            I(Inqu, "OnThornsAttack", 10, 100, op: Add),
            I(Inqu, "OnThornsAttack", 10, 500, op: Add),
            I(Inqu, "OnTargetHit",  2, 30, Stacks),           // persistent prudence
            D(Inqu, "OnTargetHit",  8, 0.005, exp: 2),        // perfectionism +2% chance per stack
            I(Inqu, "OnTargetHit", 15, 50, ReduceCd, occ: 0), // heavenly nature (own hit)... (v0.2.21: base CD)
            I(Inqu, "OnTargetHit", 16, 50, ReduceCd, occ: 1), //    ...and other skills'
            D(Inqu, "OnMonsterSlain",  4, 0.1, exp: 2),       // mercy +10% per stack, 2 procs
            I(Inqu, "OnBarrierChanged", 11, 100),             // benevolence +100/stack
            I(Inqu, "OnSkillCast", 14, 100, Proc),            // will of god proc
            I(Inqu, "OnSkillCast", 14, 80, next: 5000),       // doomsday: 5000%/stack (const is 80%)
            D(Inqu, "UpdateProtectiveInvocation", 19, 0.005, exp: 2), // cherub proc per stack
        };

        /// <summary>
        /// Number of specs whose match count differed from Expected, summed over every patched
        /// method. LogSummary reads it, so it is only complete once all patching has finished.
        /// </summary>
        internal static int Mismatches;

        // how a scaled value reads as stacks/procs rather than a %
        private static readonly Dictionary<(System.Type, int), string> Notes = new Dictionary<(System.Type, int), string>
        {
            { (typeof(Barbarian), 3), "max stacks" }, { (typeof(Assassin), 3), "max stacks" },
            { (typeof(Inquisitor), 2), "max stacks" }, { (typeof(Juggernaut), 7), "max stacks" },
            { (typeof(Warden), 4), "max stacks" }, { (typeof(Warden), 9), "max stacks" },
            { (typeof(Renegade), 2), "max stacks" }, { (typeof(Archmage), 8), "number of targets" },
            { (typeof(Marksman), 1), "focus stacks gained" }, { (typeof(Marksman), 5), "focus stacks gained" },
        };

        /// <summary>
        /// Distinct patches each (class, method) pair once, and that single transpiler run handles
        /// all of its specs. A method that can't be resolved is dropped here, so its specs are
        /// never checked and never add to Mismatches.
        /// </summary>
        private static IEnumerable<MethodBase> TargetMethods() =>
            Specs.Select(s => (s.Class, s.Method)).Distinct().Select(x =>
                (MethodBase)AccessTools.Method(x.Item1, x.Item2)).Where(m => m != null);

        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions,
                                                               MethodBase original)
        {
            // A list, so matches can be found by index and the calls inserted in place.
            var i = instructions.ToList();
            // Both scalers find the constant, then the class object from Ldarg_0, then the passive
            // id on the stack, and must return one value to take the constant's place, or the
            // rewritten method's stack no longer balances. Ldarg_0 is that object only while the
            // patched method is an instance method.
            MethodInfo mi = AccessTools.Method(typeof(ClassScaling), nameof(ClassScaling.ScaleInt));
            MethodInfo md = AccessTools.Method(typeof(ClassScaling), nameof(ClassScaling.ScaleDouble));
            // Every spec's hits are collected before any insertion, so indices can't shift while
            // later specs are still being matched.
            var hits = new List<(int idx, ConstSpec spec)>();
            // Only specs whose Class is exactly the declaring type and whose Method has this name;
            // a spec naming a method inherited from a base class finds nothing here.
            foreach (ConstSpec s in Specs.Where(s => s.Class == original.DeclaringType && s.Method == original.Name))
            {
                // Reset for each spec, so occ and exp count only that spec's own matches.
                int seen = 0, found = 0;
                // Stops one short, so the last instruction is never a match start.
                for (int n = 0; n < i.Count - 1; n++)
                {
                    if (!s.Matches(i, n)) continue;
                    // seen counts every match, so with occ 1 the first match is skipped, the
                    // second kept and any later ones skipped as well.
                    if (s.Occurrence >= 0 && seen++ != s.Occurrence) continue;
                    hits.Add((n, s)); found++;
                }
                // A mismatch is only logged: whatever hits this spec did find are still rewritten
                // below, so a value found twice where one was expected is scaled at both places.
                if (found == s.Expected) Plugin.Logger.LogDebug(s.Label + " now rank-scaling");
                else { Mismatches++;
                       Plugin.Logger.LogWarning($"{s.Label} expected {s.Expected} match(es), found {found}"); }
            }
            // Insert from the highest index down so earlier positions stay valid. With hits at 5
            // and 12, inserting after 12 first leaves 5 untouched; in ascending order the three
            // new instructions would push the second hit to 15.
            foreach ((int idx, ConstSpec s) in hits.OrderByDescending(x => x.idx))
                i.InsertRange(idx + 1, new[]
                {
                    new CodeInstruction(OpCodes.Ldarg_0),
                    new CodeInstruction(OpCodes.Ldc_I4, s.PassiveId),
                    new CodeInstruction(OpCodes.Call, s.DoubleValue.HasValue ? md : mi),
                });
            return i;
        }

        /// <summary>
        /// Looks up by the ascendancy's exact runtime type and the passive id: (Warden, 9) gives
        /// "max stacks", while a null ascendancy or an unlisted pair reads as "values".
        /// </summary>
        internal static string ScaledWhat(Ascendancy asc, int id) =>
            asc != null && Notes.TryGetValue((asc.GetType(), id), out string w) ? w : "values";
        /// <summary>
        /// Each spec adds to Mismatches at most once per patching run, so with 200 specs and 3
        /// mismatches this logs "197/200 value specs matched (see warnings above)".
        /// </summary>
        internal static void LogSummary() =>
            Plugin.Logger.LogInfo($"Class passive scaling: {Specs.Length - Mismatches}/{Specs.Length} value specs matched"
                + (Mismatches > 0 ? " (see warnings above)" : ""));
    }
}
