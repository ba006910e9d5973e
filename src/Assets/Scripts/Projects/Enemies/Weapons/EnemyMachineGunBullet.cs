/*
 * Moves a machine-gun shot along an angle given at launch and destroys it beyond a maximum
 * distance from its start. Launch must run before Start, because Start turns that angle into the
 * initial velocity plus an impulse along or against it. OnDestroy then takes the shot off its
 * gun's tracked list.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemyMachineGunBullet : BulletEnemyWeapon
{
    // Movement Settings
    private Vector3 _targetPosition;
    private float _speed;

    private Rigidbody2D _rigidbody2D;
    private float dirAngle;
    public float maxDistance;
    Vector3 startPosition;
    private bool isRight;


    private void Awake()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
    }


    // Start is called before the first frame update
    void Start()
    {
        float dirStrength = 2;

        float dirAngleRad = dirAngle * Mathf.Deg2Rad;
        startPosition = transform.position;
        // The direction is in degrees, counterclockwise from +x, so 90 gives dir (0, 1, 0).
        Vector3 dir = new Vector3(Mathf.Cos(dirAngleRad), Mathf.Sin(dirAngleRad), 0);
        Vector3 forwardForce = dir * dirStrength;
        GetComponent<Rigidbody2D>().velocity = dir * _speed;
        if(isRight)
            _rigidbody2D.AddForce(forwardForce, ForceMode2D.Impulse);
        else
            _rigidbody2D.AddForce(-forwardForce, ForceMode2D.Impulse);
    }

    private void FixedUpdate()
    {
        var distance = Vector3.Distance(startPosition, transform.position);
        // The check runs once per physics step, so the shot can end slightly past maxDistance.
        if (distance > maxDistance)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        Gun.RemoveBullet(this);
    }

    public void Launch(Vector3 targetPosition, float speed, float damage, float direction, bool isright)
    {
        _targetPosition = targetPosition;
        _speed = speed;
        _damage = damage;
        dirAngle = direction;

        OnLaunched?.Invoke();
        isRight = isright;
    }
}
