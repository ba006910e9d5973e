/*
 * Turns mouse-wheel movement into scroll velocity on a ScrollRect each frame. Inertia is on only
 * while this component is enabled, which lets ScrollRectInputManager switch wheel scrolling on and
 * off.
 */
using UnityEngine;
using UnityEngine.UI;


public class ScrollRectPosition : MonoBehaviour
{
    public ScrollRect m_templateScrollRect;

    [SerializeField] private bool customScroll = false;
    public float scrollSpeed = 10.0f;


    private void OnEnable()
    {
        m_templateScrollRect.inertia = true;
        // With a deceleration rate this close to zero, the velocity set from the wheel dies out
        // almost at once, so each wheel step gives only a short push.
        m_templateScrollRect.decelerationRate = 0.00001f;
    }

    private void OnDisable()
    {
        m_templateScrollRect.inertia = false;
    }

    void Update()
    {
        UpdateScrollToSelected(m_templateScrollRect);
    }

    private void UpdateScrollToSelected(ScrollRect scrollRect)
    {
        var mouse = UnityEngine.InputSystem.Mouse.current;
        if (mouse == null)
            return;
        var scrollMouse = mouse.scroll.ReadValue();
        var scrollAmount = scrollMouse.y;
        // Frames without wheel movement leave the ScrollRect's current velocity untouched.
        if (Mathf.Abs(scrollAmount) <= float.Epsilon)
            return;

        // The branches differ only in sign. With speed 10, a wheel y of 120 gives a velocity of
        // -1200 by default and +1200 with customScroll.
        if (!customScroll)
        {
            // Clamping first pulls an overscrolled position back into 0..1 before the new velocity
            // is applied.
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
            scrollRect.velocity = new Vector2(0f, -scrollAmount * scrollSpeed);
        }
        else
        {
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
            scrollRect.velocity = new Vector2(0f, scrollAmount * scrollSpeed);
        }
    }
}
