/*
 * Stand-in for the game's Marksman (Tactician): focus stacks raise its stats for each held passive.
 */
using LootClicker.Data.Stats;

namespace LootClicker.Entities.Characters
{
    public class Marksman : Ascendancy
    {
        public readonly Stat FocusDamage = new Stat(), FocusCritChance = new Stat(), FocusAttackSpeed = new Stat(),
            FocusArmour = new Stat(), FocusEvasion = new Stat();

        public Marksman() : base(AscendancyClass.Tactician) { }

        public void ApplyFocusStacks(int stacks)
        {
            if (HasPassive(2)) FocusDamage.Value = 5 * stacks;
            if (HasPassive(10)) FocusCritChance.Value = 5 * stacks;
            if (HasPassive(12)) FocusAttackSpeed.Value = 15 * stacks;
            if (HasPassive(20))
            {
                FocusArmour.Value = 2 * stacks;
                FocusEvasion.Value = 2 * stacks;
            }
        }
    }
}
