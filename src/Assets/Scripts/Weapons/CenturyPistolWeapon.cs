/*
 * Fires an evenly spaced ring of bullets around the holder on a cooldown, and boosts the other
 * weapons when an enemy is killed. Update advances the cooldown during play and calls Attack,
 * which may arm a quick follow-up cast. TryTriggerEvolutionEffect moves every idle equipped
 * weapon's cooldown closer to firing, but only after evolution. TryTriggerMovementSpeedPassive
 * applies a movement status unless its flag says one is already in effect.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Managers;

namespace CalveDex.Weapons
{
	public class CenturyPistolWeapon : Weapon
	{
		/// <summary>
		/// The fraction of each weapon's full cooldown that a kill skips once the weapon is
		/// evolved.
		/// </summary>
		[SerializeField, Header("Settings"), Range(0f, 1f)] float _evolutionEffectCooldownReductionOnEnemyKilledPercent = 0.15f;
		[SerializeField, Min(0f)] float _projectileSpawnFromCenterRadius = 0.1f;
		[Header("Asset Dependencies")]
		[SerializeField] CenturyPistolProjectile _centuryPistolProjectilePrefab;
		[SerializeField, Header("Events")] UnityEvent<Vector3, Quaternion> _onAttack;

		UnityEvent<Vector3, Quaternion> _onProjectileShot;

		public bool IsMovementSpeedIncreaseOnEnemyKilledInEffect
		{
			get;
			set;
		}

		float _rechargeTimeCountdown;
		float _projectileCount;
		bool _isDoubleCast;
		bool _doubleCastActive;

		void Awake()
		{
			_projectileCount = ProjectileCount;
			CooldownCountdownMax = RechargeTime;
		}

		void Update()
		{
			if(GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
			{
				return;
			}

			CooldownCountdown += Time.deltaTime;

			if(CooldownCountdown >= CooldownCountdownMax)
			{
				// The leftover time past the threshold carries into the next cycle. After a bonus,
				// the next cycle uses HitTimer instead of RechargeTime.
				CooldownCountdown -= CooldownCountdownMax;

				if(_isDoubleCast)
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

				Attack();
			}
		}

		void Attack()
		{
			if(SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
			{
				_isDoubleCast = !_isDoubleCast;
			}
			float currZ = transform.eulerAngles.z;
			Vector3 spawnPos = transform.position;

			for(int i = 0; i < _projectileCount; i++)
			{
				// The ring starts at the holder's own z rotation. Four bullets at z = 30 fly at
				// 30, 120, 210 and 300 degrees.
				float angle = currZ + 360f / _projectileCount * i;

				// Calculate angle.

				float angleToRad = angle * Mathf.Deg2Rad;
				Quaternion pseudoRotation = Quaternion.Euler(0, 0, angle);
				Vector2 pseudoDirection = new Vector2(Mathf.Cos(angleToRad), Mathf.Sin(angleToRad));

				// Spawn projectiles.

				Vector3 projectileSpawnPos = spawnPos + (Vector3)(pseudoDirection * _projectileSpawnFromCenterRadius);

				{
					CenturyPistolProjectile courierBullet = Instantiate(_centuryPistolProjectilePrefab, projectileSpawnPos, pseudoRotation);
					courierBullet.Initialize(this, pseudoDirection);
					courierBullet.Owner = this;
				}

				_onProjectileShot?.Invoke(projectileSpawnPos, pseudoRotation);
			}

			_projectileCount = ProjectileCount;
			_onAttack?.Invoke(transform.position, transform.rotation);
		}

		public void TryTriggerMovementSpeedPassive()
		{
			if(IsMovementSpeedIncreaseOnEnemyKilledInEffect)
			{
				return;
			}

			GameplayManager.Services.ApplyStatus(StatusType.CenturyPistolMovementBonus);
		}

		public void TryTriggerEvolutionEffect()
		{
			if(!IsEvolved)
			{
				return;
			}

			foreach(Weapon weapon in WeaponManager.Services.EquippedWeapons)
			{
				if(!weapon.IsAttacking)
				{
					// Example: max 2 s, countdown 1.0 and 15 % give 1.3. A countdown of 1.9 would
					// reach 2.2, so it is capped at 2.0 and the weapon fires on its next Update.
					var cooldownReduction = weapon.CooldownCountdownMax * _evolutionEffectCooldownReductionOnEnemyKilledPercent;
					var newCountdown = Mathf.Min(weapon.CooldownCountdownMax, weapon.CooldownCountdown + cooldownReduction);

					weapon.CooldownCountdown = newCountdown;
				}
			}
		}
	}
}
