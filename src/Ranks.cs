/*
 * Raises the game's level and rank limits through Harmony patches: transpilers swap the constant
 * 50 for the configured ascendancy cap and reroute kill-experience calls into Util, and postfixes
 * adjust experience requirements and passive point totals. Setup-time postfixes on character
 * passives, ascendancy constructors and every skill's GeneratePassives hand their passives to
 * Ranks, which raises MaxRank from configuration and the per-skill tables. Ranks keeps one shared
 * set of passives already handled, so whichever booster reaches a passive first decides its
 * ceiling and later boosters skip it. ClassScaling turns a class passive's current rank into a
 * multiplier for its effect values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using LootClicker;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Monsters;
using LootClicker.Entities.Skills;

namespace CalveTo
{
    // Raises passive rank ceilings: a blanket cap for generic passives, per-skill ceilings from the
    // tables below, and a separate cap for the class passives that scale with rank.
    internal static class Ranks
    {
        /// <summary>
        /// Shared by Boost, BoostSkill and BoostClassPassives: once a passive is added here, none
        /// of the three touches it again, so the first booster to see a passive fixes its ceiling
        /// for good.
        /// </summary>
        private static readonly HashSet<Passive> Done = new HashSet<Passive>();

        /// <summary>
        /// Raises every multi-rank passive to the configured PassiveMaxRank. It never lowers a
        /// ceiling, and it leaves single-rank passives at 1.
        /// </summary>
        public static void Boost(IEnumerable<Passive> passives)
        {
            if (passives == null) return;
            int cap = Plugin.PassiveMaxRank.Value;
            foreach (var p in passives)
            {
                // Done.Add returns false for a passive already handled, which makes repeated calls
                // on the same passives do nothing.
                if (p == null || !Done.Add(p)) continue;
                // With cap 10, a passive at MaxRank 3 goes to 10, one at MaxRank 12 stays at 12,
                // and one at MaxRank 1 stays at 1.
                if (p.MaxRank > 1 && p.MaxRank < cap) p.MaxRank = cap;
            }
        }

        // Same, but with each skill's known per-passive ceiling; OP mode ceilings take precedence
        // over the normal ones when enabled.
        public static void BoostSkill(Skill skill)
        {
            var ps = skill?.Passives;
            if (ps == null) return;

            // Tables are keyed by the runtime type's full name, so a subclass needs its own entry.
            // A null FullName becomes an empty string, which matches no key, so the passives get
            // only the blanket cap.
            string fullName = skill.GetType().FullName ?? "";
            // On a miss, caps stays null and the per-skill branch below is skipped.
            SkillRankCaps.TryGetValue(fullName, out var caps);
            Dictionary<int, int> opCaps = null;
            // OP ceilings are looked up only when OP mode is on. Otherwise opCaps stays null and
            // the normal table decides.
            if (Plugin.OPMode.Value) OPModeCeilings.TryGetValue(fullName, out opCaps);

            int normalCap = Plugin.PassiveMaxRank.Value;
            // Array index i is passive id i + 1, because both tables use 1-based ids.
            for (int i = 0; i < ps.Length; i++)
            {
                var p = ps[i];
                // The passive is marked done before the MaxRank <= 1 test, so a single-rank
                // passive is also recorded and skipped from then on.
                if (p == null || !Done.Add(p) || p.MaxRank <= 1) continue;
                // Each table value is clamped by Math.Min, so it can only bring the target below
                // PassiveMaxRank, never above it; an OP ceiling of 40 still yields 10 when
                // PassiveMaxRank is 10.
                int eff = normalCap;
                // An OP entry wins for its id, and ids missing from the OP table fall back to the
                // normal table. In OP mode PinDown id 3 uses min(cap, 12), while its id 6 uses
                // min(cap, 5). With cap 10 and OP off, id 3 gets 5.
                if (opCaps != null && opCaps.TryGetValue(i + 1, out int opCap)) eff = Math.Min(normalCap, opCap);
                else if (caps != null && caps.TryGetValue(i + 1, out int cap)) eff = Math.Min(normalCap, cap);
                // Only raises a ceiling: a passive already at or above eff keeps its MaxRank.
                if (p.MaxRank < eff) p.MaxRank = eff;
            }
        }

        // Class passives (1-based ids) whose effect scales with the passive's rank.
        private static readonly Dictionary<AscendancyClass, HashSet<int>> ScalingClassPassives = new Dictionary<AscendancyClass, HashSet<int>>
        {
            [AscendancyClass.Spell_Reaver] = new HashSet<int> { 1, 2, 3, 4, 5, 6, 7, 9, 10, 11, 13, 14, 15, 16, 17, 18, 19 },
            [AscendancyClass.Warlock] = new HashSet<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 14, 16, 18, 19 },
            [AscendancyClass.Cultist] = new HashSet<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18 },
            [AscendancyClass.Onyx_Slayer] = new HashSet<int> { 1, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 15, 16, 18, 20 },
            [AscendancyClass.Swashbuckler] = new HashSet<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 11, 12, 13, 14, 15, 16, 17, 18, 19 },
            [AscendancyClass.Tactician] = new HashSet<int> { 1, 2, 3, 4, 5, 6, 8, 10, 12, 14, 16, 17, 20 },
            [AscendancyClass.Dreadful_Spellcaster] = new HashSet<int> { 1, 2, 4, 5, 6, 8, 9, 10, 11, 12, 13, 14, 15, 17, 19 },
            [AscendancyClass.Magma_Keeper] = new HashSet<int> { 1, 3, 5, 7, 8, 9, 11, 12, 13, 14, 15, 16, 20 },
            [AscendancyClass.Brigand] = new HashSet<int> { 3, 5, 6, 7, 9, 10, 12, 13, 14, 15, 16, 17, 18, 20 },
            [AscendancyClass.Chrono_Ranger] = new HashSet<int> { 1, 2, 4, 5, 7, 9, 10, 12, 13, 14, 16, 17, 18, 19 },
            [AscendancyClass.Wanderer] = new HashSet<int> { 1, 3, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 19, 20 },
            [AscendancyClass.Dual_Cannoneer] = new HashSet<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 18, 19 },
            [AscendancyClass.Sniper] = new HashSet<int> { 1, 2, 3, 4, 6, 8, 10, 12, 13, 14, 15, 17, 18, 19 },
            [AscendancyClass.Arch_Mage] = new HashSet<int> { 1, 3, 5, 6, 7, 8, 11, 12, 13, 16, 17, 18 },
            [AscendancyClass.Stormcaller] = new HashSet<int> { 1, 2, 5, 6, 7, 11, 13, 14, 18, 20 },
            [AscendancyClass.Acrobat] = new HashSet<int> { 1, 2, 3, 4, 7, 8, 9, 10, 11, 14, 15, 17, 18, 20 },
            [AscendancyClass.Reaver] = new HashSet<int> { 1, 3, 4, 5, 6, 8, 9, 10, 11, 12, 14, 16, 17, 18, 19, 20 },
            [AscendancyClass.Paragon] = new HashSet<int> { 1, 2, 3, 4, 5, 6, 7, 8, 10, 11, 12, 13, 15, 17, 18, 19, 20 },
            [AscendancyClass.Monk] = new HashSet<int> { 1, 2, 3, 4, 6, 7, 8, 10, 11, 14, 17, 19 },
            [AscendancyClass.Apothecary] = new HashSet<int> { 1, 2, 4, 6, 7, 9, 10, 11, 13, 15, 16, 17, 18, 20 },
            [AscendancyClass.Cleric] = new HashSet<int> { 1, 2, 3, 5, 6, 7, 10, 13, 14, 15, 16, 17, 18 },
            [AscendancyClass.Druid] = new HashSet<int> { 2, 3, 5, 6, 7, 8, 10, 11, 12, 16, 17, 18, 19 },
            [AscendancyClass.Ranger] = new HashSet<int> { 2, 5, 6, 7, 8, 9, 10, 11, 12, 15, 18, 19 },
            [AscendancyClass.Shaman] = new HashSet<int> { 2, 3, 6, 8, 9, 10, 11, 13, 14, 16, 17, 18, 20 },
        };

        /// <summary>
        /// Looks up ScalingClassPassives, the per-class sets of 1-based class passive ids whose
        /// effect grows with rank. A class with no entry, or an id outside its set, gives false.
        /// </summary>
        public static bool IsScalingClassPassive(AscendancyClass cls, int id)
            => ScalingClassPassives.TryGetValue(cls, out var s) && s.Contains(id);

        /// <summary>
        /// Raises only the class passives whose ids are in the class's scaling set, up to
        /// ClassPassiveMaxRank. Unlike Boost, it has no MaxRank &gt; 1 test, so a single-rank
        /// passive in the set is lifted too.
        /// </summary>
        public static void BoostClassPassives(Ascendancy asc)
        {
            if (asc?.AscendancyPassives == null) return;
            // A class without an entry in ScalingClassPassives keeps every class passive as it is.
            if (!ScalingClassPassives.TryGetValue(asc.Class, out var set)) return;
            int cap = Plugin.ClassPassiveMaxRank.Value;
            for (int i = 0; i < asc.AscendancyPassives.Length; i++)
            {
                var p = asc.AscendancyPassives[i];
                // Passives outside the set are skipped before Done.Add, so they stay unrecorded
                // and another booster can still raise them.
                if (p == null || !set.Contains(i + 1)) continue;
                // Done.Add runs first, so a passive already handled elsewhere (for example through
                // GenericPassives) is not raised again here.
                if (Done.Add(p) && p.MaxRank < cap) p.MaxRank = cap;
            }
        }

        // skill type full name -> (1-based passive id -> rank cap). A key that matches no skill is inert.
        private static readonly Dictionary<string, Dictionary<int, int>> SkillRankCaps = new()
        {
            ["LootClicker.Entities.Skills.ArcaneTorrent"] = new() { [4] = 5 },
            ["LootClicker.Entities.Skills.Barrage"] = new() { [4] = 4 },
            ["LootClicker.Entities.Skills.BladeFlurry"] = new() { [6] = 5 },
            ["LootClicker.Entities.Skills.Blizzard"] = new() { [3] = 5 },
            ["LootClicker.Entities.Skills.Disable"] = new() { [6] = 5, [8] = 5 },
            ["LootClicker.Entities.Skills.DivineSweep"] = new() { [6] = 5 },
            ["LootClicker.Entities.Skills.DragonsRoar"] = new() { [8] = 5 },
            ["LootClicker.Entities.Skills.FrostStrike"] = new() { [8] = 5 },
            ["LootClicker.Entities.Skills.Frostbolt"] = new() { [8] = 5 },
            ["LootClicker.Entities.Skills.HolyInvocation"] = new() { [8] = 5 },
            ["LootClicker.Entities.Skills.Impact"] = new() { [7] = 5, [8] = 5 },
            ["LootClicker.Entities.Skills.PinDown"] = new() { [6] = 5, [3] = 5 },
            ["LootClicker.Entities.Skills.PurgingFlames"] = new() { [7] = 5, [8] = 5 },
            ["LootClicker.Entities.Skills.PurifyingBolts"] = new() { [8] = 5 },
            ["LootClicker.Entities.Skills.QuickDraw"] = new() { [5] = 5 },
            ["LootClicker.Entities.Skills.SweepingJudgement"] = new() { [4] = 4 },
            ["LootClicker.Entities.Skills.Thunderbolt"] = new() { [6] = 5 },
            ["LootClicker.Entities.Skills.Sunder"] = new() { [6] = 5, [7] = 5, [8] = 5 },
            ["LootClicker.Entities.Skills.ArmourBreak"] = new() { [6] = 4 },

            // ---- Expanded Roster skills ----
            // Bard
            ["ExpandedRoster.Bard.Skills.Cacophony"] = new() { [2] = 5, [3] = 5, [8] = 4 },
            ["ExpandedRoster.Bard.Skills.HarmonicPulse"] = new() { [6] = 5 },
            ["ExpandedRoster.Bard.Skills.MelodicSlash"] = new() { [7] = 5 },
            ["ExpandedRoster.Bard.Skills.PowerChord"] = new() { [8] = 5 },
            ["ExpandedRoster.Bard.Skills.SonicBolt"] = new() { [6] = 4 },
            // Necromancer
            ["ExpandedRoster.Necromancer.Skills.PlagueStrike"] = new() { [8] = 5 },
            ["ExpandedRoster.Necromancer.Skills.ShadowBolt"] = new() { [2] = 5 },
            ["ExpandedRoster.Necromancer.Skills.SoulSiphon"] = new() { [6] = 5 },
            // Monk
            ["ExpandedRoster.Monk.Skills.SweepingStrike"] = new() { [8] = 9, [2] = 5 },
            ["LootClicker.Entities.Skills.ArcaneCloak"] = new() { [2] = 5 },
            // Druid
            ["ExpandedRoster.Druid.Skills.NaturesWrath"] = new() { [8] = 5 },
            ["ExpandedRoster.Druid.Skills.StormBolt"] = new() { [7] = 5 },
            ["ExpandedRoster.Druid.Skills.SolarBeam"] = new() { [1] = 5 },
            ["ExpandedRoster.Druid.Skills.StormStrike"] = new() { [8] = 5 },
            // Monk
            ["ExpandedRoster.Monk.Skills.ThunderFist"] = new() { [6] = 4 },
            ["ExpandedRoster.Monk.Skills.FlurryPunch"] = new() { [1] = 5 },
            ["ExpandedRoster.Monk.Skills.RisingKick"] = new() { [3] = 5 },
            ["ExpandedRoster.Monk.Skills.DragonStrike"] = new() { [6] = 5 },
            ["ExpandedRoster.Druid.Skills.Brushfire"] = new() { [2] = 5 },
            ["ExpandedRoster.Monk.Skills.EvasionStance"] = new() { [6] = 5 },
            ["ExpandedRoster.Monk.Skills.InnerFire"] = new() { [5] = 5 },
            ["ExpandedRoster.Monk.Skills.IronSkin"] = new() { [8] = 5 },
            ["ExpandedRoster.Monk.Skills.Meditate"] = new() { [7] = 5 },
            ["ExpandedRoster.Monk.Skills.SeismicSlam"] = new() { [5] = 5 },
            // Necromancer
            ["ExpandedRoster.Necromancer.Skills.LifeTap"] = new() { [6] = 5 },
            ["ExpandedRoster.Necromancer.Skills.Pestilence"] = new() { [3] = 5 },
            ["ExpandedRoster.Necromancer.Skills.SpiritWard"] = new() { [7] = 5 },
        };

        // [OP MODE] ceilings: used instead of SkillRankCaps when OP mode is enabled.
        private static readonly Dictionary<string, Dictionary<int, int>> OPModeCeilings = new()
        {
            ["LootClicker.Entities.Skills.PinDown"] = new() { [3] = 12 },
            ["LootClicker.Entities.Skills.ArcaneCloak"] = new() { [2] = 14 },
            ["ExpandedRoster.Druid.Skills.NaturesWrath"] = new() { [8] = 40 },
            ["ExpandedRoster.Druid.Skills.StormBolt"] = new() { [7] = 37 },
            ["ExpandedRoster.Druid.Skills.SolarBeam"] = new() { [1] = 35 },
            ["ExpandedRoster.Druid.Skills.StormStrike"] = new() { [8] = 35 },
            ["ExpandedRoster.Monk.Skills.ThunderFist"] = new() { [6] = 18 },
            ["ExpandedRoster.Monk.Skills.FlurryPunch"] = new() { [1] = 15 },
            ["ExpandedRoster.Monk.Skills.RisingKick"] = new() { [3] = 40 },
            ["ExpandedRoster.Monk.Skills.SweepingStrike"] = new() { [2] = 42 },
            ["ExpandedRoster.Monk.Skills.DragonStrike"] = new() { [6] = 50 },
            ["ExpandedRoster.Druid.Skills.Brushfire"] = new() { [2] = 10 },
            ["ExpandedRoster.Monk.Skills.EvasionStance"] = new() { [6] = 11 },
            ["ExpandedRoster.Monk.Skills.InnerFire"] = new() { [5] = 10 },
            ["ExpandedRoster.Monk.Skills.IronSkin"] = new() { [8] = 10 },
            ["ExpandedRoster.Monk.Skills.Meditate"] = new() { [7] = 12 },
            ["ExpandedRoster.Monk.Skills.SeismicSlam"] = new() { [5] = 10 },
            ["ExpandedRoster.Necromancer.Skills.LifeTap"] = new() { [6] = 12 },
            ["ExpandedRoster.Necromancer.Skills.Pestilence"] = new() { [3] = 15 },
            ["ExpandedRoster.Necromancer.Skills.SpiritWard"] = new() { [7] = 17 },
        };
    }

    // Level cap 50 -> MaxAscendancyLevel in Character.AddExperience.
    [HarmonyPatch(typeof(Character), nameof(Character.AddExperience))]
    internal static class Character_AddExperience_Cap
    {
        /// <summary>
        /// Hands the method body to Util.SwapConst with the old value 50 and the configured
        /// MaxAscendancyLevel. The config value is read once, when the patch is applied, so later
        /// config changes need the patch to be reapplied.
        /// </summary>
        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> ins)
            => Util.SwapConst(ins, "Character.AddExperience", Util.VanillaAscCap, Plugin.MaxAscendancyLevel.Value, 1);
    }

    // Level cap 50 -> MaxAscendancyLevel in Character.SetupExperience, plus linear XP growth per level above 150.
    [HarmonyPatch(typeof(Character), nameof(Character.SetupExperience))]
    internal static class Character_SetupExperience_Cap
    {
        /// <summary>
        /// Base requirement from which the per-level growth in Postfix is measured.
        /// </summary>
        const double XpAt150 = 38_000_000.0;

        /// <summary>
        /// Rewrites SetupExperience in two passes: SwapConst handles the literal 50, then the loop
        /// points each call to the game's level-cap query at Util.AscendancyLevelCap.
        /// </summary>
        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> ins)
        {
            var vanillaCap = AccessTools.Method(typeof(Tasks), nameof(Tasks.GetAscendancyLevelCap));
            var ourCap = AccessTools.Method(typeof(Util), nameof(Util.AscendancyLevelCap));
            // The method is an iterator, so the log line below runs only after Harmony has
            // enumerated every instruction.
            int redirected = 0;
            foreach (var c in Util.SwapConst(ins, "Character.SetupExperience", Util.VanillaAscCap, Plugin.MaxAscendancyLevel.Value, 1))
            {
                // Only the operand changes, so the opcode, labels and blocks of the original call
                // stay in place.
                if (c.Calls(vanillaCap)) { c.operand = ourCap; redirected++; }
                yield return c;
            }
            Plugin.Logger.LogInfo($"Character.SetupExperience: redirected {redirected}x GetAscendancyLevelCap");
        }

        /// <summary>
        /// Overrides MaxExperience after the game has computed it, but only for characters whose
        /// CharacterLevel is at least 100 and whose Level is above 150.
        /// </summary>
        static void Postfix(Character __instance)
        {
            // A MaxExperience already equal to int.MaxValue is left untouched.
            if (__instance.CharacterLevel < 100 || __instance.MaxExperience == int.MaxValue) return;
            int level = __instance.Level;
            // Level and CharacterLevel are separate properties: the guard above reads
            // CharacterLevel, while the curve uses Level.
            if (level <= Util.VanillaLevelCap) return;
            // The requirement grows linearly from XpAt150, and a negative growth setting counts as
            // 0 so the result never drops below XpAt150. With growth 0.02 at Level 200: 38,000,000
            // × (1 + 0.02 × 50) = 76,000,000.
            double xp = XpAt150 * (1.0 + Math.Max(0f, Plugin.XpGrowthPerLevel.Value) * (level - Util.VanillaLevelCap));
            // Clamps to int.MaxValue - 1 so the result never equals int.MaxValue, the value the
            // guard above skips on. Math.Max keeps it at least 1.
            __instance.MaxExperience = xp >= int.MaxValue - 1 ? int.MaxValue - 1 : Math.Max(1, (int)xp);
        }
    }

    // Kill XP: the level read for the penalty and both experience grants are routed through Util.
    [HarmonyPatch(typeof(Monster), nameof(Monster.GrantExperience))]
    internal static class Monster_GrantExperience_Penalty
    {
        /// <summary>
        /// Replaces three kinds of call in GrantExperience with static calls into Util: any getter
        /// named get_Level (from any declaring type), and Character.AddExperience and
        /// Character.AddSkillExperience.
        /// </summary>
        static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            var penaltyLevel = AccessTools.Method(typeof(Util), nameof(Util.XpPenaltyLevel));
            var addXp = AccessTools.Method(typeof(Util), nameof(Util.AddKillExperience));
            var addSkillXp = AccessTools.Method(typeof(Util), nameof(Util.AddKillSkillExperience));
            int level = 0, xp = 0, skillXp = 0;
            foreach (var c in instructions)
            {
                if (c.opcode == OpCodes.Callvirt || c.opcode == OpCodes.Call)
                {
                    // A call whose operand is a constructor or not a MethodInfo fails this cast
                    // and is passed through unchanged.
                    var m = c.operand as MethodInfo;
                    if (m != null)
                    {
                        var repl = m.Name == "get_Level" ? penaltyLevel
                            : m.Name == nameof(Character.AddExperience)
                                && m.DeclaringType == typeof(Character) ? addXp
                            : m.Name == nameof(Character.AddSkillExperience)
                                && m.DeclaringType == typeof(Character) ? addSkillXp : null;
                        if (repl != null)
                        {
                            if (repl == penaltyLevel) level++;
                            else if (repl == addXp) xp++;
                            else skillXp++;
                            // The new instruction is a static call, so each Util method takes the
                            // original receiver as its first argument, followed by the original
                            // arguments, to keep the IL stack balanced. Labels and blocks are
                            // copied so jumps and exception regions that pointed at the old call
                            // still land here.
                            yield return new CodeInstruction(OpCodes.Call, repl) { labels = c.labels, blocks = c.blocks };
                            continue;
                        }
                    }
                }
                yield return c;
            }
            // Any count other than exactly one of each only logs a warning; the rewritten body is
            // still used.
            if (level == 1 && xp == 1 && skillXp == 1)
                Plugin.Logger.LogInfo("Monster.GrantExperience: XP level penalty capped at 150, kill XP multiplier hooked");
            else
                Plugin.Logger.LogWarning($"Monster.GrantExperience: expected 1/1/1 (get_Level/AddExperience/AddSkillExperience), found {level}/{xp}/{skillXp}");
        }
    }

    /// <summary>
    /// Every caller of the level-cap query gets Util.AscendancyLevelCap, whatever the original
    /// returned. SetupExperience also reaches Util directly through its transpiler.
    /// </summary>
    [HarmonyPatch(typeof(Tasks), nameof(Tasks.GetAscendancyLevelCap))]
    internal static class Tasks_GetAscendancyLevelCap
    {
        static void Postfix(ref int __result) => __result = Util.AscendancyLevelCap();
    }

    // Character passives to the configured maximum.
    [HarmonyPatch(typeof(Character), nameof(Character.SetupPassives))]
    internal static class Character_SetupPassives_Ranks
    {
        // Runs last, after the Expanded Roster's own postfix on the same method.
        [HarmonyPriority(Priority.Last)]
        [HarmonyAfter("com.corga.expandedroster")]
        static void Postfix(Character __instance)
        {
            // Passives that an earlier booster already recorded in Ranks' shared set are skipped
            // here.
            Ranks.Boost(__instance.Passives);
        }
    }

    // Generic and class passives of every ascendancy, after each constructor.
    [HarmonyPatch]
    internal static class Ascendancy_Ctor_Ranks
    {
        /// <summary>
        /// Returns every declared constructor, so each constructor overload of Ascendancy gets the
        /// postfix below.
        /// </summary>
        static IEnumerable<MethodBase> TargetMethods()
            => AccessTools.GetDeclaredConstructors(typeof(Ascendancy));

        static void Postfix(Ascendancy __instance)
        {
            // Generic passives go first. A passive object that also appears among the class
            // passives is then already recorded and keeps this blanket ceiling.
            Ranks.Boost(__instance.GenericPassives);
            Ranks.BoostClassPassives(__instance);
        }
    }

    // Per-skill passive ceilings. Targets are discovered at patch time from every concrete Skill
    // subclass in every loaded assembly, so other mods' skills keyed in the tables above are found too.
    [HarmonyPatch]
    internal static class Skill_GeneratePassives_Ranks
    {
        /// <summary>
        /// Collects GeneratePassives from every concrete Skill subclass that Compat finds. Types
        /// where the lookup returns null are dropped and not patched.
        /// </summary>
        static IEnumerable<MethodBase> TargetMethods()
        {
            var all = Compat.ConcreteSubclasses<Skill>()
                .Select(t => Compat.DeclaredMethodQuiet(t, nameof(Skill.GeneratePassives)))
                .Where(m => m != null).ToList();
            // Used only for the log line. Methods whose declaring type lives outside the game's
            // own Skill assembly are counted per assembly name.
            var others = all.Where(m => m.DeclaringType.Assembly != typeof(Skill).Assembly)
                .GroupBy(m => m.DeclaringType.Assembly.GetName().Name)
                .Select(g => $"{g.Key} {g.Count()}");
            // others is a lazy query, so Any and string.Join each enumerate it again over the
            // already materialised list.
            Plugin.Logger.LogInfo($"Skill passive ranks: {all.Count} skills" + (others.Any() ? " (from other mods: " + string.Join(", ", others) + ")" : ""));
            return all;
        }

        static void Postfix(Skill __instance)
        {
            // The is test also matches subclasses of FactionCooldown, so their passives are never
            // raised by this patch.
            if (__instance is FactionCooldown) return;
            Ranks.BoostSkill(__instance);
        }
    }

    // ---- passive points for the levels past the vanilla cap, spread over each block of 5 levels ----
    [HarmonyPatch(typeof(Character), "CharacterPassivePoints", MethodType.Getter)]
    internal static class Points_Class
    {
        /// <summary>
        /// Extra levels are handed out in blocks of 5, one point per level. Levels 1 and 2 of each
        /// block go to class points, level 3 to default attack, level 4 to offensive and level 5 to
        /// defensive. With 7 extra levels: class 2 + 2 = 4, default 1, offensive 1, defensive 1,
        /// for 7 in total.
        /// </summary>
        static void Postfix(Character __instance, ref int __result)
        {
            int over = Util.ExtraLevels(__instance);
            int fives = over / 5, mod = over % 5;
            // The remainder gives at most 2 class points, so remainders 2, 3 and 4 all add 2 on
            // top of the completed blocks.
            __result += 2 * fives + (mod >= 2 ? 2 : mod >= 1 ? 1 : 0);
        }
    }
    [HarmonyPatch(typeof(Character), "DefaultPassivePoints", MethodType.Getter)]
    internal static class Points_DefaultAttack
    {
        static void Postfix(Character __instance, ref int __result)
        {
            int over = Util.ExtraLevels(__instance);
            // The default-attack point for a partial block arrives once the remainder reaches 3.
            __result += over / 5 + (over % 5 >= 3 ? 1 : 0);
        }
    }
    [HarmonyPatch(typeof(Character), "OffensivePassivePoints", MethodType.Getter)]
    internal static class Points_Offensive
    {
        static void Postfix(Character __instance, ref int __result)
        {
            int over = Util.ExtraLevels(__instance);
            // The offensive point for a partial block arrives once the remainder reaches 4.
            __result += over / 5 + (over % 5 >= 4 ? 1 : 0);
        }
    }
    [HarmonyPatch(typeof(Character), "DefensivePassivePoints", MethodType.Getter)]
    internal static class Points_Defensive
    {
        /// <summary>
        /// Defensive points come only from completed blocks of 5, since the fifth level finishes a
        /// block.
        /// </summary>
        static void Postfix(Character __instance, ref int __result)
            => __result += Util.ExtraLevels(__instance) / 5;
    }

    // Ascendancy points, one per AscLevelsPerClassPoint levels past 50.
    [HarmonyPatch(typeof(Ascendancy), "MaxPassivePoints", MethodType.Getter)]
    internal static class Points_AscendancyClass
    {
        /// <summary>
        /// Adds one class point for every AscLevelsPerClassPoint ascendancy levels past 50. At
        /// Level 70 with a setting of 4, it adds 20 / 4 = 5. Math.Max guards against a zero or
        /// negative setting.
        /// </summary>
        static void Postfix(Ascendancy __instance, ref int __result)
        {
            int over = __instance.Level - Util.VanillaAscCap;
            if (over > 0)
                __result += over / Math.Max(1, Plugin.AscLevelsPerClassPoint.Value);
        }
    }
    [HarmonyPatch(typeof(Ascendancy), "MaxGenericPassivePoints", MethodType.Getter)]
    internal static class Points_AscendancyGeneric
    {
        /// <summary>
        /// Discards the game's value and recomputes the generic point total from Level alone.
        /// </summary>
        static void Postfix(Ascendancy __instance, ref int __result)
        {
            int level = __instance.Level;
            // Withholds one point per 5 levels plus one, never more than 10. Level 12 gives 12 - 3
            // = 9, Level 50 gives 50 - 10 = 40, Level 60 gives 50, Level 1 gives 0, and Level 0 or
            // below gives 0.
            __result = level <= 0 ? 0 : level - Math.Min(level / 5 + 1, 10);
        }
    }

    // Scaling helpers for class passive effects, driven by the passive's current rank.
    internal static class ClassScaling
    {
        // The x(1+step*(rank-1)) curve. Rank 0 = not held.
        public static double Mult(int rank) => rank <= 0 ? 0 : 1.0 + Plugin.ClassRankStep.Value * (rank - 1);
        /// <summary>
        /// Reads the current rank of the class passive with the given 1-based id. A null
        /// ascendancy, a null array, an id outside 1..Length, or a null entry gives 0.
        /// </summary>
        public static int Rank(Ascendancy asc, int id)
        {
            var ps = asc?.AscendancyPassives;
            return ps == null || id < 1 || id > ps.Length ? 0 : ps[id - 1]?.CurrentRank ?? 0;
        }
        /// <summary>
        /// Uses the rank as given, so rank 0 yields 0. Mult gives 1 at rank 1, and with a
        /// ClassRankStep of 0.25, rank 3 gives 1 + 0.25 × 2 = 1.5. Math.Round rounds halves to even
        /// by default, so 2.5 becomes 2.
        /// </summary>
        public static int ScaleByRank(int baseValue, int rank) => (int)Math.Round(baseValue * Mult(rank));
        /// <summary>
        /// Rank is raised to at least 1, so a class passive that is not held leaves the value
        /// unchanged (Mult(1) = 1) instead of zeroing it.
        /// </summary>
        public static int ScaleInt(int value, Ascendancy asc, int id) => (int)Math.Round(value * Mult(Math.Max(1, Rank(asc, id))));
        public static double ScaleDouble(double value, Ascendancy asc, int id) => value * Mult(Math.Max(1, Rank(asc, id)));
        public static float ScaleFloat(float value, Ascendancy asc, int id) => (float)(value * Mult(Math.Max(1, Rank(asc, id))));
        /// <summary>
        /// Scales only the part above baseValue. With value 30, base 10 and multiplier 1.5, the
        /// result is 10 + round(20 × 1.5) = 40. A value below base scales the shortfall the same
        /// way.
        /// </summary>
        public static int ScaleIntOver(int value, Ascendancy asc, int id, int baseValue) => baseValue + (int)Math.Round((value - baseValue) * Mult(Math.Max(1, Rank(asc, id))));
        /// <summary>
        /// The float version of the same rule: the difference from baseValue is scaled and then
        /// added back to baseValue.
        /// </summary>
        public static float ScaleFloatOver(float value, Ascendancy asc, int id, float baseValue) => baseValue + (float)((value - baseValue) * Mult(Math.Max(1, Rank(asc, id))));
    }
}
