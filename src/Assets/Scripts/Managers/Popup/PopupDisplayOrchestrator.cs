/*
 * Shows popups one at a time through a single static queue. A popup enqueued while none is showing
 * starts at once, and later ones wait. Each popup must call OnPopupDisplayFinished when it ends so
 * the next queued one can start. The current popup and the queue are shared global state, cleared
 * on Unity's subsystem registration so they do not carry over between play sessions when domain
 * reload is off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalveDex.Managers
{
    public static class PopupDisplayOrchestrator
    {
        static readonly Queue<IPopupDisplay> _queuedPopupDisplays = new Queue<IPopupDisplay>();
        
        private static IPopupDisplay _currentPopupDisplay;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnSubsystemRegistration()
        {
            _queuedPopupDisplays.Clear();
            _currentPopupDisplay = null;
        }
        
        public static void EnqueuePopup(IPopupDisplay popupDisplay)
        {
            if (_currentPopupDisplay == null)
            {
                SetCurrentPopupType(popupDisplay);
                return;
            }
            
            // Enqueueing the popup already on screen refreshes it instead of queuing it again, and
            // a popup already waiting is not added twice.
            if (_currentPopupDisplay == popupDisplay)
            {
                _currentPopupDisplay.RefreshPopupDisplay();
            }
            else if (!_queuedPopupDisplays.Contains(popupDisplay))
            {
                _queuedPopupDisplays.Enqueue(popupDisplay);
            }
        }
        
        private static void SetCurrentPopupType(IPopupDisplay popupDisplay)
        {
            if (_currentPopupDisplay == popupDisplay)
            {
                _currentPopupDisplay.RefreshPopupDisplay();
                return;
            }
            
            _currentPopupDisplay = popupDisplay;
            _currentPopupDisplay.StartPopupDisplay();
        }
        
        public static void OnPopupDisplayFinished()
        {
            if (TryGetNextPopupDisplay(out var nextPopupDisplay))
            {
                SetCurrentPopupType(nextPopupDisplay);
            }
            else
            {
                _currentPopupDisplay = null;
            }
        }
        
        private static bool TryGetNextPopupDisplay(out IPopupDisplay popupDisplay)
        {
            // Null entries in the queue are discarded until a real popup is found or the queue is
            // empty.
            while(_queuedPopupDisplays.TryDequeue(out popupDisplay))
            {
                if(popupDisplay != null)
                    return true;
            }
            popupDisplay = null;
            return false;
        }
    }
}
