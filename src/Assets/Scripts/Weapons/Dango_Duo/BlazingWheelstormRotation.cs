/*
 * Runs a timed special attack with two wheels. Release shows them at this object's position. Each
 * Update then spins this transform around Z and pushes each wheel along its local right until it
 * is maxRadius away. After _data.EffectValueCondition seconds the wheels are hidden and _onEnd
 * fires.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Special Attack:
/// <para/> Two projectiles that spiral outwards around the owner and hit the enemies in their path.
/// </summary>
public class BlazingWheelstormRotation : SpecialAttack
{
    [SerializeField] private float rotateSpeed = 100;
    [SerializeField] private float wheelMoveSpeed = 7;
    [SerializeField] private float maxRadius = 3f;
    /// <summary>
    /// Needs at least two entries; only indices 0 and 1 are used, and both are set up the same way.
    /// </summary>
    [SerializeField] private BlazingWheelstormProjectile[] projectiles;

    [SerializeField] private UnityEvent _onStart;
    [SerializeField] private UnityEvent _onEnd;

    float timer;

    private void Start()
    {
        // Both wheels deal _data.Effect per hit and name this attack as the source; they stay
        // hidden until released.
        projectiles[1].damage = _data.Effect;
        projectiles[0].damage = _data.Effect;
        
        projectiles[0].sAtk = this;
        projectiles[1].sAtk = this;
        
        projectiles[0].gameObject.SetActive(false);
        projectiles[1].gameObject.SetActive(false);
    }

    private void Update()
    {
        if (!IsActive)
        {
            return;
        }

        float dt = Time.deltaTime;
        transform.Rotate(Vector3.forward * rotateSpeed * dt);

        // Stops pushing a wheel once it reaches maxRadius: with speed 7 and radius 3, that takes
        // about 0.43 s.
        if (Vector3.Distance(projectiles[0].transform.position, transform.position) < maxRadius)
        {
            projectiles[0].Move(wheelMoveSpeed * dt);
        }

        if (Vector3.Distance(projectiles[1].transform.position, transform.position) < maxRadius)
        {
            projectiles[1].Move(wheelMoveSpeed * dt);
        }

        timer += dt;
        // The timer advances only while active and is reset here, so each release gets the full
        // duration.
        if (timer >= _data.EffectValueCondition)
        {
            IsActive = false;
            timer = 0;

            projectiles[0].gameObject.SetActive(false);
            projectiles[1].gameObject.SetActive(false);
            _onEnd?.Invoke();
        }
    }

    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();

        projectiles[0].gameObject.SetActive(true);
        projectiles[1].gameObject.SetActive(true);

        // Snapping both wheels to the centre restarts their outward travel from zero on every
        // release.
        projectiles[0].transform.position = transform.position;
        projectiles[1].transform.position = transform.position;

        _onStart?.Invoke();
    }
}
