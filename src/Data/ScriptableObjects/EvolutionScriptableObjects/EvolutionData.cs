/*
 * Holds one weapon evolution as an inspector asset: the base weapon and talent it needs, the
 * evolved weapon, an icon and stat modifiers used only for display text. CanUpgrade checks
 * readiness, EquipEvolve marks it applied and records the weapon as discovered, and Initialize
 * clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Weapons;
using UnityEngine;
using Debug = UnityEngine.Debug;
using FormerlySerializedAsAttribute = UnityEngine.Serialization.FormerlySerializedAsAttribute;

[CreateAssetMenu(fileName = "New Weapon Evolution", menuName = "Weapons/Evolution Data")]
public class EvolutionData : ScriptableObject
{
    [field: SerializeField]
    [field: FormerlySerializedAs("evolutionName")]
    public string EvolutionName { get; private set; }
    [field: SerializeField]
    [field: FormerlySerializedAs("WeaponId")]
    public WeaponId WeaponId { get; private set; }
    [field: SerializeField]
    public WeaponData WeaponData { get; private set; }
    
    [field: SerializeField]
    public TalentData TalentData { get; private set; }
    [SerializeField]
    private List<WeaponDataModifier> _evolveStatModifiers;
    
    [field: SerializeField]
    public WeaponData EvolvedWeapon { get; private set; }
    [field: SerializeField]
    public Sprite EvolveIcon { get; private set; }
    /// <summary>
    /// In-memory only; Initialize resets it so an earlier application does not block CanUpgrade.
    /// </summary>
    private bool _isApplied = false;
    [field: SerializeField]
    public string ShortDescription { get; private set; }


    public void Initialize()
    {
        _isApplied = false;
    }


    public void EquipEvolve()
    {
        _isApplied = true;
        
        if (!GameplayManager.playerStats.GetWeaponHasDiscover(WeaponId))
        {
            GameplayManager.playerStats.SetWeaponHasDiscover(WeaponId);
        }
    }

    public bool CanUpgrade()
    {
        // Levels must match exactly: weapon 10, talent 5.
        return WeaponData.Level == 10 && TalentData.Level == 5 && !_isApplied;
    }
    
    
    public List<LevelUpItemStatUpgradeTextInfo> EvolveText
    {
        // Rebuilt on every read; rows are marked Neutral, and the new-value text is left empty
        // while EvolutionManager.Services is null.
        get => CalcLocalizedDescriptionForModifiers(_evolveStatModifiers);
    }

    private List<LevelUpItemStatUpgradeTextInfo> CalcLocalizedDescriptionForModifiers(List<WeaponDataModifier> modifiers)
    {
        try
        {
            return modifiers
                .Where(mod => mod.IsShowDescriptionOnLevelUp)
                .Select(mod => new LevelUpItemStatUpgradeTextInfo(
                    mod.GetLocalizedEvolveDescription(this),
                    EvolutionManager.Services != null ? mod.GetLocalizedNewEvolveValueDescription(this) : string.Empty,
                    LevelUpItemStatUpgradeTextInfo.ChangeType.Neutral))
                .ToList();
        }
        catch(Exception e)
        {
            Debug.LogError("Exception while calculating localization for weapon mods: " + e);
            // Any failure, including a null modifier list rejected by Where, is logged and yields
            // an empty list.
            return new();
        }
    }
}
