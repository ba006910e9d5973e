/*
 * Temporarily buffs an enemy's movement speed and damage. Start runs a coroutine that applies both
 * buffs from WolfHowlStatusData, counts a fraction down from 1 to 0 over Duration seconds, and
 * then removes them. Refresh rewinds that countdown to extend the buff, and End removes the buffs
 * early if the status is still active. The amount added to finalSpeed is stored so that exactly
 * that amount comes off later. The pathfinding agent's maxSpeed is resynced after every change.
 */
using System.Collections;
using Pathfinding;
using UnityEngine;

public class WolfHowlStatus : Status
{
    private Enemy _enemy;
    
    private float _percent;
    private float _percentageIncrement;
    private float _calculatedMovementModifier;
    private Coroutine _statusRoutine;

    public WolfHowlStatus(StatusData data, MonoBehaviour owner)
    {
        _data = data;
        _owner = owner;
        _enemy = owner.GetComponent<Enemy>();
    }

    public override void Start()
    {
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
        }

        _statusRoutine = _owner.StartCoroutine(Co_WolfHowlStatus());
    }

    public override void Refresh()
    {
        _percent = 1;
        // Resetting while the coroutine loops makes it run a full Duration again from now.
        _percentageIncrement = 1 / Duration;
    }

    private IEnumerator Co_WolfHowlStatus()
    {
        // MovementSpeed stuff
        _isActive = true;
        
        WolfHowlStatusData wolfHowlData = _data as WolfHowlStatusData;
        
        AIPath enemyAIPath = _enemy.AIPath;

        if (wolfHowlData != null)
        {
            _percent = 1;
            _percentageIncrement = 1 / Duration;

            // The speed bonus is a fraction of base MovementSpeed: MovementSpeed 3 with
            // MovementBuff 0.5 adds 1.5 to finalSpeed.
            _calculatedMovementModifier = _enemy.MovementSpeed * wolfHowlData.MovementBuff;
            
            _enemy.finalSpeed += _calculatedMovementModifier;
            if (enemyAIPath != null)
            {
                enemyAIPath.maxSpeed = _enemy.finalSpeed;
            }
            
            // Damage stuff
            _enemy.Damage += wolfHowlData.DamageBuff;

            GameObject enemyGO = _enemy.gameObject;
            // With Duration 5 the increment is 0.2 per second, so _percent reaches 0 after 5
            // seconds. The loop also stops as soon as the enemy's GameObject is deactivated, so a
            // disabled enemy loses its buffs right away.
            while (_percent > 0 && enemyGO.activeSelf)
            {
                _percent -= _percentageIncrement * Time.deltaTime;

                yield return null;
            }
        
            _enemy.finalSpeed -= _calculatedMovementModifier;
            if (enemyAIPath != null)
            {
                enemyAIPath.maxSpeed = _enemy.finalSpeed;
            }
            
            _enemy.Damage -= wolfHowlData.DamageBuff;

            _statusRoutine = null;
        
            _isActive = false;
        }
    }

    public override void End()
    {
        // The early return keeps End from subtracting buffs that the finished coroutine already
        // removed.
        if (!_isActive)
        {
            return;
        }
        
        if (_statusRoutine != null)
        {
            _owner.StopCoroutine(_statusRoutine);
        }


        _statusRoutine = null;
        
        _enemy.finalSpeed -= _calculatedMovementModifier;
        if (_enemy.AIPath != null)
        {
            _enemy.AIPath.maxSpeed = _enemy.finalSpeed;
        }
        
        _calculatedMovementModifier = 0;

        WolfHowlStatusData wolfHowlData = _data as WolfHowlStatusData;

        if (wolfHowlData != null)
        {
            _enemy.Damage -= wolfHowlData.DamageBuff;
        }

        _isActive = false;
    }
}

/// <summary>
/// Asset holding the two buff amounts. DamageBuff is added flat to Damage, while MovementBuff is
/// multiplied by the enemy's MovementSpeed.
/// </summary>
[CreateAssetMenu(fileName = "Wolf Howl Status Data", menuName = "Status/Wolf Howl Status Data")]
public class WolfHowlStatusData : StatusData
{
    [Tooltip("Determines how damage is modified based on a flat number")]
    [SerializeField] private float _damageBuff;
    
    [Tooltip("Determines how movement speed is modified")]
    [SerializeField] private float _movementBuff;

    public float DamageBuff => _damageBuff;
    public float MovementBuff => _movementBuff;
}
