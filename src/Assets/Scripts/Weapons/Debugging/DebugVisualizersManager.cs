using System.Collections.Generic;
using CalveDex.Weapons;
using UnityEngine;

/// <summary>
/// Static manager for enabling/disabling experimental visuals during play-mode
/// <remarks/> For all <see cref="WeaponRadiusVisualizerAddon"/> and <see cref="GeneralRadiusVisualizer"/> objects.
/// </summary>
public static class DebugVisualizersManager
{
    private static readonly HashSet<WeaponRadiusVisualizerAddon> _weaponRadiusVisualizerAddons = new();
    private static readonly HashSet<GeneralRadiusVisualizer> _generalRadiusVisualizers = new();

    private static bool _isShowDebugVisuals;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void OnSubsystemRegistration()
    {
    }

    /// <summary>
    /// Toggle _isShowDebugVisuals value and update each managed object's visuals.
    /// </summary>
    public static void ToggleShowDebugVisuals()
    {
#if UNITY_EDITOR
        _isShowDebugVisuals = !_isShowDebugVisuals;

        UpdateShowDebugVisuals();
#endif
    }

    /// <summary>
    /// Enables/Disables all managed visualizer objects dependent on the '_isShowDebugVisuals' bool value.
    /// </summary>
    private static void UpdateShowDebugVisuals()
    {
#if UNITY_EDITOR
        foreach(var radiusVisualizerAddon in _weaponRadiusVisualizerAddons)
        {
            radiusVisualizerAddon.SetVisualsIsActive(_isShowDebugVisuals);
        }
        
        foreach(var generalVisualizer in _generalRadiusVisualizers)
        {
            generalVisualizer.SetVisualsIsActive(_isShowDebugVisuals);
        }

        Debug.Log("Updated shared visibility of visualizers");
#endif
    }
    
    public static void AddRadiusVisualizerAddon(WeaponRadiusVisualizerAddon radiusVisualizerAddon)
    {
#if UNITY_EDITOR
        if(!_weaponRadiusVisualizerAddons.Contains(radiusVisualizerAddon))
        {
            _weaponRadiusVisualizerAddons.Add(radiusVisualizerAddon);
        }
#endif
    }

    public static void RemoveRadiusVisualizerAddon(WeaponRadiusVisualizerAddon radiusVisualizerAddon)
    {
#if UNITY_EDITOR
        _weaponRadiusVisualizerAddons.Remove(radiusVisualizerAddon);
#endif
    }

    public static void AddRadiusVisualizerAddon(GeneralRadiusVisualizer generalRadiusVisualizer)
    {
#if UNITY_EDITOR
        if (!_generalRadiusVisualizers.Contains(generalRadiusVisualizer))
        {
            _generalRadiusVisualizers.Add(generalRadiusVisualizer);
        }
#endif
    }

    public static void RemoveRadiusVisualizerAddon(GeneralRadiusVisualizer generalRadiusVisualizer)
    {
#if UNITY_EDITOR
        _generalRadiusVisualizers.Remove(generalRadiusVisualizer);
#endif
    }
}
