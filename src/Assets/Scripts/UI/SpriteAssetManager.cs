/*
 * Turns input binding paths into TextMeshPro sprite tags. InputManager strips the device name from
 * a path, and the result is looked up by name in the default TMP sprite asset. A hit becomes
 * "<sprite index=N>" and a miss returns the bare name. When the current gamepad is a
 * DualShockGamepad, keys naming face, shoulder, trigger, start or select controls get a "ps"
 * prefix.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;

public static class SpriteAssetManager
{
    public static string CreateValidKey(int index)
    {
        return $"<sprite index={index}>";
    }

    public static string GetDisplaySprite(string key)
    {
        string realKey = InputManager.RemoveDeviceName(key);

        int index = TMP_Settings.defaultSpriteAsset.GetSpriteIndexFromName(realKey);

        // A negative index means no sprite has that name, so the plain text is shown instead.
        if (index >= 0) return CreateValidKey(index);

        return realKey;
    }

    public static string GetDisplaySprite(WhatButton button)
    {
        var action = InputManager.GetInputAction(button);
        if (action == null) return null;

        int index = InputManager.GetBindIndex(button);

        if (action.controls.Count <= index) return null;
        string key = GetDisplaySprite(action.controls[index].path);
        // The prefix is applied after the lookup, so it changes the returned string rather than
        // the name that was searched for.
        DoesKeyMatchTargetXBOXControls(ref key);
        return key;
    }

    public static void DoesKeyMatchTargetXBOXControls(ref string key)
    {
        var gamepad = Gamepad.current;
        if (gamepad == null || !(gamepad is DualShockGamepad)) return;

        List<string> targetTexts = new List<string>() { "buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "rightShoulder", "rightTrigger", "leftShoulder", "leftTrigger", "start", "select" };
        foreach (var text in targetTexts)
        {
            if (key.Contains(text))
            {
                key = "ps" + key;
            }
        }
    }

}
