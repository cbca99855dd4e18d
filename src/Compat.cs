/*
 * Finds the expansion's types and methods by name at runtime, so the plugin builds and runs
 * without a compile-time reference. The constants are full type names passed to ErType, which
 * returns null when the expansion is not loaded, so callers must check for null.
 * DeclaredMethodQuiet searches only methods declared on the type itself, skips generic definitions
 * and returns null when nothing matches. ConcreteSubclasses lets patches reach subclasses of game
 * types that live in the game assembly or in any assembly referencing it, the expansion included.
 */
using HarmonyLib;
using LootClicker.Entities.Skills;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CalveTo
{
    /// <summary>Compatibility layer for the Expanded Roster DLC (com.corga.expandedroster): all access is by name/reflection,
    /// so nothing breaks (and it simply does nothing) when the DLC is not installed.</summary>
    internal static class Compat
    {
        /// <summary>
        /// The same id appears in Plugin's soft BepInDependency attribute, so the two must be
        /// changed together.
        /// </summary>
        public const string ExpandedRosterGuid = "com.corga.expandedroster";

        // Ascendancy type names (fully qualified)
        public const string ErLich          = "ExpandedRoster.Necromancer.Ascendancies.Lich";
        public const string ErBloodLord     = "ExpandedRoster.Necromancer.Ascendancies.BloodLord";
        public const string ErHexblade      = "ExpandedRoster.Necromancer.Ascendancies.Hexblade";
        public const string ErWindwalker    = "ExpandedRoster.Monk.Ascendancies.Windwalker";
        public const string ErIronhand      = "ExpandedRoster.Monk.Ascendancies.Ironhand";
        public const string ErSpiritfist    = "ExpandedRoster.Monk.Ascendancies.Spiritfist";
        public const string ErArchdruid     = "ExpandedRoster.Druid.Ascendancies.Archdruid";
        public const string ErStormbringer  = "ExpandedRoster.Druid.Ascendancies.Stormbringer";
        public const string ErBeastwarden   = "ExpandedRoster.Druid.Ascendancies.Beastwarden";
        public const string ErVirtuoso      = "ExpandedRoster.Bard.Ascendancies.Virtuoso";
        public const string ErTroubadour    = "ExpandedRoster.Bard.Ascendancies.Troubadour";
        public const string ErDirgesinger   = "ExpandedRoster.Bard.Ascendancies.Dirgesinger";
        // Companion class passive buff type names
        public const string ErCompanion     = "ExpandedRoster.Druid.Buffs.CompanionBuff";
        public const string ErBear          = "ExpandedRoster.Druid.Buffs.BearCompanionBuff";
        public const string ErStag          = "ExpandedRoster.Druid.Buffs.StagCompanionBuff";

        /// <summary>
        /// Cached only once it is found; while it stays null the next call scans the loaded
        /// assemblies again.
        /// </summary>
        private static Assembly erAssembly;

        /// <summary>First non-generic method declared directly in the type with a given name.</summary>
        public static MethodInfo DeclaredMethodQuiet(Type t, string name)
            => t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static |
                            BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition);

        /// <summary>Type from the ExpandedRoster assembly, or null.</summary>
        public static Type ErType(string fullName)
        {
            // Matches on the assembly's simple name, so the version and culture do not matter.
            if (erAssembly == null)
                erAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "ExpandedRoster");
            // With throwOnError false a missing type gives null instead of an exception.
            return erAssembly?.GetType(fullName, throwOnError: false);
        }

        /// <summary>Concrete (non-abstract) types derived from T across all loaded assemblies that may subclass the
        /// game (the game assembly itself and anything referencing it), excluding this plugin and dynamic assemblies.</summary>
        public static IEnumerable<Type> ConcreteSubclasses<T>()
        {
            var game = typeof(T).Assembly;
            // Assemblies are matched against this simple name, which is how the expansion is
            // recognised as a possible source of subclasses.
            string gameName = game.GetName().Name;
            // The query is lazy, so assemblies are read only when a caller enumerates it, and this
            // plugin and dynamic assemblies are left out. Null entries that a type lookup can
            // produce are dropped, along with abstract types and types not assignable to T.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a != typeof(Plugin).Assembly &&
                            (a == game || a.GetReferencedAssemblies().Any(r => r.Name == gameName)))
                .SelectMany(AccessTools.GetTypesFromAssembly)
                .Where(t => t != null && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
        }
    }
}
