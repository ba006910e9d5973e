using UnityEngine;
using CalveDex.Services;

/// <summary>
/// Forwards the limiter parent to the cursor manager. With no cursor manager registered, the call
/// does nothing.
/// </summary>
public class PointerInteractionLimiterParentSetter : MonoBehaviour
{
    public void SetPointerInteractionLimiterParent(Transform parent)
    {
        if (CursorManager.Services == null)
        {
            return; // Since the cursor manager is absent, the element will be interactable with mouse.
        }

        CursorManager.Services.SetPointerInteractionLimiterParent(parent);
    }
}
