/*
 * Stand-ins for the game's combat stat receivers: a Stat with its value and stacks, and a Hit that
 * gathers more-damage, proc and cooldown effects.
 */
using System;

namespace LootClicker.Data.Stats
{
    public class Stat
    {
        public int Value { get; set; }

        public void AddStackValue(int value, int maxStacks) => Value = Math.Min(Value + value, maxStacks);
    }

    public class Hit
    {
        private static readonly Random Random = new Random();

        /// <summary>More damage in percent.</summary>
        public int MoreDamage { get; private set; }
        /// <summary>Cooldown taken off, in hundredths of a second.</summary>
        public int CooldownReduction { get; private set; }

        public void AddMoreDamageOverride(int percent) => MoreDamage += percent;
        public void AddMoreDamage(int percent) => MoreDamage += percent;
        /// <summary>Chance in hundredths of a percent.</summary>
        public bool CheckProc(int chance) => Random.Next(10000) < chance;
        public void ReduceCooldown(int hundredths) => CooldownReduction += hundredths;
    }
}
