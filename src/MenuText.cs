/*
 * Supplies the Mods-menu text that Plugin attaches to its Enabled setting, passing a key together
 * with these per-language tables to ModsMenuTag.Label.
 */
using System.Collections.Generic;
using MycopunkShared;

namespace MycopunkHealthRegenTimer;

/// <summary>
/// Localized labels and descriptions for this plugin's entries in the game's Mods menu.
/// </summary>
internal static class MenuText
{
    public static object?[] Label(string key) =>
        ModsMenuTag.Label(key, Names, Descriptions);

    /// <summary>
    /// Outer key is a language code and inner key is the setting key; English and Japanese each
    /// hold the one key.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> Names = new()
    {
        ["en"] = new Dictionary<string, string>
        {
            ["regen.enabled"] = "Show health regeneration timer"
        },
        ["ja"] = new Dictionary<string, string>
        {
            ["regen.enabled"] = "体力回復までの時間を表示"
        }
    };

    /// <summary>
    /// Holds a Japanese entry only, unlike Names, which also has English.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> Descriptions = new()
    {
        ["ja"] = new Dictionary<string, string>
        {
            ["regen.enabled"] = "体力バーの上に自動回復が始まるまでの時間を表示します。回復中や体力が満タンのときは表示しません。"
        }
    };
}
