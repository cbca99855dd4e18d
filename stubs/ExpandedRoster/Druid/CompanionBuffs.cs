/*
 * Stand-ins for the Expanded Roster DLC's companion buffs: a Beastwarden's companion strikes
 * harder for the class passives that its owner's ascendancy holds.
 */
using LootClicker.Data.Stats;
using LootClicker.Entities.Characters;

namespace ExpandedRoster.Druid.Buffs
{
    public class CompanionBuff
    {
        public void ApplyBeastwardenStrikeBonuses(Hit hit, Character owner, Ascendancy ascendancy)
        {
            if (ascendancy.HasPassive(3)) hit.AddMoreDamage(150);
            if (ascendancy.HasPassive(10)) hit.AddMoreDamage(300);
            if (ascendancy.HasPassive(16)) hit.AddMoreDamage(500);
        }
    }

    public class BearCompanionBuff : CompanionBuff
    {
        public void OnCompanionTrigger(Character owner, Hit hit)
        {
            int maul = 0;
            Ascendancy ascendancy = owner.Ascendancy;
            if (ascendancy != null && ascendancy.HasPassive(7)) maul = 30;
            hit.AddMoreDamage(maul);
        }
    }
}
