/*
 * Moves a rat swarm in a straight line and ties its collider, visual scale and looping audio to
 * the weapon data. The spawning weapon calls Initialize right after Instantiate, which stores the
 * direction and callback and flips the swarm visuals. Start runs later, applies Radius and sets
 * the Rigidbody2D velocity. On destroy, the stored callback tells the weapon that this projectile
 * is gone.
 */
using System;
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class ReverseRaticideProjectile : Weapon
    {
        [SerializeField]
        [Header("Internal Dependencies")]
        private CircleCollider2D _circleCollider;

        [Header("VFX Dependencies")]
        [SerializeField]
        private ParticleSystemRenderer[] _ratSwarmVFX;

        [SerializeField] GameObject vfxObj;
        [SerializeField] AudioSource audioSource;

        private Rigidbody2D _rb;
        private Vector2 _direction;
        private Action<ReverseRaticideProjectile> _onProjectileDestroyedCallback;

        private void Awake()
        {
            _rb = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// Must be called before Start runs, because Start turns _direction into velocity; an
        /// uninitialized projectile gets zero velocity.
        /// </summary>
        public void Initialize(in Vector2 direction, Action<ReverseRaticideProjectile> onProjectileDestroyedCallback)
        {
            _direction = direction;
            _onProjectileDestroyedCallback = onProjectileDestroyedCallback;
            FlipRats();
        }

        public void Start()
        {
            audioSource.Play();
            // Radius scales the VFX and the trigger collider together, so the visible swarm
            // matches the area it covers.
            vfxObj.transform.localScale = new Vector3(Radius, Radius, Radius);
            _circleCollider.radius = Radius;
            _rb.velocity = _direction * ProjectileSpeed;
        }

        private void Update()
        {
            // Only the audio follows the pause state here; it resumes as soon as the state returns
            // to Playing.
            if(GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                audioSource.Pause();
                return;
            }

            audioSource.UnPause();
        }
        private void FlipRats()
        {
            foreach (ParticleSystemRenderer particle in _ratSwarmVFX)
            {
                // The particles are mirrored when the swarm heads right or down: (0,-1) flips,
                // while (-1,0) and (0,1) do not. The 0.01 margin ignores near-zero components.
                if (_direction.x > 0.01f || _direction.y < -0.01f)
                {
                    particle.flip = new Vector2(1, 0);
                }
                else
                {
                    particle.flip = new Vector2(0, 0);
                }
            }
        }

        private void OnDestroy()
        {
            audioSource.Stop();
            // Lets the owning weapon drop this instance from its set of active projectiles.
            _onProjectileDestroyedCallback?.Invoke(this);
        }

        #region Unity
        [ContextMenu("Refresh")]
        // Add button in inspector
        private void OnValidate()
        {
            _circleCollider.radius = Data.Radius;
        }
        #endregion
    }
}
