using UnityEngine;
using UnityEngine.InputSystem;

public class ScrollRectInputManager : MonoBehaviour
{
    [SerializeField] private ScrollRectPosition rectPosition;
    [SerializeField] private ScrollRectAutoScroll rectAutoScroll;

    private bool mouseInput = false;
    private void Update()
    {
        float deltaX = UnityEngine.InputSystem.Mouse.current.delta.x.ReadValue();
        float deltaY = UnityEngine.InputSystem.Mouse.current.delta.y.ReadValue();
        float scroll = UnityEngine.InputSystem.Mouse.current.scroll.EvaluateMagnitude();
        Vector2 mouseDelta = new Vector2(deltaX, deltaY); ;


        if (mouseDelta.magnitude > 0 || scroll !=0)
            mouseInput = true;

        if (UnityEngine.InputSystem.Keyboard.current.anyKey.wasPressedThisFrame
           || InputManager.Instance.CurrentDevice == ControlDevice.Controller)
        {
            if (!UnityEngine.InputSystem.Mouse.current.IsPressed())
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
