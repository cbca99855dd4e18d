/*
 * Stand-in for the Expanded Roster DLC's Hexblade (Stormcaller): its worded class passives and the
 * two hooks through which its held passives strengthen its hexes.
 */
using LootClicker.Entities.Characters;
using LootClicker.Entities.Monsters;
using LootClicker.Services;

namespace ExpandedRoster.Necromancer.Ascendancies
{
    public class Hexblade : Ascendancy
    {
        private const string ValueColor = "#B57EDC";

        /// <summary>Hex damage in tenths of a percent (1000 = 100%).</summary>
        public int HexPower, HexDuration, HexSpreadTargets;
        public float HexScale, ManaRestored, HexLeech, Barrier;

        public Hexblade() : base(AscendancyClass.Stormcaller) { }

        protected override void SetupAscendancyPassives()
        {
            base.SetupAscendancyPassives();
            AscendancyPassives[0].Description = "Hexes deal " + TextHelper.GetTooltipPercent(0.2, true, ValueColor, false) + " damage";
            AscendancyPassives[1].Description = "Hex effects are " + TextHelper.GetTooltipPercent(0.3, true, ValueColor, false) + " stronger";
            AscendancyPassives[2].Description = "Hexes can't be cleansed";
            AscendancyPassives[3].Description = "Hexed enemies can't flee";
            AscendancyPassives[4].Description = "Hexes last " + TextHelper.GetTooltipDuration(500, ValueColor) + " longer";
            AscendancyPassives[5].Description = "Kills spread your hexes to " + TextHelper.GetHtmlText("2", ValueColor, true, -1) + " nearby enemies";
            AscendancyPassives[6].Description = "Completing a skill leeches " + TextHelper.GetTooltipPercent(0.001, false, ValueColor, false) + " of hex damage";
            AscendancyPassives[7].Description = "Your hexes ignore resistances";
            AscendancyPassives[8].Description = "Hexes can stack twice";
            AscendancyPassives[9].Description = "Cursed blades never dull";
            AscendancyPassives[10].Description = "Completing a skill restores " + TextHelper.GetHtmlText("10", ValueColor, true, -1) + " mana";
            AscendancyPassives[11].Description = "Hexed enemies take damage over time";
            AscendancyPassives[12].Description = "Hexed enemies deal " + TextHelper.GetTooltipPercent(0.08, false, ValueColor, false) +
                " less damage, up to " + TextHelper.GetTooltipPercent(0.4, false, ValueColor, false);
            AscendancyPassives[13].Description = "Hexes slow enemies by " + TextHelper.GetHtmlText("30", ValueColor, true, -1);
            AscendancyPassives[14].Description = "Hexes spread on death";
            AscendancyPassives[15].Description = "Blade strikes apply a hex";
            AscendancyPassives[16].Description = "Hex duration refreshes on hit";
            AscendancyPassives[17].Description = "Completing a skill grants " + TextHelper.GetHtmlText("50", ValueColor, true, -1) + " barrier";
            AscendancyPassives[18].Description = "Hexes can't miss";
            AscendancyPassives[19].Description = "Hexes deal " + TextHelper.GetTooltipDuration(500, ValueColor) + " of damage at once every " +
                TextHelper.GetTooltipDuration(300, ValueColor);
        }

        public void OnSkillCompleted()
        {
            int power = 1000;
            if (HasPassive(1)) power = 1200;
            float scale = 1f;
            if (HasPassive(2)) scale = 1.3f;
            int duration = 500;
            if (HasPassive(5)) duration += 500;
            HexPower = power;
            HexScale = scale;
            HexDuration = duration;
            if (HasPassive(11)) ManaRestored += 10f;
            if (HasPassive(7)) HexLeech += 0.1f;
            if (HasPassive(18)) Barrier += 50f;
        }

        public void OnMonsterSlain()
        {
            int power = 1000;
            if (HasPassive(1)) power = 1200;
            float scale = 1f;
            if (HasPassive(2)) scale = 1.3f;
            HexPower = power;
            HexScale = scale;
            if (HasPassive(6)) SpreadHexes(2, null);
        }

        /// <summary>Spreads the hexes to the given number of targets, none of them the one named.</summary>
        private void SpreadHexes(int targets, Monster except) => HexSpreadTargets = targets;
    }
}
