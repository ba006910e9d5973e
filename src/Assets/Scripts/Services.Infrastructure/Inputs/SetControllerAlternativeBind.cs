/*
 * Copies the controls of a chosen set of serialized controller actions onto the second binding
 * slots of the game's input actions. For UI movement and character movement, it copies them onto
 * move parts 11 to 14. Affected actions are disabled while overrides are applied, re-enabled
 * afterwards, and then every touched action is saved through InputRebindManager. The index
 * argument chooses which control of each source action is copied.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class SetControllerAlternativeBind : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one callers reach.
    /// </summary>
    public static SetControllerAlternativeBind Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Source actions configured in the inspector; only their resolved controls are read.
    /// </summary>
    public InputAction submit;
    public InputAction cancel;
    public InputAction up;
    public InputAction left;
    public InputAction right;
    public InputAction down;
    public InputAction specialAttack;
    public InputAction showChart;
    public InputAction pause;
    public InputAction reroll;
    public InputAction grabVictim;
    public InputAction banish;
    public InputAction previousCategory;
    public InputAction nextCategory;
    public InputAction openNightmare;
    public InputAction nightmareChart;

    private CharacterControls CharacterControls => InputManager.Instance.PInput;
    private CharacterControls.UIActions UI => CharacterControls.UI;
    private CharacterControls.CharacterActions Characters => CharacterControls.Character;

    public void SetControllerBind(int index)
    {
        // toOverride.index is the target binding slot; the bare index is the method argument,
        // captured from SetControllerBind.
        void Rebind((InputAction action, int index) toOverride, InputAction overrider)
        {            
            if (overrider.controls.Count == 0) return;
            // Clamps to the last control, e.g. index 1 with one control uses control 0. A source
            // with no controls is skipped.
            int trueIndex = index < overrider.controls.Count ? index : overrider.controls.Count - 1;
            toOverride.action.ApplyBindingOverride(toOverride.index, overrider.controls[trueIndex].path);
        }

        void DisableBind(InputAction action, int bindIndex)
        {
            // Overrides the binding at bindIndex with an empty path.
            action.ApplyBindingOverride(bindIndex, "");
        }

        // Character controls and the UI submit and move actions are disabled before overrides are
        // applied and enabled again at the end.
        CharacterControls.Disable();
        InputManager.Instance.UISubmit.action.Disable();
        InputManager.Instance.UIMove.action.Disable();

        // Each target gets the same source on both the generated UI map and the InputManager UI
        // action, so the two stay in step.
        Rebind((UI.Submit, 1), submit);
        Rebind((InputManager.Instance.UISubmit.action, 1), submit);

        Rebind((UI.Cancel, 1), cancel);
        Rebind((InputManager.Instance.UICancel.action, 1), cancel);
        
        // Bindings 6 to 9 of each of the three move actions are overridden with an empty path
        // before parts 11 to 14 receive the source controls.
        DisableBind(UI.Move, 9);
        DisableBind(UI.Move, 8);
        DisableBind(UI.Move, 7);
        DisableBind(UI.Move, 6);
        DisableBind(InputManager.Instance.UIMove, 9);
        DisableBind(InputManager.Instance.UIMove, 8);
        DisableBind(InputManager.Instance.UIMove, 7);
        DisableBind(InputManager.Instance.UIMove, 6);

        DisableBind(Characters.Move, 9);
        DisableBind(Characters.Move, 8);
        DisableBind(Characters.Move, 7);
        DisableBind(Characters.Move, 6);
        
        // Slots 11 to 14 take up, down, left and right in that order on all three move actions.
        Rebind((UI.Move, 11), up);
        Rebind((UI.Move, 12), down);
        Rebind((UI.Move, 13), left);
        Rebind((UI.Move, 14), right);
        Rebind((InputManager.Instance.UIMove, 11), up);
        Rebind((InputManager.Instance.UIMove, 12), down);
        Rebind((InputManager.Instance.UIMove, 13), left);
        Rebind((InputManager.Instance.UIMove, 14), right);
        Rebind((Characters.Move, 11), up);
        Rebind((Characters.Move, 12), down);
        Rebind((Characters.Move, 13), left);
        Rebind((Characters.Move, 14), right);

        Rebind((Characters.SpecialAttack, 1), specialAttack);

        Rebind((Characters.DPSChart, 1), showChart);

        Rebind((Characters.Pause, 1), pause);

        Rebind((Characters.GrabVictim, 1), grabVictim);

        Rebind((UI.Reroll, 1), reroll);

        Rebind((UI.Banish, 1), banish);

        Rebind((UI.OpenNightmareMode, 1), openNightmare);
        
        Rebind((UI.NightmareChart, 1), nightmareChart);

        Rebind((UI.CycleTabLeft, 1), previousCategory);
        Rebind((UI.CycleTabRight, 1), nextCategory);
        
        // UICancel is rebound above but is not among the actions disabled and re-enabled here.
        CharacterControls.Enable();
        InputManager.Instance.UISubmit.action.Enable();
        InputManager.Instance.UIMove.action.Enable();

        Save();
    }

    /// <summary>
    /// Saves each action rebound above, each under its own map and name key, plus the three
    /// InputManager UI actions.
    /// </summary>
    private void Save()
    {
        InputRebindManager.SaveBind(UI.Submit);
        InputRebindManager.SaveBind(UI.Cancel);
        InputRebindManager.SaveBind(UI.Move);
        InputRebindManager.SaveBind(Characters.Move);
        InputRebindManager.SaveBind(Characters.SpecialAttack);
        InputRebindManager.SaveBind(Characters.DPSChart);
        InputRebindManager.SaveBind(Characters.Pause);
        InputRebindManager.SaveBind(Characters.GrabVictim);
        InputRebindManager.SaveBind(UI.Reroll);
        InputRebindManager.SaveBind(UI.Banish);
        InputRebindManager.SaveBind(UI.CycleTabLeft);
        InputRebindManager.SaveBind(UI.CycleTabRight);
        InputRebindManager.SaveBind(UI.NightmareChart);
        InputRebindManager.SaveBind(UI.OpenNightmareMode);
        
        // extras
        InputRebindManager.SaveBind(InputManager.Instance.UISubmit);
        InputRebindManager.SaveBind(InputManager.Instance.UIMove);
        InputRebindManager.SaveBind(InputManager.Instance.UICancel);
    }
}
