/*
 * Stand-in for the game's class passive: a passive of one Ascendancy whose tooltip shows its name,
 * its description and its rank.
 */
using LootClicker.Entities.Skills;
using LootClicker.Services;

namespace LootClicker.Entities.Characters
{
    public class AscendancyPassive : Passive
    {
        public Ascendancy Ascendancy { get; }

        public AscendancyPassive(Ascendancy ascendancy, int id, string name) : base(id, name, 1) => Ascendancy = ascendancy;

        public string Tooltip => Name + "\n" + TextHelper.GetHtmlText(Description, "#518AD6", false, -1) + "\nRank " + CurrentRank + "/" + MaxRank;
    }
}
