/*
 * Loads as a BepInEx plugin that stores a static handle to itself and its logger, then applies ten
 * patch classes through one Harmony instance named after the plugin GUID.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using LootClicker.Data.Stats;
using LootClicker.Entities.Characters;
using LootClicker.Entities.Heroes;
using LootClicker.Entities.Items;
using LootClicker.Entities.Items.Recipes;
using LootClicker.Entities.Skills;
using LootClicker.Entities.Skills.Dots;
using LootClicker.View.Tabs;

namespace CalveTo
{

    #region   Plugin

    [BepInPlugin("drararia.loot_unmy_mod", "The more you have the more they take.", "0.19.0.0")]
    [BepInDependency("com.bepis.bepinex.configurationmanager", BepInDependency.DependencyFlags.SoftDependency)]

    public class Plugin : BaseUnityPlugin
    {
        internal static Plugin Instance;
        /// <summary>
        /// Hides the inherited instance Logger with a static field so static patch classes can log
        /// without a plugin instance.
        /// </summary>
        internal static new BepInEx.Logging.ManualLogSource Logger;
        
        void Awake()
        {
            // Both statics are set before any patching, because transpilers such as
            // Class_OnOff_Scaling's run inside PatchAll and write to Logger.
            Instance        = this;
            Logger          = base.Logger;
            // The GUID becomes the Harmony id, so every patch applied below is registered under
            // that single owner.
            Harmony         harmony = new Harmony(Info.Metadata.GUID);
            harmony.PatchAll(typeof(MaxSkillLevelAt5Percent_Scaling));
            harmony.PatchAll(typeof(SmallStatusEffects_Scaling));
            harmony.PatchAll(typeof(SkillLevelScaling_Changes));
            harmony.PatchAll(typeof(OffensiveBuffsDebuffsUpgraded_Scaling));
            harmony.PatchAll(typeof(SkillEffectiveness_Scaling));
            harmony.PatchAll(typeof(ThornsSkillDamagePerUpgrade_Scaling));
            harmony.PatchAll(typeof(AlchemyEffectiveness_Scaling));
            harmony.PatchAll(typeof(Ascendancy_Patch));
            harmony.PatchAll(typeof(Ascendancy_Giga_Blessing_Patch));
            harmony.PatchAll(typeof(Class_OnOff_Scaling));

            Logger.LogInfo("Setting up CalveTo (" + Info.Metadata.GUID + ") v" + Info.Metadata.Version.ToString());
        }
     }
    #endregion
}
