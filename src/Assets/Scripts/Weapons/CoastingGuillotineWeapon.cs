/*
 * Throws a fan of guillotines spread evenly around a full circle on a repeating cooldown. Update
 * advances the cooldown during play and calls Attack, which may arm a quick follow-up cast. Every
 * projectile is given this transform and a destruction callback. The callback raises the end event
 * and drops the projectile from the tracked set. OnDestroy removes any projectiles left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Managers;

namespace CalveDex.Weapons
{
	public class CoastingGuillotineWeapon : Weapon
	{
		[Header("Asset Dependencies")]
		[SerializeField] CoastingGuillotineProjectile _projectilePrefab;
		[Header("Local Dependencies")]
		[SerializeField] Transform _projectileSpawnPt;
		[SerializeField, Header("Events")] UnityEvent _onAttack;
		[SerializeField] UnityEvent _onEnd;

		bool _isDoubleCast;
		bool _doubleCastActive;
		int _projectileCount;

		readonly HashSet<CoastingGuillotineProjectile> _activeProjectiles = new();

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
				CoastingGuillotineProjectile gunShopperProjectile = Instantiate(_projectilePrefab, _projectileSpawnPt.position, Quaternion.identity);
				// The circle starts at this object's left, -transform.right. Three projectiles get
				// p = 0, 1/3 and 2/3, which means 0, 120 and 240 degrees from that direction.
				float p = (float)i / _projectileCount;
				Vector3 direction = transform.right * -1;
				
				gunShopperProjectile.Initialize(transform, (Quaternion.Euler(0, 0, 360 * p) * direction), OnProjectileDestroyed);
				gunShopperProjectile.Owner = this;
				_activeProjectiles.Add(gunShopperProjectile);
			}

			_projectileCount = ProjectileCount;
			_onAttack?.Invoke();
		}

		void OnProjectileDestroyed(CoastingGuillotineProjectile projectile)
		{
			// The end event fires once per projectile, not once per attack.
			_onEnd?.Invoke();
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
