/*
 * When enabled, shows the Rebecca or Renfield object by exactly matching the displayed name text.
 * Any other name changes nothing, and nothing is hidden here.
 */
using UnityEngine;
using TMPro;

public class CharacterCheck : MonoBehaviour
{
    [Header("References")] 
    public TMP_Text charName;

    public GameObject rebecca;
    public GameObject renfield;
    
    public void OnEnable()
    {
        switch (charName.text)
        {
            case "Rebecca": rebecca.SetActive(true);
                break;
            case "Renfield": renfield.SetActive(true);
                break;
        }
    }
}
