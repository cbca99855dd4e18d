/*
 * Stand-in for the game's save loading: only the restoring of saved mastery levels, which the game
 * clamps to its mastery cap of 30.
 */
using System;
using LootClicker.Entities.Skills;

namespace LootClicker.Services
{
    public static class SaveFile
    {
        public static void LoadMasterySkill(MasterySkill skill, int savedLevel)
        {
            skill.BaseMasteryLevel = Math.Min(savedLevel, 30);
            skill.SetupExperience();
        }

        public static void LoadFactionCooldown(FactionCooldown cooldown, int savedLevel)
        {
            cooldown.BaseMasteryLevel = Math.Min(savedLevel, 30);
            cooldown.SetupExperience();
        }
    }
}
