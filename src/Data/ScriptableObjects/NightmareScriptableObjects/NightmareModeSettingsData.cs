/*
 * Describes one nightmare mode setting: display text, icon, three rank modifier values and the
 * settings it cannot combine with. Its current rank is read by reflection from the current run's
 * nightmare data through NightmareModeSettingsField, which this class stores but never resolves
 * itself; the name strings are kept for whatever code does. IsActive builds on GetRank, while the
 * rank description properties only format the stored values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalveDex.Managers;
using UnityEngine;
using Utilities.Extensions;

[CreateAssetMenu(menuName = "Nightmare Mode/Data")]
public class NightmareModeSettingsData : ScriptableObject
{
    [field: SerializeField]
    public string Name { get; private set; }
    
    [field: SerializeField]
    public NightmareModeSettingsId NightmareModeSettingsId { get; private set; }
    
    [field: SerializeField]
    public Sprite Icon { get; private set; }
    
    [SerializeField]
    private List<NightmareModeSettingsId> _incompatibleNightmareModeIds;
    public IReadOnlyList<NightmareModeSettingsId> IncompatibleNightmareModeIds => _incompatibleNightmareModeIds;

    [field: SerializeField]
    public string Description { get; private set; }

    [field: SerializeField]
    public string RankDescription { get; private set; }
    
    [field: SerializeField]
    public bool DisplayRankModifiersAsAbsoluteValue { get; private set; }

    [field: SerializeField]
    public float Rank1ModifierValue { get; private set; }

    [field: SerializeField]
    public float Rank2ModifierValue { get; private set; }

    [field: SerializeField]
    public float Rank3ModifierValue { get; private set; }

    [field: SerializeField]
    public string NightmareModeSettingsFieldName { get; private set; }
    
    [field: SerializeField]
    public string NightmareModeSettingsRankModifierPropertyName { get; private set; }
    
    /// <summary>
    /// Must be assigned before GetRank or IsActive is called; both dereference it.
    /// </summary>
    public FieldInfo NightmareModeSettingsField { get; set; }
    public PropertyInfo NightmareModeSettingsRankModifierProperty { get; set; }

    /// <summary>
    /// Localizes the template and replaces each "&lt;#&gt;" with the value, e.g. -0.25 shows as
    /// 0.25 when absolute display is on; a null template yields null.
    /// </summary>
    public string Rank1Description => RankDescription?.Localize()?.Replace("<#>", GetRankModifierValueAsString(Rank1ModifierValue));

    public string Rank2Description => RankDescription?.Localize()?.Replace("<#>", GetRankModifierValueAsString(Rank2ModifierValue));

    public string Rank3Description => RankDescription?.Localize()?.Replace("<#>", GetRankModifierValueAsString(Rank3ModifierValue));

    public int NightmareModePlayCounter => GameplayManager.playerStats.GetNightmarePlayedValue(NightmareModeSettingsId);

    public const int NIGHTMARE_MODE_RANKS_COUNT = 3;

    private void Awake()
    {
        // Drops the setting's own id and any duplicates so a setting never lists itself as
        // incompatible.
        _incompatibleNightmareModeIds = _incompatibleNightmareModeIds.Where(id => id != NightmareModeSettingsId).Distinct().ToList();
    }

    private string GetRankModifierValueAsString(float rankModifierValue)
    {
        // Formatted with the default float ToString, so the current culture decides the decimal
        // separator.
        return DisplayRankModifiersAsAbsoluteValue ? Mathf.Abs(rankModifierValue).ToString() : rankModifierValue.ToString();
    }

    public bool IsActive()
    {
        return GetRank() != 0;
    }
    
    public int GetRank()
    {
        // A bool field maps through ToInt and a uint field is cast to its rank; any other field
        // type throws ArgumentOutOfRangeException.
        if (NightmareModeSettingsField.FieldType == typeof(bool))
        {
            return ((bool)NightmareModeSettingsField.GetValue(CurrentRunNightmareModeData.Get())).ToInt();
        }
        else if(NightmareModeSettingsField.FieldType == typeof(uint))
        { 
            return (int)(uint)NightmareModeSettingsField.GetValue(CurrentRunNightmareModeData.Get());
        }
        else
        { 
            throw new System.ArgumentOutOfRangeException();
        }
    }

}
