/*
 * Destroys any weapon entering this trigger whose data range is at least rangeLimit; weapons with
 * a shorter range pass untouched.
 */
using UnityEngine;

public class EnemyWeaponRangedCollision : MonoBehaviour
{
    [Header("Range Setter")]
    [SerializeField] float rangeLimit;


    void OnTriggerEnter2D(Collider2D collision)
    {
        Weapon weapon;
        if (collision.TryGetComponent(out weapon))
        {
            if (weapon.Data.Range >= rangeLimit)
            {
                weapon.DestroyWeapon();
            }
        }
    }
}
