/*
 * Base class for components that spawn a weapon's visual prefab. SpawnVisual places it at the
 * visuals transform (or at this object), SpawnVisualFromDamageEnemy uses a damage event's position
 * and rotation, and SpawnVisualFromPositionAndRotation takes them directly. Each entry point
 * spawns nothing unless all _conditionsToSpawn are fulfilled for Weapon. It then asks the subclass
 * for a prefab index, clamps it and instantiates with the chosen rotation mode. A new instance may
 * be flipped upright and is given the weapon if it implements IHaveWeapon.
 */
using System.Linq;
using CalveDex.Weapons.ScriptableConditions;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalveDex.Weapons
{
    public abstract class WeaponVisualsSpawnerAddon : MonoBehaviour
    {
        [Header("Asset Dependencies")]
        [SerializeField, FormerlySerializedAs("_visualsByLevelPrefab")]
        private GameObject[] _visualsPrefabs;

        [Tooltip("Leave as null if needed to be instantiated in world space")]
        [Header("Local Dependencies - Optional")]
        [SerializeField] private Transform _visualsTransform;
        
        [Header("Settings")]
        [SerializeField] private WeaponScriptableCondition[] _conditionsToSpawn;
        [SerializeField] private RotationType _rotationType;
        [SerializeField] private Quaternion _customRotation;
        /// <summary>
        /// Parenting uses _visualsTransform even when SpawnVisual took its position from this
        /// object, so with no visuals transform the instance goes to the scene root.
        /// </summary>
        [SerializeField] private bool _isParentToVisualsTransform = true;
        [SerializeField] private bool _isAlwaysUpright;
        /// <summary>
        /// When set, a null prefab entry is skipped; otherwise the null reaches Instantiate.
        /// </summary>
        [SerializeField] private bool _handleNullVisualsPrefabs;
        
        [field: Header("Local Dependencies - Required")]
        [field: SerializeField, FormerlySerializedAs("_weapon")]
        public Weapon Weapon { get; private set; }

        public void SpawnVisual()
        {
            // All returns true for an empty array, so having no conditions means always spawning.
            if (!_conditionsToSpawn.All(condition => condition.IsFulfilled(Weapon)))
            {
                return;
            }

            Transform visualsTransform = _visualsTransform != null ? _visualsTransform : transform;
            GameObject visualsPrefab = _visualsPrefabs[GetVisualsToSpawnIndex()];
            
            InstantiateVisuals(visualsPrefab, visualsTransform.position, visualsTransform.rotation);
        }

        public void SpawnVisualFromDamageEnemy(DamageEnemyInfo damageEnemyInfo)
        {
            if (!_conditionsToSpawn.All(condition => condition.IsFulfilled(Weapon)))
            {
                return;
            }
            
            InstantiateVisuals(_visualsPrefabs[GetVisualsToSpawnIndex()], damageEnemyInfo.Position, damageEnemyInfo.Rotation);
        }
        
        public void SpawnVisualFromPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            if (!_conditionsToSpawn.All(condition => condition.IsFulfilled(Weapon)))
            {
                return;
            }
            
            InstantiateVisuals(_visualsPrefabs[GetVisualsToSpawnIndex()], position, rotation);
        }

        private void InstantiateVisuals(GameObject visualsPrefab, in Vector3 position, in Quaternion rotation)
        {
            if (_handleNullVisualsPrefabs && visualsPrefab == null)
            {
                return;
            }
            
            Transform parent = _isParentToVisualsTransform ? _visualsTransform : null;
            
            // Rotation modes: the caller's rotation, the fixed _customRotation, or the caller's
            // rotation followed by the custom one.
            if (_rotationType == RotationType.UseBaseRotation)
            {
                InitializeVisuals(Instantiate(visualsPrefab, position, rotation, parent));
            }
            else if (_rotationType == RotationType.UseCustomRotation)
            {
                InitializeVisuals(Instantiate(visualsPrefab, position, _customRotation, parent));
            }
            else if (_rotationType == RotationType.UseBaseRotationRotatedByCustom)
            {
                InitializeVisuals(Instantiate(visualsPrefab, position, rotation * _customRotation, parent));
            }
        }

        private void InitializeVisuals(GameObject instance)
        {
            if (_isAlwaysUpright)
            {
                Transform instanceTransform = instance.transform;

                // Only instances whose right axis points left are changed. The axis is mirrored
                // across the x axis, so (-0.6, 0.8) becomes (-0.6, -0.8), and the local y scale is
                // negated.
                if (instanceTransform.right.x < 0f)
                {
                    Vector3 rightMirrored = Vector3.Reflect(instanceTransform.right * -1f, Vector3.left);
                    Vector3 scale = instanceTransform.localScale;
                    scale.Scale(new Vector3(1f, -1f, 1f));

                    instanceTransform.right = rightMirrored;
                    instanceTransform.localScale = scale;
                }
            }

            // Runs right after Instantiate, before the instance's Start, so components such as
            // WeaponScalingByRadiusAddon start with the spawner's weapon.
            if (instance.TryGetComponent(out IHaveWeapon iHaveWeapon))
            {
                iHaveWeapon.Weapon = Weapon;
            }
        }
        
        private int GetVisualsToSpawnIndex()
        {
            // Clamping keeps a subclass index in range: with 3 prefabs, an index of 5 becomes 2
            // and -1 becomes 0.
            return Mathf.Clamp(GetVisualsToSpawnIndex_Internal(), 0, _visualsPrefabs.Length - 1);
        }

        /// <summary>
        /// In the editor, fills a missing Weapon from this object or a parent.
        /// </summary>
        protected virtual void OnValidate()
        {
            if (Weapon == null)
            {
                Weapon = GetComponentInParent<Weapon>();
            }
        }
        
        protected abstract int GetVisualsToSpawnIndex_Internal();

        public enum RotationType
        {
            UseBaseRotation,
            UseCustomRotation,
            UseBaseRotationRotatedByCustom,
        }
    }
}
