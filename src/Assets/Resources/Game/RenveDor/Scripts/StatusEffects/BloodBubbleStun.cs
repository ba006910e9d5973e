/*
 * Stuns the owning enemy for the duration set in BloodBubbleStunStatusData. It spawns a particle
 * effect attached to the owner, tells the Enemy to stop running for that long and then removes the
 * effect. It then waits ImmunityTime before clearing _isActive. Start calls End first, so
 * reapplying the stun cancels the running routine and removes its effect before a fresh run
 * begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class BloodBubbleStunStatus : Status
    {
        /// <summary>
        /// Read from the owner at construction; the owner must carry an Enemy component for
        /// ActivateEnemyEffect to work.
        /// </summary>
        private readonly Enemy _enemy;
        private readonly BloodBubbleStunStatusData _bloodBubbleStunStatusData;
        private Coroutine _statusRoutine;
        
        private ParticleSystem _stunVfx;

        public BloodBubbleStunStatus(StatusData data, MonoBehaviour owner)
        {
            _data = data;
            _owner = owner;
            _enemy = owner.GetComponent<Enemy>();

            // Null when the data is a different StatusData type; Co_StunStatus and
            // ActivateEnemyEffect read its Duration.
            _bloodBubbleStunStatusData = data as BloodBubbleStunStatusData;
        }

        public override void Start()
        {
            End();
            
            _isActive = true;
            _statusRoutine = _owner.StartCoroutine(Co_StunStatus());
        }

        IEnumerator Co_StunStatus()
        {
            ActivateEnemyEffect();

            yield return new WaitForSeconds(_bloodBubbleStunStatusData.Duration);

            DeactivateEnemyEffect();
            
            yield return new WaitForSeconds(ImmunityTime);

            _statusRoutine = null;
            _isActive = false;
        }

        private void ActivateEnemyEffect()
        {
            // The effect is parented with worldPositionStays true, and the next line resets its
            // local position, which puts it at the owner's origin.
            _stunVfx = GameObject.Instantiate(_data.VfxPrefab.GetComponent<ParticleSystem>(), _owner.transform, true);
            _stunVfx.transform.localPosition = Vector3.zero;
            _enemy.StopRunning(_bloodBubbleStunStatusData.Duration);
        }

        private void DeactivateEnemyEffect()
        {
            if (_stunVfx != null)
            {
                GameObject.Destroy(_stunVfx.gameObject);
            }
        }

        /// <summary>
        /// Both steps are guarded, so End also works when nothing is running; base.End runs last,
        /// after the routine and the effect are gone.
        /// </summary>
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
}
