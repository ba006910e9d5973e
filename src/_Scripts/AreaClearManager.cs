/*
 * Shows the area-clear banner for the active voice actor and highlights the message that belongs
 * to a given voice clip. Initialize first hides every actor group and message. With a clip, it
 * enables the matching actor's group and every message whose clip name matches, then activates its
 * own GameObject.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

public class AreaClearManager : MonoBehaviour {

    public List<AreaClearItem> areaClearItems;

    public void Initialize(VoiceClip vClip) {
        ClearAreaItems();

        // With no clip, everything stays hidden and this GameObject is not activated.
        if (!vClip) {
            return;
        }
        // The list index comes from a fixed actor order, and any unlisted actor falls back to 0.
        // areaClearItems must therefore be ordered GTL, UNCAGED, RENFIELD, DRACULA, FINEWATER.
        // Each item's voiceActor field is not consulted here.
        int actorIndex = 0;
        switch (VoiceOverManager.Services.currentVoiceActor) {
            case VoiceOverManager.VOICEACTOR.GTL:
                actorIndex = 0;
                break;
            case VoiceOverManager.VOICEACTOR.UNCAGED:
                actorIndex = 1;
                break;
            case VoiceOverManager.VOICEACTOR.RENFIELD:
                actorIndex = 2;
                break;
            case VoiceOverManager.VOICEACTOR.DRACULA:
                actorIndex = 3;
                break;
            case VoiceOverManager.VOICEACTOR.FINEWATER:
                actorIndex = 4;
                break;
        }

        areaClearItems[actorIndex].mainObject.SetActive(true);

        foreach (var message in areaClearItems[actorIndex].messages)
        {
            // Matching is by clip name, so every message whose clip shares that name is shown.
            if (vClip.Name == message.voiceCip.Name)
            {
                message.messageObj.SetActive(true);
            }
        }

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns every group and every message to inactive, so nothing from a previous call stays
    /// visible.
    /// </summary>
    private void ClearAreaItems()
    {
        foreach (var item in areaClearItems)
        {
            item.mainObject.SetActive(false);
           
            foreach (var message in item.messages)
            {
                message.messageObj.SetActive(false);
            }
        }
    }
}

[System.Serializable]
public class AreaClearItem
{
    public string actorName;
    public VoiceOverManager.VOICEACTOR voiceActor;

    public GameObject mainObject;

    public List<AreaClearMessage> messages;
}
[System.Serializable]
public class AreaClearMessage
{
    public VoiceClip voiceCip;
    public GameObject messageObj;
}
