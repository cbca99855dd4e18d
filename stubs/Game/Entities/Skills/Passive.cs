/*
 * Stand-in for the game's passive: an id (1-based within its owner), a name, its rank and ceiling,
 * and the description its owner words.
 */
namespace LootClicker.Entities.Skills
{
    public class Passive
    {
        public int ID { get; }
        public string Name { get; }
        public int MaxRank { get; set; }
        public int CurrentRank { get; set; }
        public string Description { get; set; }

        public Passive(int id, string name, int maxRank)
        {
            ID = id;
            Name = name;
            MaxRank = maxRank;
        }
    }
}
