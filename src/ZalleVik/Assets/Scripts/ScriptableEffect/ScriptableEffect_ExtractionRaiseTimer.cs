/*
 * Sets up an effect that uses _extractionType to choose between the SaveVictim and SacrificeVictim
 * events on the level manager. Each time the chosen event fires, _value seconds are added to
 * ExtractionTimerAddition. DeApplyEffect removes the listener from whichever event _extractionType
 * names at that moment, so the field must not change between apply and de-apply.
 */
using UnityEngine;
using CalveDex.Managers;

[CreateAssetMenuAttribute(menuName = "Scriptable Effect/Extraction Raise Timer")]
public class ScriptableEffect_ExtractionRaiseTimer : ScriptableEffect
{
    /// <summary>
    /// The enum member names are inserted into the description text exactly as written.
    /// </summary>
    private enum ExtractionType { Save, Kill }
    
    [SerializeField]
    private ExtractionType _extractionType = ExtractionType.Save;
    [SerializeField] [Min(0)] 
    private float _value = 0;

    public override void ApplyEffect()
    {
        if (_extractionType == ExtractionType.Save)
            LevelManager.Services.SaveVictim.AddListener(OnRouteChosen);
        if (_extractionType == ExtractionType.Kill)
            LevelManager.Services.SacrificeVictim.AddListener(OnRouteChosen);
    }

    public override void DeApplyEffect()
    {
        if (_extractionType == ExtractionType.Save)
            LevelManager.Services.SaveVictim.RemoveListener(OnRouteChosen);
        if (_extractionType == ExtractionType.Kill)
            LevelManager.Services.SacrificeVictim.RemoveListener(OnRouteChosen);
    }

    /// <summary>
    /// Adds to the timer on each firing, so the addition accumulates if the event fires more than
    /// once.
    /// </summary>
    private void OnRouteChosen() => LevelManager.Services.ExtractionTimerAddition += _value;

    public override string GetDescription()
    {
        // The interpolation runs before Localize, so the lookup key contains the enum name.
        return LocalizationExtensions.Localize($"Choosing the {_extractionType} option lengthens the extraction timer by <#>s.").Replace("<#>", _value.ToString());
    }
}
