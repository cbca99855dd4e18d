/*
 * Checks the raised passive rank ceilings and the extra passive points from high Ascendancy
 * levels. Generic, character and skill passives with more than one rank rise to 10, rank-1
 * passives stay at 1, and class passives rise to 5. Some skill passives keep lower ceilings unless
 * OPMode is on. The point tests compare counts before and after a level change, so only the added
 * points are checked.
 */
using System.Linq;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Skills;
using Xunit;

namespace CalveTo.Tests
{
    [Collection("plugin")]
    public class PassiveTests
    {
        /// <summary>
        /// Keeps MaxRank in array order, so a whole passive list can be compared in one assertion.
        /// </summary>
        private static int[] Ranks(Passive[] passives) => passives.Select(p => p.MaxRank).ToArray();

        [Fact]
        public void MultiRankPassives_RiseToPassiveMaxRankAndRankOneStays()
        {
            Assert.Equal(new[] { 10, 10, 10, 1, 1 }, Ranks(new Character().Passives));
            Assert.Equal(new[] { 10, 10, 10, 1 }, Ranks(new Barbarian().GenericPassives));
            Assert.Equal(new[] { 10, 10, 1 }, Ranks(new Cleave().Passives));
            Assert.Equal(new[] { 5, 1 }, Ranks(new FactionCooldown().Passives));
        }

        [Fact]
        public void ScalingClassPassives_RiseToClassPassiveMaxRank()
        {
            var barbarian = new Barbarian();
            // IDs 8, 12 and 20 stay at rank 1; every other Barbarian class passive rises to 5.
            Assert.All(barbarian.AscendancyPassives, p => Assert.Equal(p.ID is 8 or 12 or 20 ? 1 : 5, p.MaxRank));
        }

        [Fact]
        public void SkillPassives_KeepTheirCeilingsUnlessOPMode()
        {
            // The third PinDown passive is held at 5 and rises to 10 only with OPMode on; the
            // others do not change.
            Assert.Equal(new[] { 10, 10, 5, 1, 1, 5, 1, 10 }, Ranks(new PinDown().Passives));
            try
            {
                Plugin.OPMode.Value = true;
                Assert.Equal(new[] { 10, 10, 10, 1, 1, 5, 1, 10 }, Ranks(new PinDown().Passives));
            }
            finally
            {
                Plugin.OPMode.Value = false;
            }
        }

        [Fact]
        public void PassivePoints_AscendancyLevelsAbove50AddPoints()
        {
            var character = new Character { CharacterLevel = 100, Ascendancy = new Barbarian { Level = 50 } };
            int[] before = Points(character);
            character.Ascendancy.Level = 57;
            // The differences follow the order in Points (character, default, offensive,
            // defensive): 7 levels above 50 give 4, 1, 1 and 1.
            Assert.Equal(new[] { 4, 1, 1, 1 }, Points(character).Zip(before, (a, b) => a - b));

            // the highest of the held ascendancies counts; 9 levels give the block's first four points
            character.Ascendancy.Level = 50;
            // The Marksman at 59 outranks the Barbarian at 50, so the Marksman's level sets the
            // points.
            character.Ascendancies[AscendancyClass.Tactician] = new Marksman { Level = 59 };
            Assert.Equal(new[] { 4, 2, 2, 1 }, Points(character).Zip(before, (a, b) => a - b));
        }

        private static int[] Points(Character c) =>
            new[] { c.CharacterPassivePoints, c.DefaultPassivePoints, c.OffensivePassivePoints, c.DefensivePassivePoints };

        [Fact]
        public void PassivePoints_AscendancyClassAndGenericPoints()
        {
            var barbarian = new Barbarian { Level = 70 };
            int withExtra = barbarian.MaxPassivePoints;
            try
            {
                Plugin.AscLevelsPerClassPoint.Value = 1000;
                // At the default of 10 levels per class point, level 70 has 2 points that a step
                // of 1000 takes away.
                Assert.Equal(2, withExtra - barbarian.MaxPassivePoints);
            }
            finally
            {
                Plugin.AscLevelsPerClassPoint.Value = 10;
            }
            Assert.Equal(60, barbarian.MaxGenericPassivePoints);
            // Generic points are pinned at level 70 and at level 12.
            Assert.Equal(9, new Barbarian { Level = 12 }.MaxGenericPassivePoints);
        }
    }
}
