using System.Collections.Generic;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[DisallowMultipleComponent]
public class TutorialPopupDisplayManager : MonoBehaviour, IPopupDisplay
{
    [SerializeField]
    [Header("Asset Dependencies")]
    private ObjectiveTutorialPopupDisplay _objectiveTutorialPopupDisplayPrefab;

    [Header("Local Dependencies")]
    [SerializeField] private Transform _popupListTransform;

    private readonly HashSet<ObjectiveTutorialPopupDisplay> _currentlyShownPopups = new HashSet<ObjectiveTutorialPopupDisplay>();
    private readonly Queue<ObjectiveTutorialPopupInfo> _queuedPopups = new Queue<ObjectiveTutorialPopupInfo>();

    public void AddPopupDisplay(ObjectiveTutorialPopupInfo info)
    {
        //Add new popup to queue to be shown
        _queuedPopups.Enqueue(info);

        //Orchestrator add generic object to keep track of currently existing popups
        PopupDisplayOrchestrator.EnqueuePopup(this);
    }

    //StartPopupDisplay() and RefreshPopupDisplay() are all from the IPopupDisplay interface
    //We can use StartPopupDisplay() and RefreshPopupDisplay() interchangeably
    public void StartPopupDisplay()
    {
        ShowAllQueuedPopups();
    }
    public void RefreshPopupDisplay()
    {
        ShowAllQueuedPopups();
    }

    private void ShowAllQueuedPopups()
    {
        // Drains the whole queue, so every popup added before this call appears at once. Popups
        // added later wait for the next start or refresh.
        while(_queuedPopups.TryDequeue(out ObjectiveTutorialPopupInfo popupInfo))
        {
            CreatePopup(popupInfo);
        }
    }

    private void CreatePopup(ObjectiveTutorialPopupInfo info)
    {
        var popup = Instantiate(_objectiveTutorialPopupDisplayPrefab, _popupListTransform);
        popup.Initialize(this, info);
        _currentlyShownPopups.Add(popup);
    }

    public void RemovePopup(ObjectiveTutorialPopupDisplay popup)
    {
        // The orchestrator is told the display has finished only once the last shown popup is
        // removed. Removing a popup that is not in the set changes nothing, but the count check
        // still runs.
        _currentlyShownPopups.Remove(popup);

        //if no popups are being currently shown
        if(_currentlyShownPopups.Count == 0)
        {
            PopupDisplayOrchestrator.OnPopupDisplayFinished(); //Let orchestrator know we are finished with displaying popups for the moment
        }
    }
}
