/*
 * Checks levels and experience beyond the base game's caps: character level past 150, the
 * Ascendancy cap from the job tasks, the kill-XP penalty and multiplier, and mastery past 30,
 * including saved levels and the panel text. Test characters sit at character level 100, so their
 * level is 100 plus the Ascendancy level, as the local names at150 and at250 show. Tests that
 * change a shared setting restore it in a finally block.
 */
using LootClicker;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Monsters;
using LootClicker.Entities.Skills;
using LootClicker.Services;
using Xunit;

namespace CalveTo.Tests
{
    [Collection("plugin")]
    public class ExperienceTests
    {
        private static Character AtAscendancyLevel(int level)
        {
            var character = new Character { CharacterLevel = 100, Ascendancy = new Barbarian { Level = level } };
            character.SetupExperience();
            return character;
        }

        [Fact]
        public void Level_RisesPast150ToTheConfiguredCap()
        {
            var character = AtAscendancyLevel(50);
            character.AddExperience(1_000_000_000_000, false);
            // With the fixture's cap of 120, the level tops out at 100 + 120 = 220, and at that
            // level MaxExperience reports int.MaxValue.
            Assert.Equal(220, character.Level);
            Assert.Equal(int.MaxValue, character.MaxExperience);

            // 38M x (1 + 0.0176 x 10)
            Assert.InRange(AtAscendancyLevel(60).MaxExperience, 44_687_990, 44_688_010);
        }

        [Fact]
        public void Level_StopsAtALowerTaskCap()
        {
            // A task cap of 40, lower than the configured 120, must still hold, so the large grant
            // stops at Ascendancy level 40.
            Tasks.AscendancyLevelCap = 40;
            try
            {
                var character = AtAscendancyLevel(30);
                character.AddExperience(1_000_000_000_000, false);
                Assert.Equal(40, character.Ascendancy.Level);
            }
            finally
            {
                // Sets the shared field to 50 even if an assertion throws.
                Tasks.AscendancyLevelCap = 50;
            }
        }

        [Fact]
        public void KillXp_PenaltyUsesTheLevelCappedAt150()
        {
            var monster = new Monster { MonsterLevel = 150, Experience = 1_000_000 };
            Character at150 = AtAscendancyLevel(50), at250 = AtAscendancyLevel(150);
            monster.GrantExperience(at150);
            monster.GrantExperience(at250);
            // The monster is level 150, and both characters get the full 1,000,000, so the
            // level-250 character is counted as 150 and loses nothing to a level gap.
            Assert.Equal(1_000_000, at150.Experience);
            Assert.Equal(1_000_000, at250.Experience);
        }

        [Fact]
        public void KillXp_MultiplierScalesKillsButNotMissionRewards()
        {
            var character = AtAscendancyLevel(50);
            var skill = new Cleave();
            character.Skills.Add(skill);
            var monster = new Monster { MonsterLevel = 150, Experience = 1000 };
            try
            {
                Plugin.KillXpMultiplier.Value = 2;
                monster.GrantExperience(character);
                // With a multiplier of 2, the 1000-XP kill gives 2000 to the character and the
                // same to the skill it holds.
                Assert.Equal(2000, character.Experience);
                Assert.Equal(2000, skill.CurrentExperience);

                // Experience that is not from a kill stays unscaled: 2000 + 1000 = 3000.
                character.AddExperience(1000, false);
                Assert.Equal(3000, character.Experience);

                Plugin.KillXpMultiplier.Value = 0;
                monster.GrantExperience(character);
                // A multiplier of 0 still grants 1 point: 3000 + 1 = 3001.
                Assert.Equal(3001, character.Experience);
            }
            finally
            {
                Plugin.KillXpMultiplier.Value = 1;
            }
        }

        [Fact]
        public void Mastery_RisesPast30ToTheConfiguredCapWithAFullBar()
        {
            var skill = new Cleave();
            skill.AddMasteryExperience(1_000_000_000_000);
            // Experience stops at mastery 40, and the bar is left full instead of being reset.
            Assert.Equal(40, skill.BaseMasteryLevel);
            Assert.Equal(skill.MaxExperience, skill.CurrentExperience);
        }

        [Fact]
        public void Mastery_SavedLevelAbove30LoadsWithGrownXpAndTheNewCapShown()
        {
            var at29 = new Cleave();
            SaveFile.LoadMasterySkill(at29, 29);
            var skill = new Cleave();
            SaveFile.LoadMasterySkill(skill, 35);
            // A saved 35 must survive loading instead of being clamped to 30.
            Assert.Equal(35, skill.BaseMasteryLevel);
            // Each of the six levels above 29 adds 6.3% of the level-29 bar, so a bar of 1000
            // becomes (int)(1000 × 1.378) = 1378.
            Assert.Equal((int)(at29.MaxExperience * (1d + 0.063f * 6)), skill.MaxExperience);

            var cooldown = new FactionCooldown();
            SaveFile.LoadFactionCooldown(cooldown, 35);
            Assert.Equal(35, cooldown.BaseMasteryLevel);

            var panel = new MasteryPassivePanelController();
            panel.UpdateSkillInfoPanel(skill);
            // The panel must show 40 as the cap.
            Assert.Equal("Mastery 35 / 40", panel.SkillInfoText);
        }
    }
}
