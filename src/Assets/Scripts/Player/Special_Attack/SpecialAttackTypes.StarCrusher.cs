/*
 * Releasing the attack spawns a StarCrusherProjectile at this object's position plus an offset,
 * with no rotation, and passes a callback so IsActive is cleared when the projectile is destroyed.
 */
using CalveDex.Weapons;
using UnityEngine;

[DisallowMultipleComponent]
public class StarCrusher : SpecialAttack
{
    [Header("Asset Dependencies")]
    [SerializeField]
    private StarCrusherProjectile _projectilePrefab;
    [SerializeField]
    
    private Vector2 _projectileSpawnPositionOffset = new Vector2(4f, 0f);

    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();

        // With the default offset of (4, 0), the projectile appears 4 units to the right of this
        // object.
        var projectilePosition = transform.position + (Vector3)_projectileSpawnPositionOffset;
        var projectileRotation = Quaternion.identity;

        StarCrusherProjectile star = Instantiate(
            _projectilePrefab, projectilePosition, projectileRotation);
        star.Initialize(OnProjectileDestroyed, specialAttack: this);
    }
    private void OnProjectileDestroyed()
    {
        IsActive = false;
    }
}
