/*
 * Shows one talent: Initialize keeps the data object for later reads through Data, sets the icon
 * sprite and writes the level string into the text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TalentIcon : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    private Image _iconImage;
    [SerializeField] private Image _cooldownImage;
    public TextMeshProUGUI text;
    public ScriptableObject Data { get; private set; }
    
    public void Initialize(ScriptableObject data, Sprite equipLogo, string level)
    {
        Data = data;
        _iconImage.sprite = equipLogo;
        this.text.text = level;
    }
}
