/*
 * Shows on an Image the icon for an input action's binding under the player's current control
 * scheme. Awake loads the shared table of InputKeySprites per scheme and resolves the action from
 * a reference or from the enum fields. Update watches the PlayerInput found by GetPlayerInput, and
 * when the scheme or the binding text changes it looks up a sprite by the binding's path key. When
 * no action was resolved, it uses schemeSprites instead. The last scheme seen is shared
 * statically, so icons that start later switch the PlayerInput to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class InputKeyIcon : MonoBehaviour
{
    [SerializeField] private InputActionReference inputActionReference;
    [SerializeField] private int inputIndex = 0;

    [SerializeField, Header("----- OBSOLETE! -----")] private ActionMap actionMap;
    [SerializeField] private Action action;

    [SerializeField] protected SchemeSprite[] schemeSprites;

    public static Dictionary<string, InputKeySprites> inputKeySprites;

    private Image image;
    private InputAction inputAction;
    private Sprite defaultSprite;
    private PlayerInput playerInput;
    private string currentScheme;
    private string currentBinding;
    private static string lastSchemeSet;

    private CharacterControls CharacterControls => InputManager.Instance.PInput;

    #region Functions
    private void Awake()
    {
        SetInputDictionary();
        image = GetComponent<Image>();
        defaultSprite = image.sprite;
        // The reference wins, and the enum pair is only used when no reference is assigned.
        inputAction = inputActionReference ? inputActionReference.action : GetInputActionFromEnums();
    }

    private void Start()
    {
        if (GetPlayerInput() && !string.IsNullOrEmpty(lastSchemeSet) && playerInput.currentControlScheme != lastSchemeSet)
        {
            Debug.Log(name + ".InputKeyIcon.Start: Switching CurrentControlScheme from " + playerInput.currentControlScheme + " to " + lastSchemeSet, this);
            playerInput.SwitchCurrentControlScheme(lastSchemeSet);
        }
    }

    private void Update()
    {
        // Skips work unless the scheme changed or, with an action, the text of its first matching
        // binding changed. Since && binds tighter than ||, the scheme check and the binding check
        // form one clause.
        if (!image || !GetPlayerInput()
            || currentScheme == playerInput.currentControlScheme
            && (inputAction == null || currentBinding == GetSchemeBinding(inputAction, currentScheme).ToString()))
        {
            return;
        }

        lastSchemeSet = currentScheme = playerInput.currentControlScheme;

        // An empty scheme leaves the current sprite in place.
        if (string.IsNullOrEmpty(currentScheme))
        {
            return;
        }

        if (inputAction != null)
        {
            currentBinding = GetSchemeBinding(inputAction, currentScheme).ToString();
        }

        Sprite schemeSprite = inputAction != null ? GetIcon_InputKeySprites() : GetIcon_SchemeSprites();
        // Falls back to the sprite the Image had at Awake when no icon matches.
        image.sprite = schemeSprite ? schemeSprite : defaultSprite;
    }

    public static void SetInputDictionary()
    {
        // Built once and shared by all icons. Keys must equal the control scheme names exactly,
        // and Resources.Load gives null for a missing asset.
        if (inputKeySprites == null)
        {
            inputKeySprites = new Dictionary<string, InputKeySprites>()
            {
                { "Keyboard & Mouse", Resources.Load<InputKeySprites>("InputIcons/KeyboardIconsSO") },
                { "Switch", Resources.Load<InputKeySprites>("InputIcons/SwitchIconsSO") },
                { "VCSModern", Resources.Load<InputKeySprites>("InputIcons/AtariIconsSO") },
                { "Gamepad", Resources.Load<InputKeySprites>("InputIcons/GamepadIconsSO") }
            };
        }
    }

    enum ActionMap
    {
        UI,
        Gameplay,
    }

    enum Action
    {
        Navigate,
        Submit,
        Cancel,
        Click,
        ScrollWheel,
        MiddleClick,
        RightClick,
        Customization,
        ShowPreset,
        ShowProfile,
        SpecialAttack,
        Interact,
    }

    private Sprite GetIcon_InputKeySprites()
    {
        return GetInputSprite(inputAction, currentScheme);
    }

    private InputAction GetInputActionFromEnums()
    {
        switch (actionMap)
        {
            // Only Submit, Cancel and SpecialAttack resolve; any other pairing yields null, which
            // makes Update use schemeSprites.
            case ActionMap.UI:
                return action switch
                {
                    Action.Submit => CharacterControls.UI.Submit,
                    Action.Cancel => CharacterControls.UI.Cancel,
                    _ => null,
                };
            case ActionMap.Gameplay:
                return action switch
                {
                    Action.SpecialAttack => CharacterControls.Character.SpecialAttack,
                    _ => null,
                };
            default:
                return null;
        }
    }

    private Sprite GetIcon_SchemeSprites()
    {
        return schemeSprites.FirstOrDefault(ss => ss.scheme == currentScheme)?.sprite;
    }
    #endregion

    #region InputKeySprites

    public Sprite GetInputSprite(InputAction input, string currentScheme)
    {
        try
        {
            // An unknown scheme has no sprite table, so no icon is shown.
            if (!inputKeySprites.TryGetValue(currentScheme, out var schemeSprites))
            {
                return null;
            }

            var schemeBinding = GetSchemeBinding(input, currentScheme, inputIndex);
            return GetSprite(schemeSprites, schemeBinding.ToString());
        }
        catch (Exception e)
        {
            // Errors while resolving are logged and treated as no icon.
            Debug.LogException(e);
            return null;
        }
    }

    private Sprite GetSprite(InputKeySprites inputKeySprites, string currentBind)
    {
        return inputKeySprites[GetBindKey(currentBind)];
    }

    private static InputBinding GetSchemeBinding(InputAction input, string currentScheme, int inputIndex = 0)
    {
        if (string.IsNullOrEmpty(currentScheme))
        {
            return default;
        }

        // This is a substring match on the binding's text, so any binding whose text names the
        // scheme anywhere counts. inputIndex skips earlier matches, and too few matches give a
        // default binding.
        return input.bindings
            .Where(binding => binding.ToString().Contains(currentScheme))
            .Skip(inputIndex)
            .FirstOrDefault();
    }


    public static string GetBindKey(string currentBind)
    {
        if (string.IsNullOrEmpty(currentBind))
        {
            return currentBind;
        }

        // For example, "Submit:<Keyboard>/enter[Keyboard & Mouse]" splits into two parts and
        // yields "enter". "a/b/c[x]" has three parts, so those from the second on are rejoined
        // into "b/c" before cutting at '['.
        string[] bindArray = currentBind.Split('/');
        string bind;

        if (bindArray.Length > 2)
        {
            bind = string.Join("/", bindArray, 1, bindArray.Length - 1);
            bind = bind.Split('[')[0];
        }
        else
        {
            bind = bindArray[1].Split('[')[0];
        }
        return bind;
    }
    #endregion

    #region PlayerInput
    private bool GetPlayerInput()
    {
        // A found PlayerInput is cached, but a null result is not, so the search repeats on the
        // next call.
        if (playerInput) return playerInput;
        PlayerInput[] playerInputs = FindObjectsOfType<PlayerInput>();

        // Picks, in order: the only instance, the only active and enabled one, the only one named
        // "Player 1", and otherwise the first found or null.
        if (playerInputs.Length == 1)
        {
            return playerInput = playerInputs[0];
        }

        var enabledPlayerInput = playerInputs.Where(i => i.gameObject.activeInHierarchy && i.enabled);
        if (enabledPlayerInput.Count() == 1)
        {
            return playerInput = enabledPlayerInput.First();
        }

        enabledPlayerInput = playerInputs.Where(i => i.gameObject.name == "Player 1");
        if (enabledPlayerInput.Count() == 1)
        {
            return playerInput = enabledPlayerInput.First();
        }
        return playerInput = playerInputs.FirstOrDefault();
    }
    #endregion

    #region Support Classes
    /// <summary>
    /// Pairs a scheme name with the sprite shown for it when no input action is resolved.
    /// </summary>
    [Serializable]
    public class SchemeSprite
    {
        public string scheme;
        public Sprite sprite;
    }
    #endregion
}
