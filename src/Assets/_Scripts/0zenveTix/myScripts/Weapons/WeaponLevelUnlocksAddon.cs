/*
 * Shows or hides a list of GameObjects by weapon level each time the component is enabled. Entries
 * whose index is below the level (plus one when evolved) are activated and the rest deactivated;
 * level 2, not evolved, activates entries 0 and 1 only. Null entries are skipped, and a level
 * change while enabled takes effect on the next enable.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class WeaponLevelUnlocksAddon : MonoBehaviour
    {
        [Header("Asset Dependencies")]
        [SerializeField] private GameObject[] _gameObjectToUnlockByLevel;
        
        private Weapon _weapon;
        
        private void Awake()
        {
            _weapon = GetComponent<Weapon>();
        }

        private void OnEnable()
        {
            int weaponLevel = _weapon.Level;
            if (_weapon.IsEvolved)
            {
                weaponLevel++;
            }

            for (int i = 0; i < _gameObjectToUnlockByLevel.Length; i++)
            {
                GameObjectToSetActive(_gameObjectToUnlockByLevel[i], i < weaponLevel);
            }
        }
        
        private void GameObjectToSetActive(GameObject gameObjectToActivate, bool isActive)
        {
            if (gameObjectToActivate != null)
            {
                gameObjectToActivate.SetActive(isActive);
            }
        }
    }
}
