/*
 * Keeps a ring of bead projectiles orbiting the weapon instead of firing on a cooldown. Beads are
 * created as children in Start and on every level-up until there are ProjectileCount of them, and
 * each is given a sprite index drawn from a shuffled range. While the game state is Playing,
 * Update computes each bead's target offset from Time.time, on an elliptical loop whose scale
 * pulses over time. The looping attack sound starts and stops with game state changes, and the
 * subscription is tied to OnEnable and OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class MardiGrasBeadsWeapon : Weapon
    {
        private const float TAU = Mathf.PI * 2;

        [SerializeField]
        [Header("Settings")]
        private float _minimumRadius = 0.25f;
        
        [SerializeField]
        private float _normalDistance = 0.5f;

        [SerializeField]
        [Header("Asset Dependencies")]
        private MardiGrasBeadsProjectile _mardiGrasBeadsProjectilePrefab;

        [SerializeField]
        [Header("Local Dependencies")]
        private AudioSource _attackLoopAudioSource;
        
        private readonly List<MardiGrasBeadsProjectile> _mardiGrasBeadsProjectiles = new();
        private List<int> _projectileSpritesIndex;
        
        private bool _isDoubleCast;
        private bool _doubleCastActive;
        private int _projectileCount;

        private void OnEnable()
        {
            Data.LeveledUp += OnLeveledUp;
            // GameplayManager.Services must already exist when this component is enabled; on
            // disable it is null-checked, since it may be gone by then.
            GameplayManager.Services.GameStateChanged += OnGameStateChanged;
        }

        private void OnDisable()
        {
            Data.LeveledUp -= OnLeveledUp;
            if (GameplayManager.Services != null)
            {
                GameplayManager.Services.GameStateChanged -= OnGameStateChanged;
            }
        }
        
        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
            CooldownCountdown = RechargeTime;
            // The list is still empty at this point, and Update sets the count again on every
            // frame.
            _projectileCount = _mardiGrasBeadsProjectiles.Count;

            OnLeveledUp(Level);
        }

        private void OnLeveledUp(int currentLevel)
        {
            // Starts from the current count, so only the missing beads are added: 3 existing with
            // ProjectileCount 5 adds 2. No beads are removed here.
            for (int i = _mardiGrasBeadsProjectiles.Count; i < ProjectileCount; i++)
            {
                var projectile = Instantiate(_mardiGrasBeadsProjectilePrefab, transform);
                projectile.Initialize();
                projectile.Owner = this;
                _mardiGrasBeadsProjectiles.Add(projectile);
            }
            RandomizeSpritesForAllBeads();
        }

        private void RandomizeSpritesForAllBeads()
        {
            // A random permutation of 0..n-1, so no two beads get the same index; the sprite
            // component wraps indices above its slot count.
            _projectileSpritesIndex = Enumerable.Range(0, _mardiGrasBeadsProjectiles.Count)
                .OrderBy(_ => Random.value)
                .ToList();
            
            // Above level 9 the indices are still shuffled, but sprites are not reassigned, so
            // beads keep whatever they showed before.
            if (Level <= 9) // Max sprite level
            {
                for (var i = 0; i < _mardiGrasBeadsProjectiles.Count; i++)
                {
                    _mardiGrasBeadsProjectiles[i].SetSpriteIndex(_projectileSpritesIndex[i]);
                }
            }
        }

        private void OnGameStateChanged(GameplayManager.GameplayState newGameState)
        {
            if (newGameState == GameplayManager.GameplayState.Playing)
            {
                _attackLoopAudioSource.Play();
            }
            else
            {
                _attackLoopAudioSource.Stop();
            }
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            // Taken from the list each frame, so beads added or removed in the meantime are placed
            // from this frame on.
            _projectileCount = _mardiGrasBeadsProjectiles.Count;
            
            UpdateProjectilePositions();
        }

        /// <summary>
        /// Adds one temporary bead and reshuffles the sprites, then after 3 s destroys whichever
        /// bead is last in the list at that time.
        /// </summary>
        private IEnumerator Co_SpawnBonusBeads()
        {
            for (var i = 0; i < 1; i++)
            {
                var projectile = Instantiate(_mardiGrasBeadsProjectilePrefab, transform);
                projectile.Initialize();
                projectile.Owner = this;
                _mardiGrasBeadsProjectiles.Add(projectile);
            }
            RandomizeSpritesForAllBeads();
            
            yield return new WaitForSeconds(3f);
            
            for (var i = 0; i < 1; i++)
            {
                var projectile = _mardiGrasBeadsProjectiles.Last();
                _mardiGrasBeadsProjectiles.Remove(projectile);
                Destroy(projectile.gameObject);
            }
        }

        private void UpdateProjectilePositions()
        {
            float effectiveDuration = Duration;
            // Phase within one orbit: Time.time 10, ProjectileSpeed 0.5 and Duration 2 give 5 % 2
            // = 1, which is halfway round.
            float orbitProgress = Time.time * ProjectileSpeed % effectiveDuration;
            
            // The cosine term cycles between 0 and 1 every 2 s. With Radius 1 and _minimumRadius
            // 0.25, the scale swings between 0.25 and 1/0.75 + 0.25, or about 1.58.
            float dynamicRadius = Radius * ((Mathf.Cos(Mathf.PI * Time.time) + 1) / 2) / (1 - _minimumRadius) + _minimumRadius;

            for (int i = 0; i < _projectileCount; i++)
            {
                var mardiGrasBeadsProjectile = _mardiGrasBeadsProjectiles[i];

                // Calculate the normalized offset for the current projectile in the range [-1, +1]
                var projectileNormalized = i / (float) _projectileCount;
                // Phase plus an offset of 2*i/n per bead, wrapped into [-1, 1). With n = 4, i = 1
                // and half an orbit: 0.5 + 0.5 = 1, then 1 % 2 - 1 = 0, which gives an angle of 0.
                float normalizedOffset = (orbitProgress / effectiveDuration + projectileNormalized * 2) % 2 - 1;

                // Map the normalized offset to an angle in the range [-2π, +2π]
                float angle = TAU * normalizedOffset;

                // Each bead's ellipse is rotated by 360*i/n degrees, so 4 beads loop on axes 90
                // degrees apart.
                var tempPointAt0 = Quaternion.Euler(0, 0, 360 * projectileNormalized) * Vector2.right;
                var tempPointAt1 = Quaternion.Euler(0, 0, 360 * projectileNormalized) * Vector2.down;
                
                // Unit reach along the first axis and _normalDistance along the second: at angle
                // 0, bead 0 sits at (0,-0.5) before scaling.
                var location = tempPointAt0 * Mathf.Sin(angle) + tempPointAt1 * (Mathf.Cos(angle) * _normalDistance);
                var target = location * dynamicRadius;
                
                // The offset is relative to this weapon's world position, and the bead eases
                // toward it rather than jumping there.
                mardiGrasBeadsProjectile.MoveToTargetLocalPosition(target);
            }
        }
    }
}
