/*
 * Records which nightmare-mode settings are active at the start of each level. While enabled it
 * listens for level start, and on each start it copies the ID of every active setting into the
 * current run's transient data.
 */
using UnityEngine;

namespace CalveDex.Managers
{
    [DisallowMultipleComponent]
    public class NightmareModeInGameTracker : MonoBehaviour
    {
        private void OnEnable()
        {
            LevelManager.Services.OnLevelStart.AddListener(OnLevelStarted);
        }

        private void OnLevelStarted()
        {
            foreach (var settingsData in NightmareModeData.Get().AllSettingsData)
            {
                if (settingsData.IsActive())
                {
                    AddActiveNightmareMode(settingsData.NightmareModeSettingsId);
                }
            }
        }

        private void AddActiveNightmareMode(NightmareModeSettingsId id)
        {
            CurrentRunTransientData.Get().AddActiveNightmareModeSettings(id);
        }

        private void OnDisable()
        {
            // The services object can already be gone when this component is disabled during
            // teardown, so unsubscribing is skipped then.
            if (LevelManager.Services == null)
                return;

            LevelManager.Services.OnLevelStart.RemoveListener(OnLevelStarted);
        }
    }
}
