using UnityEngine;
using CalveDex.Weapons;
using CalveDex.Managers;
#if UNITY_EDITOR
using LogHelper = CalveDex.Debug.LogHelper;
using UnityEditor;
#endif

public class CardaclysmProjectile : Weapon
{
    public bool IsActive { get; private set; }

    [SerializeField][Min(0.0f)] private float _thetaDegreesLerpSpeed = 1.0f;

    private float _currentTheta;
    private float _targetTheta;

    private Transform _transform;

    #region Unity Functions
    private void Awake()
    {
        _data.SetLevel(1);
        _transform = transform;

        PlayerWeapon weaponStats = GetComponent<PlayerWeapon>();
        weaponStats.SpecialAttack = CalveDex.Manager.SpecialAttackManager.Services.currentSpecialAttack;
    }
    #endregion

    #region Public
    /// <summary>
    /// Note: This is intended to be called every frame by the owning special attack
    /// </summary>
    public void OnUpdate()
    {
        /* Treat angles currently as rotating in a plane, 
         * which removes the need to slerp or actually normalize the quaternions,
         * and it interpolates quite strongly.
         * 
         * This also means that Z is always going to map to zero in this case. */
        float currentDegrees = _currentTheta * Mathf.Rad2Deg;
        float targetDegrees = _targetTheta * Mathf.Rad2Deg;
        float interpolationT = _thetaDegreesLerpSpeed * Time.deltaTime;
        float degrees = Mathf.LerpAngle(currentDegrees, targetDegrees, interpolationT);
        _currentTheta = degrees * Mathf.Deg2Rad;

        Vector2 unitDirection = new Vector2(Mathf.Cos(_currentTheta), Mathf.Sin(_currentTheta)) * Radius;
        _transform.position = new Vector3(unitDirection.x, unitDirection.y) + transform.parent.position;
        _transform.rotation = Quaternion.identity;
    }

    public void SetTargetTheta(float value)
    {
        _targetTheta = value;
    }

    public void SetActive(bool value)
    {
        IsActive = value;
    }
    #endregion
}
