/*
 * Holds the UI references for one compendium slot. UpdateDescription swaps the slot's shown
 * sprite, and PlayOnHoverSFX plays the "OnHover" clip from the audio service's UI sound list.
 */
using UnityEngine;
using UnityEngine.UI;
using CalveDex.Managers;
using System;
using CalveDex.Pawns;
using Random = UnityEngine.Random;

public class CompendiumItemSlotRow : MonoBehaviour
{
    // data
    public ScriptableObject itemData;
    public Image itemImage;
    public GameObject border;
    public GameObject lockEnable;
    public Button btn;
    public bool hasCurrentlyEquipped = false;

    public void UpdateDescription(Sprite image)
    {
        itemImage.sprite = image;
    }
    
    public void PlayOnHoverSFX()
    {
        AudioManager.Services.PlaySfx("OnHover", AudioManager.Services.UISoundEffectsList);
    }
}
