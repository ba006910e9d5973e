/*
 * An explosion that deals the stored bonus damage to every damageable in its secondary radius and
 * heals the player for kills. SetBonusDamage is called right after Instantiate. That runs before
 * this Start, since Unity defers Start, so the bonus is already set.
 */
using CalveDex.Managers;
using UnityEngine;

namespace CalveDex.Weapons
{
	public class CursedCraniumProjectileExplosion : PlagueRatProjectileExplosion
	{
		int _bonusDamage;

		protected override void Start()
		{
			var numberOfKilledEnemies = 0;

			foreach(var damagableObject in DamageableHelper.FindAllDamageablesInCircle(transform.position, RadiusSecondary))
			{
				_playerWeapon.HitDamageable(damagableObject, _bonusDamage, 0.5f, null, null);

				if(damagableObject.HP <= 0f)
				{
					numberOfKilledEnemies++;
				}
			}

			if(numberOfKilledEnemies > 0)
			{
				// Any kill heals: one kill heals 2 and two or more heal 4, whatever the count
				// above two.
				var healAmount = numberOfKilledEnemies > 1 ? 4 : 2;
				GameplayManager.Services.AddHp(healAmount);
			}
			
			_onStart?.Invoke();
		}

		public void SetBonusDamage(int bonusDamage)
		{
			_bonusDamage = bonusDamage;
		}
	}
}
