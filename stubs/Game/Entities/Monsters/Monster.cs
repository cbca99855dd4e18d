/*
 * Stand-in for the game's monster: on death it grants its XP to the character and the character's
 * skills, less a penalty for a level gap of more than 5.
 */
using System;
using LootClicker.Entities.Characters;

namespace LootClicker.Entities.Monsters
{
    public class Monster
    {
        public int MonsterLevel { get; set; }
        public long Experience { get; set; }

        public void GrantExperience(Character character)
        {
            int gap = Math.Abs(character.Level - MonsterLevel);
            // 10% less for each level of gap past 5, never below 10%
            double share = Math.Max(0.1, 1 - 0.1 * Math.Max(0, gap - 5));
            long exp = (long)(Experience * share);
            character.AddExperience(exp, false);
            character.AddSkillExperience(exp);
        }
    }
}
