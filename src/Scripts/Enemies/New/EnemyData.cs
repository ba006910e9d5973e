/*
 * Defines an enemy type as an asset. Health, contact damage, speed, threat, experience and
 * cooldown are mostly derived from two tiers, one for health and one for speed. An override above
 * zero replaces the derived value for health, cooldown or contact damage. Whether the enemy has
 * been discovered is read from persistent stats by unique id, using the boss list for bosses.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace CalveDex.Managers
{
	[CreateAssetMenu(menuName = "Enemy")]
	public class EnemyData : ScriptableObject
	{
		#region Variables

		[Header("Values")]
		[SerializeField] string _uniqueId;
		[SerializeField] string _name;
		[SerializeField] string _canBeDiscover;
		[HideInInspector, SerializeField] int _difficultyRating;
		[HideInInspector, SerializeField] float _hp;
		[SerializeField, HideInInspector] float _expDrop;
		[SerializeField, HideInInspector] float _damage;
		[SerializeField, HideInInspector] float _contactDamage;
		[HideInInspector, SerializeField] float _movementSpeed;
		[HideInInspector, SerializeField] bool _isSlow = false;
		[SerializeField] bool _isBoss;
		[SerializeField] bool _isUnkillableOnSpawn;
		public Sprite compendiumIcon;
		[TextArea(2, 4), FormerlySerializedAs("_compendiumDescription")]
		[SerializeField] public string _compendiumDescriptionText;
		[SerializeField]
		public float _hpTier = 1;
		[SerializeField] public float _speedTier = 1;
		[SerializeField] public float _extraSpawnRateMulti = 1;

		[SerializeField] public float _optionalHpOverride = -1;
		[SerializeField] float _optionalCooldownOverride = -1;
		[SerializeField] float _optionalContactDamageOverride = -1;

		public string CanBeDiscover => _canBeDiscover;

		public bool HasDiscover
		{
			get
			{
				if (IsBoss)
				{
					return GameplayManager.GetPlayerPersistenceStats().GetBossessHasDiscover(_uniqueId);
				}

				return GameplayManager.GetPlayerPersistenceStats().GetEnemyHasDiscover(_uniqueId);
			}
		}
		#endregion Variables

		public float GetDamageTier()
		{
			// The damage tier grows with the gap between the two tiers: with health tier 3 and
			// speed tier 1 it is 3, and with equal tiers it is 1.
			return Mathf.Abs(_hpTier - _speedTier) + 1;
		}
		public float CalcHpFromTier()
		{
			// Health triples per tier: tier 1 gives 6, tier 2 gives 18 and tier 3 gives 54.
			return Mathf.Round(6 * Mathf.Pow(3, (_hpTier - 1)));
		}

		public float CalcFinalHp()
		{
			// Any override of zero or below, including the default -1, falls through to the tier
			// formula.
			if (_optionalHpOverride > 0) return _optionalHpOverride;
			return 	CalcHpFromTier();
		}
		public float CalcContactDamage()
		{
			if (_optionalContactDamageOverride > 0) return _optionalContactDamageOverride;
			// Contact damage doubles per damage tier: tier 1 gives 6 and tier 3 gives 24.
			return Mathf.Round(6 * Mathf.Pow(2, (GetDamageTier() - 1)));
		}
		public float CalcMovementSpeed()
		{
			// Speed tier 1 gives 1, tier 2 gives 1.4 and tier 3 gives 1.96.
			return Mathf.Pow(1.4f, (_speedTier - 1));
		}

		public float CalcThreatLevel()
		{
			// With health tier 2 and speed tier 1, the damage tier is 2 and the threat is 5.
			var output = _hpTier + _speedTier + GetDamageTier();
			return output;
		}
		public float CalcExp()
		{
			// Health tier 1 gives 9 experience, which is 1.5 times the 6 health from the tier
			// formula and ignores any health override.
			return 1.5f  * CalcHpFromTier();
		}
		public float CalcCooldown()
		{
			if (_optionalCooldownOverride > 0) return _optionalCooldownOverride;
			// With health tier 2 and speed tier 1, contact damage is 12 and threat is 5, giving
			// (12 + 5 - 1) / 1.25 = 12.8.
			return ((CalcContactDamage() + CalcThreatLevel() - _speedTier) / 1.25f);
		}

		private void OnValidate()
		{
			// The OR assignment sets the flag for bosses when the asset is edited and never clears
			// a flag that is already set.
			_isUnkillableOnSpawn |= IsBoss;
		}

		#region Properties

		public string UniqueId => _uniqueId;
		public string Name => _name;
		public int DifficultyRating => _difficultyRating;
		/// <summary>
		/// Reads through CalcFinalHp, so a positive override wins over the tier formula.
		/// </summary>
		public float HP => CalcFinalHp();
		public float ExpDrop => CalcExp();
		public float Damage => _damage;
		public float ContactDamage => CalcContactDamage();
		public float MovementSpeed
		{
			get => CalcMovementSpeed();
			set => _movementSpeed = value;
		}
		public bool Slow
		{
			get => _isSlow;
			set => _isSlow = value;
		}
		public bool IsBoss => _isBoss;
		
		public bool IsUnkillableOnSpawn => _isUnkillableOnSpawn;

		#endregion Properties
		
		#region Old Stats
		private string baseName => _name;
		private string baseID => _uniqueId;
		private float baseHP => CalcFinalHp();
		private int baseDifficultyRating => _difficultyRating;
		private float baseDmg => _damage;
		private float baseContactDmg => CalcContactDamage();
		private float baseMoveSpeed => CalcMovementSpeed();
		#endregion
	}
}
