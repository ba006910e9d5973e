/*
 * One stat row on a level-up card, with two layouts: growth text plus new value for items with
 * modifiers, and growth text alone for talents flagged HasNoModifiers. InitializeItem picks the
 * layout and Initialize fills in the texts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class LevelUpItemStatUpgradeText : MonoBehaviour
{
    [SerializeField][Header("Has Modifiers")]
    private GameObject _hasModifiersStatGroup;
    [SerializeField]
    private TMP_Text _growthEffectText;
    [SerializeField]
    private TMP_Text _newValueText;
    [SerializeField][Header("Has No Modifiers")]
    private GameObject _hasNoModifiersStatGroup;
    [SerializeField]
    private TMP_Text _hasNoModifiersGrowthEffectText;
    [SerializeField]
    [Header("Unity Events")]
    private UnityEvent<string> _onGrowthEffectTextSet;

    private ScriptableObject _item;
    private bool _hasNoModifiers;
    
    public void Initialize(LevelUpItemStatUpgradeTextInfo statUpgradeInfo)
    {
        _growthEffectText.text = statUpgradeInfo.GrowthEffectText;
        // Listeners receive the same growth text after it is set, and the null-conditional call
        // skips an unassigned event.
        _onGrowthEffectTextSet?.Invoke(statUpgradeInfo.GrowthEffectText);
        _newValueText.text = statUpgradeInfo.NewEffectValueText;
        // Written to both groups so the text is present whichever layout InitializeItem activated.
        _hasNoModifiersGrowthEffectText.text = statUpgradeInfo.GrowthEffectText;
    }

    public void InitializeItem(ScriptableObject item)
    {
        _item = item;
        // Only TalentData changes the flag, so on a freshly instantiated row any other item uses
        // the with-modifiers layout.
        if (_item is TalentData data)
        {
            _hasNoModifiers = data.HasNoModifiers;
        }
        
        if (_hasNoModifiers)
        {
            _hasModifiersStatGroup.SetActive(false);
            _hasNoModifiersStatGroup.SetActive(true);
        }
        else
        {
            _hasModifiersStatGroup.SetActive(true);
            _hasNoModifiersStatGroup.SetActive(false);    
        }
    }
}
