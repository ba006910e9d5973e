/*
 * On Start, instantiates one prefab picked at random. The int overload of Random.Range excludes
 * its upper bound, so the index runs from 0 to Length-1 and the array needs at least one entry. A
 * null _visualsTransform puts the instance at the scene root.
 */
using CalveDex.Weapons.ScriptableConditions;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalveDex.Weapons
{
    public class WeaponRandomVisualsSpawnerAddon : MonoBehaviour
    {
        [Header("Asset Dependencies")]
        [SerializeField] private GameObject[] _visualsPrefabs;
        
        [Tooltip("Leave as null if needed to be instantiated in world space")]
        [Header("Local Dependencies - Optional")]
        [SerializeField] private Transform _visualsTransform;

        private GameObject _visuals;
        
        private void Start()
        {
            _visuals = Instantiate(_visualsPrefabs[Random.Range(0, _visualsPrefabs.Length)], _visualsTransform);
        }
    }
}
