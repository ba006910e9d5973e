/*
 * Fills the compendium's shared description box with a localized name, an icon and a description,
 * and adds a hint about the Top Secret File.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CalveDex.Managers;

public class CompendiumDescription : MonoBehaviour
{
    public Image itemIcon;
    public GameObject lockGameObject;
    public TMP_Text itemName;
    public TMP_Text itemDesc;
    public TMP_Text itemLevel;
    public TMP_Text costTotal;
    public TMP_Text topsecretFile;

    /// <summary>
    /// The description is first shown and filled, then the unlock branch either repeats that or
    /// hides it again, so a locked item ends with the lock visible and no description. The
    /// top-secret hint shows only while the player lacks the file, whatever the unlock state.
    /// </summary>
    public void UpdateDescriptionBox(string itemName, Sprite itemIcon, string itemDesc, bool isUnlocked)
    {
        this.itemName.SetText(itemName.Localize());
        this.itemIcon.sprite = itemIcon;
        this.itemDesc.gameObject.SetActive(true);
        this.itemDesc.SetText(itemDesc.Localize());

        if (isUnlocked)
        {
            lockGameObject.SetActive(false);
            this.itemDesc.gameObject.SetActive(true);
            this.itemDesc.SetText(itemDesc.Localize());
        }
        else
        {
            lockGameObject.SetActive(true);
            this.itemDesc.gameObject.SetActive(false);
        }

        if (GameplayManager.playerStats.GetTopSecretFile())
        {
            topsecretFile.text = "";
            topsecretFile.gameObject.SetActive(false);
        }
        else
        {
            topsecretFile.gameObject.SetActive(true);
            topsecretFile.text = "Find the Top Secret File to learn more!".Localize();
        }
    }

    /// <summary>
    /// Hides the hint and empties its text without checking whether the file has been found.
    /// </summary>
    public void DisableTopSecretFile()
    {
        topsecretFile.gameObject.SetActive(false);
        topsecretFile.text = "";
    }
}
