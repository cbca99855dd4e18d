/*
 * Builds static tables of constant sites to rescale in class ability methods: a typed catalog for
 * the built-in classes, a second catalog that names its classes by string, and note dictionaries
 * keyed the same way. All work happens in the static initializer, which runs the field
 * initializers in the order they appear: the opcode and type shorthands first, then the two
 * catalogs, then Specs, which joins them, then the notes. Specs, Notes and ErNotes are the
 * internal members other code reads. The two source arrays are private and are only consumed when
 * Specs is built. Each vanilla section header states its row count (Barbarian lists 13, Crusader
 * 21), and no code checks these counts, so adding or removing a row means updating the header by
 * hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using LootClicker.Entities.Characters;

namespace CalveTo
{
    internal static partial class Class_OnOff_Scaling
    {
        /// <summary>
        /// Shorthand for the add opcode, passed as an argument in rows such as Assassin
        /// OnTargetAttacked 2 and the Lich RecalculateStats rows. Static fields in one file are
        /// initialized in the order they appear, and the catalogs below read this field while they
        /// are being built. If this field were moved below them, those rows would capture the
        /// default OpCode value instead of OpCodes.Add. A single row uses OpCodes.Ldnull directly
        /// because no shorthand exists for it.
        /// </summary>
        private static readonly OpCode Add = OpCodes.Add;
        /// <summary>
        /// Shorthand for the multiply opcode, used by rows such as Marksman LoseFocusStacks 14 and
        /// 16, Renegade OnHealthChanged 11 and the Crusader OnTargetAttacked and OnThornsAttack 7
        /// rows. It has the same ordering rule as Add: it must stay above the catalogs that read
        /// it. A Mul row and an Add row are different entries even when the class, method, number
        /// and value match. The opcode is part of what each row specifies, so the two must not be
        /// merged.
        /// </summary>
        private static readonly OpCode Mul = OpCodes.Mul;

        //character type shorthands
        private static readonly Type Barb = typeof(Barbarian), Temp = typeof(Templar), Jugg = typeof(Juggernaut),
            Ward = typeof(Warden), Assa = typeof(Assassin), Mark = typeof(Marksman), Rene = typeof(Renegade),
            Arch = typeof(Archmage), Vizi = typeof(Vizier), Batt = typeof(Battlemage), Crus = typeof(Crusader),
            Inqu = typeof(Inquisitor);

        // the full vanilla catalog, plus a categorized catalog
        // of expanded-roster content-pack sites (auto-hides if the pack isn't installed).
        private static readonly ConstSpec[] VanillaSpecs =
        [
            // ---------------- Barbarian ---------------- (13)
            I(Barb, "OnTargetAttacked", 1, 100, MoreDmg),
            I(Barb, "OnTargetAttacked", 2, 100, SetValue),
            I(Barb, "OnTargetAttacked", 6, 200, Proc),
            I(Barb, "OnTargetAttacked", 7, 3, null, 5),
            I(Barb, "OnTargetAttacked", 9, 120, MoreDmg),
            I(Barb, "OnTargetHit", 3, 30, Stacks),
            I(Barb, "OnTargetHit", 18, 50, ReduceCd, null, null, false, 0),
            I(Barb, "OnTargetHit", 19, 50, ReduceCd, null, null, false, 1),
            I(Barb, "OnSkillCompleted", 10, 1000),
            D(Barb, "OnSkillCast", 14, 0.20),
            D(Barb, "OnMonsterSlain", 4, 0.10),
            I(Barb, "OnHealthChanged", 11, 1000, SetValue),
            I(Barb, "OnHealthChanged", 17, 200, SetValue),

            // ---------------- Templar ---------------- (15)
            I(Temp, "OnEquip", 1, 100),
            D(Temp, "OnBlock", 4, 0.02, 0),
            D(Temp, "OnBlock", 8, 0.02, 1),
            I(Temp, "OnBlock", 7, 250, SetValue),
            I(Temp, "OnBlock", 7, 100, SetValue),
            I(Temp, "OnBlock", 9, 500, ReduceCd, null, null, false, 0),
            I(Temp, "OnBlock", 10, 500, ReduceCd, null, null, false, 1),
            I(Temp, "OnBlock", 11, 80, null, 10_000),
            I(Temp, "OnBlock", 16,   4, null, 10_000),
            I(Temp, "OnTargetAttacked", 5, 100, MoreDmg, null, null, false, 0),
            I(Temp, "OnTargetAttacked", 6, 100, MoreDmg, null, null, false, 1),
            D(Temp, "OnTargetAttacked", 14, 0.03),
            D(Temp, "OnTargetAttacked", 18, 0.25),
            D(Temp, "OnThornsAttack", 18, 0.25),
            D(Temp, "OnMaxHealthChanged", 19, 0.02),

            // ---------------- Juggernaut ---------------- (17)
            I(Jugg, "OnTickUpdate", 1, 500, SetValue),
            I(Jugg, "OnTickUpdate", 5, 250, SetValue),
            I(Jugg, "OnTickUpdate", 5, 1250, SetValue),
            I(Jugg, "OnTargetAttacked", 2, 100, MoreDmg),
            I(Jugg, "OnTargetAttacked", 6, 500, MoreDmg),
            I(Jugg, "OnTargetAttacked", 13, 250, MoreDmg),
            I(Jugg, "OnTargetAttacked", 18, 150, MoreDmg),
            D(Jugg, "OnTargetAttacked", 17, 0.03),
            I(Jugg, "OnDamageTaken", 3, 10, SetValue),
            I(Jugg, "OnDamageTaken", 7, 10, Stacks),
            I(Jugg, "OnDamageTaken", 11, 150, SetValue),
            I(Jugg, "OnHealthChanged", 8, -100, SetValue),
            I(Jugg, "OnHealthChanged", 16, 500, SetValue),
            D(Jugg, "OnMaxHealthChanged", 12, 0.01),
            D(Jugg, "OnMaxHealthChanged", 15, 0.03),
            I(Jugg, "OnSkillCompleted", 10, 20, Proc),
            I(Jugg, "OnSkillCastFinal", 14, 30, Proc),

            // ---------------- Warden ---------------- (16)
            I(Ward, "OnBlock", 1, 300, SetValue),
            I(Ward, "OnBlock", 5, 250, SetValue, null, null, false, 0),
            I(Ward, "OnBlock", 5, 1250, SetValue),
            D(Ward, "OnBlock", 3, 0.03, 0),
            D(Ward, "OnBlock", 7, 0.03, 1),
            I(Ward, "OnBlock", 6, 200),
            I(Ward, "OnBlock", 9, 10, Stacks),
            I(Ward, "OnBlock", 11, 100, Proc, null, null, false, 0),
            I(Ward, "OnBlock", 15, 100, Proc, null, null, false, 1),
            I(Ward, "OnBlock", 12, 250, SetValue, null, null, false, 1),
            I(Ward, "OnBlock", 16, 100, SetValue),
            I(Ward, "OnBlock", 18, 1000, ReduceCd),
            I(Ward, "OnTargetHit", 4, 20, "Min"),
            I(Ward, "OnTargetAttacked", 10, 250, MoreDmg),
            I(Ward, "OnTargetAttacked", 13, 100, MoreDmg),
            D(Ward, "OnDamageTaken", 20, 0.10),

            // ---------------- Assassin ---------------- (21)
            I(Assa, "OnTargetAttacked", 1, 100, MoreDmg),
            I(Assa, "OnTargetAttacked", 2, 150, null, null, Add),
            I(Assa, "OnTargetAttacked", 6, 300, MoreDmg),
            I(Assa, "OnTargetAttacked", 9, 200, Proc),
            I(Assa, "OnTargetAttacked", 18, 100, null, null, Add),
            I(Assa, "OnTargetAttacked", 18, 500, null, null, Add),
            I(Assa, "OnThornsAttack", 18, 100, null, null, Add),
            I(Assa, "OnThornsAttack", 18, 500, null, null, Add),
            I(Assa, "OnTargetHit", 3, 30, Stacks),
            I(Assa, "OnTargetHit", 7, 100, SetValue),
            D(Assa, "OnMonsterSlain", 4, 0.10, 0),
            D(Assa, "OnMonsterSlain", 8, 0.10, 1),
            I(Assa, "OnMonsterSlain", 12, -150, SetValue),
            I(Assa, "OnMonsterSlain", 16, 100, SetValue),
            I(Assa, "OnMonsterSlain", 16, 50, SetValue),
            I(Assa, "OnMonsterSlain", 14, 2000, ReduceCd),
            D(Assa, "OnDodge", 11, 0.05, -1, 2),
            D(Assa, "OnEvade", 11, 0.05, -1, 2),
            I(Assa, "OnDodge", 15, 1000, ReduceCd),
            I(Assa, "OnEvade", 15, 1000, ReduceCd),
            I(Assa, "OnSkillCompleted", 19, 500),

            // ---------------- Marksman ---------------- (13)
            I(Mark, "OnSkillCast", 1, 15, null, 0),
            I(Mark, "OnTargetFirstHit", 5, 5, null, 0),
            I(Mark, "OnTargetAttacked", 6, 100, MoreDmg),
            I(Mark, "ApplyFocusStacks", 2,   5, null, null, null, true, 0),
            I(Mark, "ApplyFocusStacks", 10, 5, null, null, null, true, 1),
            I(Mark, "ApplyFocusStacks", 12, 15, null, null, null, true, -1),
            I(Mark, "ApplyFocusStacks", 20, 2, null, null, null, true, -1, 2),
            I(Mark, "LoseFocusStacks", 3, 120, SetValue, null, null, false, 0),
            I(Mark, "LoseFocusStacks", 17, 120, SetValue, null, null, false, 1),
            I(Mark, "LoseFocusStacks", 4, 100, SetValue),
            I(Mark, "LoseFocusStacks", 14, 50, null, null, Mul, false, 0),
            I(Mark, "LoseFocusStacks", 16, 50, null, null, Mul, false, 1),
            I(Mark, "OnDamageTaken", 8, 5, null, null, null, true),

            // ---------------- Renegade ---------------- (14)
            I(Rene, "OnStaggerChanged", 1, 120, SetValue),
            I(Rene, "OnStaggerChanged", 10, 20, null, null, null, true, 0),
            I(Rene, "OnStaggerChanged", 19, 20, null, null, null, true, 1),
            I(Rene, "ApplySwiftReflexes", 2, 10, Stacks),
            I(Rene, "ApplySwiftReflexes", 6, 100, SetValue),
            I(Rene, "OnEncounterLoopStart", 5, 40, SetValue, null, null, false, -1, 2),
            I(Rene, "OnEncounterLoopStart", 9, 50, SetValue),
            I(Rene, "OnDotStacksRemoved", 4, 50, null, null, null, true, -1, 2),
            I(Rene, "OnDotStacksRemoved", 12, 100, SetValue),
            I(Rene, "OnDotStacksRemoved", 13, 100, null, null, null, true, 0),
            I(Rene, "OnDotStacksRemoved", 15, 100, null, null, null, true, 1),
            I(Rene, "OnHealthChanged", 11, 5, null, null, Mul),
            I(Rene, "OnTargetAttacked", 14, 100, MoreDmg),
            I(Rene, "OnTargetAttacked", 17, 200, MoreDmg),

            // ---------------- Archmage ---------------- (12)
            I(Arch, "ApplyElementalBlastSuccess", 1, 100, SetValue, null, null, false, 0),
            I(Arch, "ApplyElementalBlastSuccess", 5, 100, SetValue, null, null, false, 1),
            I(Arch, "ApplyElementalBlastSuccess", 20, 100, SetValue, null, null, false, 2),
            D(Arch, "ApplyElementalBlastSuccess", 3, 0.025),
            D(Arch, "ApplyElementalBlastSuccess", 16, 0.05),
            I(Arch, "ApplyElementalBlastSuccess", 14, 150, ReduceCd, null, null, false, 0),
            I(Arch, "ApplyElementalBlastSuccess", 15, 150, ReduceCd, null, null, false, 1),
            I(Arch, "ApplyElementalBlastTargetHit", 13, -150, SetValue),
            I(Arch, "OnTargetAttacked", 7, 100, MoreDmg),
            I(Arch, "OnChilled", 11, 100, SetValue),
            I(Arch, "OnShocked", 12, 100, SetValue),
            I(Arch, "OnSkillCompleted", 8, 5),

            // ---------------- Vizier ---------------- (13)
            D(Vizi, "ApplyVizierTargetHit", 3, 0.01, 0),
            D(Vizi, "ApplyVizierTargetHit", 7, 0.01, 1),
            I(Vizi, "ApplyVizierTargetHit", 17, 50, ReduceCd, null, null, false, 0),
            I(Vizi, "ApplyVizierTargetHit", 20, 50, ReduceCd, null, null, false, 1),
            I(Vizi, "OnTargetAttacked", 5, 250, MoreDmg, null, null, false, 0),
            I(Vizi, "OnTargetAttacked", 6, 250, MoreDmg, null, null, false, 1),
            I(Vizi, "OnTargetAttacked", 13, 1500, MoreDmg),
            I(Vizi, "OnTargetAttacked", 15, 100, MoreDmg),
            I(Vizi, "OnTargetAttacked", 18, 120, MoreDmg),
            I(Vizi, "AddPowerCharges", 9, 200, SetValue),
            I(Vizi, "AddPowerCharges", 14, 120, SetValue),
            I(Vizi, "AddPowerCharges", 16, 100, SetValue),
            I(Vizi, "AddMirrorImageStacks", 12, 100, "set_Heal"),

            // ---------------- Battlemage ---------------- (12)
            I(Batt, "OnBarrierChanged", 1, 100, SetValue, null, null, false, 0),
            I(Batt, "OnBarrierChanged", 9, 100, SetValue, null, null, false, 1),
            I(Batt, "OnBarrierChanged", 17, 100, SetValue, null, null, false, 2),
            I(Batt, "OnBarrierChanged", 7, 400, SetValue),
            D(Batt, "OnTargetHit", 4, 0.005, -1, 2),
            I(Batt, "OnTargetHit", 14, 50, ReduceCd),
            I(Batt, "OnDamageTaken", 5, 500, SetValue),
            I(Batt, "OnDamageTaken", 16, 100, SetValue),
            I(Batt, "OnTargetAttacked", 13, 100, MoreDmg),
            D(Batt, "OnTargetAttacked", 18, 0.01),
            D(Batt, "OnMaxBarrierChanged", 19, 0.01, -1, 2),
            D(Batt, "OnRegenTick", 10, 0.10),

            // ---------------- Crusader ---------------- (21)
            I(Crus, "OnTargetAttacked", 1, 120, MoreDmg),
            I(Crus, "OnTargetAttacked", 7, 30, null, null, Mul),
            I(Crus, "OnTargetAttacked", 7, 150, null, null, Mul),
            I(Crus, "OnThornsAttack", 7, 30, null, null, Mul),
            I(Crus, "OnThornsAttack", 7, 150, null, null, Mul),
            I(Crus, "OnTargetAttacked", 8, 200, Proc),
            I(Crus, "OnTargetAttacked", 11, 150, null, null, Add),
            I(Crus, "UpdateBlessingStrength", 9, 300, null, null, Add),
            I(Crus, "UpdateBlessingStrength", 10, 50, null, null, Add, false, 0),
            I(Crus, "UpdateBlessingStrength", 12, 50, null, null, Add, false, 1),
            I(Crus, "UpdateBlessingStrength", 13, 50, null, null, Add, false, 2),
            I(Crus, "UpdateBlessingStrength", 16, 50, null, null, Add, false, 3),
            I(Crus, "OnSkillCast", 10, 50, Proc, null, null, false, 0),
            I(Crus, "OnSkillCast", 12, 50, Proc, null, null, false, 1),
            I(Crus, "OnSkillCast", 13, 50, Proc, null, null, false, 2),
            I(Crus, "OnSkillCast", 16, 50, Proc, null, null, false, 3),
            D(Crus, "OnSkillCast", 3, 0.004, -1, 2),
            D(Crus, "OnSkillCast", 20, 0.02, -1, 2),
            I(Crus, "OnSkillCast", 14, 250, ReduceCd, null, null, false, 0),
            I(Crus, "OnSkillCast", 15, 250, ReduceCd, null, null, false, 1),
            D(Crus, "OnMaxHealthChanged", 19, 0.03),

            // ---------------- Inquisitor ---------------- (16)
            I(Inqu, "OnTargetAttacked", 1, 100, MoreDmg, null, null, false, 0),
            I(Inqu, "OnTargetAttacked", 13, 100, MoreDmg, null, null, false, 1),
            I(Inqu, "OnTargetAttacked", 6, 200, Proc),
            I(Inqu, "OnTargetAttacked", 10, 100, null, null, Add),
            I(Inqu, "OnTargetAttacked", 10, 500, null, null, Add),
            I(Inqu, "OnThornsAttack", 10, 100, null, null, Add),
            I(Inqu, "OnThornsAttack", 10, 500, null, null, Add),
            I(Inqu, "OnTargetHit", 2, 30, Stacks),
            D(Inqu, "OnTargetHit", 8, 0.005, -1, 2),
            I(Inqu, "OnTargetHit", 15, 50, ReduceCd, null, null, false, 0),
            I(Inqu, "OnTargetHit", 16, 50, ReduceCd, null, null, false, 1),
            D(Inqu, "OnMonsterSlain", 4, 0.10, -1, 2),
            I(Inqu, "OnBarrierChanged", 11, 100),
            I(Inqu, "OnSkillCast", 14, 100, Proc),
            I(Inqu, "OnSkillCast", 14, 80, null, 5000),
            D(Inqu, "UpdateProtectiveInvocation", 19, 0.005, -1, 2),
        ];

        /// <summary>
        /// Catalog for classes that are not referenced at compile time. Each row names its owning
        /// type by a namespace-qualified string, so this file compiles without those types. The
        /// same method and number often repeat with different values or trailing indices. For
        /// example, Hexblade RecalculateHexConditionals 13 appears with 80 and with 400, and
        /// Troubadour OnTickUpdate 18 appears five times. These rows are distinct and must all be
        /// kept. The Hexblade rows for 1 (1200) and 2 (1.3f) are repeated across four methods, so a
        /// change to one value has to be made in all four places to stay consistent.
        /// </summary>
        private static readonly ConstSpec[] ExpandedRosterSpecs =
        [
            // ---- Necromancer: Lich ----
            EI("ExpandedRoster.Necromancer.Ascendancies.Lich", "RecalculateStats", 1, 200, null, null, Add, false, 0),
            EI("ExpandedRoster.Necromancer.Ascendancies.Lich", "RecalculateStats", 3, 200, null, null, Add, false, 1),
            EI("ExpandedRoster.Necromancer.Ascendancies.Lich", "RecalculateStats", 18, 200, null, null, Add, false, 2),
            EI("ExpandedRoster.Necromancer.Ascendancies.Lich", "RecalculateStats", 6, 1000, null, null, Add),
            EI("ExpandedRoster.Necromancer.Ascendancies.Lich", "RecalculateStats", 13, 500, null, null, Add, false, 0),
            EI("ExpandedRoster.Necromancer.Ascendancies.Lich", "RecalculateStats", 18, 500, null, null, Add, false, 1),
            EI("ExpandedRoster.Necromancer.Ascendancies.Lich", "RecalculateStats", 2, 50, null, null, Add, false, 0),
            EI("ExpandedRoster.Necromancer.Ascendancies.Lich", "RecalculateStats", 19, 50, null, null, Add, false, 1),
            EI("ExpandedRoster.Necromancer.Ascendancies.Lich", "RecalculateConditionals", 10, 500),
            EI("ExpandedRoster.Necromancer.Ascendancies.Lich", "RecalculateConditionals", 14, 50, SetValue, null, null, false, -1, 2),
            EI("ExpandedRoster.Necromancer.Ascendancies.Lich", "RecalculateConditionals", 17, 50, null, null, null, true),
            EF("ExpandedRoster.Necromancer.Ascendancies.Lich", "OnSkillCompleted", 4, 30),
            EF("ExpandedRoster.Necromancer.Ascendancies.Lich", "OnSkillCompleted", 8, 50),
            EF("ExpandedRoster.Necromancer.Ascendancies.Lich", "OnSkillCompleted", 15, 300),
            EF("ExpandedRoster.Necromancer.Ascendancies.Lich", "OnMonsterSlain", 12, 50),
            // ---- Necromancer: BloodLord ----
            EI("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "RecalculateConditionals", 1, 300),
            EI("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "RecalculateConditionals", 3, 50, null, null, null, false, -1, 2),
            EI("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "RecalculateConditionals", 5, 20, null, null, null, true),
            EI("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "RecalculateConditionals", 8, 80, null, null, null, true),
            EI("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "RecalculateConditionals", 17, 500, SetValue, null, null, false, 0),
            EI("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "RecalculateConditionals", 13, 500, SetValue, null, null, false, 1),
            EI("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "OnSkillCompleted", 12, 2000),
            EF("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "OnSkillCompleted", 7, 200),
            EF("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "OnSkillCompleted", 11, 100),
            EF("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "OnSkillCompleted", 17, 50),
            EF("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "OnMonsterSlain", 6, 50),
            EF("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "OnMonsterSlain", 16, 300),
            EF("ExpandedRoster.Necromancer.Ascendancies.BloodLord", "OnTickUpdate", 18, 30),
            // ---- Necromancer: Hexblade ----
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "ApplyAllHexes", 1, 1200, null, null, null, false, -1, 1, 1000),
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnTickUpdate", 1, 1200, null, null, null, false, -1, 1, 1000),
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnSkillCompleted", 1, 1200, null, null, null, false, -1, 1, 1000),
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnMonsterSlain", 1, 1200, null, null, null, false, -1, 1, 1000),
            EF("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "ApplyAllHexes", 2, 1.3f, -1, 1, 1.0),
            EF("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnTickUpdate", 2, 1.3f, -1, 1, 1.0),
            EF("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnSkillCompleted", 2, 1.3f, -1, 1, 1.0),
            EF("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnMonsterSlain", 2, 1.3f, -1, 1, 1.0),
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnTickUpdate", 5, 500, null, null, null, false, 1),
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnSkillCompleted", 5, 500, null, null, null, false, 1),
            EF("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnSkillCompleted", 11, 10),
            EF("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnSkillCompleted", 7, 0.1f),
            EF("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnSkillCompleted", 18, 50),
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "OnMonsterSlain", 6, 2, null, null, OpCodes.Ldnull),
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "RecalculateHexConditionals", 13, 80),
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "RecalculateHexConditionals", 13, 400),
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "RecalculateHexConditionals", 14, 30, null, null, null, true),
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "RecalculateHexConditionals", 20, 500),
            EI("ExpandedRoster.Necromancer.Ascendancies.Hexblade", "RecalculateHexConditionals", 20, 300),

            // ---- Monk: Windwalker ----
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "UpdateConditionals", 1, 30, null, null, null, true),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "UpdateConditionals", 10, 300),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "OnSkillCompleted", 3, 50),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "OnSkillCompleted", 2, 800, "FirePhantomStrike"),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "OnSkillCompleted", 7, 100, null, null, null, true),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "OnSkillCompleted", 9, 500, "FirePhantomStrike", null, null, false, -1, 2),
            EF("ExpandedRoster.Monk.Ascendancies.Windwalker", "OnDodge", 4, 20),
            EF("ExpandedRoster.Monk.Ascendancies.Windwalker", "OnDodge", 8, 30),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "OnMonsterSlain", 11, 100, null, null, null, true),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "FireHurricane", 14, 2000),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "ApplyEyeOfStorm", 15, 50),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "ApplyEyeOfStorm", 15, 30),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "UpdateAscendancyPassive", 17, 1000, null, null, null, false, 1),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "UpdateAscendancyPassive", 18, 1000, null, null, null, false, 2),
            EI("ExpandedRoster.Monk.Ascendancies.Windwalker", "UpdateAscendancyPassive", 20, 500),
            // ---- Monk: Ironhand ----
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateConditionals", 1, 150, null, null, Add),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateConditionals", 16, 300, null, null, Add),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateConditionals", 5, 30, null, null, null, false, -1, 2),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateConditionals", 6, 20),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateConditionals", 9, 500),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateConditionals", 9,  50, null, null, null, false, 0),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateConditionals", 19,  50, null, null, null, false, 1),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateConditionals", 12, 1000, null, null, Add, false, 0),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateConditionals", 20, 1000, null, null, Add, false, 1),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateConditionals", 18,   10),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "OnDamageTaken",  3,   50),
            EF("ExpandedRoster.Monk.Ascendancies.Ironhand", "OnBlock", 4, 20),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "OnBlock", 8, 100, null, null, null, true),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "OnSkillCompleted", 11, 1000, "FireBonusHit"),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "OnMonsterSlain", 14, 100, null, null, null, true),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateAscendancyPassive", 10, 500, null, null, null, false, 1),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "UpdateAscendancyPassive", 10, 50),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "FireBottomsUp", 17, 300),
            EI("ExpandedRoster.Monk.Ascendancies.Ironhand", "FireBottomsUp", 17, 50),
            // ---- Monk: Spiritfist ----
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 1, 40),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 1, 80),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 10, 300, null, null, Add, false, 0),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 8, 300, null, null, Add, false, 1),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 8, 150, null, null, Add),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 15, 300, SetValue),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 19,  50),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 17, 1000, null, null, Add, false, 0),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 20, 1000, null, null, Add, false, 1),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 12, 1000, null, null, Add, false, 2),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 12,  100, null, null, Add),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 4,  200, null, null, Add),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateConditionals", 18,  30),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateAscendancyPassive", 2, 300, null, null, null, false, -1, 2),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "UpdateAscendancyPassive", 6, 500),
            EF("ExpandedRoster.Monk.Ascendancies.Spiritfist", "GainKi", 11, 30),
            EF("ExpandedRoster.Monk.Ascendancies.Spiritfist", "OnSkillCompleted", 3, 20),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "OnSkillCompleted", 7, 200, null, null, null, true),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "OnMonsterSlain", 13, 3000),
            EI("ExpandedRoster.Monk.Ascendancies.Spiritfist", "FireKiBolt", 5, 1500),
            // ---- Druid: Archdruid ----
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "UpdateStackBonuses", 1, 20, null, null, null, true, 0),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "UpdateStackBonuses", 2, 20, null, null, null, true, 1),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "UpdateStackBonuses", 4, 20, null, null, null, true, 2),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "UpdateStackBonuses", 3, 100, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "UpdateStackBonuses", 7, 200, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "UpdateStackBonuses", 8, 10, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "UpdateStackBonuses", 10, 15, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "UpdateStackBonuses", 17, 30, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "OnHealthChanged", 6, 150, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "OnTickUpdate", 11, 5, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "OnDamageTaken", 14, 20, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "ApplySymbiosis", 19, 20, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Archdruid", "ApplySymbiosis", 19, 50, null, null, null, true),
            // ---- Druid: Stormbringer ----
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "UpdateStackBonuses", 1, 100, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "UpdateStackBonuses", 7, 200, null, null, Add),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "UpdateStackBonuses", 9, 30, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "UpdateStackBonuses", 13, 10, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "OnSkillCompleted", 2, 300, ReduceCd),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "OnSkillCompleted", 6, 250, null, null, null, false, -1, 1, 100),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "OnSkillCompleted", 16, 1000, null, null, Mul),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "FireVolatileCharge", 4, 50),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "FireSupercell", 11, 300),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "ApplyGalvanicField", 15, 30),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "UpdateAscendancyPassive", 10, 300),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "UpdateAscendancyPassive", 17, 1000, null, null, null, false, 0),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "UpdateAscendancyPassive", 18, 1000, null, null, null, false, 2),
            EI("ExpandedRoster.Druid.Ascendancies.Stormbringer", "UpdateAscendancyPassive", 20, 500),
            // ---- Druid: Beastwarden ----
            EI("ExpandedRoster.Druid.Ascendancies.Beastwarden", "UpdateCompanionBonuses", 1, 100, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Beastwarden", "UpdateCompanionBonuses", 2, 50, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Beastwarden", "UpdateCompanionBonuses", 5, 30, null, null, null, true),
            EI("ExpandedRoster.Druid.Ascendancies.Beastwarden", "UpdateCompanionBonuses", 15, 300),
            EI("ExpandedRoster.Druid.Ascendancies.Beastwarden", "UpdateCompanionBonuses", 18, 200),
            EI("ExpandedRoster.Druid.Buffs.CompanionBuff", "ApplyBeastwardenStrikeBonuses", 3, 150, "AddMoreDamage", null, null, false, -1, 1, null, "arg:3"),
            EI("ExpandedRoster.Druid.Buffs.CompanionBuff", "ApplyBeastwardenStrikeBonuses", 10, 300, "AddMoreDamage", null, null, false, -1, 1, null, "arg:3"),
            EI("ExpandedRoster.Druid.Buffs.CompanionBuff", "ApplyBeastwardenStrikeBonuses", 16, 500, "AddMoreDamage", null, null, false, -1, 1, null, "arg:3"),
            EI("ExpandedRoster.Druid.Buffs.CompanionBuff", "ApplyBeastwardenCritBonuses", 14, 500, null, null, null, false, -1, 1, null, "arg:2"),
            EI("ExpandedRoster.Druid.Buffs.CompanionBuff", "ApplyBeastwardenOnHitEffects", 6, 20, null, null, null, false, -1, 1, null, "arg:4"),
            EI("ExpandedRoster.Druid.Buffs.CompanionBuff", "ApplyBeastwardenOnHitEffects", 7, 30, null, null, null, false, -1, 1, null, "arg:4"),
            EI("ExpandedRoster.Druid.Buffs.CompanionBuff", "ApplyBeastwardenOnHitEffects", 13, 200, ReduceCd, null, null, false, -1, 2, null, "arg:4"),
            EI("ExpandedRoster.Druid.Buffs.BearCompanionBuff", "OnCompanionTrigger", 7, 30, null, null, null, false, -1, 1, null, "loc:1"),
            EI("ExpandedRoster.Druid.Buffs.StagCompanionBuff", "OnCompanionTrigger", 17, 20, null, null, null, false, 1, 1, null, "loc:1"),
            EI("ExpandedRoster.Druid.Buffs.StagCompanionBuff", "OnCompanionTrigger", 7, 30, null, null, null, false, -1, 1, null, "loc:1"),
            // ---- Bard: Virtuoso ----
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "RefreshCrescendoBuff", 5, 1000, null, null, Add),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "RefreshCrescendoBuff", 2, 10, null, null, null, true, 0),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "RefreshCrescendoBuff", 3, 10, null, null, null, true, 1),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "RefreshCrescendoBuff", 7, 500, null, null, Add),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "RefreshCrescendoBuff", 6, 200, null, null, null, true),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "OnSkillCompleted", 11, 150, SetValue),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "OnSkillCompleted", 12, 1000, SetValue),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "OnSkillCompleted", 16, 1000, ReduceCd, null, null, false, -1, 2),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "OnSkillCompleted", 18, 200, Proc),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "OnSkillCompleted", 19, 3000, null, null, null, false, 1),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "OnTargetAttacked", 8, 300, MoreDmg),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "OnMonsterSlain", 10, 200, null, null, null, true),
            EI("ExpandedRoster.Bard.Ascendancies.Virtuoso", "OnMonsterSlain", 17, 20),
            // ---- Bard: Troubadour ----
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "UpdateAscendancyPassive", 9, 500, null, null, null, false, -1, 2),
            EF("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnSkillCast", 12, 200),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnSkillCompleted", 7, 250, Proc),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnSkillCompleted", 8, 150, Proc),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 5, 100, SetValue, null, null, false, 0),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 5, 30, SetValue, null, null, false, 0),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 6, 30, SetValue, null, null, false, 1),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 10, 100, SetValue, null, null, false, 1),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 11, 50, SetValue, null, null, false, 0),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 11, 50, SetValue, null, null, false, 1),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 15, 250, null, null, null, true),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 19, 150),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 18, 100, SetValue, null, null, false, 2),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 18, 50, SetValue, null, null, false, 2),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 18, 50, SetValue, null, null, false, 3),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 18, 50, SetValue, null, null, false, 4),
            EI("ExpandedRoster.Bard.Ascendancies.Troubadour", "OnTickUpdate", 18, 30, SetValue, null, null, false, 2),
            // ---- Bard: Dirgesinger ----
            EI("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnTickUpdate", 2, 10, null, null, null, true),
            EI("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnTickUpdate", 16, 100, null, null, null, true),
            EI("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnTickUpdate", 18, 250),
            EF("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnTargetHit", 3, 10),
            EI("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "RecalcDoTDuration", 6, 500, null, null, Add),
            EI("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "RecalcDoTDuration", 17, 1000, null, null, Add),
            EI("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnTargetAttacked", 8, 200, MoreDmg),
            EI("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnTargetAttacked", 10, 50,  null, null, null, true, 0),
            EI("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnTargetAttacked", 14, 50, null, null, null, true, 1),
            EI("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnTargetAttacked", 14, 250),
            EF("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnDebuffApplied", 9, 50),
            ED("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnDebuffApplied", 13, 0.5, -1, 3),
            EI("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnDebuffApplied", 20, 300, Proc),
            EF("ExpandedRoster.Bard.Ascendancies.Dirgesinger", "OnMonsterSlain", 11, 100),
        ];

        /// <summary>
        /// The combined list the rest of the mod reads. Vanilla rows come first, in declaration
        /// order and with no filter. Expanded-roster rows follow, and only those whose Class is
        /// non-null are kept. If every expanded row has a null Class, Specs holds exactly the
        /// vanilla rows. The filter runs once, during type initialization, so later changes cannot
        /// add rows to this array. This line must stay below both source arrays: if it were moved
        /// above them, they would still be null when it runs and Concat would throw, which would
        /// fail the whole type initializer.
        /// </summary>
        internal static readonly ConstSpec[] Specs = VanillaSpecs.Concat(ExpandedRosterSpecs.Where(s => s.Class != null)).ToArray();

        /// <summary>
        /// Optional human-readable explanation for callsites whose value a name alone
        /// does not explain. Keyed by `(Class, callsite key)`.
        /// </summary>
        internal static readonly Dictionary<(Type, int), string> Notes = new Dictionary<(Type, int), string>
        {
            { (Barb, 3),  "max stacks" },
            { (Assa, 3),  "max stacks" },
            { (Inqu, 2),  "max stacks" },
            { (Jugg, 7),  "max stacks" },
            { (Ward, 4),  "max stacks" },
            { (Ward, 9),  "max stacks" },
            { (Rene, 2),  "max stacks" },
            { (Arch, 8),  "number of targets" },
            { (Mark, 1),  "focus stacks gained" },
            { (Mark, 5),  "focus stacks gained" },
        };

        /// <summary>
        /// Notes for expanded-roster rows, keyed by the same type-name string those rows use
        /// instead of a Type. The int in each key matches a row's number. Here, Hexblade with 6
        /// pairs with the OnMonsterSlain row that has value 2 and Ldnull. A string key only matches
        /// when it is identical to the string in the catalog, so renaming a row's type string
        /// without updating this key silently drops the note. The collection initializer calls Add,
        /// which throws on a duplicate key, and that exception would fail the type initializer
        /// along with every table in this class.
        /// </summary>
        internal static readonly Dictionary<(string, int), string> ErNotes = new Dictionary<(string, int), string>
        {
            { ("ExpandedRoster.Necromancer.Ascendancies.Hexblade", 6), "number of targets" },
        };
    }
}
