/*
 * Stand-ins for the game's other nine Ascendancy classes: each only its class, with the plain
 * on/off passives of the base.
 */
namespace LootClicker.Entities.Characters
{
    public class Templar : Ascendancy { public Templar() : base(AscendancyClass.Warlock) { } }
    public class Juggernaut : Ascendancy { public Juggernaut() : base(AscendancyClass.Cultist) { } }
    public class Warden : Ascendancy { public Warden() : base(AscendancyClass.Onyx_Slayer) { } }
    public class Assassin : Ascendancy { public Assassin() : base(AscendancyClass.Swashbuckler) { } }
    public class Renegade : Ascendancy { public Renegade() : base(AscendancyClass.Dreadful_Spellcaster) { } }
    public class Archmage : Ascendancy { public Archmage() : base(AscendancyClass.Magma_Keeper) { } }
    public class Vizier : Ascendancy { public Vizier() : base(AscendancyClass.Brigand) { } }
    public class Battlemage : Ascendancy { public Battlemage() : base(AscendancyClass.Chrono_Ranger) { } }
    public class Inquisitor : Ascendancy { public Inquisitor() : base(AscendancyClass.Dual_Cannoneer) { } }
}
