/*
 * Bat-like projectile that orbits its parent and flies out on timed trips. An external caller
 * drives OnUpdate, which eases the angle toward SetTargetTheta's value and places the object on a
 * circle of the inherited Radius. The Target* coroutines lerp in straight lines that each last
 * ProjectileSpeed seconds. carryingGoldBacktoPlayer, also set by WingedPlunderCollision, decides
 * when gold is carried back. Update keeps the rotation upright and mirrors the particle visuals
 * toward _targetPosition.
 */
using System.Collections;
using UnityEngine;

namespace CalveDex.Weapons
{
  public class WingedPlunderObject : Weapon
  {
    public WingedPlunderWeapon plunderWeapon { get; set; }

    /// <summary>
    /// Only a flag; SetActive here never changes the GameObject's active state.
    /// </summary>
    public bool IsActive { get; private set; }

    [Header("Local Dependencies")]
    [SerializeField] private ParticleSystemRenderer[] _wingedPlunderVFX;
    /// <summary>
    /// Pickups are moved toward this transform, and ResetState detaches whatever became its
    /// children.
    /// </summary>
    public Transform goldTransform;

    [Header("Settings")]
    [SerializeField] [Min(0)] private float _thetaDegreesLerpSpeed = 1f;

    private Transform _transform;
    private float _currentTheta;
    private float _targetTheta;
    private Vector3 _targetPosition;

    public bool isChasing { get; set; }
    public bool hasFoundGold { get; set; }
    public bool carryingGoldBacktoPlayer { get; set; }

    private void Awake()
    {
      _transform = transform;
      isChasing = false;
    }

    private void Update()
    {
      transform.rotation = Quaternion.identity;

      FlipBats();
    }

    public void Initialize(WingedPlunderWeapon wingedPlunderWeapon)
    {
      plunderWeapon = wingedPlunderWeapon;
    }

    public void OnUpdate()
    {
      _targetPosition = CharacterController.Services.transform.position;

      // LerpAngle works in degrees and takes the short way around, so going from 350 to 10 degrees
      // passes through 0.
      float valueInDegrees = _currentTheta * Mathf.Rad2Deg;
      float targetAngleInDegrees = _targetTheta * Mathf.Rad2Deg;

      // Lerp
      float valueLerp = Mathf.LerpAngle(valueInDegrees, targetAngleInDegrees,
        _thetaDegreesLerpSpeed * Time.deltaTime);

      _currentTheta = valueLerp * Mathf.Deg2Rad;

      // Theta is in radians; theta 0 with Radius 2 sits 2 units to the right of the parent.
      Vector2 pos = new Vector2(Mathf.Cos(_currentTheta), Mathf.Sin(_currentTheta)) * Radius;

      // TargetEnemy unparents the object, so orbiting stops during a chase.
      if (transform.parent != null)
      {
        _transform.position = new Vector3(pos.x, pos.y) +
          transform.parent.position;
        _transform.rotation = Quaternion.identity;
      }
    }

    private void FlipBats()
    {
      foreach (var particleSystem in _wingedPlunderVFX)
      {
        // Equal x values leave the flip as it was.
        if (_targetPosition.x > transform.position.x)
        {
          particleSystem.flip = new Vector2(1, 0);
        }
        else if (_targetPosition.x < transform.position.x)
        {
          particleSystem.flip = new Vector2(0, 0);
        }
      }
    }

    public IEnumerator TargetPlayer()
    {
      // ProjectileSpeed is used as a duration in seconds, so a larger value means a slower trip.
      float duration = ProjectileSpeed;

      yield return MoveToPlayerPosition(duration);
    }

    public IEnumerator TargetEnemy(Enemy targets)
    {
      // Detaching keeps parent movement and OnUpdate from pulling it back mid-flight.
      transform.SetParent(null);
      
      float duration = ProjectileSpeed;

      yield return MoveToTargetEnemy(targets, duration);

      isChasing = false;
    }

    public IEnumerator TargetGold(Vector3 gold)
    {
      float duration = ProjectileSpeed;

      yield return MoveToGoldPosition(gold, duration);
    }
    
    /// <summary>
    /// Follows the enemy's live center each frame, interpolating from the fixed start point. The
    /// loop exits before t reaches 1, so it ends close to the target without snapping onto it.
    /// </summary>
    private IEnumerator MoveToTargetEnemy(Enemy targetEnemy, float duration)
    {
      isChasing = true;

      float timer = 0;
      Vector3 startPos = transform.position;

      // Set once, for the facing used by FlipBats.
      _targetPosition = targetEnemy.CenterPosition;

      while (timer < duration)
      {
        float t = timer / duration;
        transform.position = Vector3.Lerp(startPos, targetEnemy.CenterPosition, t);

        yield return null;
        timer += Time.deltaTime;
      }
    }

    public void ResetState()
    {
      // Children are copied first because each SetParent(null) removes a child and would shift
      // GetChild indices in a direct loop.
      Transform[] foundGold = new Transform[goldTransform.childCount];

      for(int i = 0; i < goldTransform.childCount; i++)
      {
        foundGold[i] = goldTransform.GetChild(i);
      }

      foreach (Transform gold in foundGold)
      {
        gold.SetParent(null);
      }
    }

    /// <summary>
    /// Flies to the fixed gold point, unless the collision has already marked the gold as carried.
    /// It then starts TargetPlayer as a separate coroutine, so a caller waiting on TargetGold does
    /// not wait for the return trip.
    /// </summary>
    private IEnumerator MoveToGoldPosition(Vector3 goldPosition, float duration)
    {
      if (!carryingGoldBacktoPlayer)
      {
        Vector3 startPos = transform.position;
        float timer = 0;
        _targetPosition = goldPosition;

        while (timer < duration)
        {
          float t = timer / duration;
          transform.position = Vector3.Lerp(startPos, goldPosition, t);

          yield return null;
          timer += Time.deltaTime;
        }

        carryingGoldBacktoPlayer = true;
      }
      
      if (carryingGoldBacktoPlayer)
      {
        StartCoroutine(TargetPlayer()); // Tracked in case player moves while traveling towards gold to avoid new player position
        yield return null;
      }
    }

    /// <summary>
    /// Stops early once something else clears carryingGoldBacktoPlayer, and always clears it when
    /// it ends.
    /// </summary>
    private IEnumerator MoveToPlayerPosition(float duration)
    {
      Vector3 startPos = transform.position;
      float timer = 0;
      _targetPosition = CharacterController.Services.transform.position;

      while (timer < duration)
      {
        if (!carryingGoldBacktoPlayer)
        {
          break;
        }

        float t = timer / duration;
        transform.position = Vector3.Lerp(startPos, CharacterController.Services.transform.position, t); // Tracking player positions to avoid a static point

        yield return null;
        timer += Time.deltaTime;
      }

      carryingGoldBacktoPlayer = false;
    }

    /// <summary>
    /// Takes radians, which OnUpdate converts to degrees for easing.
    /// </summary>
    public void SetTargetTheta(float value)
    {
      _targetTheta = value;
    }

    public void SetActive(bool value)
    {
      IsActive = value;
    }
  }
}
