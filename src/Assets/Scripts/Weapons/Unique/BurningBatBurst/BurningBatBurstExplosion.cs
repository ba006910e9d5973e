/*
 * One-shot area hit: after Initialize places it, Start hits each damageable within
 * _radiusMultiplier of its position once through the attached PlayerWeapon.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class BurningBatBurstExplosion : Weapon
    {
        [SerializeField]
        [Header("Local Dependencies")]
        private PlayerWeapon _playerWeapon;
        [SerializeField]
        private float _radiusMultiplier;

        public void Initialize(in Vector3 position)
        {
            base.transform.position = position;
        }
        void Start()
        {
            foreach (IDamageable damageable in DamageableHelper.FindAllDamageablesInCircle(transform.position, _radiusMultiplier))
            {
                _playerWeapon.HitDamageable(damageable, 0f, 1f);
            }
        }
        private void OnValidate()
        {
            // In the editor, fills the player weapon from the same object when it is unset.
            if (_playerWeapon == null)
            {
                _playerWeapon = GetComponent<PlayerWeapon>();
            }
        }
    }
}
