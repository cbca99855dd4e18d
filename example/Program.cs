/*
 * Does the host's part at start-up and no more. Like the BepInEx loader it loads the assemblies
 * beside this program (the plugin and an installed DLC among them), creates each class marked
 * [BepInPlugin] and calls its Awake as Unity would; then, like the game, it sets up the locale.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;

var assemblies = Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Select(Assembly.LoadFrom).ToList();
foreach (var type in assemblies.Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "BepInEx"))
             .SelectMany(a => a.GetTypes()).Where(t => t.IsDefined(typeof(BepInPlugin), false)))
{
    var plugin = Activator.CreateInstance(type);
    type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(plugin, null);
}
LootClicker.Services.Locale.SetupLocale();
