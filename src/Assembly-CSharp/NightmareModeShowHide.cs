/*
 * A panel that stays active only when nightmare mode is unlocked and at least one setting is
 * active, and builds its icons in Awake; otherwise it deactivates itself. While enabled, each
 * NightmareChart input fires the animator's "Show" trigger.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

public class NightmareModeShowHide : MonoBehaviour
{
    public static readonly int TriggerHash = Animator.StringToHash("Show");
    
    [Header("Local Dependencies")]
    [SerializeField]
    private NightmareModeSettingsIconsDisplay _iconsDisplay;
    
    private Animator _animator;

    /// <summary>
    /// Fetches the Animator on first use and caches it; Unity's bool conversion also treats a
    /// destroyed animator as missing.
    /// </summary>
    protected Animator Animator => _animator ? _animator : _animator = GetComponent<Animator>();
    
    private void Awake()
    {
        var isAnyOptionActive = NightmareModeData.Get().AllSettingsData.Any(nmsd => nmsd.IsActive());
        
        if (NightmareModeData.Get().IsUnlocked && isAnyOptionActive)
        {
            _iconsDisplay.Initialize();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    
    private void OnEnable()
    {
        InputManager.Instance.PInput.UI.NightmareChart.performed += TriggerShowHide;
    }
    
    private void OnDisable()
    {
        InputManager.Instance.PInput.UI.NightmareChart.performed -= TriggerShowHide;
    }
    
    private void TriggerShowHide(InputAction.CallbackContext context)
    {   
        // Every press fires the same trigger; the animator's states decide what a press does.
        Animator.SetTrigger(TriggerHash);
    }
    
    private void OnValidate()
    {
        if (_iconsDisplay == null)
        {
            _iconsDisplay = GetComponentInChildren<NightmareModeSettingsIconsDisplay>();
        }
    }
}
