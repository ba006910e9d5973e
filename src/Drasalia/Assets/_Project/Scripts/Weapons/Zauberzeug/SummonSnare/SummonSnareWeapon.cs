/*
 * Summons one snare circle at _projectileSpawnTransform each time its cooldown elapses, using the
 * same double-cast cooldown scheme as the other timed weapons. The circles report player entry and
 * exit, and the weapon keeps a set of the circles the player stands in. While that set is
 * non-empty, it adds a flat armor bonus to the weapon stat modifiers and shows the leveling
 * visuals. A looping sound starts with the first active circle and stops when the last one is
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
	public class SummonSnareWeapon : Weapon
	{
		[Header("Settings")]
		[SerializeField] private float _armorBuffWhenStandingInsideCircle = 10;
		
		[Header("Asset Dependencies")]
		[SerializeField] private SummonSnareProjectile _symbolOfEvilProjectilePrefab;
		[SerializeField] private SFXClip _attackLoopSfxClip;

		[Header("Local Dependencies")]
		[SerializeField] private Transform _projectileSpawnTransform;

		[Header("Events")]
		[SerializeField, Tooltip("Called for each projectile.")] private UnityEvent _onProjectileShot;

		/// <summary>
		/// Holds the circles still alive. It drives the sound loop, and OnDestroy destroys what
		/// remains in it.
		/// </summary>
		private readonly HashSet<SummonSnareProjectile> _activeProjectiles = new HashSet<SummonSnareProjectile>();
		/// <summary>
		/// Holds the circles the player is inside. Being a HashSet, a repeated entry into the same
		/// circle counts once.
		/// </summary>
		private readonly HashSet<SummonSnareProjectile> _playerInsideProjectiles = new HashSet<SummonSnareProjectile>();

		private WeaponLevelingVisualsAddon _visualsAddon;
		
		private bool _isDoubleCast;
		private bool _doubleCastActive;
		/// <summary>
		/// Guards against adding or removing the armor bonus twice, which would push the shared
		/// Armor value off.
		/// </summary>
		private bool _isArmorBuffInEffect;

		private SFXClipPlayer _sfxClipPlayer;

		private void Awake()
		{
			_visualsAddon = GetComponent<WeaponLevelingVisualsAddon>();
			
			_sfxClipPlayer = GetComponent<SFXClipPlayer>();
		}

		private void Start()
		{
			CooldownCountdownMax = RechargeTime;

			// Start hides the buff visuals, so Awake must have found the addon.
			_visualsAddon.CurrentVisuals.SetActive(false);
		}

		private void Update()
		{
			if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
			{
				return;
			}
			
			CooldownCountdown += Time.deltaTime;

			if (CooldownCountdown < CooldownCountdownMax)
			{
				return;
			}

			CooldownCountdown -= CooldownCountdownMax;

			if (_isDoubleCast)
			{
				CooldownCountdownMax = HitTimer;
				_doubleCastActive = true;
				_isDoubleCast = false;
			}
			else
			{
				CooldownCountdownMax = RechargeTime;
				_doubleCastActive = false;
			}
			
			StartCoroutine(Attack());
		}

		private IEnumerator Attack()
		{
			if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
			{
				_isDoubleCast = !_isDoubleCast;
			}
			
			var projectile = Instantiate(_symbolOfEvilProjectilePrefab, _projectileSpawnTransform.position, Quaternion.identity);
		
			projectile.Initialize(OnProjectileDestroyed, this);
			projectile.Owner      = this;
			
			// This runs before the Add below, so the loop starts only when no circle was active
			// before this spawn.
			TryPlaySFXLoop();

			_activeProjectiles.Add(projectile);
			
			_onProjectileShot?.Invoke();
			
			for (var i = 0; i < ProjectileCount; i++)
			{
				yield return new WaitForSeconds(HitTimer);
			}
		}

		private void TryPlaySFXLoop()
		{
			if (_activeProjectiles.Count > 0)
			{
				return;
			}
			
			_sfxClipPlayer.PlayLoop(_attackLoopSfxClip);
		}
		
		public void AddPlayerInsideProjectile(SummonSnareProjectile projectile)
		{
			_playerInsideProjectiles.Add(projectile);
			ActivateArmorBuff();
		}

		public void RemovePlayerInsideProjectile(SummonSnareProjectile projectile)
		{
			_playerInsideProjectiles.Remove(projectile);
			DeactivateArmorBuff();
		}

		/// <summary>
		/// Applies only on the first circle entered. While the buff is already on, entering a
		/// second circle changes nothing.
		/// </summary>
		private void ActivateArmorBuff()
		{
			if (_playerInsideProjectiles.Count < 1
			    || _isArmorBuffInEffect)
			{
				return;
			}
			
			GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon).Armor += _armorBuffWhenStandingInsideCircle;
			
			_visualsAddon.CurrentVisuals.SetActive(true);

			_isArmorBuffInEffect = true;
		}
		
		/// <summary>
		/// Removes the buff only once the player has left every circle. Leaving one of two
		/// overlapping circles keeps it.
		/// </summary>
		private void DeactivateArmorBuff()
		{
			if (_playerInsideProjectiles.Count > 0
			    || !_isArmorBuffInEffect)
			{
				return;
			}
			
			GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon).Armor -= _armorBuffWhenStandingInsideCircle;
			
			_visualsAddon.CurrentVisuals.SetActive(false);

			_isArmorBuffInEffect = false;
		}

		/// <summary>
		/// Also removes the circle from the inside set, so a circle destroyed under the player
		/// drops the buff if it was the last one.
		/// </summary>
		private void OnProjectileDestroyed(SummonSnareProjectile projectile)
		{
			_activeProjectiles.Remove(projectile);
			RemovePlayerInsideProjectile(projectile);
			
			if (_activeProjectiles.Count == 0)
			{
				_sfxClipPlayer.StopLoop(_attackLoopSfxClip);
			}
		}
		
		/// <summary>
		/// Iterates over a ToList copy, so removals made by OnProjectileDestroyed cannot change the
		/// set while it is being enumerated.
		/// </summary>
		private void OnDestroy()
		{
			foreach (var fractal in _activeProjectiles.ToList())
			{
				Destroy(fractal.gameObject);
			}
		}
	}
}
