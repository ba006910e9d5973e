/*
 * Clone death skips the base Die: it fires the clone-destroyed event, if one is set, then
 * deactivates the object.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemyClone : Enemy
{
    private UnityEvent _onCloneDestroyed;

    public override void Die(bool directKill = true)
    {
        _onCloneDestroyed?.Invoke();
        gameObject.SetActive(false);
    }
}
