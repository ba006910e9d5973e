/*
 * Resolves one button placeholder inside a text string. ToText reads the binding of whatButton
 * through InputManager and turns its path into a sprite tag. ApplyChanges then either puts that
 * tag where textToReplace occurs or deletes the placeholder, depending on the active device,
 * missing bindings and duplicates.
 */
using UnityEngine;

[System.Serializable]
public class TextSetting
{
    public bool automateSetting = true;
    public bool hideIfNull = true;
    public bool hideIfHasDuplicate;
    public WhatButton whatButton;
    public DisplayDevice displayIfDevice;
    public string key = "";
    public string textSprite = "<sprite index=0>";
    public string textToReplace;
    private bool isNull;
    private int index;
    private string actionName;

    public string ToText()
    {
        // With automation off, the fixed textSprite is shown as authored.
        if (!automateSetting)
        {
            return textSprite;
        }
        var action = InputManager.GetInputAction(whatButton);
        index = InputManager.GetBindIndex(whatButton);
        // A missing action, or a bind index past the last control, makes the key "NULL", and
        // ApplyChanges treats that as absent.
        isNull = action == null || action.controls.Count <= index;
        key = isNull ? "NULL" : action.controls[index].path;
        SpriteAssetManager.DoesKeyMatchTargetXBOXControls(ref key);

        actionName = isNull ? "NULL" : action.name;
        return textSprite = SpriteAssetManager.GetDisplaySprite(key);
    }



    public string ApplyChanges(string text)
    {
        if (displayIfDevice == DisplayDevice.BOTH || (displayIfDevice == DisplayDevice.KEYBOARD_AND_MOUSE && InputManager.StaticCurrentDevice == ControlDevice.Keyboard) || displayIfDevice == DisplayDevice.CONTROLLER && InputManager.StaticCurrentDevice == ControlDevice.Controller)
        {
            var actionText = ToText();
            // The binding also counts as absent when the resolved text contains "null" in any
            // letter case.
            isNull = isNull || actionText.ToLower().Contains("null");

            try
            {
                if (!isNull || !hideIfNull)
                {
                    if (!hideIfHasDuplicate || !text.Contains(actionText))
                    {
                        text = text.Replace(textToReplace, actionText);
                        return text;
                    }
                }
            }
            catch (System.Exception)
            {
                Debug.LogError(text);
                Debug.LogError(textToReplace);
                Debug.LogError(actionText);
            }
        }
        
        // Reached when the device filter fails, the binding is absent and hidden, the tag already
        // appears while hideIfHasDuplicate is set, or the replace threw. A trailing space goes
        // too, so "Press #1 to jump" becomes "Press to jump".
        if (text.Contains(textToReplace + " "))
        {
            return text.Replace(textToReplace + " ", "");
        }
        else
        {
            return text.Replace(textToReplace, "");
        }
    }
}
