/*
 * Stand-in for the game's list of Ascendancy classes, the game's twelve and the twelve that the
 * Expanded Roster DLC adds.
 */
namespace LootClicker.Entities.Characters
{
    public enum AscendancyClass
    {
        Spell_Reaver, Warlock, Cultist, Onyx_Slayer, Swashbuckler, Tactician, Dreadful_Spellcaster, Magma_Keeper,
        Brigand, Chrono_Ranger, Wanderer, Dual_Cannoneer,
        Sniper, Arch_Mage, Stormcaller, Acrobat, Reaver, Paragon, Monk, Apothecary, Cleric, Druid, Ranger, Shaman,
    }
}
