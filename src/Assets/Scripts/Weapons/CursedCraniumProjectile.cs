/*
 * A thrown head that grows its explosion's bonus damage for each kill it makes. It subscribes to
 * AfterEnemyDamaged on its own PlayerWeapon, which is looked up lazily and then cached. It counts
 * only enemies that end up dead. InstantiateExplosion passes the clamped total to the explosion it
 * spawns.
 */
using UnityEngine;
using CalveDex.Managers;

namespace CalveDex.Weapons
{
	public class CursedCraniumProjectile : SeveredHeadProjectile
	{
		[SerializeField, Header("Local Dependencies")] CursedCraniumProjectileExplosion _explosion;
		[SerializeField, Header("Settings")] int _bonusMaxDamage = 5;

		PlayerWeapon _playerWeapon;
		int _bonusDamage;

		int BonusDamage
		{
			get => _bonusDamage;
			// The clamp caps the bonus: with a maximum of 5, seven kills still give 5.
			set => _bonusDamage = Mathf.Clamp(value, 0, _bonusMaxDamage);
		}

		PlayerWeapon PlayerWeapon => _playerWeapon = _playerWeapon != null ? _playerWeapon : GetComponent<PlayerWeapon>();
		
		void OnEnable()
		{
			PlayerWeapon.AfterEnemyDamaged += AfterEnemyDamaged;
		}

		void OnDisable()
		{
			PlayerWeapon.AfterEnemyDamaged -= AfterEnemyDamaged;
		}

		void AfterEnemyDamaged(Enemy enemy)
		{
			if(!enemy._isDead)
			{
				return;
			}

			BonusDamage++;
		}
		
		public void InstantiateExplosion()
		{
			var explosion = Instantiate(_explosion, transform.position, Unity.Mathematics.quaternion.identity);
			explosion.SetBonusDamage(BonusDamage);
		}
	}
}
