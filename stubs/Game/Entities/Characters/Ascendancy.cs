/*
 * Stand-in for the game's Ascendancy: its class, level, generic passives and the 20 on/off class
 * passives that SetupAscendancyPassives fills. A class that words its passives overrides that
 * method; the game calls UpdateAscendancyPassive when a class passive's rank changes.
 */
using LootClicker.Entities.Skills;

namespace LootClicker.Entities.Characters
{
    public abstract class Ascendancy
    {
        public AscendancyClass Class { get; }
        public int Level { get; set; }
        public Passive[] GenericPassives { get; }
        public AscendancyPassive[] AscendancyPassives { get; private set; }

        public int MaxPassivePoints => Level / 2;
        public int MaxGenericPassivePoints => Level - Level / 5;

        protected Ascendancy(AscendancyClass ascendancyClass)
        {
            Class = ascendancyClass;
            GenericPassives = new[]
            {
                new Passive(1, "Vigour", 5), new Passive(2, "Ferocity", 5), new Passive(3, "Resolve", 3),
                new Passive(4, "Kinship", 1),
            };
            SetupAscendancyPassives();
        }

        protected virtual void SetupAscendancyPassives()
        {
            AscendancyPassives = new AscendancyPassive[20];
            for (int i = 0; i < AscendancyPassives.Length; i++)
                AscendancyPassives[i] = new AscendancyPassive(this, i + 1, Class + " passive " + (i + 1)) { Description = "Class passive " + (i + 1) };
        }

        public virtual void UpdateAscendancyPassive(int id, int rank) { }

        /// <summary>Whether class passive <paramref name="id"/> (1-based) is held.</summary>
        public bool HasPassive(int id) => AscendancyPassives[id - 1].CurrentRank > 0;
    }
}
