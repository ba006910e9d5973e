using UnityEngine;

namespace CalveDex.Services
{
    /// <summary>
    /// Shows and hides the mouse cursor (GameplayManager enables it on menus, pause, level-up and game over, and hides it
    /// during play unless aiming support is on), hides it while the player is on a controller, and keeps the parent whose
    /// buttons alone may react to the pointer while a popup is open (see <see cref="PointerInteractionLimiterParentSetter"/>).
    /// </summary>
    [DisallowMultipleComponent]
    public class CursorManager : MonoBehaviour
    {
        private static CursorManager _;
        public static CursorManager Services => _ ? _ : _ = CalveDex.Services.Game.Services.Get<CursorManager>();

        [Header("Settings")]
        [SerializeField] private CursorLockMode _hiddenCursorLockMode = CursorLockMode.Locked;

        private bool _isCursorEnabled = true;
        private InputManager _inputManager;

        /// <summary>While set, only the selectables directly under this parent answer the pointer.</summary>
        public Transform PointerInteractionLimiterParent { get; private set; }

        /// <summary>True while the pointer is what moves through the UI: the cursor is enabled and the player is not on a controller.</summary>
        public bool IsUsedToNavigateUI => _isCursorEnabled && InputManager.StaticCurrentDevice != ControlDevice.Controller;

        private void OnEnable()
        {
            _inputManager = InputManager.Instance;
            _inputManager.OnControllerDeviceChanged += OnControllerDeviceChanged;

            ApplyCursorState();
        }

        private void OnDisable()
        {
            if (_inputManager != null)
            {
                _inputManager.OnControllerDeviceChanged -= OnControllerDeviceChanged;
            }
        }

        public void EnableCursor()
        {
            _isCursorEnabled = true;
            ApplyCursorState();
        }

        public void DisableCursor()
        {
            _isCursorEnabled = false;
            ApplyCursorState();
        }

        public void SetPointerInteractionLimiterParent(Transform parent)
        {
            PointerInteractionLimiterParent = parent;
        }

        public void RemovePointerInteractionLimiterParent()
        {
            PointerInteractionLimiterParent = null;
        }

        private void OnControllerDeviceChanged(ControlDevice currentDevice)
        {
            ApplyCursorState();
        }

        private void ApplyCursorState()
        {
            bool isVisible = IsUsedToNavigateUI;

            Cursor.visible = isVisible;
            Cursor.lockState = isVisible ? CursorLockMode.None : _hiddenCursorLockMode;
        }
    }
}
