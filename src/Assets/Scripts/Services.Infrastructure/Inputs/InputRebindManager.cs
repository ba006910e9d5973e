/*
 * Stores and restores input binding overrides as JSON in the persistent settings data, one entry
 * per action. Actions are keyed by action map and action name. Saving writes through
 * SaveSystem.SaveSettings. Saving and removal raise OnAnyChanges so listeners can refresh, and
 * ForceInvokeOnAnyChanges raises it on demand. Loading applies the stored JSON to a live action
 * and keeps its enabled state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class InputRebindManager
{
    public static event Action OnAnyChanges;

    /// <summary>
    /// Prefix of every keybind key; SaveBind rejects any key that lacks it.
    /// </summary>
    public static string REBINDKEY = "INPUT_SAVED_KEY_";

    #region Saving

    public static void SaveBind(string KEY, string value)
    {
        // An empty or unprefixed key is logged and skipped, so nothing is written.
        if (string.IsNullOrEmpty(KEY) || !KEY.Contains(REBINDKEY))
        {
            Debug.Log("KEY is invalid");
            return;
        }
        
        if (string.IsNullOrEmpty(value))
        {
            Debug.Log("value is invalid");
            return;
        }

        var saveData = PersistentSettingsData.Get();
        
        // Creates the dictionary on first save, updates an existing key or adds a new one, so each
        // key holds only the latest JSON.
        if (saveData.keybinds == null)
        {
            saveData.keybinds = new Dictionary<string, string>
            {
                { KEY, value }
            };
        }
        else if (saveData.keybinds.ContainsKey(KEY))
        {
            saveData.keybinds[KEY] = value;
        }
        else
        {
            saveData.keybinds.Add(KEY, value);
        }
        
        // Persisting happens before the event so listeners see saved data.
        SaveSystem.SaveSettings();

        OnAnyChanges?.Invoke();
    }
    
    public static void SaveBind(InputAction action)
    {
        if (action == null)
        {
            Debug.Log("Input Action is null");
            return;
        }

        // No overrides JSON means nothing is saved and no event is raised.
        if (string.IsNullOrEmpty(action.SaveBindingOverridesAsJson())) return;
        
        SaveBind(CreateValidKey(action), action.SaveBindingOverridesAsJson());
    }
    
    #endregion
    
    #region Loading

    public static string GetBind(string KEY)
    {
        var saveData = PersistentSettingsData.Get();
        
        // Missing settings, dictionary or key all yield an empty string, which LoadBind treats as
        // nothing to load.
        if (saveData == null || saveData.keybinds == null || !saveData.keybinds.TryGetValue(KEY, out var binds))
        {
            return string.Empty;
        }
        
        return binds;
    }
    
    public static string GetBind(InputAction action)
    {
        return GetBind(CreateValidKey(action));
    }
    
    public static void LoadBind(InputAction action)
    {
        if (action == null)
        {
            Debug.Log("Input Action is null");
            return;
        }

        // The action is disabled while the overrides load, and is re-enabled only if it was
        // enabled before.
        bool originalEnabledState = action.enabled;
        
        action.Disable();
        
        var json = GetBind(action);
        if (!string.IsNullOrEmpty(json))
        {
            action.LoadBindingOverridesFromJson(json);
        }

        if (originalEnabledState)
        {
            action.Enable();
        }
    }

    public static void ForceInvokeOnAnyChanges()
    {
        OnAnyChanges?.Invoke();
    }

    #endregion
    
    #region Removing Keybind

    public static void RemoveSavedBind(string KEY)
    {
        if (string.IsNullOrEmpty(KEY))
        {
            Debug.Log("KEY is invalid");
            return;
        }
        
        PersistentSettingsData.Get().keybinds?.Remove(KEY);

        OnAnyChanges?.Invoke();
    }
    
    public static void RemoveSavedBind(InputAction action)
    {
        if (action == null)
        {
            Debug.Log("Action is null");
            return;
        }
        
        // The stored entry is dropped first, then the live overrides are cleared while the action
        // is disabled.
        RemoveSavedBind(CreateValidKey(action));
        
        var originalEnabledState = action.enabled;

        action.Disable();
        action.RemoveAllBindingOverrides();
        if (originalEnabledState)
        {
            action.Enable();
        }

        // Saves the action's overrides JSON after clearing; if that JSON is empty, SaveBind writes
        // nothing.
        SaveBind(action);
    }

    public static void RemoveAllSavedBind()
    {
        InputManager.Instance.RemoveAllSavedKeybinds();
    }
    
    #endregion
    
    #region Cleaning

    private static string CreateValidKey(string value)
    {
        return REBINDKEY + value;
    }

    public static string CreateValidKey(InputAction action)
    {
        if (action == null)
        {
            Debug.Log("Input Action is null");
            return string.Empty;
        }
        
        // Example: map "Map" and action "Jump" give "INPUT_SAVED_KEY_Map_Jump".
        return CreateValidKey(action.actionMap.name + "_" + action.name);
    }

    #endregion

    public void RemoveSavedKeys()
    {
        RemoveAllSavedBind();
    }


}
