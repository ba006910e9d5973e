/*
 * Keeps one list of every spawned familiar, spawns familiars from data, and drives their per-frame
 * callbacks only while the gameplay state is Playing. Initialize must run before any spawn,
 * because spawning reads the waypoint transform, the facing transform and the upgrade lookup that
 * it stores. Spawning adds the familiar to the list, updates current-run data, then raises
 * FamiliarSpawned. Each familiar receives OnFamiliarDestroyed as its callback, which removes it
 * from the list and raises FamiliarRemoved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Pawns;
using CalveDex.Services.Game;
using UnityEngine;

namespace CalveDex.Managers
{
    [DisallowMultipleComponent]
    public class FamiliarManager : MonoBehaviour
    {
        /// <summary>
        /// Resolved from Game.Services on first access and cached in _; Unity's overloaded null
        /// check also makes a destroyed instance count as null, so it is looked up again.
        /// </summary>
        public static FamiliarManager Services
        {
            get
            {
                if (_ == null)
                {
                    _ = Game.Services.Get<FamiliarManager>();
                }

                return _;
            }
        }
        private static FamiliarManager _;

        /// <summary>
        /// The backing field is excluded from Unity serialization, so the value is not stored with
        /// the component.
        /// </summary>
        [field: NonSerialized] public float FamiliarDamageAddition { get; set; }

        [Header("Asset Dependencies")]
        [SerializeField] private FamiliarCommonData _familiarCommonData;

        private readonly List<Familiar> _allFamiliars = new();

        private IReadOnlyList<FamiliarStatUpgradeData> _statUpgradeDatas;
        private IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData> _familiarStatUpgradesIdToData;

        private Transform _familiarWaypointTransform;
        private Transform _familiarActionsFacingTransform;

        public event Action<Familiar> FamiliarSpawned;

        public event Action<Familiar> FamiliarRemoved;

        public void Initialize(Transform familiarWaypointTransform, Transform familiarActionsFacingTransform)
        {
            _statUpgradeDatas = FamiliarStatUpgradeDataContainer.AllData;
            _familiarStatUpgradesIdToData = FamiliarStatUpgradeDataContainer.AllIdToData;
            _familiarWaypointTransform = familiarWaypointTransform;
            _familiarActionsFacingTransform = familiarActionsFacingTransform;
        }

        /// <summary>
        /// Candidates are all familiar data minus the data of familiars already in the list, each
        /// with weight 1, so the pick is uniform: with 5 entries and 2 present, each of the other 3
        /// has a one-in-three chance. If the pick returns null, nothing spawns and false is
        /// returned.
        /// </summary>
        public bool TrySpawnRandomFamiliar()
        {
            IEnumerable<FamiliarData> currentFamiliarData = _allFamiliars.Select(x => x.FamiliarData);
                
            FamiliarData familiarData = FamiliarDataContainer.AllData
                .Except(currentFamiliarData)
                .RandomElementByWeightDeterministic(_ => 1, UnityEngine.Random.value);

            if (familiarData == null)
            {
                return false;
            }

            SpawnFamiliar(familiarData);
            return true;
        }

        public void SpawnFamiliar(FamiliarId familiarId)
        {
            // The returned familiar is discarded; callers that need it use the FamiliarData
            // overload.
            SpawnFamiliar(FamiliarDataContainer.AllIdToData[familiarId]);
        }
        public Familiar SpawnFamiliar(FamiliarData familiarData)
        {
            //colors
            int familiarColorLevel = familiarData.costumeIndex;
  

            Familiar familiar = Instantiate(
                              familiarData.FamiliarPrefab, 
                              _familiarWaypointTransform.position, 
                              Quaternion.identity);


            // The count is read before the Add below, so the first familiar gets 0, the second 1,
            // and so on.
            familiar.Initialize(_familiarCommonData, familiarData,
                _familiarStatUpgradesIdToData, _familiarWaypointTransform, _familiarActionsFacingTransform,
                _allFamiliars.Count, OnFamiliarDestroyed);

           
            _allFamiliars.Add(familiar);

            // costumeIndex is used directly as an index, so it must be within FamiliarCostumes
            // whenever that list is non-empty.
            if (familiarData.FamiliarCostumes.Count > 0)
            {
                if (familiarData.FamiliarCostumes[familiarColorLevel].CostumeAnimation != null)
                {

                    familiar.gameObject.GetComponent<FamiliarVisuals>().Animator.runtimeAnimatorController = familiarData.FamiliarCostumes[familiarColorLevel].CostumeAnimation;
                    // This flag is written on the shared data object, not on the spawned instance.
                    familiarData.FamiliarCostumes[familiarColorLevel].equipCostume = true;
                }
                else
                {
                    Debug.Log("Familiar has no Other Costumes");
                }
              
            }
            else
            {
                Debug.Log("Familiar Costume List is Empty");
            }
             

            CurrentRunTransientData.Get().familiarsDiscovered.Add(familiarData.Id);
         

            // The special-attack familiar is recorded as discovered but not counted as summoned.
            if (familiarData.Id != FamiliarId.RichardTheWereloboSpecialAttack)
            {
                CurrentRunTransientData.Get().familiarSummoned.Value++;
            }
            CurrentRunTransientData.Get().OnFoundFamiliars(familiar);
            // Raised last, so listeners see the familiar already listed and the run data updated.
            FamiliarSpawned?.Invoke(familiar);

            return familiar;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            foreach (Familiar familiar in _allFamiliars)
            {
                familiar.OnUpdate();
            }
        }

        private void FixedUpdate()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            // Unlike Update and LateUpdate, the physics step is skipped for familiars that are not
            // alive.
            foreach (Familiar familiar in _allFamiliars)
            {
                if (familiar.IsAlive)
                {
                    familiar.OnFixedUpdate();
                }
            }
        }

        private void LateUpdate()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            foreach (Familiar familiar in _allFamiliars)
            {
                familiar.OnLateUpdate();
            }
        }

        public void DestroyAll()
        {
            // Iterates a copy because OnFamiliarDestroyed removes entries from _allFamiliars.
            foreach (Familiar familiar in _allFamiliars.ToList())
            {
                Destroy(familiar.gameObject);
            }
        }

        /// <summary>
        /// Handed to every familiar in Initialize as its destroy callback.
        /// </summary>
        private void OnFamiliarDestroyed(Familiar familiar)
        {
            _allFamiliars.Remove(familiar);
            FamiliarRemoved?.Invoke(familiar);
        }

        public void KillFamiliar(Familiar familiar)
        {
            familiar.Die();
        }

        public void TeleportFamiliarsToPlayer()
        {
            // Velocity is flattened to the XY plane and normalized; for velocity (3,4,2) the
            // direction is (0.6,0.8,0). A stationary player gives a zero vector, which puts every
            // familiar exactly on the player.
            Vector3 playerPosition = CharacterController.Services.GetPlayerPosition();
            Vector3 playerVelocity = CharacterController.Services.GetPlayerRigidbody().velocity;
            playerVelocity.z = 0;
            playerVelocity.Normalize();

            foreach (Familiar familiar in _allFamiliars)
            {
                // Each familiar lands 0.5 to 1.5 units ahead along the movement direction, turned
                // by up to 15 degrees either way around Z.
                Vector3 radius = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-15f, 15f)) * (playerVelocity * UnityEngine.Random.Range(0.5f, 1.5f));
                familiar.transform.position = playerPosition + radius;
            }
        }

        public void HealFamiliarsByPercentage(float percent)
        {
            foreach (Familiar familiar in _allFamiliars)
            {
                familiar.HealByPercentage(percent);
            }
        }
    }
}
