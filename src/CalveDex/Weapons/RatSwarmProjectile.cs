/*
 * Moves a rat swarm in a straight line at ProjectileSpeed with a trigger circle sized to Radius,
 * and mirrors its particle renderers to match the travel direction. Initialize must run before
 * Start, because Start reads the stored direction to set the velocity. The callback passed to
 * Initialize is raised from OnDestroy with this projectile.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class RatSwarmProjectile : Weapon
    {
        [Header("Internal Dependencies")]
        [SerializeField]
        private CircleCollider2D _circleCollider;

        [Header("VFX Dependencies")]
        [SerializeField]
        private ParticleSystemRenderer[] _ratSwarmVFX;

        private Rigidbody2D _rb;
        private Vector2 _direction;
        private System.Action<RatSwarmProjectile> _onProjectileDestroyedCallback;
    
        private void Awake()
        {
            _rb = GetComponent<Rigidbody2D>();
        }
    
        public void Initialize(in Vector2 direction, System.Action<RatSwarmProjectile> onProjectileDestroyedCallback)
        {
            _direction = direction;
            _onProjectileDestroyedCallback = onProjectileDestroyedCallback;
            FlipRats();
        }

        public void Start()
        {
            _circleCollider.radius = Radius;
            _rb.velocity = _direction * ProjectileSpeed;
        }

        private void FlipRats()
        {
            foreach (var ratSwarmFx in _ratSwarmVFX)
            {
                // Unflipped when moving right or downward, flipped on X otherwise: up (0,1) and
                // left (-1,0) flip, down (0,-1) does not. The 0.01 margin treats near-zero
                // components as zero.
                if (_direction.x > 0.01f || _direction.y < -0.01f)
                {
                    ratSwarmFx.flip = new Vector2(0f,0f);
                }
                else
                {
                    ratSwarmFx.flip = new Vector2(1f,0f);
                }
            }
        }

        private void OnDestroy()
        {
            // Lets the spawner drop its reference whenever this object is destroyed, whatever the
            // cause.
            _onProjectileDestroyedCallback?.Invoke(this);
        }
        
        [ContextMenu("Refresh")]
        private void OnValidate()
        {
            _circleCollider.radius = Data.Radius;
        }
    }
}
