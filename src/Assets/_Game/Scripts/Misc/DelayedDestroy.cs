/*
 * On Start, schedules destruction of its game object after a fixed delay or after one of three
 * durations taken from a Weapon on the same object. The None setting schedules nothing.
 * DestroyGameObject allows another call later with any delay.
 */
using System;
using UnityEngine;

public class DelayedDestroy : MonoBehaviour
{
    [SerializeField]
    private DelayedDestroyType _delayedDestroyType;
    [SerializeField]
    private float _delay;

    void Start()
    {
        switch (_delayedDestroyType)
        {
            case DelayedDestroyType.OnStart:
                Destroy(this.gameObject, _delay);
                return;
            case DelayedDestroyType.OnAttachedWeaponDurationPrimary:
                // The weapon cases need a Weapon on the same object, and the duration is read once
                // on Start, so later changes do not move the timer.
                Destroy(this.gameObject, GetComponent<Weapon>().Duration);
                return;
            case DelayedDestroyType.OnAttachedWeaponDurationSecondary:
                Destroy(this.gameObject, GetComponent<Weapon>().DurationSecondary);
                return;
            case DelayedDestroyType.OnAttachedWeaponDurationTertiary:
                Destroy(this.gameObject, GetComponent<Weapon>().DurationTertiary);
                return;
            case DelayedDestroyType.None:
                break;
            default:
                // Unknown enum values throw instead of quietly keeping the object.
                throw new ArgumentOutOfRangeException();
        }
    }

    public void DestroyGameObject(float delay)
    {
        Destroy(this.gameObject, delay);
    }
}
