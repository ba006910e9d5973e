/*
 * Spawns a plant bomb at the pose of bombTransform each time it fires and tracks every bomb it
 * spawned. Each bomb gets this weapon as its gun and receives only the damage at launch. Bombs
 * leave the list through RemoveBullet, and OnDisable destroys the ones still present.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

public class SaboteurPlantBombWeapon : Weapon
{
    [SerializeField] protected Enemy _owner;
    [SerializeField] protected PlantBombAttack _projectilePrefab;
    [SerializeField][Min(0.01f)] protected float _projectileSpeed = 1;
    [Header("Events")][SerializeField] private UnityEvent _onFire;

    protected Vector2 _targetPosition;
    protected Vector3 _firePosOffset;

    public Transform bombTransform;

    protected readonly System.Collections.Generic.List<PlantBombAttack> _shotBullets = new();

    private void OnDisable()
    {
        for (int i = _shotBullets.Count - 1; i >= 0; i--)
        {
            if (_shotBullets[i] != null && _shotBullets[i].gameObject != null)
            {
                Destroy(_shotBullets[i].gameObject);
            }
        }

        _shotBullets.Clear();
    }
    
    
    
    public virtual void Fire(EnemyData data)
    {
        SpawnProjectile(data.Damage);
    }

    private void SpawnProjectile(float damage)
    {
        // bombTransform must be assigned, since both position and rotation are copied from it.
        var projectile = Instantiate(_projectilePrefab, bombTransform.position, bombTransform.rotation);


        projectile.gameObject.SetActive(true);
        projectile.Gun = this;
        projectile.Launch(damage);
        

        _shotBullets.Add(projectile);
        _onFire?.Invoke();
    }

    public void RemoveBullet(PlantBombAttack bullet)
    {
        _shotBullets.Remove(bullet);
    }
}
