/*
 * Stand-in for the game's character: CharacterLevel rises to 100, then the active Ascendancy's
 * Level rises to the cap of 50 (or the lower cap the job tasks allow). Also holds the character's
 * class passives, its skills and its passive point counts.
 */
using System;
using System.Collections.Generic;
using LootClicker.Entities.Skills;

namespace LootClicker.Entities.Characters
{
    public class Character
    {
        public int CharacterLevel { get; set; } = 1;
        public long Experience { get; set; }
        /// <summary>XP needed for the next level; int.MaxValue at the level cap.</summary>
        public int MaxExperience { get; set; }
        public Ascendancy Ascendancy { get; set; }
        public Dictionary<AscendancyClass, Ascendancy> Ascendancies { get; } = new Dictionary<AscendancyClass, Ascendancy>();
        public Passive[] Passives { get; private set; }
        public List<Skill> Skills { get; } = new List<Skill>();

        public int Level => CharacterLevel + (Ascendancy?.Level ?? 0);

        public int CharacterPassivePoints => CharacterLevel - 1;
        public int DefaultPassivePoints => CharacterLevel / 10;
        public int OffensivePassivePoints => CharacterLevel / 4;
        public int DefensivePassivePoints => CharacterLevel / 4;

        public Character()
        {
            SetupPassives();
            SetupExperience();
        }

        public void SetupPassives()
        {
            Passives = new[]
            {
                new Passive(1, "Might", 5), new Passive(2, "Toughness", 5), new Passive(3, "Precision", 3),
                new Passive(4, "Shared Protection", 1), new Passive(5, "Second Wind", 1),
            };
        }

        /// <summary>The game shows no level-up for XP restored from a save; this stand-in shows none at all.</summary>
        public void AddExperience(long exp, bool fromSave)
        {
            Experience += exp;
            while (MaxExperience != int.MaxValue && Experience >= MaxExperience)
            {
                if (CharacterLevel < 100) CharacterLevel++;
                else if (Ascendancy != null && Ascendancy.Level < 50) Ascendancy.Level++;
                else break;
                Experience -= MaxExperience;
                SetupExperience();
            }
        }

        public void AddSkillExperience(long exp)
        {
            foreach (var skill in Skills) skill.AddMasteryExperience(exp);
        }

        /// <summary>About 38M XP at level 150.</summary>
        public void SetupExperience()
        {
            int cap = Math.Min(Tasks.GetAscendancyLevelCap(), 50);
            if (CharacterLevel >= 100 && (Ascendancy == null || Ascendancy.Level >= cap))
                MaxExperience = int.MaxValue;
            else
                MaxExperience = (int)Math.Round(38_000_000 * Math.Pow(Level / 150d, 4.74));
        }
    }
}
