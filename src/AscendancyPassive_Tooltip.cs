/*
 * Postfix on the ascendancy passive tooltip getter for multi-rank passives of scaling classes. It
 * replaces the plain description block with the effect scaled to the current rank and the next
 * rank. When no scaled text exists or the block cannot be found, it adds a note giving rank
 * multipliers as percentages instead.
 */
using System;
using HarmonyLib;
using LootClicker.Entities.Characters;
using LootClicker.Services;

namespace CalveTo
{
    // Extends the tooltip of multi-rank ascendancy passives that scale with
    // rank: either the scaled effect at the current rank (plus the next rank),
    // or a note on how the listed effect scales with rank.
    [HarmonyPatch(typeof(AscendancyPassive), nameof(AscendancyPassive.Tooltip), MethodType.Getter)]
    internal static class AscendancyPassive_Tooltip
    {
        /// <summary>
        /// Rounds the multiplier to a whole percent, so a multiplier of 0.5 gives 50%.
        /// </summary>
        private static string Pct(int rank) => Math.Round(ClassScaling.Mult(rank) * 100) + "%";

        private static void Postfix(AscendancyPassive __instance, ref string __result)
        {
            if (string.IsNullOrEmpty(__result) || __instance.MaxRank <= 1) return;
            // Read by reflection; without an Ascendancy the class cannot be checked, so the
            // tooltip stays unchanged.
            Ascendancy asc = Traverse.Create(__instance).Property("Ascendancy").GetValue<Ascendancy>();
            if (asc == null || !Ranks.IsScalingClassPassive(asc.Class, __instance.ID)) return;

            int rank = __instance.CurrentRank, max = __instance.MaxRank;
            // Renders the description exactly as the base tooltip does, so that its position can
            // be found; i is -1 when it is absent.
            string basic = TextHelper.GetHtmlText(__instance.Description, "#518AD6", false, -1);
            int i = __result.IndexOf(basic, StringComparison.Ordinal);

            // Rank 0 has no active effect, so only the note branch can apply.
            string eff = rank >= 1 ? DescSlots.Scaled(__instance, asc, ClassScaling.Mult(rank)) : null;
            if (eff != null && i >= 0)
            {
                // Effect at the current rank, then the next rank's effect if any.
                string block = TextHelper.GetHtmlText(eff, "#518AD6", false, -1);
                if (rank < max)
                {
                    string nextEff = DescSlots.Scaled(__instance, asc, ClassScaling.Mult(rank + 1));
                    if (nextEff != null)
                        block = block + "\n\n" + Locale.GetText("passive_nextRank") + "\n" + TextHelper.GetHtmlText(nextEff, "#518AD6", false, -1);
                }
                // Replace the plain description block with the scaled one.
                __result = __result.Remove(i, basic.Length).Insert(i, block);
            }
            else
            {
                // No scaled effect to display: explain the scaling instead.
                string what = Class_OnOff_Scaling.ScaledWhat(asc, __instance.ID);
                // Unranked shows the maximum, partial ranks show current and next, and full rank
                // is marked as max.
                string note = rank <= 0
                    ? "Scales with rank: up to " + Pct(max) + " of listed " + what + " at rank " + max
                    : (rank < max
                        ? "Current effect: " + Pct(rank) + " of listed " + what + " (next rank: " + Pct(rank + 1) + ")"
                        : "Current effect: " + Pct(rank) + " of listed " + what + " (max rank)");
                string block = "\n" + TextHelper.GetHtmlText(note, "#95FF6D", false, -1);
                // The note follows the description block when it is found; otherwise it is
                // appended at the end.
                __result = i >= 0 ? __result.Insert(i + basic.Length, block) : __result + block;
            }
        }
    }
}
