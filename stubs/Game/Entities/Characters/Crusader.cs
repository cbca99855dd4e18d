/*
 * Stand-in for the game's Crusader (Wanderer): each held blessing passive adds to the blessing's
 * strength.
 */
namespace LootClicker.Entities.Characters
{
    public class Crusader : Ascendancy
    {
        public int BlessingStrength;

        public Crusader() : base(AscendancyClass.Wanderer) { }

        public void UpdateBlessingStrength()
        {
            int strength = 0;
            if (HasPassive(9)) strength += 300;
            if (HasPassive(10)) strength += 50;
            if (HasPassive(12)) strength += 50;
            if (HasPassive(13)) strength += 50;
            if (HasPassive(16)) strength += 50;
            BlessingStrength = strength;
        }
    }
}
