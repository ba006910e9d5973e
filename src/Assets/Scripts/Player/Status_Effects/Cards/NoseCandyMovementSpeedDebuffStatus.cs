using UnityEngine;

/// <summary>
/// Untimed enemy slow of 0.2 that stays until End.
/// </summary>
public class NoseCandyMovementSpeedDebuffStatus : Status
{
    private readonly Enemy _enemy;

    // Default minimum parameters are always included, additional arguments may be added depending on the use case of the status
    public NoseCandyMovementSpeedDebuffStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;

        _enemy = owner.GetComponent<Enemy>();
    }

    public override void Start()
    {
        // Guarded by _isActive, so repeated starts slow only once and End restores only once.
        if (!_isActive)
        {
            _isActive = true;
            _enemy.MovementSpeedMultiplier -= 0.2f;
            _enemy.RefreshFinalSpeed();
        }
    }

    public override void End()
    {
        if (_isActive)
        {
            _isActive = false;
            _enemy.MovementSpeedMultiplier += 0.2f;
            _enemy.RefreshFinalSpeed();
        }
    }

}
