using System.Collections.Generic;
using System.Linq;

namespace MycopunkShared;

/// <summary>
/// One language's name and description of a setting: a ConfigDescription tag for the Mods menu.
/// </summary>
internal sealed record ModsMenuTag(string Language, string? Name, string? Description)
{
    /// <summary>
    /// Returns the tags for ConfigDescription: one for each language that names or describes the key.
    /// </summary>
    public static object?[] Label(string key, Dictionary<string, Dictionary<string, string>> names,
        Dictionary<string, Dictionary<string, string>> descriptions) =>
        names.Keys.Union(descriptions.Keys)
            .Select(language => new ModsMenuTag(language, names.GetValueOrDefault(language)?.GetValueOrDefault(key),
                descriptions.GetValueOrDefault(language)?.GetValueOrDefault(key)))
            .Where(tag => tag.Name != null || tag.Description != null)
            .ToArray<object?>();
}
