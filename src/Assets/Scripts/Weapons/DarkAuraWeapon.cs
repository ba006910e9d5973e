/*
 * Switches on a damaging aura for a set time, then waits out a cooldown before doing it again.
 * Update advances the cooldown only during play and only while no aura is active. When the
 * cooldown is reached, it starts the Attack coroutine. Attack parents the aura to this weapon,
 * shows the visuals, and destroys the aura and hides the visuals once the duration has run.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
	public class DarkAuraWeapon : Weapon
	{
		[Header("Asset Dependencies")]
		[SerializeField] DarkAuraProjectile _darkAuraProjectilePrefab;
		[SerializeField, Header("Events")] UnityEvent _onAttack;
		[SerializeField] UnityEvent _onEnd;
		
		bool _isDoubleCast;
		bool _doubleCastActive;
		bool isAttacking;

		[SerializeField] GameObject _visuals;

		void Start()
		{
			CooldownCountdownMax = RechargeTime;
			isAttacking = false;
		}

		void Update()
		{
			if(GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
			{
				return;
			}

			if(isAttacking)
			{
				return;
			}

			CooldownCountdown += Time.deltaTime;

			if(CooldownCountdown >= CooldownCountdownMax)
			{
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

			DarkAuraProjectile projectile = Instantiate(_darkAuraProjectilePrefab, transform.position, Quaternion.identity, transform);
			projectile.Owner = this;

			isAttacking = true;
			// Starting at -0.5 adds the projectile's half-second warm-up, so with Duration 3 the
			// aura lives about 3.5 s and hits for 3.
			float timer = -.5f;
			
			_visuals.SetActive(true);
			_onAttack?.Invoke();
			
			timer += Time.deltaTime;

			while(timer < Duration)
			{
				// One frame is waited per step, so the duration is measured in scaled game time.
				yield return null;

				timer += Time.deltaTime;
			}

			Destroy(projectile.gameObject);

			isAttacking = false;
			
			_visuals.SetActive(false);
			_onEnd?.Invoke();
		}
	}
}
