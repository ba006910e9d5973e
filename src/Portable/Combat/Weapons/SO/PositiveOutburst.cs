/*
 * Spawns one outburst projectile at the player's position, passes it the range, damage and growth
 * time set on this component, and makes it a child of this attack's object.
 */
using CalveDex.Manager;
using UnityEngine;

public class PositiveOutburst : SpecialAttack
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
        GameObject positiveOutBurstProj = Instantiate(outburstProjectile);
        positiveOutBurstProj.GetComponent<PositiveOutBurstProjectile>().InIt(this, endCircleRange, damage, growSpeed);
        positiveOutBurstProj.transform.SetParent(gameObject.transform);
        // The position is set after parenting, so the projectile starts at the player and not at
        // the prefab's position.
        positiveOutBurstProj.transform.position = CharacterController.Services.transform.position;
    }
}
