/*
 * Records the numbers inside class passive descriptions so they can be rescaled later. While a
 * description is built, the Percent, Duration and Html wrappers format text exactly as TextHelper
 * does and queue one DescSlot per value, in call order. SetDescription then stores that queue
 * against the passive and empties it. Scaled looks up the ascendancy's table of slot indices,
 * finds each chosen slot's text in the stored description and swaps it for the slot rendered with
 * the multiplier. The queue is one shared static list, so each description must be built and set
 * before the next one starts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using HarmonyLib;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Skills;
using LootClicker.Services;

namespace CalveTo
{
    // Passive descriptions render fixed values, but scaling passives composite several values into one description.
    // For known passives, the description stores the render data of each scaleable slot; the slots
    // are swapped for the value * multiplier. Unknown passives stay unscaled.
    internal class DescSlot
    {
        public char Kind;       //'D' duration, 'P' percent, 'H' html value
        public double Value;
        public bool AddSign, Stackable, Bold;
        public string Color, Raw, Text;
        public int Size;

        /// <summary>
        /// Recomputes the slot's text from Value * mult with the same TextHelper call that made the
        /// original, so the replacement keeps the recorded styling.
        /// </summary>
        public string Render(double mult)
        {
            var v = Value * mult;
            switch (Kind)
            {
                // Durations round to a whole number: 10 * 1.25 = 12.5 becomes 12 under
                // Math.Round's default round-half-to-even. D and P slots return here, before Raw
                // is read, because only H slots set Raw.
                case 'D': return TextHelper.GetTooltipDuration((int)Math.Round(v), Color);
                case 'P': return TextHelper.GetTooltipPercent(v, AddSign, Color, Stackable);
            }
            // Html values keep two decimals only when the original text had a decimal point. Raw
            // "1.5" at mult 3 gives "4.5", and Raw "20" at mult 1.3 gives "26".
            var s = (Raw.Contains(".") ? Math.Round(v, 2) : Math.Round(v)).ToString(CultureInfo.InvariantCulture);
            // A leading plus from the original is restored for non-negative results; negative ones
            // already carry their minus from ToString.
            if (Raw.StartsWith("+") && v >= 0) s = "+" + s;
            return TextHelper.GetHtmlText(s, Color, Bold, Size);
        }
    }

    internal static class DescSlots
    {
        // slots accumulate while a description is built and get flushed into it by SetDescription
        static readonly List<DescSlot> Pending = new List<DescSlot>();

        // slot lists per passive, recorded when the description is set.
        // ConditionalWeakTable keeps it off the save classes.
        static readonly ConditionalWeakTable<Passive, List<DescSlot>> Recorded = new ConditionalWeakTable<Passive, List<DescSlot>>();

        // ascendancy type -> passive id -> slot indices of its scaleable numbers. Only passives
        // that composite several values into one description are listed.
        static readonly Dictionary<Type, Dictionary<int, int[]>> Scaling = new Dictionary<Type, Dictionary<int, int[]>>
        {
{ typeof(Barbarian),
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{0} },{ 3,new[]{2} },{ 4,new[]{0} },{ 5,new[]{0} },{ 6,new[]{0} },{ 7,new[]{0} },
    { 9,new[]{0} },{ 10,new[]{0} },{ 11,new[]{0} },
    { 13,new[]{0} },{ 14,new[]{1} },{ 15,new[]{0,1} },{ 16,new[]{0} },{ 17,new[]{0} },{ 18,new[]{0} },{ 19,new[]{0} } } },
{ typeof(Templar),
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{0} },{ 3,new[]{0} },{ 4,new[]{0} },{ 5,new[]{0} },{ 6,new[]{0} },
    { 7,new[]{0,1} },{ 8,new[]{0} },{ 9,new[]{0} },{ 10,new[]{0} },{ 11,new[]{1} },{ 14,new[]{0} },
    { 16,new[]{1} },{ 18,new[]{0} },{ 19,new[]{0} } } },
{ typeof(Juggernaut),
    new Dictionary<int, int[]>{ { 1,new[]{1} },{ 2,new[]{0} },{ 3,new[]{0} },{ 4,new[]{0} },{ 5,new[]{0,1} },{ 6,new[]{0} },{ 7,new[]{2} },
    { 8,new[]{1} },{ 9,new[]{0,1} },{ 10,new[]{0} },{ 11,new[]{0} },{ 12,new[]{0} },{ 13,new[]{0} },
    { 14,new[]{0} },{ 15,new[]{0} },{ 16,new[]{0} },{ 17,new[]{0} },{ 18,new[]{2} } } },
{ typeof(Warden),
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 3,new[]{0} },{ 4,new[]{1} },{ 5,new[]{0,1} },{ 6,new[]{0} },{ 7,new[]{0} },{ 8,new[]{0} },
    { 9,new[]{2} },{ 10,new[]{0} },{ 11,new[]{0} },{ 12,new[]{0} },{ 13,new[]{0} },{ 15,new[]{0} },{ 16,new[]{0} },{ 18,new[]{0} },{ 20,new[]{0} } } },
{ typeof(Assassin),
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{0} },{ 3,new[]{2} },{ 4,new[]{0} },{ 5,new[]{0} },{ 6,new[]{0} },{ 7,new[]{0} },{ 8,new[]{0} },{ 9,new[]{0} },
    { 11,new[]{0} },{ 12,new[]{0} },{ 13,new[]{0} },{ 14,new[]{0} },{ 15,new[]{0} },{ 16,new[]{0,1} },{ 17,new[]{0} },{ 18,new[]{0,1} },{ 19,new[]{0} } } },
{ typeof(Marksman),
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{0} },{ 3,new[]{0} },{ 4,new[]{0} },{ 5,new[]{0} },{ 6,new[]{0} },{ 8,new[]{0} },
    { 10,new[]{0} },{ 12,new[]{0} },{ 14,new[]{0} },{ 16,new[]{0} },{ 17,new[]{0} },{ 20,new[]{0,1} } } },
{ typeof(Renegade),
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{2} },{ 4,new[]{0} },{ 5,new[]{0,1} },{ 6,new[]{0} },{ 8,new[]{0} },{ 9,new[]{0} },
    { 10,new[]{0} },{ 11,new[]{0} },{ 12,new[]{0} },{ 13,new[]{0} },{ 14,new[]{0} },{ 15,new[]{0} },{ 17,new[]{1} },{ 19,new[]{0} } } },
{ typeof(Archmage),
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 3,new[]{0} },{ 5,new[]{0} },{ 7,new[]{0} },{ 9,new[]{0} },{ 11,new[]{0} },{ 12,new[]{0} },
    { 13,new[]{0} },{ 14,new[]{0} },{ 15,new[]{0} },{ 16,new[]{0} },{ 20,new[]{0} } } },
{ typeof(Vizier),
    new Dictionary<int, int[]>{ { 3,new[]{0} },{ 5,new[]{0} },{ 6,new[]{0} },{ 7,new[]{0} },{ 9,new[]{2} },{ 10,new[]{0} },{ 12,new[]{0} },
    { 13,new[]{0} },{ 14,new[]{0} },{ 15,new[]{0} },{ 16,new[]{0} },{ 17,new[]{0} },{ 18,new[]{0} },{ 20,new[]{0} } } },
{ typeof(Battlemage),
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{0} },{ 4,new[]{0} },{ 5,new[]{0} },{ 7,new[]{0} },{ 9,new[]{0} },{ 10,new[]{0} },
    { 12,new[]{0} },{ 13,new[]{0} },{ 14,new[]{0} },{ 16,new[]{0} },{ 17,new[]{0} },{ 18,new[]{0} },{ 19,new[]{0} } } },
{ typeof(Crusader),
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 3,new[]{0} },{ 7,new[]{0,1} },{ 8,new[]{0} },{ 9,new[]{0} },{ 10,new[]{0,4} },{ 11,new[]{0} },{ 12,new[]{0,3} },
    { 13,new[]{0,3} },{ 14,new[]{0} },{ 15,new[]{0} },{ 16,new[]{0,3} },{ 19,new[]{0} },{ 20,new[]{0} } } },
{ typeof(Inquisitor),
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{2} },{ 3,new[]{0} },{ 4,new[]{0} },{ 5,new[]{0} },{ 6,new[]{0} },{ 7,new[]{0} },
    { 8,new[]{0} },{ 9,new[]{0} },{ 10,new[]{0,1} },{ 11,new[]{0} },{ 12,new[]{0} },{ 13,new[]{0} },
    { 14,new[]{0,2} },{ 15,new[]{0} },{ 16,new[]{0} },{ 18,new[]{0,1} },{ 19,new[]{0} } } },
        };

        // same scaling for the ExpandedRoster ascendancies, keyed by class name so it doesn't load its types
        static readonly Dictionary<string, Dictionary<int, int[]>> ErScaling = new Dictionary<string, Dictionary<int, int[]>>
        {
{ "ExpandedRoster.Necromancer.Ascendancies.Lich",
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{0} },{ 3,new[]{0} },{ 4,new[]{0} },{ 6,new[]{0} },{ 8,new[]{0} },{ 10,new[]{0} },{ 12,new[]{0} },
    { 13,new[]{0} },{ 14,new[]{0} },{ 15,new[]{0} },{ 17,new[]{0,1} },{ 18,new[]{0,1} },{ 19,new[]{0} } } },
{ "ExpandedRoster.Necromancer.Ascendancies.BloodLord",
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 3,new[]{0} },{ 5,new[]{0,2} },{ 6,new[]{0} },{ 7,new[]{0} },{ 8,new[]{0,2} },{ 11,new[]{0} },
    { 12,new[]{1} },{ 13,new[]{1} },{ 16,new[]{0} },{ 17,new[]{1,2} },{ 18,new[]{1} } } },
{ "ExpandedRoster.Necromancer.Ascendancies.Hexblade",
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{0} },{ 5,new[]{0} },{ 6,new[]{0} },{ 7,new[]{0} },{ 11,new[]{0} },
    { 13,new[]{0,1} },{ 14,new[]{0} },{ 18,new[]{0} },{ 20,new[]{0,1} } } },
{ "ExpandedRoster.Monk.Ascendancies.Windwalker",
    new Dictionary<int, int[]>{ { 1,new[]{0,1} },{ 2,new[]{0} },{ 3,new[]{0,2} },{ 4,new[]{0} },{ 7,new[]{0} },{ 8,new[]{0} },{ 9,new[]{0} },{ 10,new[]{0} },{ 11,new[]{0} },
    { 14,new[]{1} },{ 15,new[]{0,1} },{ 17,new[]{0} },{ 18,new[]{0} },{ 20,new[]{0} } } },
{ "ExpandedRoster.Monk.Ascendancies.Ironhand",
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 3,new[]{0} },{ 4,new[]{0} },{ 5,new[]{2,3} },{ 6,new[]{0} },{ 8,new[]{0} },{ 9,new[]{0,2} },{ 10,new[]{0,1} },{ 11,new[]{0} },
    { 12,new[]{0} },{ 14,new[]{0} },{ 16,new[]{0} },{ 17,new[]{2,4} },{ 18,new[]{1} },{ 19,new[]{0} },{ 20,new[]{0} } } },
{ "ExpandedRoster.Monk.Ascendancies.Spiritfist",
    new Dictionary<int, int[]>{ { 1,new[]{4} },{ 2,new[]{0,1} },{ 3,new[]{0} },{ 4,new[]{0} },{ 5,new[]{1} },{ 6,new[]{0} },{ 7,new[]{0} },{ 8,new[]{0,1} },{ 10,new[]{0} },{ 11,new[]{0} },
    { 12,new[]{0,1} },{ 13,new[]{0} },{ 15,new[]{2} },{ 17,new[]{0} },{ 18,new[]{1} },{ 19,new[]{0} },{ 20,new[]{0} } } },
{ "ExpandedRoster.Druid.Ascendancies.Archdruid",
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{0} },{ 3,new[]{0} },{ 4,new[]{0} },{ 6,new[]{0} },{ 7,new[]{0} },{ 8,new[]{0} },{ 10,new[]{0} },{ 11,new[]{0} },
    { 14,new[]{0} },{ 17,new[]{0} },{ 19,new[]{0,1} } } },
{ "ExpandedRoster.Druid.Ascendancies.Stormbringer",
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{0} },{ 4,new[]{0} },{ 6,new[]{0} },{ 7,new[]{0} },{ 9,new[]{0} },{ 10,new[]{0} },{ 11,new[]{0} },{ 13,new[]{0} },
    { 15,new[]{0} },{ 16,new[]{0} },{ 17,new[]{0} },{ 18,new[]{0} },{ 20,new[]{0} } } },
{ "ExpandedRoster.Druid.Ascendancies.Beastwarden",
    new Dictionary<int, int[]>{ { 1,new[]{0} },{ 2,new[]{0} },{ 3,new[]{0} },{ 5,new[]{0} },{ 6,new[]{0} },{ 7,new[]{0} },{ 10,new[]{0} },{ 13,new[]{0} },
    { 14,new[]{0} },{ 15,new[]{0} },{ 16,new[]{0} },{ 17,new[]{0} },{ 18,new[]{0} } } },
{ "ExpandedRoster.Bard.Ascendancies.Virtuoso",
    new Dictionary<int, int[]>{ { 2,new[]{0} },{ 3,new[]{0} },{ 5,new[]{0} },{ 6,new[]{0} },{ 7,new[]{0} },{ 8,new[]{0} },{ 10,new[]{0} },{ 11,new[]{1} },
    { 12,new[]{0} },{ 16,new[]{0} },{ 17,new[]{0} },{ 18,new[]{0} },{ 19,new[]{0} } } },
{ "ExpandedRoster.Bard.Ascendancies.Troubadour",
    new Dictionary<int, int[]>{ { 2,new[]{0} },{ 5,new[]{1,2} },{ 6,new[]{0} },{ 7,new[]{0} },{ 8,new[]{0} },{ 9,new[]{0} },{ 10,new[]{0} },{ 11,new[]{1} },
    { 12,new[]{0} },{ 15,new[]{0} },{ 18,new[]{1,2,3,4} },{ 19,new[]{1} } } },
{ "ExpandedRoster.Bard.Ascendancies.Dirgesinger",
    new Dictionary<int, int[]>{ { 2,new[]{0} },{ 3,new[]{1} },{ 6,new[]{0} },{ 8,new[]{0} },{ 9,new[]{0} },{ 10,new[]{0} },{ 11,new[]{0} },{ 13,new[]{0} },
    { 14,new[]{0,1} },{ 16,new[]{0} },{ 17,new[]{0} },{ 18,new[]{1} },{ 20,new[]{0} } } },
        };

        /// <summary>
        /// Drop-in for TextHelper.GetTooltipPercent that also queues the value. The slot's position
        /// in Pending is the index the Scaling tables use: Barbarian passive 3 maps to {2}, the
        /// third value recorded while its description was built.
        /// </summary>
        public static string Percent(double percent, bool addSign, string color, bool stackable)
        {
            var s = TextHelper.GetTooltipPercent(percent, addSign, color, stackable);
            Pending.Add(new DescSlot { Kind = 'P', Value = percent, AddSign = addSign, Color = color, Stackable = stackable, Text = s });
            return s;
        }

        public static string Duration(int duration, string color)
        {
            var s = TextHelper.GetTooltipDuration(duration, color);
            // Value holds the integer duration; Render rounds the scaled value back to an int.
            Pending.Add(new DescSlot { Kind = 'D', Value = duration, Color = color, Text = s });
            return s;
        }

        /// <summary>
        /// Returns the GetHtmlText output unchanged, whether or not a slot is queued.
        /// </summary>
        public static string Html(string text, string color, bool bold, int size)
        {
            var s = TextHelper.GetHtmlText(text, color, bold, size);
            // Only text that parses as an invariant-culture number becomes a slot, so labels or
            // text such as "10%" don't shift the indices of later values. "+10" does parse,
            // because the float style allows a leading sign.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                Pending.Add(new DescSlot { Kind = 'H', Value = d, Raw = text, Color = color, Bold = bold, Size = size, Text = s });
            return s;
        }

        public static void SetDescription(Passive passive, string description)
        {
            passive.Description = description;
            // With nothing queued, the table is left alone, so a list recorded earlier for this
            // passive stays.
            if (passive != null && Pending.Count > 0)
            {
                // ConditionalWeakTable.Add throws on an existing key, so when a description is set
                // again the old entry is removed first.
                Recorded.Remove(passive);
                // Copied because Pending is cleared and reused for the next description.
                Recorded.Add(passive, new List<DescSlot>(Pending));
            }
            // Cleared on every call, so values from one description never carry into the next.
            Pending.Clear();
        }

        // the description rebuilt for the live multipliers, or null when the passive has nothing scaleable
        public static string Scaled(AscendancyPassive passive, Ascendancy asc, double mult)
        {
            if (asc == null || passive?.Description == null) return null;
            // Built-in ascendancies are matched by Type; ExpandedRoster ones are matched by full
            // type name only when the Type lookup misses.
            if (!Scaling.TryGetValue(asc.GetType(), out var ids) &&
                !ErScaling.TryGetValue(asc.GetType().FullName, out ids)) return null;
            // Passives absent from the table, such as Barbarian 8 or 12, give null and keep their
            // unscaled text.
            if (!ids.TryGetValue(passive.ID, out var idx)) return null;
            // Every listed index must point at a recorded slot; a description that recorded fewer
            // values than the table expects is left unscaled.
            if (!Recorded.TryGetValue(passive, out var slots) || idx.Any(i => i >= slots.Count)) return null;

            // Replace from the end so the earlier indices stay valid.
            // Repeated texts are located by counting the earlier slots with the same text.
            var desc = passive.Description;
            // All positions are found in the unchanged description before any replacement is made.
            var edits = new List<(int at, int len, string text)>();
            foreach (var i in idx)
            {
                // dup counts the earlier slots with identical text, and the loop below skips that
                // many matches. With texts [A, B, A] and index 2, dup is 1, so the second A in the
                // description is taken.
                int dup = slots.Take(i).Count(s => s.Text == slots[i].Text);
                int pos = -1;
                for (int n = 0; n <= dup; n++)
                {
                    // Each search starts one past the previous hit, which is 0 on the first pass
                    // since pos starts at -1. The ordinal comparison matches the markup exactly.
                    pos = desc.IndexOf(slots[i].Text, pos + 1, StringComparison.Ordinal);
                    // If the text is not found, for example because the description changed after
                    // recording, the whole rebuild gives null rather than a partial result.
                    if (pos < 0) return null;
                }
                // Each edit replaces exactly the recorded text's length with the newly rendered
                // text, which may be longer or shorter.
                edits.Add((pos, slots[i].Text.Length, slots[i].Render(mult)));
            }
            foreach (var e in edits.OrderByDescending(e => e.at)) desc = desc.Remove(e.at, e.len).Insert(e.at, e.text);
            return desc;
        }

        /// <summary>
        /// Counters read by LogSummary.
        /// </summary>
        internal static int Classes, Descriptions;

        /// <summary>
        /// Writes both counters to the plugin log as a single info line.
        /// </summary>
        internal static void LogSummary()
        {
            Plugin.Logger.LogInfo($"Class passive tooltips: {Descriptions} descriptions recorded in {Classes} classes");
        }
    }
}
