/*
 * Sets an unlockable entry's sprite and its name after localizing the given string.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UnlockableIcon : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI nameText;

    public void Initialize(Sprite spr, string name)
    {
        icon.sprite = spr;
        nameText.text = name.Localize();
    }
}
