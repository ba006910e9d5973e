using System.Collections;
using UnityEngine;

/// <summary>
/// Enemy stun that stops the enemy for Duration with a vfx. _isActive then stays set for
/// ImmunityTime.
/// </summary>
public class NoseCandyStunStatus : Status
{
    private readonly Enemy _enemy;

    private Coroutine _statusRoutine;
    private ParticleSystem _stunVfx;

    // Default minimum parameters are always included, additional arguments may be added depending on the use case of the status
    public NoseCandyStunStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;

        _enemy = owner.GetComponent<Enemy>();
    }

    public override void Start()
    {
        End(); // <-- Automatically end any existing NoseCandyStatus coroutine to avoid duplicate stun behavior for enemies
        
        // Null checking is not needed since no default instantiation is involved in this status effect

        _isActive = true;
        _statusRoutine = _owner.StartCoroutine(Co_NoseCandyStatus());
    }

    private IEnumerator Co_NoseCandyStatus()
    {
        ActivateEnemyEffect();

        // Duration is read here and again in ActivateEnemyEffect, and both reads come from the
        // weapon data.
        yield return new WaitForSeconds(Duration);

        DeactivateEnemyEffect();

        // Immunity window after the vfx has been removed. _isActive stays true during it.
        yield return new WaitForSeconds(ImmunityTime);

        _statusRoutine = null;
        _isActive = false;
    }

    private void ActivateEnemyEffect()
    {
        _stunVfx = Object.Instantiate(_data.VfxPrefab.GetComponent<ParticleSystem>(), _owner.transform, true);
        _stunVfx.transform.localPosition = Vector3.zero;

        _enemy.StopRunning(Duration);
    }

    private void DeactivateEnemyEffect()
    {
        if (_stunVfx != null)
        {
            Object.Destroy(_stunVfx.gameObject);
        }
    }

    public override void End()
    {
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
        }

        _statusRoutine = null;

        DeactivateEnemyEffect();

        base.End();
    }
}
