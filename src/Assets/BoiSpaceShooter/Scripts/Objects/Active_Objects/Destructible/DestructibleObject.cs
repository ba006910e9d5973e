/*
 * Gives a scene object a hit counter that loses one point per hit while its sprite is visible, and
 * fires Unity events when two points remain, when one remains and at death. Awake caches the
 * collider and sprite renderer, Start copies the starting value into the running counter, and
 * TakeDamage drives every later change. On death the object may refresh the room's pathfinding
 * graph over its collider and may spawn a collectible, then destroys its GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Managers;

[DisallowMultipleComponent]
public class DestructibleObject : MonoBehaviour, IDamageable
{
	#region Attributes

	#region Public Attributes

	public float HP => _startingHp;
	public Vector3 CenterPosition => _centerTransform.position;

	#endregion Public Attributes

	#region Private Attributes

	#region Local Dependencies

	[Header("Local Dependencies")]
	[SerializeField] private Transform _centerTransform = null;
	[SerializeField, Tooltip("On destroyed, collidable remains of the object are left behind")] 
	private bool _leavesRemainsOnDeath = false;

	#endregion Local Dependencies

	#region Settings

	[Header("Settings")]
	[SerializeField] private float _startingHp = 10f;
	[SerializeField] private bool _canSpawnPowerUpOnDeath = true;

	#endregion Settings

	#region Events

	[Header("Events")]
	[SerializeField] private UnityEvent _onDeath = null;
	[SerializeField] private UnityEvent _onHit = null;
	[SerializeField] private UnityEvent _secondaryState = null;
	[SerializeField] private UnityEvent _tertiaryState = null;

	#endregion Events

	private Collider2D _collider2D = null;
	private SpriteRenderer _renderer = null;

	#region Run-time Attributes

	/// <summary>
	/// Counts down by one per accepted hit, whatever damage amount is passed in.
	/// </summary>
	private float _currentHp = 0f;
	/// <summary>
	/// Stops the death sequence from running twice if more hits arrive before Destroy takes effect
	/// at the end of the frame.
	/// </summary>
	private bool _isDead = false;

	#endregion Run-time Attributes

	#endregion Private Attributes

	#endregion Attributes

	#region Behaviour Messages

	private void Awake()
	{
		// Uses Unity's object-to-bool conversion, so the lookup only runs when nothing is
		// assigned.
		if (_collider2D == false)
			_collider2D = GetComponent<Collider2D>();
		if (_renderer == false)
		{
			// Prefers a renderer found through the children search, with a lookup on this object
			// as the fallback.
			_renderer = GetComponentInChildren<SpriteRenderer>();
			if (_renderer == false)
				_renderer = GetComponent<SpriteRenderer>();
		}
	}

	private void Start()
	{
		_currentHp = _startingHp;
	}

	#endregion Behaviour Messages

	#region Methods

	#region Private Methods

	private void DestroySelf()
	{
        _onDeath?.Invoke();
		// With no remains left, the room's A* graph is rebuilt over this collider so paths can
		// cross the freed area; the collider still exists here because Destroy comes last.
		if (_leavesRemainsOnDeath == false)
			LevelManager.Services.CurrentRoom.ReloadAStarGraphSegment(_collider2D, true);
		if (_canSpawnPowerUpOnDeath)
			CalveDex.Managers.CollectiblesManager.Services.SpawnCollectible(new Vector3(transform.position.x, transform.position.y, 10));
		Destroy(gameObject);
	}

	#endregion

	#region Editor

	private void OnValidate()
	{
		if (_centerTransform == null)
			_centerTransform = GetComponent<Transform>();
	}

	#endregion

	#region Interfaces

	#region IDamageable

	/// <summary>
	/// Each visible hit removes exactly one point, whatever value is passed. Without a renderer, or
	/// while off-screen, the hit is ignored and 0 is returned; otherwise value is returned
	/// unchanged. With a starting HP of 10, the 8th hit leaves 2 and fires the secondary state, the
	/// 9th leaves 1 and fires the tertiary state, and the 10th destroys the object.
	/// </summary>
	public float TakeDamage(float value, DamageEnemyInfo damageInfo = null)
	{
		if (_renderer == null || _renderer.isVisible == false)
		{
			return 0;
		}
		_currentHp--;

		_onHit?.Invoke();
		if (_currentHp == 2)
		{
			_secondaryState?.Invoke();
		}
		if (_currentHp == 1)
		{
			_tertiaryState?.Invoke();
		}
		if (_currentHp <= 0 && _isDead == false)
		{
			_isDead = true;
			DestroySelf();
		}
		return value;
	}

	public Vector2 GetClosestPoint(in Vector2 worldPosition) => _collider2D.ClosestPoint(worldPosition);

	#endregion IDamageable

	#endregion Interfaces
	#endregion Methods
}
