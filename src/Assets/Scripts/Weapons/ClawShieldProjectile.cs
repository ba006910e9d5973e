/*
 * Raises the inspector-assigned start event once, when Unity calls Start.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
	public class ClawShieldProjectile : Weapon
	{
		[SerializeField, Header("Events")] UnityEvent _onStart;

		void Start()
		{
			_onStart?.Invoke();
		}
	}
}
