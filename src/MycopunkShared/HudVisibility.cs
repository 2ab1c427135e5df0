namespace MycopunkShared;

/// <summary>
/// Tells whether game screens that cover the HUD are open.
/// </summary>
internal static class HudVisibility
{
    /// <summary>
    /// True while the results screen exists and is active.
    /// </summary>
    public static bool ResultsOpen() => ResultsScreen.Instance != null && ResultsScreen.Instance.isActiveAndEnabled;
}
