/*
 * Keeps a set of blades orbiting the weapon on rotated ellipses, with an orbit radius that pulses.
 * Every third pulse also raises critical chance. Start and each level-up top the blade list up to
 * ProjectileCount. During play, Update advances the revolution and pulse clocks, then positions
 * every blade and toggles the crit bonus. A looping sound follows the game state through the
 * GameStateChanged subscription made in OnEnable and removed in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Managers;

namespace CalveDex.Weapons
{
	public class CriticalCutterWeapon : Weapon
	{
		[SerializeField, Header("Settings")] float _minimumRadius = 0.25f;
		[SerializeField] float _normalDistance = 0.5f;
		[Header("Asset Dependencies")]
		[SerializeField] CriticalCutterProjectile _projectilePrefab;
		[SerializeField] AudioSource _attackLoopAudioSource;
		[SerializeField, Header("Events")] UnityEvent _onStart;
		[SerializeField] UnityEvent _onAdditionalEffectStarted;
		[SerializeField] UnityEvent _onAdditionalEffectStopped;

		readonly List<CriticalCutterProjectile> _activeProjectiles = new();
		const float TAU = 2f * Mathf.PI;

		/// <summary>
		/// _pulseCount counts completed pulses. The crit bonus is on while _pulseCount is a
		/// multiple of 3.
		/// </summary>
		List<int> _projectileSpritesIndex;
		bool _isDoubleCast;
		bool _isDoubleCastActive;
		int _projectileCount;
		int _pulseCount;
		float _timeElapsedInCurrentPulse;
		float _timeElapsedInCurrentRevolution;
		bool _isAdditionalEffectActive;

		void OnEnable()
		{
			Data.LeveledUp += OnLeveledUp;
			GameplayManager.Services.GameStateChanged += OnGameStateChanged;
		}

		void Start()
		{
			_pulseCount = 0;
			_timeElapsedInCurrentRevolution = 0f;
			CooldownCountdownMax = RechargeTime;
			CooldownCountdown = RechargeTime;
			// The list is still empty here. The blades are created by the OnLeveledUp call below.
			_projectileCount = _activeProjectiles.Count;
			
			OnLeveledUp(Level);
			
			_onStart.Invoke();
		}

		void OnLeveledUp(int currentLevel)
		{
			int desiredProjectileCount = ProjectileCount;
			int createdProjectilesCount = _activeProjectiles.Count;

			// Blades are only added, never removed: if fewer are wanted, the difference is
			// negative and the loop does nothing. With 3 existing blades and 5 wanted, 2 are
			// created.
			int remainingProjectilesToCreateCount = desiredProjectileCount - createdProjectilesCount;
			for (int i = 0; i < remainingProjectilesToCreateCount; i++)
			{
				CriticalCutterProjectile criticalCutterProjectile = Instantiate(_projectilePrefab, transform, false);
				criticalCutterProjectile.Initialize();
				criticalCutterProjectile.Owner = this;
				_activeProjectiles.Add(criticalCutterProjectile);
			}
		}

		void Update()
		{
			if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
			{
				return;
			}

			float projectileSpeed = ProjectileSpeed;
			// One orbit takes TAU / speed seconds. A speed of π gives a 2 s revolution.
			float totalRevolutionTime = TAU / projectileSpeed;
			float deltaDistance = projectileSpeed * Time.deltaTime;
			// The pulse phase grows by π per second, so one full pulse, a TAU phase, lasts 2 s
			// whatever the speed is.
			float deltaPulse = TAU * 0.5f * Time.deltaTime;

			_timeElapsedInCurrentPulse += deltaPulse;
			_timeElapsedInCurrentRevolution += Time.deltaTime;

			if (_timeElapsedInCurrentRevolution >= totalRevolutionTime)
			{
				_timeElapsedInCurrentRevolution -= totalRevolutionTime;
			}

			if (_timeElapsedInCurrentPulse >= TAU)
			{
				_timeElapsedInCurrentPulse -= TAU;
				++_pulseCount;
			}

			// The count is read again every frame, so blades added by a level-up join the orbit at
			// once.
			_projectileCount = _activeProjectiles.Count;

			UpdateProjectilePositions(totalRevolutionTime);
			UpdateAdditionalEffect();
		}


		IEnumerator Co_SpawnProjectiles()
		{
			const int PROJECTILE_COUNT = 1;
			
			for (int i = 0; i < PROJECTILE_COUNT; i++)
			{
				CriticalCutterProjectile criticalCutterProjectile = Instantiate(_projectilePrefab, transform);
				criticalCutterProjectile.Initialize();
				criticalCutterProjectile.Owner = this;
				_activeProjectiles.Add(criticalCutterProjectile);
			}

			yield return new WaitForSeconds(3f);

			for (int i = 0; i < PROJECTILE_COUNT; i++)
			{
				CriticalCutterProjectile projectile = _activeProjectiles[^1];
				_activeProjectiles.Remove(projectile);
				Destroy(projectile.gameObject);
			}
		}

		void UpdateProjectilePositions(float duration)
		{
			float currentRadiusSemisineLerped = Mathf.Sin(_timeElapsedInCurrentPulse);
			currentRadiusSemisineLerped = (currentRadiusSemisineLerped + 1f) / 2f;
			// The sine maps to 0..1, so the radius runs from _minimumRadius when the sine is at -1
			// up to Radius / (1 − _minimumRadius) + _minimumRadius when it is at +1.
			float currentRadius = Radius * currentRadiusSemisineLerped / (1f - _minimumRadius) + _minimumRadius;
			
			for (int i = 0; i < _projectileCount; i++)
			{
				CriticalCutterProjectile currentProjectile = _activeProjectiles[i];
				float normalizedCurrentProjectileIndex = i / (float)_projectileCount;
				// The ratio stays within -1..1. One revolution moves it by 1, which turns the
				// angle below by a full TAU. The index term staggers the blades: with 3 blades the
				// second is 4π/3 ahead of the first.
				float currentPosRatio = (_timeElapsedInCurrentRevolution / duration + normalizedCurrentProjectileIndex * 2) % 2 - 1;
				float currentRevolutionSemicircle = TAU * currentPosRatio;
				
				// Each blade's ellipse is turned by its share of 360 degrees. The long axis lies
				// along this vector and has length 1, while the short axis along unitX is scaled
				// by _normalDistance.
				Vector2 unitY = Quaternion.Euler(0, 0, 360f * normalizedCurrentProjectileIndex) * Vector2.right;
				Vector2 unitX = Quaternion.Euler(0, 0, 360f * normalizedCurrentProjectileIndex) * Vector2.down;
				
				Vector2 direction = unitY * Mathf.Sin(currentRevolutionSemicircle) + unitX * (Mathf.Cos(currentRevolutionSemicircle) * _normalDistance);

				Vector2 scaledDirection = direction * currentRadius;

				currentProjectile.MoveToTargetLocalPosition(in scaledDirection);
			}
		}

		void UpdateAdditionalEffect()
		{
			// The flag makes the +1 crit chance apply once on entering a bonus pulse and come off
			// once on leaving it. Because _pulseCount starts at 0, the bonus is on for the first 2
			// s, off for pulses 1 and 2, and on again at 3.
			if (!_isAdditionalEffectActive && _pulseCount % 3 == 0)
			{
				_isAdditionalEffectActive = true;
				CustomCritChanceAddition += 1f;

				_onAdditionalEffectStarted.Invoke();
			}
			else if (_isAdditionalEffectActive && _pulseCount % 3 != 0)
			{
				_isAdditionalEffectActive = false;
				CustomCritChanceAddition -= 1f;

				_onAdditionalEffectStopped.Invoke();
			}
		}

		public void SwitchToNormalVisuals()
		{
			foreach (var projectile in _activeProjectiles)
			{
				projectile.SwitchToNormalVisuals();
			}
		}

		public void SwitchToAdditionalEffectVisuals()
		{
			foreach (var projectile in _activeProjectiles)
			{
				projectile.SwitchToAdditionalEffectVisuals();
			}
		}
		
		void OnGameStateChanged(GameplayManager.GameplayState newGameState)
		{
			// The attack loop is audible only in Playing and stops in any other state.
			if(newGameState == GameplayManager.GameplayState.Playing)
			{
				_attackLoopAudioSource.Play();
			}
			else
			{
				_attackLoopAudioSource.Stop();
			}
		}

		void OnDisable()
		{
			Data.LeveledUp -= OnLeveledUp;
			
			// Unsubscribing from the game state event is skipped when no gameplay manager instance
			// is available. LeveledUp is always removed.
			if(GameplayManager.Services != null)
			{
				GameplayManager.Services.GameStateChanged -= OnGameStateChanged;
			}
		}
	}
}
