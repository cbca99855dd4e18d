/*
 * Stand-in for the game's Barbarian (Spell Reaver): its worded class passives, the stats its
 * ranked passives raise, and the combat hooks through which each held passive takes effect.
 */
using LootClicker.Data.Stats;
using LootClicker.Services;

namespace LootClicker.Entities.Characters
{
    public class Barbarian : Ascendancy
    {
        private const string ValueColor = "#FFD35C";

        public readonly Stat Rage = new Stat(), Frenzy = new Stat(), Bleed = new Stat(), Regeneration = new Stat(), Fortitude = new Stat();
        public int AttackSpeed, Armour, Strength, Vitality, MaxLife, EmpowerDuration;
        public double CastSpeed, LifeRestored;

        public Barbarian() : base(AscendancyClass.Spell_Reaver) { }

        protected override void SetupAscendancyPassives()
        {
            base.SetupAscendancyPassives();
            AscendancyPassives[0].Description = "Attacks deal " + TextHelper.GetTooltipPercent(1.0, false, ValueColor, false) + " more damage";
            AscendancyPassives[1].Description = "Attacks raise rage to " + TextHelper.GetHtmlText("100", ValueColor, true, -1);
            AscendancyPassives[2].Description = "Hits inflict a bleed of " + TextHelper.GetTooltipPercent(0.01, false, ValueColor, true) +
                " per second for " + TextHelper.GetTooltipDuration(300, ValueColor) + ", up to " + TextHelper.GetHtmlText("30", ValueColor, true, -1) + " stacks";
            AscendancyPassives[3].Description = "Kills restore " + TextHelper.GetTooltipPercent(0.10, false, ValueColor, false) + " of maximum life";
            AscendancyPassives[4].Description = TextHelper.GetTooltipPercent(0.10, true, ValueColor, false) + " attack speed";
            AscendancyPassives[5].Description = "Attacks have a " + TextHelper.GetTooltipPercent(0.02, false, ValueColor, false) + " chance to deal double damage";
            AscendancyPassives[6].Description = "Attacks grant " + TextHelper.GetHtmlText("3", ValueColor, true, -1) + " frenzy, up to 5";
            AscendancyPassives[7].Description = "Rage no longer decays";
            AscendancyPassives[8].Description = "Attacks against bleeding enemies deal " + TextHelper.GetTooltipPercent(1.2, false, ValueColor, false) + " more damage";
            AscendancyPassives[9].Description = "Completing a skill empowers you for " + TextHelper.GetTooltipDuration(1000, ValueColor);
            AscendancyPassives[10].Description = "Below half life, regenerate " + TextHelper.GetHtmlText("1000", ValueColor, true, -1) + " life per second";
            AscendancyPassives[11].Description = "Skills can't be interrupted";
            AscendancyPassives[12].Description = TextHelper.GetHtmlText("+250", ValueColor, true, -1) + " armour";
            AscendancyPassives[13].Description = "For " + TextHelper.GetTooltipDuration(400, ValueColor) + " after casting a skill, gain " +
                TextHelper.GetTooltipPercent(0.20, true, ValueColor, false) + " cast speed";
            AscendancyPassives[14].Description = TextHelper.GetHtmlText("+50", ValueColor, true, -1) + " strength and " +
                TextHelper.GetHtmlText("+30", ValueColor, true, -1) + " vitality";
            AscendancyPassives[15].Description = TextHelper.GetHtmlText("+200", ValueColor, true, -1) + " maximum life";
            AscendancyPassives[16].Description = "At full life, gain " + TextHelper.GetHtmlText("200", ValueColor, true, -1) + " fortitude";
            AscendancyPassives[17].Description = "Hits reduce skill cooldowns by " + TextHelper.GetTooltipDuration(50, ValueColor);
            AscendancyPassives[18].Description = "Critical hits reduce skill cooldowns by a further " + TextHelper.GetTooltipDuration(50, ValueColor);
            AscendancyPassives[19].Description = "Frenzy is kept between fights";
        }

        public override void UpdateAscendancyPassive(int id, int rank)
        {
            switch (id)
            {
                case 5: AttackSpeed = 10 * rank; break;
                case 13: Armour = 250 * rank; break;
                case 15: Strength = 50 * rank; Vitality = 30 * rank; break;
                case 16: MaxLife = 200 * rank; break;
            }
        }

        public void OnTargetAttacked(Hit hit)
        {
            if (HasPassive(1)) hit.AddMoreDamageOverride(100);
            if (HasPassive(2)) Rage.Value = 100;
            if (HasPassive(6) && hit.CheckProc(200)) hit.AddMoreDamage(100);
            if (HasPassive(7)) Frenzy.AddStackValue(3, 5);
            if (HasPassive(9) && Bleed.Value > 0) hit.AddMoreDamageOverride(120);
        }

        public void OnTargetHit(Hit hit, bool critical)
        {
            if (HasPassive(3)) Bleed.AddStackValue(1, 30);
            if (HasPassive(18)) hit.ReduceCooldown(50);
            if (HasPassive(19) && critical) hit.ReduceCooldown(50);
        }

        public void OnSkillCompleted()
        {
            if (HasPassive(10)) EmpowerDuration = 1000;
        }

        public void OnSkillCast()
        {
            if (HasPassive(14)) CastSpeed = 0.20;
        }

        public void OnMonsterSlain()
        {
            if (HasPassive(4)) LifeRestored += 0.10;
        }

        public void OnHealthChanged(double lifeFraction)
        {
            if (HasPassive(11) && lifeFraction < 0.5) Regeneration.Value = 1000;
            if (HasPassive(17) && lifeFraction >= 1) Fortitude.Value = 200;
        }
    }
}
