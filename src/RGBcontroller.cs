using System;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

/// <summary>
/// Front of the RGB peripherals: remembers the last stat colours and the last lit key set, and hands
/// them to the SteelSeries lighting. Loading and a running alert take the lights; stat refreshes wait
/// until they end.
/// </summary>
public class RGBcontroller : MonoSingleton<RGBcontroller>
{
    /// <summary>
    /// The keys of one SetOfKeys.
    /// </summary>
    [Serializable]
    public class KeySet
    {
        public List<KeyCode> List = new List<KeyCode>();
    }

    [SerializeField] private SteelSeriesLighting steelSeriesLighting;
    [SerializeField] private AnimationCurve backpackCurve = new AnimationCurve();
    [Tooltip("Indexed by SetOfKeys.")]
    [SerializeField] private List<KeySet> controlKeys = new List<KeySet>();

    /// <summary>
    /// One entry per stat zone; index 4 holds the lowest stat.
    /// </summary>
    public Color[] LastZoneColors = new Color[5];
    public int[] LastZoneGradientValues = new int[5];

    private SetOfKeys lastKeySet = SetOfKeys.None;

    public CurrentLightMode CurrentLightMode { get; set; }
    public bool IsLoading { get; set; }
    public AnimationCurve BackpackCurve => backpackCurve;

    public List<KeySet> ControlKeys
    {
        get
        {
            // Every SetOfKeys has an entry, so indexing by the value never runs past the end.
            int count = Enum.GetValues(typeof(SetOfKeys)).Length;
            while (controlKeys.Count < count)
                controlKeys.Add(new KeySet());
            return controlKeys;
        }
    }

    public bool IsAlertInactive => !DeviceReady || steelSeriesLighting.AlertCoroutine == null;

    private bool DeviceReady => steelSeriesLighting != null && steelSeriesLighting.InitDone;

    /// <summary>
    /// Lights the control keys of a set and remembers it for LightLastUsedKeySet. While loading only
    /// the loading set is shown.
    /// </summary>
    public void LightKeySet(SetOfKeys set)
    {
        if (IsLoading && set != SetOfKeys.LoadingScreen)
            return;
        lastKeySet = set;
        if (CurrentLightMode == CurrentLightMode.Alert && !IsAlertInactive)
            return;
        CurrentLightMode = CurrentLightMode.Controls;
        if (DeviceReady)
            steelSeriesLighting.LightControlKeys(set);
    }

    public void LightLastUsedKeySet()
    {
        LightKeySet(lastKeySet);
    }

    /// <summary>
    /// Shows the stored stat colours; skipped while loading or while an alert blinks.
    /// </summary>
    public void LightAllDevicesWithLastColors()
    {
        if (IsLoading)
            return;
        if (CurrentLightMode == CurrentLightMode.Alert && !IsAlertInactive)
            return;
        CurrentLightMode = CurrentLightMode.Stats;
        if (DeviceReady)
            steelSeriesLighting.LightStats(LastZoneGradientValues);
    }

    /// <summary>
    /// Sets every stat zone to one colour; the gradient value follows the colour's hue the way
    /// BackpackGUI scales it (green 93, red 0).
    /// </summary>
    public void LightStatZones(Color color)
    {
        Color.RGBToHSV(color, out float hue, out float s, out float v);
        int gradient = Mathf.Clamp((int)(hue * 100 * 2.810462f), 0, 100);
        for (int i = 0; i < LastZoneColors.Length; i++)
        {
            LastZoneColors[i] = color;
            LastZoneGradientValues[i] = gradient;
        }
        LightAllDevicesWithLastColors();
    }

    public void Alert(Color color, float blinkingTime)
    {
        CurrentLightMode = CurrentLightMode.Alert;
        if (DeviceReady)
            steelSeriesLighting.Alert(color, blinkingTime);
    }

    /// <summary>
    /// Called after the controls may have been remapped: binds the key-set events again.
    /// </summary>
    public void UpdateKeysLists()
    {
        if (DeviceReady)
            steelSeriesLighting.BindEvents();
    }
}
