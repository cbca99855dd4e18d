/*
 * Stand-in for the game's skill mastery: mastery levels rise to the cap of 30 on an XP table that
 * ends at level 29 (about 949M); at the cap the XP bar stays full.
 */
using System;
using System.Linq;

namespace LootClicker.Entities.Skills
{
    public class MasterySkill
    {
        /// <summary>XP needed to leave mastery levels 0 to 29.</summary>
        private static readonly int[] ExperienceTable =
            Enumerable.Range(0, 30).Select(level => (int)Math.Round(1_054_500d * (level + 1) * (level + 1))).ToArray();

        public int BaseMasteryLevel { get; set; }
        public int MaxExperience { get; set; }
        public long CurrentExperience { get; set; }

        public MasterySkill() => SetupExperience();

        public void SetupExperience()
        {
            MaxExperience = ExperienceTable[Math.Min(BaseMasteryLevel, ExperienceTable.Length - 1)];
            if (BaseMasteryLevel >= 30) CurrentExperience = MaxExperience;
        }

        public void AddMasteryExperience(long exp)
        {
            if (BaseMasteryLevel >= 30) return;
            CurrentExperience += exp;
            while (BaseMasteryLevel < 30 && CurrentExperience >= MaxExperience)
            {
                CurrentExperience -= MaxExperience;
                BaseMasteryLevel++;
                SetupExperience();
            }
        }
    }
}
