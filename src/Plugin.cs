using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System.Reflection;
using MycopunkShared;
using Pigeon.Movement;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

namespace MycopunkHealthRegenTimer;

/// <summary>
/// Displays the time until health regeneration starts above the local
/// player's health bar.
/// </summary>
[BepInPlugin(Guid, "Mycopunk Health Regen Timer", "0.1.1")]
[BepInDependency("renbelia.mycopunk.macaroncore", BepInDependency.DependencyFlags.HardDependency)]
[MycoMod(null, ModFlags.IsClientSide)]
public sealed class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Also used as the Harmony id, so UnpatchSelf removes only this plugin's patches.
    /// </summary>
    private const string Guid = "galvabex.mycopunk.healthregentimer";

    // Lets the static Harmony prefix reach the running plugin.
    private static Plugin? _instance;
    // Frame in which the timer was last captured.
    private int _sampleFrame = -1;
    private Harmony? _harmony;
    private ConfigEntry<bool>? _enabled;
    /// <summary>
    /// Private game field read by reflection; null disables both capture and display.
    /// </summary>
    private static readonly FieldInfo? HealthBar =
        AccessTools.Field(typeof(Player), "healthbar");
    private Player? _player;
    private Graphic? _bar;
    private TextMeshProUGUI? _label;
    private float _remaining;
    // Set after the first capture failure; capturing stays off from then on.
    private bool _captureFaulted;

    private void Awake()
    {
        _instance = this;
        _enabled = Config.Bind("General", "Enabled", true,
            new ConfigDescription("Show the time until health regeneration begins above your health bar.", null, MenuText.Label("regen.enabled")));
        _harmony = new Harmony(Guid);
        ModsMenu.Install(_harmony, this);
        try
        {
            var update = AccessTools.Method(typeof(Player), "UpdateTarget");
            // Throwing here routes a missing member into the same warning as a failed patch,
            // leaving the plugin loaded but inert.
            if (update is null || HealthBar is null) throw new System.MissingMemberException("Player.UpdateTarget or healthbar");
            _harmony.Patch(update,
                prefix: new HarmonyMethod(typeof(Plugin), nameof(CaptureTimer)));
        }
        catch (System.Exception e)
        {
            Logger.LogWarning($"Health regeneration timer unavailable: {e.Message}");
        }
    }

    // Prefix on Player.UpdateTarget: computes the remaining delay before
    // regeneration for the local player in the current frame.
    private static void CaptureTimer(Player __instance, Player.UpgradeVariableData ___upgradeVariables,
        float ___noDamageTimeBeforeHealthRegenMultiplier, float ___tempMaxHealthCap, float ___forceHealthRegenEndTime,
        bool ___enableHealing)
    {
        // UpdateTarget runs for every player; only the local one is sampled.
        if (_instance == null || _instance._captureFaulted || __instance != Player.LocalPlayer) return;
        // Stamped before the early returns, so a frame with no countdown still records zero rather
        // than a stale value.
        _instance._sampleFrame = Time.frameCount;
        _instance._remaining = 0f;
        try
        {
            var manager = NetworkManager.Singleton;
            // Server time is needed below, so without a listening network manager there is no
            // countdown.
            if (manager == null || !manager.IsListening || !__instance.IsAlive || !___enableHealing || Time.timeScale <= 0f ||
                __instance.NormalizedHealth >= ___tempMaxHealthCap || __instance.TempHealthRegenSpeed <= 0f) return;
            float now = manager.ServerTime.TimeAsFloat;
            // No countdown while regeneration is being forced.
            if (now < ___forceHealthRegenEndTime) return;
            // Delay scaled by both multiplier and regen speed, minus time since the last hit.
            // Example: 4 s base, multiplier 1.5, speed 2 gives 3 s; hit 1.2 s ago leaves 1.8 s.
            float remaining = ___upgradeVariables.noDamageTimeBeforeHealthRegen *
                ___noDamageTimeBeforeHealthRegenMultiplier / __instance.TempHealthRegenSpeed -
                (now - __instance.LastDamageTime);
            // Zero speed is excluded above, but an infinite or NaN field could still produce a
            // non-finite result.
            if (!float.IsNaN(remaining) && !float.IsInfinity(remaining) && remaining > 0f) _instance._remaining = remaining;
        }
        catch (System.Exception e)
        {
            _instance.Logger.LogWarning(
                $"Health regeneration timer could not read game state: {e.Message}");
            _instance._captureFaulted = true;
            // Clearing the frame stamp hides the label in the same frame as the failure.
            _instance._sampleFrame = -1;
        }
    }

    private void LateUpdate()
    {
        var player = Player.LocalPlayer;
        if (player != _player)
        {
            // The local player changed: drop the label and the cached bar.
            if (_label != null) Destroy(_label.gameObject);
            _label = null;
            _bar = null;
            _player = player;
        }
        if (player == null || HealthBar is null) return;
        // Cache the health bar and check that it is still attached to a canvas.
        if (_bar == null) _bar = HealthBar.GetValue(player) as Graphic;
        if (_bar == null || _bar.rectTransform.parent == null || _bar.canvas == null)
        {
            if (_label != null) _label.gameObject.SetActive(false);
            return;
        }
        var sourceCanvas = _bar.canvas;
        var root = sourceCanvas.rootCanvas;
        // The label shows only if the prefix ran this frame, so a skipped UpdateTarget hides it
        // instead of freezing the old number.
        if (!_enabled!.Value || _sampleFrame != Time.frameCount || !(_remaining > 0f) || !player.IsAlive ||
            !_bar.isActiveAndEnabled || !sourceCanvas.isActiveAndEnabled || HudVisibility.ResultsOpen())
        {
            if (_label != null) _label.gameObject.SetActive(false);
            return;
        }
        // Recreate the label if the health bar now sits under another root canvas.
        if (_label != null && _label.transform.parent != root.transform)
        {
            Destroy(_label.gameObject);
            _label = null;
        }
        if (_label == null)
        {
            // Clone the player title text so the label uses the game's font.
            var look = PlayerLook.Instance;
            var pattern = look != null ? look.PlayerTitleText : null;
            if (pattern == null) return;
            // Parented to the root canvas so it is not clipped or scaled with the bar's own
            // hierarchy.
            _label = Instantiate(pattern, root.transform, false);
            _label.name = "Health Regen Timer";
            // Remove any children copied with the template.
            for (int child = _label.transform.childCount - 1; child >= 0; child--)
                Destroy(_label.transform.GetChild(child).gameObject);
            _label.raycastTarget = false;
            // Off because the text is plain digits and cloned settings could otherwise alter it.
            _label.richText = false;
            _label.enableAutoSizing = false;
            _label.textWrappingMode = TextWrappingModes.NoWrap;
            _label.overflowMode = TextOverflowModes.Overflow;
            _label.alignment = TextAlignmentOptions.Bottom;
            _label.fontSize = 16;
            _label.color = Color.white;
            var rect = _label.rectTransform;
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            // Bottom-centre pivot makes the computed point the label's base, so text grows upward
            // from the bar.
            rect.pivot = new Vector2(0.5f, 0f);
            rect.localRotation = Quaternion.identity;
            rect.localScale = Vector3.one;
            _label.transform.SetAsLastSibling();
        }
        if (!_label.gameObject.activeSelf) _label.gameObject.SetActive(true);
        var source = _bar.rectTransform;
        // Ignore the bar's X scale so the label is centred on the full-width bar.
        Vector3 sc = source.localScale;
        Matrix4x4 pose = Matrix4x4.TRS(source.localPosition, source.localRotation,
            new Vector3(1f, sc.y, sc.z));
        // Top centre of the bar converted to world space through its parent.
        Vector3 barTop = source.parent.TransformPoint(pose.MultiplyPoint3x4(
            new Vector3(source.rect.center.x, source.rect.yMax, 0f)));
        // Overlay canvases need no camera; other modes use the canvas camera
        // or the main camera.
        var camera = root.renderMode == RenderMode.ScreenSpaceOverlay
            ? null
            : root.worldCamera != null ? root.worldCamera : Camera.main;
        // A camera-space or world canvas cannot be projected without a camera.
        if (root.renderMode != RenderMode.ScreenSpaceOverlay && camera == null)
        {
            _label.gameObject.SetActive(false);
            return;
        }
        Vector2 screen = RectTransformUtility.WorldToScreenPoint(camera, barTop);
        // Offset of 5 px at 1080p, scaled with screen height; at 2160 it becomes 10 px.
        screen.y += 5f * Screen.height / 1080f;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            (RectTransform)root.transform, screen, camera, out Vector2 position))
            _label.rectTransform.localPosition = new Vector3(position.x, position.y, 0f);
        // One decimal place, e.g. 1.83 shows as "1.8 s".
        _label.text = $"{_remaining:F1} s";
    }

    private void OnDestroy()
    {
        if (_label != null) Destroy(_label.gameObject);
        _harmony?.UnpatchSelf();
        // Only clears the static reference if it still points at this instance.
        if (_instance == this) _instance = null;
    }
}
