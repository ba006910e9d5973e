/*
 * A trumpet projectile that flies at a constant ProjectileSpeed to its target and damages each
 * enemy it hits. It stuns and knocks back an enemy only the first time this projectile hits that
 * enemy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalveDex.Weapons
{
	public class SymphonysSurpriseProjectile : TrumpetProjectile
	{
		private readonly HashSet<Enemy> _pastTargets = new HashSet<Enemy>();

		protected override float CalculatedDuration()
		{
			var fromPosition = (Vector2) transform.position;
			var distanceToTarget = ((Vector2) TargetEnemy.CenterPosition - fromPosition).magnitude;

			// Duration is distance divided by speed: 6 units at speed 12 gives 0.5 s.
			var travelDuration = distanceToTarget / ProjectileSpeed;

			return travelDuration;
		}


		protected override void HitEnemy(Enemy enemy)
		{
			if (enemy == null)
			{
				return;
			}
		
			_playerWeapon.HitDamageable(enemy, _bouncesCount, 1);

			// Add returns false for an enemy already hit, so repeat hits still deal damage but
			// skip the stun and knockback.
			if (_pastTargets.Add(enemy))
			{
				enemy.ApplyStatus(StatusType.Stun);
				
				// Pushes the enemy away from the projectile's current position, scaled to
				// KnockbackForce.
				var knockback = ((Vector2)(enemy.CenterPosition - transform.position)).normalized * KnockbackForce;
				
				enemy.Knockback(knockback, KnockbackDuration);
			}
		}

		protected override bool IgnoreCondition(Enemy enemy1, Enemy enemy2)
		{
			return false;
		}
	}
}
