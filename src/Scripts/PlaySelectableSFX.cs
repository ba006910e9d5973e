/*
 * Plays the UI hover sound when the pointer enters the Selectable. OnEnable adds a PointerEnter
 * entry to an existing or newly added EventTrigger, and OnDisable clears the trigger's entries.
 */
using UnityEngine;
using UnityEngine.UI;
using CalveDex.Managers;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Selectable))]
public class PlaySelectableSFX : MonoBehaviour
{
    private Selectable _selectable = null;
    private EventTrigger trigger;

    private void OnEnable()
    {
        // Reuses the Selectable on the object, or adds a base one.
        if (!(_selectable = GetComponent<Selectable>()))
        {
            _selectable = gameObject.AddComponent<Selectable>();
        }

        if (!(trigger = gameObject.GetComponent<EventTrigger>()))
        {
            trigger = gameObject.AddComponent<EventTrigger>();
        }

        var entry = new EventTrigger.Entry
        {
            eventID = EventTriggerType.PointerEnter
        };
        entry.callback.AddListener((eventData) =>
        {
            PlayOnHoverSFX();
        });
        trigger.triggers.Add(entry);
    }

    private void OnDisable()
    {
        // Removes all entries, including ones added by other components.
        trigger.triggers.Clear();
    }
    
    private void PlayOnHoverSFX()
    {
        AudioManager.Services.PlaySfx("OnHover", AudioManager.Services.UISoundEffectsList, null, 0f);
    }
}
