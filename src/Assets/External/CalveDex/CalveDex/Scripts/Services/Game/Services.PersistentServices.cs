using System;
using System.Collections.Generic;

namespace CalveDex.Services.Game
{
    public static partial class Services
    {
        /// <summary>
        /// UtilityManager carries the run's results back to the title scene: CurrentRunTransientData writes unlocksToShow,
        /// unlocksTutorial and the show*OnTitleScreen flags at the end of a run, and TitleScreenManager and
        /// MainMenuUnlockManager read them after SceneManager.LoadScene(0); PartnerSystemData fills endScreenUnlockables,
        /// which the title screen's achievements list reads. Nothing else in the game keeps it alive, so the locator keeps
        /// the first one it hands out.
        /// </summary>
        static partial void AddPersistentServices(HashSet<Type> persistentServices)
        {
            persistentServices.Add(typeof(UtilityManager));
        }
    }
}
