/*
 * Holds a familiar's health, armor and life state, and connects its movement, actions,
 * invincibility, passives and visuals. An owner calls Initialize first. Initialize hands upgrade
 * data and transforms to the sibling components and computes MaxHp and Armor from base data plus
 * upgrade levels. The owner then drives OnUpdate, OnFixedUpdate and OnLateUpdate, which forward to
 * the actions, movement and visuals. Damage enters through TakeDamage: a surviving hit starts
 * timed invincibility and raises the non-lethal damage events, while a lethal hit calls Die, which
 * stops movement, unapplies passives and raises the death events. Each outcome is published both
 * as a C# event for code and as a UnityEvent for inspector wiring.
 */
using System;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalveDex.Pawns
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(FamiliarMovement))]
    [RequireComponent(typeof(FamiliarActionsController))]
    [RequireComponent(typeof(FamiliarInvincibilityHandler))]
    [RequireComponent(typeof(FamiliarPassivesController))]
    public class Familiar : MonoBehaviour, IPlayerDamageable, IPlayerKnockbackReceiver
    {
        [field: SerializeField]
        [field: Header("Local Dependencies")]
        public FamiliarActionsController FamiliarActionsController { get; private set; }
        [field: SerializeField]
        [field: FormerlySerializedAs("_familiarMovement")]
        public FamiliarMovement FamiliarMovement { get; private set; }
        [SerializeField]
        private FamiliarInvincibilityHandler _familiarInvincibilityHandler;
        [SerializeField]
        private FamiliarPassivesController _familiarPassivesController;
        [SerializeField]
        private FamiliarVisuals _familiarVisuals;
        [SerializeField]
        private Transform _centerTransform;

        [SerializeField]
        [Header("Events")]
        private UnityEvent _onHealed;
        [SerializeField]
        private UnityEvent _onDamageTakenNoDeath;
        [SerializeField]
        private UnityEvent _onDeath;
        [SerializeField]
        private UnityEvent _onSpawn;

        [SerializeField]
        [Header("VFX Dependencies")]
        private GameObject _spawnVFX;
        [SerializeField]
        private GameObject _deathVFX;

        /// <summary>
        /// C# events for code subscribers; FamiliarVisuals listens to DamageTakenNoDeath and Died.
        /// The matching UnityEvent fields above fire at the same points.
        /// </summary>
        public event Action Healed;
        public event Action DamageTakenNoDeath;
        public event Action Died;

        public FamiliarCommonData FamiliarCommonData { get; private set; }
        public FamiliarData FamiliarData { get; private set; }
        public bool IsAlive { get; private set; }
        public float MaxHp { get; private set; }
        public float Hp { get; private set; }
        public float Armor { get; private set; }
        /// <summary>
        /// True while the handler's counter is above zero, whether from post-hit windows or from
        /// Increment calls made by other code.
        /// </summary>
        public bool IsInvincible => _familiarInvincibilityHandler.IsInvincible;
        public Vector2 CenterPosition => _centerTransform.position;
        public Vector2 KnockbackOriginPosition => _centerTransform.position;

        /// <summary>
        /// Upgrade table keyed by stat. Initialize reads the MAXHP and ARMOR entries with the
        /// indexer, so both keys must be present or it throws KeyNotFoundException.
        /// </summary>
        private IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData> _familiarStatUpgradesIdToData;
        /// <summary>
        /// Invoked from OnDestroy with this familiar, so the owner that supplied it can react to
        /// the removal.
        /// </summary>
        private Action<Familiar> _onFamiliarDestroyedCallback;

        /// <summary>
        /// Must run before the first OnUpdate or OnFixedUpdate, because the sibling components read
        /// FamiliarCommonData and the transforms set here. index is passed on to movement, where it
        /// scales the stopping distance.
        /// </summary>
        public void Initialize(FamiliarCommonData familiarCommonData, FamiliarData familiarData, IReadOnlyDictionary<FamiliarStatUpgradeType, FamiliarStatUpgradeData> familiarStatUpgradesIdToData, Transform waypointTransform, Transform actionsFacingTransform, int index, Action<Familiar> onFamiliarDestroyedCallback)
        {
            FamiliarCommonData = familiarCommonData;
            FamiliarData = familiarData;
            _familiarStatUpgradesIdToData = familiarStatUpgradesIdToData;
            _onFamiliarDestroyedCallback = onFamiliarDestroyedCallback;

            FamiliarActionsController.Initialize(familiarStatUpgradesIdToData, actionsFacingTransform);
            FamiliarMovement.Initialize(waypointTransform, index);
            _familiarPassivesController.Initialize(familiarData.FamiliarPassivesData);

            FamiliarStatUpgradeData healthUpgradeData = _familiarStatUpgradesIdToData[FamiliarStatUpgradeType.MAXHP];
            FamiliarStatUpgradeData armorUpgradeData = _familiarStatUpgradesIdToData[FamiliarStatUpgradeType.ARMOR];
            // The upgrade bonus grows linearly with level. At 10 per level and level 3 it adds 30,
            // so a base MaxHealth of 100 gives MaxHp 130, and Hp starts full at that value.
            float familiarUpgradeMaxHp = healthUpgradeData.AddedStatUpgradeValuePerLevel * healthUpgradeData.CurrentLevel;
            float familiarUpgradeArmor = armorUpgradeData.AddedStatUpgradeValuePerLevel * armorUpgradeData.CurrentLevel;

            MaxHp = FamiliarData.MaxHealth + familiarUpgradeMaxHp;
            Hp = MaxHp;

            Armor = FamiliarData.Armor + familiarUpgradeArmor;
            IsAlive = true;
        }

        /// <summary>
        /// Unity message, called once before this object's first frame update. It spawns the VFX at
        /// the root position rather than at the center transform.
        /// </summary>
        public void Start()
        {
            Instantiate(_spawnVFX, transform.position, Quaternion.identity);
            _onSpawn?.Invoke();
        }

        /// <summary>
        /// These three are not Unity message names, so they run only when an owner calls them each
        /// frame, physics step and late frame.
        /// </summary>
        public void OnUpdate()
        {
            FamiliarActionsController.OnUpdate();
            FamiliarMovement.OnUpdate();
        }

        public void OnFixedUpdate()
        {
            FamiliarActionsController.OnFixedUpdate();
            FamiliarMovement.OnFixedUpdate();
        }

        public void OnLateUpdate()
        {
            _familiarVisuals.OnLateUpdate();
        }

        /// <summary>
        /// Returns the damage actually applied, or 0 when gameplay is not in the Playing state, the
        /// familiar is already dead, or it is invincible.
        /// </summary>
        public float TakeDamage(Enemy enemy, float value, bool activateIFrames = true, bool ignoreArmor = false,
            DamageType damageType = DamageType.Contact)
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return 0f;
            }

            if (Hp <= 0f || !IsAlive)
            {
                return 0f;
            }

            if (IsInvincible)
            {
                return 0f;
            }

            float armor = Armor;
            // Armor gives diminishing reduction via armor/(armor+120). For example, 30 armor gives
            // 30/150 = 0.2, so a 50 hit deals 40, and 120 armor halves damage. ignoreArmor skips
            // the reduction entirely.
            float damageReduction = ignoreArmor
                ? 0f
                : armor / (armor + 120f);

            // Every accepted hit deals at least 1, even with high armor or a tiny raw value; for
            // example, 0.5 raw becomes 1.
            float damage = Mathf.Max(value * (1f - damageReduction), 1f);

            Hp -= damage;
            if (Hp <= 0f)
            {
                Die();
            }
            else
            {
                // Only surviving hits start post-hit invincibility. It keeps IsInvincible true for
                // InvincibilityFramesDuration seconds, during which further TakeDamage calls
                // return 0.
                _familiarInvincibilityHandler.StartInvincibility(FamiliarCommonData.InvincibilityFramesDuration);

                DamageTakenNoDeath?.Invoke();
                _onDamageTakenNoDeath.Invoke();
            }

            return damage;
        }

        public void ReceiveKnockback(Vector2 force)
        {
            FamiliarMovement.ReceiveKnockback(force);
        }

        /// <summary>
        /// percent is a fraction: 0.25 of a base MaxHealth of 100 heals 25. The amount comes from
        /// FamiliarData.MaxHealth, without the upgrade bonus, and the result is clamped to the
        /// upgraded MaxHp. Both heal events fire even when Hp was already full.
        /// </summary>
        public void HealByPercentage(float percent)
        {
            float healAmount = FamiliarData.MaxHealth * percent;
            Hp = Mathf.Min(Hp + healAmount, MaxHp);

            _onHealed?.Invoke();
            Healed?.Invoke();
        }

        /// <summary>
        /// Forwards to the handler's counter for effects that hold invincibility open. Each
        /// increment needs a matching decrement before IsInvincible can turn off again.
        /// </summary>
        public void IncrementInvincibilityCounter(int value = 1)
        {
            _familiarInvincibilityHandler.IncrementInvincibilityCounter();
        }

        public void DecrementInvincibilityCounter(int value = 1)
        {
            _familiarInvincibilityHandler.DecrementInvincibilityCounter();
        }

        /// <summary>
        /// Public, so other code can kill the familiar directly. Order: movement and passives stop
        /// first, then subscribers such as the visuals' death trigger run, then the death VFX
        /// spawns at the center.
        /// </summary>
        public void Die()
        {
            Hp = 0f;
            IsAlive = false;

            FamiliarMovement.OnDeath();
            _familiarPassivesController.OnDeath();

            Died?.Invoke();
            _onDeath.Invoke();

            Instantiate(_deathVFX, _centerTransform.position, Quaternion.identity);
        }

        /// <summary>
        /// Unity calls this when the object is destroyed; the callback lets the owner release its
        /// reference.
        /// </summary>
        private void OnDestroy()
        {
            _onFamiliarDestroyedCallback?.Invoke(this);
        }

        /// <summary>
        /// Fills sibling references left empty in the inspector. OnValidate runs only in the
        /// editor, so these values must be saved with the object for builds.
        /// </summary>
        private void OnValidate()
        {
            if (FamiliarMovement == null)
            {
                FamiliarMovement = GetComponent<FamiliarMovement>();
            }

            if (_familiarInvincibilityHandler == null)
            {
                _familiarInvincibilityHandler = GetComponent<FamiliarInvincibilityHandler>();
            }

            if (FamiliarActionsController == null)
            {
                FamiliarActionsController = GetComponent<FamiliarActionsController>();
            }

            if (_familiarPassivesController == null)
            {
                _familiarPassivesController = GetComponent<FamiliarPassivesController>();
            }

            if (_familiarVisuals == null)
            {
                _familiarVisuals = GetComponent<FamiliarVisuals>();
            }
        }
    }
}
