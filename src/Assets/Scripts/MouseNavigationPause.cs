/*
 * Makes a button take EventSystem selection when the pointer enters it, both through an
 * EventTrigger entry added on enable and through IPointerEnterHandler. When the button loses
 * selection, its hover look is cleared, so mouse and gamepad show a single highlighted button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MouseNavigationPause : MonoBehaviour, IPointerEnterHandler, IDeselectHandler
{
    Button btn;
    EventTrigger trigger;

    private void OnEnable()
    {
        btn = GetComponent<Button>();
        if ((trigger = gameObject.GetComponent<EventTrigger>()) == false)
        {
            trigger = gameObject.AddComponent<EventTrigger>();
        }
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((eventData) => { SelectButton(); });
        trigger.triggers.Add(entry);
    }

    private void OnDisable()
    {
        btn.onClick.RemoveListener(SelectButton);
        // Removes every entry on the trigger, so repeated enables don't stack copies of the
        // PointerEnter entry.
        trigger.triggers.Clear();
    }

    public void SelectButton()
    {
        EventSystem.current.SetSelectedGameObject(this.gameObject);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!EventSystem.current.alreadySelecting)
        {
            EventSystem.current.SetSelectedGameObject(this.gameObject);
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        GetComponent<Selectable>().OnPointerExit(null);
    }
}
