/*
 * Each frame, chooses between wheel-driven and selection-driven scrolling. Any mouse movement or
 * wheel input turns on ScrollRectPosition. A key press or controller use, while no mouse button is
 * held, hands control back to ScrollRectAutoScroll.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class ScrollRectInputManager : MonoBehaviour
{
    [SerializeField] private ScrollRectPosition rectPosition;
    [SerializeField] private ScrollRectAutoScroll rectAutoScroll;

    private bool mouseInput = false;
    private void Update()
    {
        var mouse = UnityEngine.InputSystem.Mouse.current;
        float deltaX = mouse == null ? 0f : mouse.delta.x.ReadValue();
        float deltaY = mouse == null ? 0f : mouse.delta.y.ReadValue();
        float scroll = mouse == null ? 0f : mouse.scroll.EvaluateMagnitude();
        Vector2 mouseDelta = new Vector2(deltaX, deltaY); ;


        if (mouseDelta.magnitude > 0 || scroll !=0)
            mouseInput = true;

        if (UnityEngine.InputSystem.Keyboard.current.anyKey.wasPressedThisFrame
           || InputManager.Instance.CurrentDevice == ControlDevice.Controller)
        {
            // Holding a mouse button keeps mouse mode even while keys are pressed.
            if (mouse == null || !mouse.IsPressed())
                mouseInput = false;
        }

        if (!mouseInput)
        {
            rectAutoScroll.enabled = true;
            rectPosition.enabled = false;
            return;
        }

        rectAutoScroll.enabled = false;
        rectPosition.enabled = true;
    }
}
