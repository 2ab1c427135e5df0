using System.Globalization;
using System.Linq;
using BepInEx;
using HarmonyLib;

namespace MycopunkShared;

/// <summary>
/// Lists a plugin's settings in the game's Mods menu, named and described in the player's language.
/// </summary>
internal static class ModsMenu
{
    // Each plugin builds its own copy of this code.
    private static BaseUnityPlugin? _plugin;

    /// <summary>
    /// Patches with the plugin's own Harmony, so that UnpatchSelf takes the rows away too.
    /// </summary>
    public static void Install(Harmony harmony, BaseUnityPlugin plugin)
    {
        _plugin = plugin;
        harmony.Patch(AccessTools.Method(typeof(ModsMenuScreen), nameof(ModsMenuScreen.Open)),
            postfix: new HarmonyMethod(typeof(ModsMenu), nameof(AddRows)));
    }

    // Postfix on opening the menu.
    private static void AddRows()
    {
        string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        foreach (var entry in _plugin!.Config)
        {
            var tags = entry.Description.Tags.OfType<ModsMenuTag>().ToList();
            var own = tags.Find(tag => tag.Language == language);
            // Without a name the English one shows; without a description, the setting's own.
            string name = own?.Name ?? tags.Find(tag => tag.Language == "en")?.Name ?? entry.Key;
            ModsMenuScreen.Rows.Add((name, own?.Description ?? entry.Description.Description, entry));
        }
    }
}
