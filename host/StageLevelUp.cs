// The level-up screen of the stage's HUD: LevelUpManager and what its fields point at.
using CalveDex.Managers;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static class StageLevelUp
    {
        public static GameObject Build(Transform canvas)
        {
            var levelUp = Ui("LevelUp", canvas, typeof(LevelUpManager));
            levelUp.SetActive(false);
            return levelUp;
        }
    }
}
