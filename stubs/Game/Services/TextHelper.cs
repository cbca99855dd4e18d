/*
 * Stand-in for the game's tooltip formatting: values become rich text (Unity's <color>, <b> and
 * <size> tags). Percentages are given as fractions (1.0 is 100%), durations in hundredths of a
 * second.
 */
using System;
using System.Globalization;

namespace LootClicker.Services
{
    public static class TextHelper
    {
        public static string GetTooltipPercent(double percent, bool addSign, string color, bool stackable)
        {
            string text = Math.Round(percent * 100, 2).ToString(CultureInfo.InvariantCulture) + "%";
            if (addSign && percent >= 0) text = "+" + text;
            if (stackable) text += " (stacking)";
            return GetHtmlText(text, color, false, -1);
        }

        public static string GetTooltipDuration(int hundredths, string color)
            => GetHtmlText((hundredths / 100.0).ToString(CultureInfo.InvariantCulture) + "s", color, false, -1);

        /// <summary>A size of 0 or below keeps the text's size.</summary>
        public static string GetHtmlText(string text, string color, bool bold, int size)
        {
            if (bold) text = "<b>" + text + "</b>";
            if (size > 0) text = "<size=" + size + ">" + text + "</size>";
            return "<color=" + color + ">" + text + "</color>";
        }
    }
}
