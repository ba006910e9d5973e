/*
 * Releases a machine gun that spawns at the character's weapon transform and stays parented to it.
 * The gun receives this attack's damage, fire rate, duration, bullet speed, damage modifier and
 * crit bonus, and handles its own firing and removal.
 */
using CalveDex.Manager;
using CalveDex.Managers;
using UnityEngine;

public class FirePower : SpecialAttack
{
    [Header("Modifiable VFX")]
    public GameObject machineGunPrefab;
    public Transform firePoint;

    [Header("Modifiable Variables")]
    float damage;
    float duration;

    public float damageModifier;
    public float fireRate;
    public float bulletSpeed;
    public float critBonus;

    void Awake()
    {
        firePoint = CharacterController.Services.WeaponTransform;
        damage = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.Effect;
        duration = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.EffectValueCondition;
    }

    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();
        GunAppear();
    }

    public void GunAppear()
    {
        // Instantiate the prefab and parent it to the fire point
        var firepowerGun = Instantiate(machineGunPrefab);
        // Parenting to firePoint makes the gun follow and turn with the weapon. Its position and
        // rotation are then set so it starts exactly on the fire point.
        firepowerGun.transform.SetParent(firePoint);
        firepowerGun.transform.position = firePoint.transform.position;
        firepowerGun.transform.rotation = firePoint.transform.rotation;
        firepowerGun.GetComponent<MachineGun>()
            .InIt(this,damage, fireRate, duration, firePoint, bulletSpeed, damageModifier, critBonus);
    }
}
