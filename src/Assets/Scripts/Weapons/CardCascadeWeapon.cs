/*
 * Fires bursts of cards in the four axis directions on a repeating cooldown, with a fast follow-up
 * burst after a bonus hit. Update advances the cooldown only during play and only while no burst
 * is running, then starts the Attack coroutine. Attack spawns groups of four through SpawnBullets.
 * Each card is kept in a set that its destruction callback prunes and OnDestroy clears.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
	public class CardCascadeWeapon : Weapon
	{
		[Header("Asset Dependencies")]
		[SerializeField] CardCascadeProjectile _cardCascadeProjectile;
		[Header("Local Dependencies")]
		[SerializeField] Transform _projectileSpawnPt;
		[SerializeField, Header("Events")] UnityEvent _onAttack;

		/// <summary>
		/// Cards still alive, kept so they can be destroyed together with the weapon.
		/// </summary>
		readonly HashSet<CardCascadeProjectile> _activeProjectiles = new();
		/// <summary>
		/// _isDoubleCast arms a short HitTimer cooldown for the next trigger. _doubleCastActive
		/// marks the attack that uses it, so that attack cannot arm another one.
		/// </summary>
		bool _isDoubleCast;
		bool _doubleCastActive;
		int _projectileCount;

		void Awake()
		{
			CooldownCountdownMax = RechargeTime;
			_projectileCount = ProjectileCount;
		}

		void Start()
		{
			_isAttacking = false;
		}

		bool _isAttacking;
		Vector3 posZ;
		int cardinalDirection;

		void Update()
		{
			if (_isAttacking)
			{
				return;
			}
			
			if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
			{
				return;
			}

			CooldownCountdown += Time.deltaTime;

			if (CooldownCountdown >= CooldownCountdownMax)
			{
				// Subtracting keeps the overshoot: a 2 s cooldown reached at 2.05 starts the next
				// cycle at 0.05.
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

				StartCoroutine(Attack());
			}
		}

		IEnumerator Attack()
		{
			if(SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
			{
				_isDoubleCast = !_isDoubleCast;
			}

			int projectilesShotCount = 0;
			float shootRate = HitTimer;
			_isAttacking = true;
			
			// Cards are fired in whole groups of four, so the count rounds up: with 6 the loop
			// runs at 0 and at 4 and spawns 8.
			while (projectilesShotCount < _projectileCount)
			{
				_onAttack?.Invoke();

				 float p = cardinalDirection / ProjectileCount;

				 SpawnBullets(p, transform.right);
				 SpawnBullets(p, transform.right * -1f);
				 SpawnBullets(p, transform.up);
				 SpawnBullets(p, transform.up * -1f);

				// The wait also follows the last group, so the cooldown stays paused for one extra
				// HitTimer.
				yield return new WaitForSeconds(shootRate);
				
				projectilesShotCount += 4;
			}

			_isAttacking = false;
			_projectileCount = ProjectileCount;
			cardinalDirection = 0;
		}

		public void SpawnBullets(float p, Vector3 direction)
		{
			CardCascadePrefab();

			CardCascadeProjectile CardCascadePrefab()
			{
				var cardCascadeProjectile = Instantiate(_cardCascadeProjectile, _projectileSpawnPt.position, Quaternion.identity);
				cardCascadeProjectile.Initialize((Quaternion.Euler(0,0, 360 * p) * direction), OnProjectileDestroyed);
				cardCascadeProjectile.Owner = this;
				_activeProjectiles.Add(cardCascadeProjectile);

				cardinalDirection += 1;

				cardinalDirection = Mathf.Clamp(cardinalDirection, 0, 4);
				return cardCascadeProjectile;
			}
			
		}

		void OnProjectileDestroyed(CardCascadeProjectile projectile)
		{
			_activeProjectiles.Remove(projectile);
		}

		void OnDestroy()
		{
			foreach (var _projectile in _activeProjectiles)
			{
				Destroy(_projectile.gameObject);
			}
		}
	}
}
