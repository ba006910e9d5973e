using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The passive of a character: the <see cref="CharacterPassive"/> prefab added to the player in a run,
/// the values it reads and its description.
/// </summary>
[CreateAssetMenu(fileName = "New Passive", menuName = "Character Passive")]
public class PassiveData : ScriptableObject
{
    /// <summary>
    /// A value written into a "&lt;#&gt;" of the description; the Percent ones are written times 100.
    /// </summary>
    public enum DescriptionValue
    {
        EffectBonus,
        EffectBonusPercent,
        EffectDuration,
        ExtraEffectBonus,
        ExtraEffectBonusPercent,
        EffectConditionValue,
        EffectConditionValuePercent
    }

    private const string VALUE_PLACEHOLDER = "<#>";

    public CharacterPassive characterPassive;

    public float effectBonus;
    public float effectDuration;
    public float extraEffectBonus;
    public float effectConditionValue;

    /// <summary>
    /// The description before localization; each "&lt;#&gt;" in it is filled, in order, by <see cref="_descriptionValues"/>.
    /// </summary>
    [SerializeField, TextArea(2, 4)] private string _passiveDescription = string.Empty;
    [SerializeField] private List<DescriptionValue> _descriptionValues = new List<DescriptionValue>();

    private string _description = string.Empty;

    public void InitializePassiveDescription()
    {
        string description = _passiveDescription.Localize();

        foreach (DescriptionValue descriptionValue in _descriptionValues)
        {
            int index = description.IndexOf(VALUE_PLACEHOLDER, StringComparison.Ordinal);
            description = description.Remove(index, VALUE_PLACEHOLDER.Length)
                                     .Insert(index, GetValue(descriptionValue).ToString("0.##"));
        }

        _description = description;
    }

    public string GetPassiveDescription() => _description;

    private float GetValue(DescriptionValue descriptionValue)
    {
        return descriptionValue switch
        {
            DescriptionValue.EffectBonus                 => effectBonus,
            DescriptionValue.EffectBonusPercent          => effectBonus * 100,
            DescriptionValue.EffectDuration              => effectDuration,
            DescriptionValue.ExtraEffectBonus            => extraEffectBonus,
            DescriptionValue.ExtraEffectBonusPercent     => extraEffectBonus * 100,
            DescriptionValue.EffectConditionValue        => effectConditionValue,
            DescriptionValue.EffectConditionValuePercent => effectConditionValue * 100,
            _ => throw new ArgumentOutOfRangeException(nameof(descriptionValue), descriptionValue, null)
        };
    }
}
