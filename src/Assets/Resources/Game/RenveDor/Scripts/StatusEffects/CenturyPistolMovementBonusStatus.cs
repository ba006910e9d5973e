/*
 * Raises the player's movement speed through the weapon stat modifier for a limited time, showing
 * an icon and a VFX on the player. When the bonus ends it removes the speed and icon, fades the
 * VFX, waits a cooldown and then calls End. On first activation it also sets the equipped
 * CenturyPistolWeapon's IsMovementSpeedIncreaseOnEnemyKilledInEffect flag. Only End clears that
 * flag, so it stays set through the cooldown. Bonus, duration and cooldown come from
 * CenturyPistolMovementSpeedBonusStatusData when the data has that type, otherwise from the field
 * defaults and the base Duration. InstantiateVfx reads that data's prefab without a fallback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Weapons;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.Rendering;

namespace CalveDex.FlowChart
{
    public class CenturyPistolMovementBonusStatus : Status
    {
        private Coroutine _statusRoutine;
        private float _percent;
        private float _percentageIncrement;
        /// <summary>
        /// Null when the data is a different StatusData type, in which case the numeric fallbacks
        /// apply.
        /// </summary>
        private CenturyPistolMovementSpeedBonusStatusData _centuryPistolMovementSpeedBonusStatusData;
        /// <summary>
        /// Looked up again on every run; it stays null when no equipped weapon has a
        /// CenturyPistolWeapon as its base.
        /// </summary>
        private CenturyPistolWeapon _centuryPistolWeapon;
        private StatusEffectIcon _icon;
        private VFX _vfx;
        /// <summary>
        /// Default bonus added to MovementSpeed when no specific data is attached.
        /// </summary>
        private float _moveSpeedModifier = 0.15f;
        /// <summary>
        /// Default seconds to wait after the bonus ends, before End runs.
        /// </summary>
        private float _cooldownDuration = 5f;

        public CenturyPistolMovementBonusStatus(StatusData data, MonoBehaviour owner)
        {
            _data = data;
            _owner = owner;

            CenturyPistolMovementSpeedBonusStatusData statusCenturyPistolSMovementSpeedBonusStatusData = data as CenturyPistolMovementSpeedBonusStatusData;
            if (statusCenturyPistolSMovementSpeedBonusStatusData is not null)
            {
                _centuryPistolMovementSpeedBonusStatusData = statusCenturyPistolSMovementSpeedBonusStatusData;
            }
        }

        public override void Start()
        {
            if (_statusRoutine != null)
            {
                _owner.StopCoroutine(_statusRoutine);
            }

            _statusRoutine = _owner.StartCoroutine(Co_DuelingPistolMovementBonusStatus());
        }

        /// <summary>
        /// Resets only the countdown; the speed bonus and the weapon flag are left as they are.
        /// </summary>
        public override void Refresh()
        {
            _percent = 1f;
        }

        IEnumerator Co_DuelingPistolMovementBonusStatus()
        {
            CharacterData statModifierData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon);
            // Read once per run into a local, so the amount subtracted at the end is the same
            // amount that was added.
            var moveSpeedModifier = _centuryPistolMovementSpeedBonusStatusData != null ? _centuryPistolMovementSpeedBonusStatusData.MovementSpeedBonus : _moveSpeedModifier;

            // Takes the first equipped weapon whose base weapon is a CenturyPistolWeapon;
            // FirstOrDefault returns null when none matches, and the cast passes that null
            // through.
            _centuryPistolWeapon = (CenturyPistolWeapon)WeaponManager.Services.EquippedWeapons.FirstOrDefault(w => w.GetBaseWeapon() is CenturyPistolWeapon);

            if (!_isActive)
            {
                statModifierData.MovementSpeed += moveSpeedModifier;
                _isActive = true;

                // Unity's bool conversion is false for a null or destroyed object, so the flag is
                // set only when a live weapon was found.
                if (_centuryPistolWeapon)
                {
                    _centuryPistolWeapon.IsMovementSpeedIncreaseOnEnemyKilledInEffect = true;
                }
            }

            InstantiateIcon();
            InstantiateVfx();

            float duration = _centuryPistolMovementSpeedBonusStatusData != null
                ? _centuryPistolMovementSpeedBonusStatusData.Duration
                : Duration;

            _percent = 1f;
            // For example, a duration of 3 gives 1/3 per second, so the icon empties in about 3
            // seconds.
            _percentageIncrement = 1f / duration;

            while (_percent > 0)
            {
                _percent -= _percentageIncrement * Time.deltaTime;
                _icon.SetRadialFill(_percent);
                yield return null;
            }

            // The bonus is removed before the cooldown, but _isActive stays true until End runs
            // after the cooldown.
            statModifierData.MovementSpeed -= moveSpeedModifier;

            UnityEngine.Object.Destroy(_icon.gameObject);
            DestroyVfx();

            float cooldown = _centuryPistolMovementSpeedBonusStatusData != null ? _centuryPistolMovementSpeedBonusStatusData.CooldownDuration : _cooldownDuration;
            yield return new WaitForSeconds(cooldown);

            End();
        }

        private void InstantiateIcon()
        {
            _icon = GameplayUIManager.Services.CreateStatusEffectIcon();
            _icon.SetIcon(_data.Icon);
        }

        private void InstantiateVfx()
        {
            var target = CharacterController.Services.transform;
            
            _vfx = UnityEngine.Object.Instantiate(_centuryPistolMovementSpeedBonusStatusData.VfxPrefab.GetComponent<VFX>(), target);
            _vfx.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// The fade runs on its own owner coroutine, so the status routine goes straight on to the
        /// cooldown without waiting out the one second.
        /// </summary>
        private void DestroyVfx()
        {
            _owner.StartCoroutine(Co_DestroyVfx());
        }

        /// <summary>
        /// Emission stops first, so particles already alive can finish during the one second before
        /// the destroy call.
        /// </summary>
        private IEnumerator Co_DestroyVfx()
        {
            if (_vfx == null)
                yield break;

            _vfx.StopAllEmission();
            yield return new WaitForSeconds(1f);
            UnityEngine.Object.Destroy(_vfx);
        }

        public override void End()
        {
            base.End();

            // Clearing the flag here rather than when the bonus ends keeps it set for the whole
            // cooldown.
            if (_centuryPistolWeapon)
            {
                _centuryPistolWeapon.IsMovementSpeedIncreaseOnEnemyKilledInEffect = false;
            }
            
            _statusRoutine = null;
            _isActive = false;
        }
    }
}
