/*
 * Launches a ring of platters spread evenly around a full circle on a repeating cooldown. Update
 * advances the cooldown during play and calls Attack, which may arm a quick follow-up cast. Every
 * platter is given this transform and a destruction callback that drops it from the tracked set.
 * OnDestroy removes any platters still alive.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
	public class DecorativePlatterWeapon : Weapon
	{
		[Header("Asset Dependencies")]
		[SerializeField] DecorativePlatterProjectile _decorativePlatterProjectilePrefab;
		[Header("Local Dependencies")]
		[SerializeField] Transform _projectileSpawnPt;
		[SerializeField, Header("Events")] UnityEvent _onAttack;
		
		readonly HashSet<DecorativePlatterProjectile> _activeProjectiles = new();
		
		bool _isDoubleCast;
		bool _doubleCastActive;
		int _projectileCount;
		
		void Awake()
		{
			CooldownCountdownMax = RechargeTime;
			_projectileCount = ProjectileCount;
		}

		void Update()
		{
			if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
			{
				return;
			}

			CooldownCountdown += Time.deltaTime;

			if (CooldownCountdown >= CooldownCountdownMax)
			{
				// Overshoot is kept. A bonus from the previous attack makes this cycle HitTimer
				// long and blocks it from arming another.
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

			for (int i = 0; i < _projectileCount; i++)
			{
				DecorativePlatterProjectile procurementSolventProjectile = Instantiate(_decorativePlatterProjectilePrefab, _projectileSpawnPt.position, Quaternion.identity);
				// Directions start at this object's left. Four platters get p = 0, 0.25, 0.5 and
				// 0.75, which means 0, 90, 180 and 270 degrees from it.
				float p = (float)i / _projectileCount;
				Vector3 direction = transform.right * -1;
				procurementSolventProjectile.Initialize(transform, (Quaternion.Euler(0, 0, 360f * p) * direction), OnProjectileDestroyed);
				procurementSolventProjectile.Owner = this;
				_activeProjectiles.Add(procurementSolventProjectile);
			}

			// The count is refreshed after firing, so a level-up only changes the next attack.
			_projectileCount = ProjectileCount;
			_onAttack?.Invoke();
		}

		void OnProjectileDestroyed(DecorativePlatterProjectile projectile)
		{
			_activeProjectiles.Remove(projectile);
		}

		void OnDestroy()
		{
			foreach (var courierLetterProjectile in _activeProjectiles)
			{
				Destroy(courierLetterProjectile.gameObject);
			}
		}
	}
}
