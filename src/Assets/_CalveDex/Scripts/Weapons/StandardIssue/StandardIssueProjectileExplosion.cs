/*
 * Damages every damageable inside a circle around the spawn point, once, in Start, through the
 * sibling PlayerWeapon.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    internal class StandardIssueProjectileExplosion : Weapon
    {
        [Header("Settings")]
        [SerializeField] private float _radiusMultiplier = 0.04f;

        [Header("Local Dependencies")]
        [SerializeField] private PlayerWeapon _playerWeapon;
        
        private int _pierce;
        
        public void Initialize(in Vector3 position, int pierce)
        {
            transform.position = position;
            // Instantiate followed by Initialize completes before Unity calls Start, so Start
            // already sees the position and pierce set here.
            _pierce = pierce;
        }

        private void Start()
        {
            // Radius grows with pierce: pierce 5 at the default multiplier of 0.04 gives 0.2, and
            // pierce 0 gives 0. Non-enemy damageables are hit too, with no cap on their number.
            foreach (IDamageable damageable in DamageableHelper.FindAllDamageablesInCircle(transform.position, _pierce * _radiusMultiplier))
            {
                _playerWeapon.HitDamageable(damageable);
            }
        }
        
        private void OnValidate()
        {
            if (_playerWeapon == null)
            {
                _playerWeapon = GetComponent<PlayerWeapon>();
            }
        }
    }
}
