/*
 * Checks that ascendancy passives scale with their held rank, in effects on hits, stats and buffs
 * and in tooltip text. The expected numbers fit a factor of 1 + 0.5 × (rank − 1): rank 1 gives
 * 100%, rank 2 150%, rank 3 200% and rank 5 300%. Ranks are set directly on the passive objects
 * through Hold, which the roster tests also use.
 */
using LootClicker.Data.Stats;
using LootClicker.Entities.Characters;
using Xunit;

namespace CalveTo.Tests
{
    /// <summary>
    /// The "plugin" collection gives these tests the started plugin, and xUnit runs one
    /// collection's tests one at a time, which matters because several tests change shared static
    /// settings.
    /// </summary>
    [Collection("plugin")]
    public class ClassPassiveTests
    {
        /// <summary>
        /// Passive IDs start at 1 and the array at 0, so ID 1 is element 0.
        /// </summary>
        internal static void Hold(Ascendancy ascendancy, int id, int rank) => ascendancy.AscendancyPassives[id - 1].CurrentRank = rank;

        private static int MoreDamage(Barbarian barbarian)
        {
            // A fresh Hit on each call keeps one attack's bonus from adding to the next.
            var hit = new Hit();
            barbarian.OnTargetAttacked(hit);
            return hit.MoreDamage;
        }

        [Fact]
        public void Effects_ScaleWithTheHeldRank()
        {
            var barbarian = new Barbarian();
            Assert.Equal(0, MoreDamage(barbarian));
            Hold(barbarian, 1, 1);
            // With no rank the passive adds nothing; rank 1 gives 100, and rank 3 gives 100 × 2 =
            // 200.
            Assert.Equal(100, MoreDamage(barbarian));
            Hold(barbarian, 1, 3);
            Assert.Equal(200, MoreDamage(barbarian));

            barbarian.UpdateAscendancyPassive(13, 3);
            Assert.Equal(500, barbarian.Armour);
        }

        [Fact]
        public void Effects_VarMulAndAddSitesScaleWithRank()
        {
            var marksman = new Marksman();
            Hold(marksman, 2, 3);
            marksman.ApplyFocusStacks(4);
            Assert.Equal(40, marksman.FocusDamage.Value);

            var crusader = new Crusader();
            Hold(crusader, 9, 3);
            Hold(crusader, 10, 1);
            crusader.UpdateBlessingStrength();
            Assert.Equal(650, crusader.BlessingStrength);
        }

        [Fact]
        public void Tooltip_ShowsTheScaledEffectAndTheNextRank()
        {
            var barbarian = new Barbarian();
            Hold(barbarian, 1, 2);
            string tooltip = barbarian.AscendancyPassives[0].Tooltip;
            int next = tooltip.IndexOf("Next rank:");
            // The tooltip is the failure message, so a failing run shows the full text.
            Assert.True(next > 0, tooltip);
            Assert.Contains("150%", tooltip.Substring(0, next));
            Assert.Contains("200%", tooltip.Substring(next));

            Hold(barbarian, 1, 5);
            // Rank 5 is the class passive ceiling, so no next rank is shown.
            Assert.DoesNotContain("Next rank:", barbarian.AscendancyPassives[0].Tooltip);
        }

        [Fact]
        public void Tooltip_NotesTheScalingWhereNoScaledTextExists()
        {
            var templar = new Templar();
            Hold(templar, 1, 2);
            Assert.Contains("Current effect: 150% of listed values (next rank: 200%)", templar.AscendancyPassives[0].Tooltip);

            // The Barbarian passive here is not held at any rank, yet it still carries the note;
            // 300% is the factor at rank 5.
            Assert.Contains("Scales with rank: up to 300% of listed max stacks at rank 5", new Barbarian().AscendancyPassives[2].Tooltip);
        }
    }
}
