/*
 * Stand-ins for three of the game's skills: PinDown, Cleave and the faction cooldown, each with
 * its own passives (a MaxRank of 1 marks an on/off passive).
 */
namespace LootClicker.Entities.Skills
{
    public class PinDown : Skill
    {
        public override void GeneratePassives()
        {
            Passives = new[]
            {
                new Passive(1, "Sharpened Bolts", 5), new Passive(2, "Heavy Draw", 3), new Passive(3, "Quick Reload", 3),
                new Passive(4, "Barbed Tips", 1), new Passive(5, "Pinning Shot", 1), new Passive(6, "Lingering Pin", 2),
                new Passive(7, "Piercing Bolts", 1), new Passive(8, "Hunter's Focus", 4),
            };
        }
    }

    public class Cleave : Skill
    {
        public override void GeneratePassives()
        {
            Passives = new[] { new Passive(1, "Wide Swing", 5), new Passive(2, "Brutal Edge", 3), new Passive(3, "Follow Through", 1) };
        }
    }

    public class FactionCooldown : Skill
    {
        public override void GeneratePassives()
        {
            Passives = new[] { new Passive(1, "Swift Recall", 5), new Passive(2, "Rally", 1) };
        }
    }
}
