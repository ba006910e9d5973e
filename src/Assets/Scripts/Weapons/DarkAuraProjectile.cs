/*
 * An aura hitbox that stays at zero radius for half a second and then grows to the weapon's
 * Radius. OnValidate and the Refresh menu item copy Radius into the collider in the editor once
 * Data is assigned.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
	public class DarkAuraProjectile : Weapon
	{
		[SerializeField, Header("Settings")] Ease _tweenEase = Ease.Linear;
		[SerializeField, Header("Local Objects")] public CircleCollider2D _circleCollider;
		[SerializeField, Header("Events")] UnityEvent _onStart;

		Transform _vfxTransform;

		void Start()
		{
			_circleCollider.enabled = true;
			StartCoroutine(delayStart());

			_onStart?.Invoke();
		}

		public IEnumerator delayStart()
		{
			// For the first 0.5 s the collider is enabled but at zero size, so nothing is hit.
			// DarkAuraWeapon's timer starts at -0.5 to cover this delay.
			_circleCollider.radius = 0;
			yield return new WaitForSeconds(.5f);
			_circleCollider.radius = Radius;

		}

		[ContextMenu("Refresh")]
		void OnValidate()
		{
			if(Data == null)
			{
				return;
			}

			_circleCollider.radius = Radius;
		}
	}
}
