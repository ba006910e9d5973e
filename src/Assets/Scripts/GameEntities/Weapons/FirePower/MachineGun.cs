/*
 * Fires volleys of three bullets at random spread angles from the fire point every fireRate
 * seconds, with a muzzle flash for each bullet. After the duration it clears the current special
 * attack's active flag, stops firing and destroys itself. InIt is called right after Instantiate,
 * before Start, so both coroutines see the values it sets.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Manager;
using UnityEngine;
using UnityEngine.Events;

public class MachineGun : MonoBehaviour
{
    SpecialAttack specialAttack;
    float damage;
    float fireRate;
    float duration;

    Transform firePoint;
    public GameObject bulletPrefab;

    float speed;
    float damageModifier;

    Vector3 posZ;

    public GameObject muzzlePrefab;
    Vector3 muzzleTransform;
    Vector3 dir;

    Vector3 playerPos;

    public float offset;
    public float distanceFromPlayer;
    public float spreadAngle;
    public float knockBackForce;

    float critBonus;

    [SerializeField][Header("Events")] UnityEvent _onAttack;

    void Start()
    {
        StartCoroutine(Co_StartFiring());
        StartCoroutine(Co_StartFirepowerDuration());
    }

    void Update()
    {
        playerPos = CharacterController.Services.transform.position;
        dir = firePoint.right;
        // This is updated every frame so the muzzle flash lands 0.3 units ahead of the fire point
        // along its facing.
        muzzleTransform = firePoint.position + dir * 0.3f;
    }

    public void InIt(SpecialAttack specialAttack, float m_Damage, float m_FireRate, float m_Duration,
                     Transform m_FirePoint, float m_Speed, float m_DamageMod, float m_CritBonus)
    {
        this.specialAttack = specialAttack;
        damage = m_Damage;
        fireRate = m_FireRate;
        duration = m_Duration;
        firePoint = m_FirePoint;
        speed = m_Speed;
        damageModifier = m_DamageMod;
        critBonus = m_CritBonus;
    }

    IEnumerator Co_StartFiring()
    {
        while (true)
        {
            _onAttack?.Invoke();

            // These calls use the integer overload of Random.Range, so the angles are whole
            // degrees; the first falls between 20 and 59.
            float angle1 = Random.Range(20, 60);
            float angle2 = Random.Range(-20, -60);
            float angle3 = Random.Range(20, -20);

            SpawnBullet(angle1);
            SpawnBullet(angle2);
            SpawnBullet(angle3);

            yield return new WaitForSeconds(fireRate);
        }
    }

    public void SpawnBullet(float angle)
    {
        posZ = new Vector3(firePoint.position.x, firePoint.position.y, firePoint.position.z);

        // Apply the spread angle to the bullet rotation
        Quaternion bulletRotation = firePoint.rotation;
        // The spread is applied as a z rotation on top of the fire point's rotation. Bullets
        // travel along their local x, so the angle tilts the shot.
        bulletRotation *= Quaternion.Euler(firePoint.rotation.x, firePoint.rotation.y, angle);
        var bulletVFX = Instantiate(bulletPrefab, posZ, bulletRotation);
        var bullet = bulletVFX.GetComponent<MachineGunBullet>();
        bullet.InIt(specialAttack, critBonus, damage, damageModifier, knockBackForce);

        // Instantiate the muzzle flash effect at the same position as the weapon
        Instantiate(muzzlePrefab, firePoint.transform.position, firePoint.rotation).transform.position = muzzleTransform;
    }

    IEnumerator Co_StartFirepowerDuration()
    {
        yield return new WaitForSeconds(duration);
        // StopAllCoroutines ends the endless firing loop before the object is destroyed.
        SpecialAttackManager.Services.currentSpecialAttack.IsActive = false;
        StopAllCoroutines();
        Destroy(gameObject);
    }
}
