/*
 * Checks the DLC classes and buffs of the expanded roster. Hexblade rows and companion buffs scale
 * with rank like the base classes, and tooltips show either scaled values or the scaling note.
 * Sweeping Strike keeps its rank ceilings unless OPMode is on. Rows for a DLC type that the loaded
 * assembly lacks are dropped. These tests depend on the fixture having loaded the ExpandedRoster
 * assembly.
 */
using System.Linq;
using ExpandedRoster.Druid.Buffs;
using ExpandedRoster.Monk.Skills;
using ExpandedRoster.Necromancer.Ascendancies;
using LootClicker.Data.Stats;
using LootClicker.Entities.Characters;
using Xunit;
using static CalveTo.Tests.ClassPassiveTests;

namespace CalveTo.Tests
{
    [Collection("plugin")]
    public class ExpandedRosterTests
    {
        [Fact]
        public void Hexblade_RowsScaleOverTheirBase()
        {
            var hexblade = new Hexblade();
            Hold(hexblade, 1, 3);
            Hold(hexblade, 2, 3);
            Hold(hexblade, 18, 3);
            hexblade.OnSkillCompleted();
            Assert.Equal(1400, hexblade.HexPower);
            // The overload with precision 4 compares to four decimal places, so float rounding in
            // the scaled value does not fail the check.
            Assert.Equal(1.6f, hexblade.HexScale, 4);
            Assert.Equal(100f, hexblade.Barrier, 4);
        }

        [Fact]
        public void CompanionBuffs_ScaleByTheAscendancyInTheirArgumentOrLocal()
        {
            var barbarian = new Barbarian();
            Hold(barbarian, 3, 3);
            Hold(barbarian, 7, 3);
            var hit = new Hit();
            // Here the ascendancy is passed as the third argument; the bear buff below reads it
            // from the character's Ascendancy property instead.
            new CompanionBuff().ApplyBeastwardenStrikeBonuses(hit, null, barbarian);
            Assert.Equal(300, hit.MoreDamage);

            hit = new Hit();
            new BearCompanionBuff().OnCompanionTrigger(new Character { Ascendancy = barbarian }, hit);
            Assert.Equal(60, hit.MoreDamage);
        }

        [Fact]
        public void Hexblade_TooltipsShowTheScaledEffectOrTheDlcNote()
        {
            var hexblade = new Hexblade();
            Assert.Contains("Scales with rank: up to 300% of listed number of targets at rank 5", hexblade.AscendancyPassives[5].Tooltip);
            Hold(hexblade, 1, 3);
            Assert.Contains("+40%", hexblade.AscendancyPassives[0].Tooltip);
        }

        [Fact]
        public void SweepingStrike_KeepsItsDlcCeilingsUnlessOPMode()
        {
            var passives = new SweepingStrike().Passives;
            // While OPMode is off, index 7 stays at 9 and index 1 at 5; with OPMode on, index 1
            // rises to 10.
            Assert.Equal((9, 5), (passives[7].MaxRank, passives[1].MaxRank));
            try
            {
                Plugin.OPMode.Value = true;
                Assert.Equal(10, new SweepingStrike().Passives[1].MaxRank);
            }
            finally
            {
                // OPMode is shared by every test in the collection, so it is reset even when the
                // assertion throws.
                Plugin.OPMode.Value = false;
            }
        }

        [Fact]
        public void DlcTypeTheAssemblyLacks_ResolvesToNothingAndItsRowsAreLeftOut()
        {
            // ErType returns null for the Lich type, which the loaded assembly lacks. Every spec
            // that remains has a Class, and the Hexblade and BearCompanionBuff rows are kept.
            Assert.Null(Compat.ErType(Compat.ErLich));
            Assert.All(Class_OnOff_Scaling.Specs, s => Assert.NotNull(s.Class));
            Assert.Contains(Class_OnOff_Scaling.Specs, s => s.Class == typeof(Hexblade));
            Assert.Contains(Class_OnOff_Scaling.Specs, s => s.Class == typeof(BearCompanionBuff));
        }
    }
}
