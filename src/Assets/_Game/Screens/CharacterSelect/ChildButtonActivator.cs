using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Passes pointer click, enter, exit and move on this area to the first Selectable among its
/// children, so the whole area acts as that button.
/// </summary>
public class ChildButtonActivator : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerMoveHandler
{
    private Selectable childSelectable;

    /// <summary>
    /// Looked up once in Start. A child Selectable added later is not picked up, and with none
    /// found every handler does nothing.
    /// </summary>
    private void Start()
    {
        childSelectable = GetComponentInChildren<Selectable>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (childSelectable != null)
        {
            // Activate the pointer click event on the child button
            ExecuteEvents.Execute(childSelectable.gameObject, eventData, ExecuteEvents.pointerClickHandler);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (childSelectable != null)
        {
            // Activate the pointer enter event on the child button
            ExecuteEvents.Execute(childSelectable.gameObject, eventData, ExecuteEvents.pointerEnterHandler);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (childSelectable != null)
        {
            // Activate the pointer exit event on the child button
            ExecuteEvents.Execute(childSelectable.gameObject, eventData, ExecuteEvents.pointerExitHandler);
        }
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        if (childSelectable != null)
        {
            // Activate the pointer move event on the child button
            ExecuteEvents.Execute(childSelectable.gameObject, eventData, ExecuteEvents.pointerMoveHandler);
        }
    }
}
