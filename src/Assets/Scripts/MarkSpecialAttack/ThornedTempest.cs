/*
 * Releasing the attack spawns the outburst prefab, passes it this attack with the public range,
 * damage and grow speed, parents it to this object and places it at the character's position.
 */
using UnityEngine;

/// <summary>
///     Handle specific events on special attack. 
/// </summary>
public class ThornedTempest : SpecialAttack
{
    [Header("Modifiable VFX")]
    public float endCircleRange;
    public GameObject outburstProjectile;
    public float growSpeed;
    [Header("Modifiable Variables")]
    public float damage;

    private void Awake()
    {
    }
    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();

        SummonKnockBack();
    }

    private void SummonKnockBack()
    {
        GameObject outburstPrefab = Instantiate(outburstProjectile);
        // This runs straight after Instantiate, so the values are in place before the projectile's
        // Start reads them.
        outburstPrefab.GetComponent<ThornedTempestProjectile>().InIt(this, endCircleRange, damage, growSpeed);
        outburstPrefab.transform.SetParent(gameObject.transform);

        outburstPrefab.transform.position = CharacterController.Services.transform.position;   
    }
}
