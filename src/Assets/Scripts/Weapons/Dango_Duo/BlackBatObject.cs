/*
 * Places an object on a circle of Radius around its parent and eases its angle toward a target
 * each time OnUpdate is called. Callers set the goal in radians with SetTargetTheta, and SetActive
 * only stores a flag.
 */
using UnityEngine;

public class BlackBatObject : Weapon
{
    public bool IsActive { get; private set; }

    [Header("Settings")]
    [SerializeField, Min(0)] private float _thetaDegreesLerpSpeed = 1;

    [Header("Local Dependencies")]
    [SerializeField] private SpriteRenderer _spriteRenderer;

    private Transform _transform;
    
    private float _currentTheta;
    private float _targetTheta;
    
    private void Awake()
    {
        _transform = transform;
    }

    public void OnUpdate()
    {
        // Use degrees for more understandable stored values
        var currentThetaDegress = _currentTheta * Mathf.Rad2Deg;
        var targetThetaDegress = _targetTheta * Mathf.Rad2Deg;
        // LerpAngle takes the shorter way around, so easing from 350° to 10° passes through 0° and
        // not 180°. A speed of 1 at 60 fps closes about 1/60 of the remaining gap per call.
        var lerped = Mathf.LerpAngle(currentThetaDegress, targetThetaDegress, _thetaDegreesLerpSpeed * Time.deltaTime);
        
        // revert back to radians for the sake of calculation
        _currentTheta = lerped * Mathf.Deg2Rad;
        
        var heading = new Vector2(Mathf.Cos(_currentTheta), Mathf.Sin(_currentTheta)) * Radius;
        _transform.position = new Vector3(heading.x, heading.y) + transform.parent.position;
        _transform.rotation = Quaternion.identity;
        // Mirrors the sprite whenever it sits to the left of the parent.
        _spriteRenderer.flipX = _transform.localPosition.x < 0;
    }

    public void SetTargetTheta(float value)
    {
        _targetTheta = value;
    }

    public void SetActive(bool value)
    {
        IsActive = value;
    }
}
