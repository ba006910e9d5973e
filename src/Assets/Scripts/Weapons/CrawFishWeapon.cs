/*
 * Summons crawfish around the player in waves of up to four, at the diagonals, on a repeating
 * cooldown. Update advances the cooldown during play and holds it frozen while a wave sequence
 * runs. It then calls Attack, which starts the Co_CrawFishSpawn coroutine. IsAttacking is set for
 * the whole run of the coroutine, so Update and other weapons can tell that the sequence is still
 * going.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Managers;

namespace CalveDex.Weapons
{
	public class CrawFishWeapon : Weapon
	{
		[Header("Asset Dependencies")]
		[SerializeField] CrawFishProjectile _crawFishProjectilePrefab;
		[Header("Settings")]
		[SerializeField] float _distanceFromPlayer;
		[SerializeField, Header("Events")] UnityEvent _onProjectileShot;

		const float ANGLE_OFFSET = 45f;

		bool _isDoubleCast;
		bool _doubleCastActive;

		void Start()
		{
			IsAttacking = false;
			CooldownCountdownMax = RechargeTime;
		}

		float _lastCountdownTime;

		void Update()
		{
			if(GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
			{
				return;
			}

			if (IsAttacking)
			{
				// Freeze the countdown while attacking
				CooldownCountdown = _lastCountdownTime;
			}
			else
			{
				CooldownCountdown += Time.deltaTime;
			}

			if (CooldownCountdown >= CooldownCountdownMax)
			{
				CooldownCountdown -= CooldownCountdownMax;
				_lastCountdownTime = CooldownCountdown;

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

				Attack();
			}
		}

		void Attack()
		{
			StartCoroutine(Co_CrawFishSpawn());
		}

		IEnumerator Co_CrawFishSpawn()
		{
			IsAttacking = true;
			int projectilesLeftToSpawnCount = ProjectileCount;

			// The speed is read once, so every wave of one attack uses the same value.
			float projectileSpeed = ProjectileSpeed;

			if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
			{
				_isDoubleCast = !_isDoubleCast;
			}

			while (projectilesLeftToSpawnCount > 0)
			{
				// The player's position is read again for each wave, so later waves follow a
				// moving player.
				Vector3 playerPosition = CharacterController.Services.transform.position;

				// Example: ProjectileCount 6 gives a wave of 4 with 2 left, a HitTimer pause, then
				// a wave of 2 with -2 left, which ends the loop.
				int projectilesToShootCount = Mathf.Clamp(projectilesLeftToSpawnCount, 0, 4);
				projectilesLeftToSpawnCount -= 4;

				for (int i = 0; i < projectilesToShootCount; i++)
				{
					// The offset gives 45, 135, 225 and 315 degrees, one crawfish per diagonal.
					float angle = i * 90 + ANGLE_OFFSET;
					Vector3 spawnPos = playerPosition + _distanceFromPlayer * new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0);
					// The crawfish is created on the player and given its ring point as a target,
					// so it moves outward from there.
					CrawFishProjectile crawFishProjectile = Instantiate(_crawFishProjectilePrefab, playerPosition, Quaternion.identity);
					crawFishProjectile.Initialize(spawnPos, projectileSpeed);
					crawFishProjectile.Owner = this;
				}

				_onProjectileShot?.Invoke();
				
				// No wait follows the final wave, so IsAttacking clears straight away.
				if(projectilesLeftToSpawnCount > 0)
				{
					yield return new WaitForSeconds(HitTimer);
				}
			}

			IsAttacking = false;
		}
	}
}
