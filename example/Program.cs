// The host's part: loads the plugin into a HUD, prints the Mods menu, then each frame's timer.
using System.Globalization;
using MycopunkHealthRegenTimer;
using Pigeon.Movement;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

float Arg(int index, float fallback) => args.Length > index ? float.Parse(args[index], CultureInfo.InvariantCulture) : fallback;

using var scene = new Scene(Arg(0, 4f), Arg(1, 1.5f), Arg(2, 2f));
ModsMenuScreen.Open();
foreach (var row in ModsMenuScreen.Rows)
    System.Console.WriteLine($"Mods menu: {row.Name}: {row.Description} [{row.Setting.BoxedValue}]");
for (int frame = 0; ; frame++)
{
    var label = scene.Frame(frame * 0.1f);
    var at = label?.transform.localPosition;
    System.Console.WriteLine($"{frame * 0.1f:F1} s after the hit: " + (label == null ? "no timer" : $"\"{label.text}\" at ({at?.x}, {at?.y})"));
    if (label == null) break;
}

/// <summary>
/// A 1920 x 1080 HUD, a local player hit at <see cref="HitTime"/>, and the plugin loaded on them.
/// </summary>
public sealed class Scene : System.IDisposable
{
    public const float HitTime = 10f;
    public readonly Canvas Canvas = new GameObject("HUD").AddComponent<Canvas>();
    public readonly NetworkManager Network = new GameObject("NetworkManager").AddComponent<NetworkManager>();
    public readonly Player Player = new GameObject("Player").AddComponent<Player>();
    public readonly Plugin Plugin;

    public Scene(float baseDelay = 4f, float multiplier = 1.5f, float speed = 2f)
    {
        // An overlay canvas's origin is the screen's centre.
        Canvas.transform.localPosition = new(960f, 540f, 0f);
        var bar = new GameObject("Health Bar").AddComponent<Graphic>();
        var title = new GameObject("Player Title").AddComponent<TextMeshProUGUI>();
        bar.transform.parent = title.transform.parent = Canvas.transform;
        // The bar grows from its left edge and is scaled along X with health.
        bar.transform.localPosition = new(-700f, -480f, 0f);
        bar.transform.localScale = new(0.5f, 1f, 1f);
        bar.rectTransform.rect = new(0f, -10f, 200f, 20f);
        new GameObject("PlayerLook").AddComponent<PlayerLook>().PlayerTitleText = title;
        Network.IsListening = true;
        Player.healthbar = bar;
        Player.NormalizedHealth = 0.5f;
        Player.LastDamageTime = HitTime;
        Player.upgradeVariables.noDamageTimeBeforeHealthRegen = baseDelay;
        Player.noDamageTimeBeforeHealthRegenMultiplier = multiplier;
        Player.TempHealthRegenSpeed = speed;
        Player.LocalPlayer = Player;
        Plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    /// <summary>Runs a frame at that server time after the hit; returns the label if it shows.</summary>
    public TextMeshProUGUI? Frame(float sinceHit)
    {
        Network.ServerTime = new(HitTime + sinceHit);
        MonoBehaviour.RunFrame();
        var root = Player.healthbar!.canvas!.rootCanvas.transform;
        for (int child = 0; child < root.childCount; child++)
            if (root.GetChild(child).gameObject is { activeSelf: true } shown &&
                shown.GetComponent<TextMeshProUGUI>() is { name: "Health Regen Timer" } label) return label;
        return null;
    }

    public void Dispose()
    {
        foreach (var component in new Component[] { Plugin, PlayerLook.Instance!, Canvas, Network, Player })
            Object.Destroy(component.gameObject);
    }
}
