/*
 * Area projectile whose circle collider stays at radius 0 for the first half second after Start
 * and then takes Radius, so it overlaps nothing during that delay. In the editor, OnValidate, also
 * run from the Refresh context menu, keeps the collider radius equal to Radius whenever Data is
 * set.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
#pragma warning disable IDE0090 // Expression is implicit new type
#nullable enable

namespace CalveDex.Weapons
{
    public class WingedVortexProjectile : Weapon
    {
        [Header("Settings")]
        [SerializeField] private Ease _tweenEase = Ease.Linear;

        [Header("Local Objects")]
        [SerializeField] public CircleCollider2D _circleCollider;

        [Header("Events")]
        [SerializeField] private UnityEvent _onStart;

        private Transform _vfxTransform;

        private void Start()
        {
            _circleCollider.enabled = true;
            StartCoroutine(delayStart());
            _onStart?.Invoke();
        }

        public IEnumerator delayStart()
        {
            _circleCollider.radius = 0;
            yield return new WaitForSeconds(0.5f);
            _circleCollider.radius = Radius;
        }

        [ContextMenu("Refresh")]
        private void OnValidate()
        {
            if (Data == null) return;
            _circleCollider.radius = Radius;
        }
    }
}
