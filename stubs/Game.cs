// Stand-in for the game: player, player look, results screen and Mods menu.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BepInEx.Configuration;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public sealed class MycoModAttribute(string? id, ModFlags flags) : System.Attribute;

public enum ModFlags { IsClientSide = 1 }

public class ResultsScreen : MonoBehaviour
{
    public static ResultsScreen? Instance;
    private void Awake() => Instance = this;
    private void OnDestroy() => Instance = null;
}

public static class ModsMenuScreen
{
    public static readonly List<(string Name, string Description, ConfigEntryBase Setting)> Rows = new();

    // Mods add rows after this; the game's own are left out.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Open() => Rows.Clear();
}

namespace Pigeon.Movement
{
    public class PlayerLook : MonoBehaviour
    {
        public static PlayerLook? Instance;
        public TextMeshProUGUI? PlayerTitleText;
        private void Awake() => Instance = this;
    }

    public class Player : MonoBehaviour
    {
        public static Player? LocalPlayer;
        public bool IsAlive = true, enableHealing = true;
        public float NormalizedHealth, TempHealthRegenSpeed, LastDamageTime;
        public float noDamageTimeBeforeHealthRegenMultiplier = 1f, tempMaxHealthCap = 1f, forceHealthRegenEndTime;
        public Graphic? healthbar;
        public UpgradeVariableData upgradeVariables = new();

        public class UpgradeVariableData { public float noDamageTimeBeforeHealthRegen; }

        private void Update() => UpdateTarget();

        // Never inlined into Update, so that a Harmony patch holds.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTarget() { }
    }
}
