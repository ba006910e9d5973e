/*
 * Adds UI sounds to a Button: a confirm sound on click, skipped while the title screen is
 * quitting, and a hover sound on pointer enter through an EventTrigger. OnEnable adds the
 * listeners and OnDisable removes them, so each enable cycle registers them once.
 */
using UnityEngine;
using UnityEngine.UI;
using CalveDex.Managers;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class PlayButtonSFX : MonoBehaviour 
{
    [SerializeField] private bool _playSoundOnPress = true;

    Button btn;
    private EventTrigger trigger;

    private void OnEnable()
    {
        btn = GetComponent<Button>();

        if (_playSoundOnPress)
        {
            btn.onClick.AddListener(PlayOnPressSFX);
        }
        
        // Reuses an EventTrigger already on the object, or adds one.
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
        btn.onClick.RemoveListener(PlayOnPressSFX);
        // Clears every entry on the trigger, not only the one added here, so re-enabling does not
        // stack hover entries.
        trigger.triggers.Clear();
    }

    private void PlayOnHoverSFX()
    {
        AudioManager.Services.PlaySfx("OnHover", AudioManager.Services.UISoundEffectsList, null, 0f);
    }

    public void PlayOnPressSFX()
    {
        // No confirm sound plays while quitting.
        if (TitleScreenManager.IsQuitting)
            return;

        AudioManager.Services.PlaySfx("Confirm", AudioManager.Services.UISoundEffectsList, null, 0f);
    }
}
