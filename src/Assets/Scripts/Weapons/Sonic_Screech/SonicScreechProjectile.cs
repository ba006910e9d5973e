/*
 * Grows the screech's hit area in one step: Start enables the collider at radius zero and sets it
 * to the weapon's Radius half a second later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections.Generic;

namespace CalveDex.Weapons
{
    public class SonicScreechProjectile : Weapon
    {
        [Header("Local Objects")]
        [SerializeField] public CircleCollider2D _circleCollider;

        [Header("Events")]
        [SerializeField] private UnityEvent _onStart;

        [SerializeField, Header("Settings")] Ease _tweenEase = Ease.Linear;
        Transform _vfxTransform;

        private void Start()
        {
            _circleCollider.enabled = true;
            StartCoroutine(delayStart());

            _onStart?.Invoke();
        }

        public IEnumerator delayStart()
        {
            _circleCollider.radius = 0;
            yield return new WaitForSeconds(.5f);
            _circleCollider.radius = Radius;
        }

        /// <summary>
        /// Keeps the collider radius in step with the weapon data while editing; the Refresh
        /// context-menu entry runs the same sync by hand.
        /// </summary>
        [ContextMenu("Refresh")]
        private void OnValidate()
        {
            if (Data == null)
                return;
            
            _circleCollider.radius = Radius;
        }
    }
}
