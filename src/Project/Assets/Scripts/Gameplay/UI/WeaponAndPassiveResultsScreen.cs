/*
 * Fills one results-screen row for an obtained weapon: its icon, its localized name, and either
 * its level or a crown. Evolved weapons, or weapons flagged as evolve weapons, hide the level text
 * and show the crown. All other weapons show the level and leave the crown's state as it is.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponObttainedResultScreen : MonoBehaviour
{
    [SerializeField] private GameObject weaponsObtained;
    [SerializeField] private Image weaponsObtainedIcon;
    [SerializeField] private TextMeshProUGUI weaponsObtainedNamed;
    [SerializeField] private TextMeshProUGUI weaponsObtainedLevel;
    [SerializeField] private Image weaponsCrowned;


    public void Initialized(WeaponData weaponData)
    {
        weaponsObtained.gameObject.SetActive(true);
        weaponsObtainedIcon.sprite = weaponData.WeaponIcon;
        weaponsObtainedNamed.SetText($"{weaponData.WeaponName}".Localize());
        if (weaponData.IsEvolved || weaponData.IsEvolveWeapon)
        {
            weaponsObtainedLevel.gameObject.SetActive(false);
            weaponsCrowned.gameObject.SetActive(true);
        }
        else
            weaponsObtainedLevel.SetText($"{weaponData.Level}".Localize());
    }
}
