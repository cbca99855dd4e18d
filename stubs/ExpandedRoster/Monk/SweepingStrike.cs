/*
 * Stand-in for the Expanded Roster DLC's SweepingStrike skill and its passives.
 */
using LootClicker.Entities.Skills;

namespace ExpandedRoster.Monk.Skills
{
    public class SweepingStrike : Skill
    {
        public override void GeneratePassives()
        {
            Passives = new[]
            {
                new Passive(1, "Wide Sweep", 1), new Passive(2, "Swift Sweep", 3), new Passive(3, "Low Kick", 1),
                new Passive(4, "Spinning Heel", 1), new Passive(5, "Off Balance", 1), new Passive(6, "Momentum", 1),
                new Passive(7, "Whirlwind", 1), new Passive(8, "Crushing Sweep", 5),
            };
        }
    }
}
