/*
 * An orbiting blade that eases toward a target point set relative to its parent each frame, and
 * swaps between two visual sets. Initialize has to run first: it seeds the smoothed position from
 * the current transform, and without it the blade would ease in from the world origin.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
	public class CriticalCutterProjectile : Weapon
	{
		[SerializeField, Header("Settings")] float _moveSpeed = 16f;
		[Header("Local Dependencies")]
		[SerializeField] GameObject _normalVisuals;
		[SerializeField] GameObject _additionalEffectsVisuals;

		Vector3 _currentWorldPos;

		public void Initialize()
		{
			_currentWorldPos = transform.position;
		}

		public void MoveToTargetLocalPosition(in Vector2 targetLocalPosition)
		{
			Vector3 desiredWorldPos = transform.parent.position + (Vector3)targetLocalPosition;
			// The step is the fraction deltaTime × speed: at 60 fps and speed 16, each frame
			// covers about 27 % of the remaining gap. Lerp clamps this fraction at 1.
			_currentWorldPos = Vector3.Lerp(_currentWorldPos, desiredWorldPos, Time.deltaTime * _moveSpeed);

			transform.position = _currentWorldPos;
		}

		public void SwitchToNormalVisuals()
		{
			_normalVisuals.SetActive(true);
			_additionalEffectsVisuals.SetActive(false);
		}

		public void SwitchToAdditionalEffectVisuals()
		{
			_normalVisuals.SetActive(false);
			_additionalEffectsVisuals.SetActive(true);
		}
	}
}
