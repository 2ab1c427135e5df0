/*
 * Runs the plugin in the example's Scene under xUnit and checks the timer label, its removal on
 * unload, the Mods menu row in the player's language, each condition that hides the label, and the
 * single warning after a fault. Each test builds its own Scene in a using block, so Dispose
 * destroys the plugin and the HUD objects before the next test touches the shared statics.
 * Scene.Frame runs one frame at a server time counted from the hit, and null means no active
 * label.
 */
using System.Globalization;
using System.IO;
using HarmonyLib;
using UnityEngine;
using Xunit;

/// <summary>
/// The plugin in the example's scene; one class, as tests share the engine's statics.
/// </summary>
public sealed class PluginTests
{
    [Fact]
    public void ShowsTheCountdownAboveTheBarUntilRegenerationBegins()
    {
        using var scene = new Scene();
        var label = scene.Frame(1.2f);
        // With the default arguments 4, 1.5 and 2, the label reads 1.8 s at 1.2 s after the hit,
        // so the count ends 3 s after it and the frame at 3.1 s finds no label.
        Assert.Equal("1.8 s", label?.text);
        // 5 px above the bar's top centre, whatever its X scale.
        Assert.Equal(new Vector3(-600f, -465f, 0f), label!.transform.localPosition);
        Assert.Null(scene.Frame(3.1f));
    }

    [Fact]
    public void UnloadingRemovesTheLabelThePatchesAndTheMenuRow()
    {
        using var scene = new Scene();
        scene.Frame(1f);
        Object.Destroy(scene.Plugin);
        Assert.Null(scene.Frame(1.1f));
        Assert.False(Harmony.HasAnyPatches("galvabex.mycopunk.healthregentimer"));
        ModsMenuScreen.Open();
        Assert.Empty(ModsMenuScreen.Rows);
    }

    [Theory]
    [InlineData("ja-JP", "体力回復までの時間を表示", "体力バーの上に自動回復が始まるまでの時間を表示します。回復中や体力が満タンのときは表示しません。")]
    [InlineData("en-US", "Show health regeneration timer", "Show the time until health regeneration begins above your health bar.")]
    public void TheMenuRowIsInThePlayersLanguage(string culture, string name, string description)
    {
        using var scene = new Scene();
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        ModsMenuScreen.Open();
        Assert.Equal((name, description, scene.Plugin.Config[0]), Assert.Single(ModsMenuScreen.Rows));
    }

    public static TheoryData<string, System.Action<Scene>> Hiders => new()
    {
        { "results screen open", scene => scene.Canvas.gameObject.AddComponent<ResultsScreen>() },
        { "setting off", scene => scene.Plugin.Config[0].BoxedValue = false },
        { "regeneration forced", scene => scene.Player.forceHealthRegenEndTime = Scene.HitTime + 2f },
        { "not listening", scene => scene.Network.IsListening = false },
        { "health at the temporary cap", scene => scene.Player.tempMaxHealthCap = 0.5f },
        { "UpdateTarget not run", scene => scene.Player.gameObject.SetActive(false) },
    };

    [Theory]
    [MemberData(nameof(Hiders))]
    public void HidesTheLabel(string reason, System.Action<Scene> hide)
    {
        using var scene = new Scene();
        Assert.NotNull(scene.Frame(1f));
        hide(scene);
        Assert.True(scene.Frame(1.1f) == null, reason);
    }

    [Fact]
    public void AFaultReadingGameStateWarnsOnceAndStopsTheTimerForGood()
    {
        using var scene = new Scene();
        var upgrades = scene.Player.upgradeVariables;
        var console = System.Console.Out;
        var log = new StringWriter();
        System.Console.SetOut(log);
        Assert.NotNull(scene.Frame(1f));
        scene.Player.upgradeVariables = null!;
        Assert.Null(scene.Frame(1.1f));
        scene.Player.upgradeVariables = upgrades;
        Assert.Null(scene.Frame(1.2f));
        System.Console.SetOut(console);
        Assert.Single(log.ToString().Split('\n'), line => line.Contains("could not read game state"));
    }
}
