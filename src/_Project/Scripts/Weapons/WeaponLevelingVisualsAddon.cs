/*
 * Shows a visuals prefab matching the weapon's level, one array entry per level, and swaps it when
 * the weapon's data raises LeveledUp. An evolved weapon uses the entry one past its level. The
 * current instance is exposed as CurrentVisuals. It is placed under _visualsTransform when one is
 * set, or in world space at this position otherwise, and it can be detached when this object is
 * destroyed.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    /// <summary>
    /// Runs ahead of default-order scripts, so its Start builds the first visuals before their
    /// Start methods run.
    /// </summary>
    [DefaultExecutionOrder(-10)]
    public class WeaponLevelingVisualsAddon : MonoBehaviour
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private GameObject[] _visualsByLevelPrefabs;
        
        [Header("Local Dependencies - Optional")]
        [Tooltip("Leave as null if needed to be instantiated in world space")]
        [SerializeField]
        private Transform _visualsTransform;

        [Header("Settings")]
        [Tooltip("Automatically switch visuals on level up.")]
        [SerializeField]
        private bool _isAutoChangeOnLevelUp = true;
        [Tooltip("Detach from parent when this GameObject is destroyed.")]
        [SerializeField]
        private bool _isAutoDetachVisualsOnDestroy;
        
        /// <summary>
        /// -1 means no visuals have been shown yet. OnAfterLeveledUp relies on this to allow the
        /// first refresh even with auto change turned off.
        /// </summary>
        private int _currentVisualsLevel = -1;
        private GameObject _currentVisualsPrefab;
        private Weapon _weapon;
        
        public GameObject CurrentVisuals { get; private set; }
        
        private void Awake()
        {
            _weapon = GetComponent<Weapon>();
        }

        private void Start()
        {
            RefreshVisuals();
        }

        private void OnEnable()
        {
            // Awake on the same object runs before OnEnable, so _weapon is already set here.
            _weapon.Data.LeveledUp += OnAfterLeveledUp;
        }
        
        private void OnDisable()
        {
            _weapon.Data.LeveledUp -= OnAfterLeveledUp;
        }

        public void RefreshVisuals()
        {
            int weaponLevel = _weapon.Level;
            if (_weapon.IsEvolved)
            {
                // Evolution shifts the lookup by one. For example, level 3 uses index 2 normally
                // and index 3 once evolved, so the array needs an entry past the top level.
                weaponLevel++;
            }

            if (_currentVisualsLevel == weaponLevel) // cached level check
            {
                return;
            }
            _currentVisualsLevel = weaponLevel;
            // The level is cached before the switch, so a null entry leaves the old visuals in
            // place and is not retried until the level changes.
            SwitchVisuals(_visualsByLevelPrefabs[_currentVisualsLevel - 1]);
        }

        public void OnAfterLeveledUp(int newLevel)
        {
            // newLevel is not used; RefreshVisuals reads the level from the weapon.
            if (!_isAutoChangeOnLevelUp && _currentVisualsLevel >= 0)
            {
                return;
            }
            RefreshVisuals();
        }
        
        private void SwitchVisuals(GameObject newVisualsPrefab)
        {
            // The same prefab means no rebuild. For example, two levels that share a prefab keep
            // the existing instance.
            if (_currentVisualsPrefab == newVisualsPrefab)
            {
                return;
            }

            if (newVisualsPrefab == null)
            {
                return;
            }
            
            if (CurrentVisuals != null)
            {
                Destroy(CurrentVisuals);
            }

            if (_visualsTransform != null) // if there's provided transform for visuals, instantiate under it
            {
                CurrentVisuals = Instantiate(newVisualsPrefab, _visualsTransform);
            }
            else // just instantiate in world space with same transform as parent
            {
                // World-space visuals copy only the position and keep identity rotation; they
                // don't follow this object afterwards.
                CurrentVisuals = Instantiate(newVisualsPrefab);
                CurrentVisuals.transform.position = transform.position;
                CurrentVisuals.transform.rotation = Quaternion.identity;
            }
            
            _currentVisualsPrefab = newVisualsPrefab;
        }

        public void PlayCurrentVFX()
        {
            // Only a ParticleSystem on the visuals' root object is played, and visuals must
            // already exist.
            if (CurrentVisuals.TryGetComponent(out ParticleSystem ps))
            {
                ps.Play();
            }
        }

        private void OnDestroy()
        {
            if (_isAutoDetachVisualsOnDestroy && CurrentVisuals != null)
            {
                // Unparenting lets visuals created under _visualsTransform outlive this object,
                // where that transform lies within this object's hierarchy.
                CurrentVisuals.transform.SetParent(null);
            }
        }
    }
}
