/*
 * Shows the weapons the player has unlocked. On Start it enables one image slot per unlocked
 * weapon and stores those WeaponData in weaponDatas. It then fills the name, description and icon
 * slots in the same order. GetWeapon uses that shared order to pass an entry to
 * CraftSpecialAttack.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponPanel : MonoBehaviour
{
    public List<Image> weaponImages;
    /// <summary>
    /// Next image slot to enable. It is a field, so it keeps its value between calls to
    /// InitializeWeaponPanelUI.
    /// </summary>
    int index;

    public List<TextMeshProUGUI> weaponNameText;
    public List<TextMeshProUGUI> weaponDescText;
    public List<Image> weaponIcon;

    public List<WeaponData> weaponDatas;

    void Start()
    {
        InitializeWeaponPanelUI();
        WeaponDescriptionPanel();
    }

    public void InitializeWeaponPanelUI()
    {
        for (int i = 0; i < WeaponDataContainer.AllData.Count; i++)
        {
            if (i<weaponImages.Count)
            {
                // Slot i is hidden before any later unlocked weapon can turn it on.
                weaponImages[i].gameObject.SetActive(false);
            }

            if (GameplayManager.GetPlayerPersistenceStats().GetWeaponUnlockStage(WeaponDataContainer.AllData[i].WeaponID))
            {
                if(index < weaponImages.Count)
                {
                    weaponImages[index].gameObject.SetActive(true);
                    index++;
                }
                else
                {
                    // Once every slot is used, each further unlocked weapon sets index to 0 and
                    // turns on slot 0 without advancing. With two slots and three unlocked
                    // weapons, slots 0 and 1 are used, then slot 0 again, and index stays 0.
                    index = 0;
                    weaponImages[index].gameObject.SetActive(true);

                }
                weaponDatas.Add(WeaponDataContainer.AllData[i]);


            }
        }
    }

    public void WeaponDescriptionPanel()
    {
        List<string> welpNames = new List<string>();
        List<string> welpDesc = new List<string>();
        List<Sprite> welpIcon = new List<Sprite>();

        for (int i = 0; i < WeaponDataContainer.AllData.Count; i++)
        {
            if (GameplayManager.GetPlayerPersistenceStats().GetWeaponUnlockStage(WeaponDataContainer.AllData[i].WeaponID))
            {
                welpNames.Add(WeaponDataContainer.AllData[i].WeaponName);
                welpDesc.Add(WeaponDataContainer.AllData[i].InGameDescriptionText);
                welpIcon.Add(WeaponDataContainer.AllData[i].WeaponIcon);
                
            }
        }

        // weaponNameText, weaponDescText and weaponIcon each need at least as many entries as
        // there are unlocked weapons, or the indexing throws.
        for (int i = 0; i < welpNames.Count; i++)
        {
            weaponNameText[i].SetText(welpNames[i].Localize());
            weaponDescText[i].SetText(welpDesc[i].Localize());
            weaponIcon[i].sprite = welpIcon[i];
        }
    }

    public void GetWeapon(int index)
    {
        // The parameter hides the field and indexes weaponDatas, so it must be below the number of
        // unlocked weapons added in InitializeWeaponPanelUI.
        CalveDex.Manager.CraftSpecialAttack.Services.InitializeWeaponData(weaponDatas[index]);
        
        Debug.Log(CalveDex.Manager.CraftSpecialAttack.Services.IsAllClicked());
    }
}
