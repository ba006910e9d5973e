/*
 * Stuns either the player or an enemy for Duration seconds, with the target chosen once in the
 * constructor by the "Player" tag, then keeps _isActive set for a further ImmunityTime. For the
 * player it sets the animator's isStunned, zeroes velocity and increments the immobilize count.
 * For an enemy it calls StopRunning. Both paths attach a particle VFX to the owner. Start restarts
 * the routine and undoes a stun still in progress.
 */
using System.Collections;
using UnityEngine;

public class StunStatus : Status
{
    private readonly bool _isPlayer;
    private readonly GameObject _vfxPrefab;

    private CharacterController _characterController;
    private Animator _animator;

    private Enemy _enemy;

    private Coroutine _statusRoutine;
    private ParticleSystem _stunVfx;

    // Backup Constructor
    public StunStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;

        // For the player, the controller comes from the CharacterController.Services singleton,
        // not from the owner.
        _isPlayer = owner.CompareTag("Player");

        if (_isPlayer)
        {
            _characterController = CharacterController.Services;
            _animator = _characterController.GetComponentInChildren<Animator>();
        }
        else
        {
            _enemy = owner.GetComponent<Enemy>();
        }
    }

    public override void Start()
    {
        _isActive = true;

        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);

            // _stunVfx is non-null only between activation and deactivation, so an interrupted
            // stun is undone here, while one already in its immunity wait is not undone twice.
            if (_stunVfx != null)
            {
                if (_isPlayer)
                {
                    DeactivatePlayerEffect();
                }
                else
                {
                    DeactivateEnemyEffect();
                }
            }
        }

        _statusRoutine = _owner.StartCoroutine(Co_StunStatus());
    }

    private IEnumerator Co_StunStatus()
    {
        if (_isPlayer)
        {
            ActivatePlayerEffect();
        }
        else
        {
            ActivateEnemyEffect();
        }

        // With Duration 1 and ImmunityTime 2, the stun lasts 1 second and _isActive stays true for
        // 3 seconds in all.
        yield return new WaitForSeconds(Duration);

        if (_isPlayer)
        {
            DeactivatePlayerEffect();
        }
        else
        {
            DeactivateEnemyEffect();
        }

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

        if (_stunVfx != null)
        {
            Object.Destroy(_stunVfx.gameObject);
            _stunVfx = null;
        }
    }

    private void ActivateEnemyEffect()
    {
        _stunVfx = Object.Instantiate(_data.VfxPrefab.GetComponent<ParticleSystem>(), _owner.transform, true);
        _stunVfx.transform.localPosition = Vector3.zero;

        // The enemy stop is fixed at 2 seconds and does not follow Duration.
        _enemy.StopRunning(2f);
    }

    private void DeactivateEnemyEffect()
    {
        if (_stunVfx != null)
        {
            Object.Destroy(_stunVfx.gameObject);
            _stunVfx = null;
        }
    }
}
