/*
 * Shows the localized description of a character's special attack in the compendium text box.
 */
using TMPro;
using UnityEngine;

public class CompendiumSpecialAttackStats : MonoBehaviour
{
    public TMP_Text compendiumDescription;

    public void UpdateDescriptionBox(CharacterData characterData)
    {
        compendiumDescription.SetText(characterData.CharacterSpecialAttack.description.Localize());
    }
}
