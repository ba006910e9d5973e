/*
 * Stuns the player for Duration seconds by setting the animator's isStunned flag, zeroing the
 * rigidbody velocity, incrementing the immobilize count and attaching a particle VFX. It then
 * keeps _isActive set for ImmunityTime more. The player controller comes from the
 * CharacterController.Services singleton whatever the owner, while the VFX is parented to the
 * owner.
 */
using System.Collections;

using UnityEngine;

public class TeddyLoboDashPunchStatus : Status
{
    private readonly CharacterController _characterController;
    private readonly Animator _animator;

    private readonly GameObject _vfxPrefab;

    private Coroutine _statusRoutine;
    private ParticleSystem _stunVfx;

    // Backup Constructor
    public TeddyLoboDashPunchStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;

        _characterController = CharacterController.Services;
        _animator = _characterController.GetComponentInChildren<Animator>();
    }

    public override void Start()
    {
        _isActive = true;

        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);

            // A restart undoes the previous stun only while its VFX still exists, that is, during
            // the stun phase; during immunity there is nothing left to undo.
            if (_stunVfx != null)
            {
                DeactivatePlayerEffect();
            }
        }

        _statusRoutine = _owner.StartCoroutine(Co_StunStatus());
    }

    private IEnumerator Co_StunStatus()
    {
        ActivatePlayerEffect();

        yield return new WaitForSeconds(Duration);

        DeactivatePlayerEffect();

        yield return new WaitForSeconds(ImmunityTime);

        _statusRoutine = null;
        _isActive = false;
    }

    private void ActivatePlayerEffect()
    {
        _animator.SetBool("isStunned", true);

        if (_characterController != null)
        {
            _characterController.GetPlayerRigidbody().velocity = Vector2.zero;
            _characterController.IncrementImmobilizeCount();
        }

        _stunVfx = Object.Instantiate(_data.VfxPrefab.GetComponent<ParticleSystem>(), _owner.transform, true);
        _stunVfx.transform.localPosition = Vector3.zero;
    }

    private void DeactivatePlayerEffect()
    {
        _animator.SetBool("isStunned", false);

        if (_characterController != null)
        {
            _characterController.DecrementImmobilizeCount();
        }

        // Nulling the field keeps later checks from treating a destroyed VFX as live.
        if (_stunVfx != null)
        {
            Object.Destroy(_stunVfx.gameObject);
            _stunVfx = null;
        }
    }
}
