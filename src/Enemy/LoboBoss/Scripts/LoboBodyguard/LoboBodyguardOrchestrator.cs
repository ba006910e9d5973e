/*
 * Keeps a ring of bodyguards around the boss: it spawns them at even angles, turns a group of them
 * toward the player every frame, and times their shooting. Update runs the steering step and then
 * either the normal-shot timer or the rapid-fire timer. Once the game is over it only cancels
 * rapid fire. The order of _bodyguardsInFormation is the order of the formation slots, and slot i
 * sits i times _degrees counterclockwise from up. Each removal rotates and re-spaces the list.
 * Once the list shrinks to _blockingCount, the whole remaining group spreads toward the player
 * instead of a moving window of the ring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

public class LoboBodyguardOrchestrator : MonoBehaviour
{
    #region Variables

    #region Serialized Variables

    /// <summary>
    /// Checked before each normal volley, which is skipped while the boss is retreating, and asked
    /// to play its angry animation on every removal.
    /// </summary>
    [SerializeField]
    private EllaLoboBoss _ellaLoboBoss;

    /// <summary>
    /// Handed to the enemy manager for each spawn; spawning stops if what comes back is not a
    /// LoboBodyguard.
    /// </summary>
    [SerializeField]
    private LoboBodyguard _bodyguardPrefab;

    /// <summary>
    /// Used twice: as the size of the window of agents that turn toward the player, and as the list
    /// size at which blocking mode starts.
    /// </summary>
    [SerializeField]
    private int _blockingCount; // Number of LoboBodyguard to block

    /// <summary>
    /// Spacing in degrees used when the player stands at or inside the spawn radius; the spacing
    /// grows toward the slot spacing as the player moves away.
    /// </summary>
    [SerializeField]
    private float _angleDifference; // Angle between LoboBodyguard when blocking

    /// <summary>
    /// The timer keeps any overshoot when it wraps, so volleys stay on schedule whatever the frame
    /// rate.
    /// </summary>
    [SerializeField]
    [Min(0f)]
    private float _bodyguardShootNormalInterval = 5f;
    
    /// <summary>
    /// Measured from StartShootRapid; when it runs out, every bodyguard is sent back to formation.
    /// </summary>
    [Min(0f)]
    [SerializeField]
    private float _bodyguardShootRapidStateDuration = 3f;
    
    /// <summary>
    /// With the defaults of 3 s and 0.25 s, each bodyguard fires about 12 forced shots per burst.
    /// </summary>
    [SerializeField]
    [Min(0f)]
    private float _bodyguardShootRapidInterval = 0.25f;
    #endregion

    #region Hidden Variables


    private Transform _playerRef;

    /// <summary>
    /// The index is the formation slot, and windows of indices wrap modulo Count, so adding,
    /// removing or reordering entries moves agents between slots.
    /// </summary>
    private readonly List<LoboBodyguard> _bodyguardsInFormation = new();

    /// <summary>
    /// Slot spacing in degrees, set at spawn and recomputed by RearrangeAgentsInFormation.
    /// </summary>
    private float _degrees;

    /// <summary>
    /// -1 means no window has been placed yet, so there are no agents to reset on the first update.
    /// </summary>
    private int _previousIndex = -1;

    /// <summary>
    /// Set the first time RemoveAgent leaves _blockingCount or fewer agents, and cleared only by
    /// HandleDespawnBodyguards.
    /// </summary>
    private bool _reachedBlockingAgents = false;

    /// <summary>
    /// The lower bound of the player-distance lerp in SetCircleAgentPositions; three times this
    /// value is the upper bound.
    /// </summary>
    private float _bodyguardSpawnDistance;

    private float _bodyguardShootNormalTimer;

    private float _bodyguardShootRapidIntervalTimer;

    private float _bodyguardShootRapidStateTimer;

    /// <summary>
    /// While true, the normal-shot timer is paused rather than reset.
    /// </summary>
    private bool _isBodyguardRapidFiring;
    #endregion

    #region Properties


    public EllaLoboBoss EllaLoboBoss => _ellaLoboBoss;

    /// <summary>
    /// This is the live list, so callers see every removal and reordering as it happens.
    /// </summary>
    public IReadOnlyList<LoboBodyguard> ActiveBodyguards => _bodyguardsInFormation;
    #endregion

    #endregion

    #region Initialization

    private void Awake()
    {
        _playerRef = CharacterController.Services.transform;
    }
    #endregion

    #region State Machine Methods

    private void Update()
    {
        // During game over, every frame forces all agents back to formation and skips steering and
        // both timers.
        if(GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
        {
            StopShootRapid();
            return;
        }
        
        // Steering runs before the shot timers, so targets are refreshed even on frames that
        // shoot.
        UpdateAgentPosition();
        if(_isBodyguardRapidFiring)
        {
            UpdateShootRapidStateTimer();
        }
        else
        {
            UpdateShootNormalStateTimer();
        }
    }

    #region Orchestrator Associative Methods
    /// <summary>
    /// Example: 4 bodyguards at distance 2 give _degrees = 90 and spawn at 2 units up, left, down
    /// and right of this object, with angles 0, 90, 180 and 270.
    /// </summary>
    public void HandleSpawnBodyguards(int totalBodyguards, float distance)
    {
        EnemyManager enemyManager = EnemyManager.Services;

        Vector3 originPosition = transform.position;
        Vector3 direction = Vector3.up;
        float originalAngle = 0;

        _bodyguardSpawnDistance = distance;
        // totalBodyguards sets the slot spacing used by the rotation below and by later angle
        // lookups until the next rearrange.
        _degrees = 360f / totalBodyguards;

        Transform originTransform = transform;

        for (int i = 0; i < totalBodyguards; i++)
        {
            Vector3 spawnPosition = originPosition + direction * distance;
            var enemy = enemyManager.SpawnNonWaveEnemyAtPosition(spawnPosition, _bodyguardPrefab);
            if (enemy is not LoboBodyguard lb)
            {
                // An early exit keeps the agents already added but skips the timer reset and the
                // BodyguardSpawningFinished event.
                return;
            }

            // Owner is this orchestrator's transform, and the formation state places each agent
            // around Owner's position.
            lb.Owner = originTransform;
            lb.Orchestrator = this;


            lb.Distance = distance;
            lb.OriginalAngle = originalAngle;
            // Current and target angles start equal, so an agent begins at rest in its slot.
            lb.CurrentAngle = originalAngle;
            lb.TargetAngle = originalAngle;
            // RotateDirection turns counterclockwise, the same sense in which SignedAngle about
            // forward is positive, so slot angles and spawn positions agree.
            direction = RotateDirection(direction, _degrees);
            originalAngle += _degrees;
            _bodyguardsInFormation.Add(lb);
        }

        // The first volley comes a full interval after the spawn finishes.
        _bodyguardShootNormalTimer = 0f;
        BodyguardSpawningFinished?.Invoke();
    }

    public void HandleDespawnBodyguards()
    {
        // Cleared so that a later spawn starts in window mode again.
        _reachedBlockingAgents = false;
       
        foreach (LoboBodyguard agent in _bodyguardsInFormation)
        {
            agent.IndirectKill = true;
            agent.Die(false);
        }
        _bodyguardsInFormation.Clear();
    }

    private void Debug_RemoveRandomAgent()
    {
        int randomIndex = UnityEngine.Random.Range(0, _bodyguardsInFormation.Count);
        _bodyguardsInFormation[randomIndex].Die(true);
    }

    public void RemoveAgent(LoboBodyguard bodyguard)
    {
        _bodyguardsInFormation.Remove(bodyguard);

        // Runs once, the first time the count reaches _blockingCount or fewer; count is taken
        // after the removal.
        if (!_reachedBlockingAgents && _bodyguardsInFormation.Count <= _blockingCount)
        {
            int count = _bodyguardsInFormation.Count;

            // Get player's direction and angle
            Vector3 playerDirection = _playerRef.position - transform.position;
            playerDirection.z = 0;
            playerDirection.Normalize();

            // SignedAngle about forward returns -180..180, positive counterclockwise from up,
            // matching the slot angles.
            float playerAngleDegrees = Vector3.SignedAngle(Vector3.up, playerDirection, Vector3.forward);

            // Offset by half a degree so that at Deg = 0 it becomes 0.
            float offset = _degrees * 0.5f;
            // Negative angles are mapped into 0..360. Angles within half a slot below 360 are then
            // pulled back below zero so they round to slot 0; with 8 slots, -10 becomes 350, which
            // is at least 337.5, so it becomes -10 again.
            if (playerAngleDegrees < 0)
            {
                playerAngleDegrees = 360 + playerAngleDegrees;
                if (playerAngleDegrees >= 360 - offset)
                {
                    playerAngleDegrees = playerAngleDegrees - 360;
                }
            }

            // Get the closest agent
            int closestIndex = (int)(playerAngleDegrees + offset) / (int)_degrees;
            // Truncating _degrees can push the index to Count. With 7 slots, _degrees is 51.43 but
            // divides as 51, so an angle of 334 gives 359 / 51 = 7, which wraps to 0.
            if (closestIndex == count)
            {
                closestIndex = 0;
            }

            // Create a list of agents surrounding the closest agent
            int halfCount = _bodyguardsInFormation.Count / 2;
            // Example: with 3 agents left and the closest at index 0, halfCount is 1 and
            // startingIndex is Repeat(-1, 3) = 2, so the list becomes [2, 0, 1] with the closest
            // agent in the middle.
            int startingIndex = (int)Mathf.Repeat(closestIndex - halfCount, _bodyguardsInFormation.Count);

            SetFinalBodyguardList(startingIndex);

            _reachedBlockingAgents = true;
        }

        // The list is final before re-spacing, and listeners of BodyguardRemovalFinished see the
        // new order and spacing.
        _ellaLoboBoss.TryPlayAngryAnimation();
        RearrangeAgentsInFormation();
        BodyguardRemovalFinished?.Invoke();
    }

    public event Action BodyguardSpawningFinished;
    public event Action BodyguardRemovalFinished;

    /// <summary>
    /// Spreads the remaining agents evenly from up at 360 / count; going from 6 agents to 5 gives
    /// slots at 0, 72, 144, 216 and 288. Each agent's OriginalAngle and target move to its new
    /// slot, and the agent then eases toward it.
    /// </summary>
    private void RearrangeAgentsInFormation()
    {
        Vector3 direction = Vector3.up;
        float originalAngle = 0;

        int count = _bodyguardsInFormation.Count;
        _degrees = 360f / count;

        for (int i = 0; i < count; i++)
        {
            LoboBodyguard agent = _bodyguardsInFormation[i];
            agent.OriginalAngle = originalAngle;
            agent.SetTargetAngle(originalAngle);
            direction = RotateDirection(direction, _degrees);
            originalAngle += _degrees;
        }
    }

    /// <summary>
    /// Each frame this finds the slot nearest the player and the window of agents around it. It
    /// sends agents that just left the window back to their own slots, then aims the window, or in
    /// blocking mode every agent, at the player.
    /// </summary>
    private void UpdateAgentPosition()
    {
        if (_bodyguardsInFormation.Count < 1)
        {
            return;
        }

        int count = _bodyguardsInFormation.Count;

        // Get player's direction, distance, and angle.
        Vector3 playerDirection = _playerRef.position - transform.position;
        playerDirection.z = 0;

        // Get the distance for the re-arrangement since we are normalizing the vector
        float playerDistance = playerDirection.magnitude;

        playerDirection.Normalize();

        float playerAngleDegrees = Vector3.SignedAngle(Vector3.up, playerDirection, Vector3.forward);

        // Offset by half a degree so that at Deg = 0 it becomes 0.
        float offset = _degrees * 0.5f;
        if (playerAngleDegrees < 0)
        {
            playerAngleDegrees = 360 + playerAngleDegrees;
            if (playerAngleDegrees >= 360 - offset)
            {
                playerAngleDegrees = playerAngleDegrees - 360;
            }
        }

        // Get the closest agent
        int closestIndex = (int)(playerAngleDegrees + offset) / (int)_degrees;
        if (closestIndex == count)
        {
            closestIndex = 0;
        }

        // Create a list of agents surrounding the closest agent
        int halfCount = (_blockingCount - 1) / 2;
        int from = closestIndex - halfCount;
        int to = closestIndex + halfCount;

        // Reset the agent back to their normal location only if the list was changed from before
        if (_previousIndex != closestIndex && !_reachedBlockingAgents)
        {
            // The first time this value will be negative because we just set the value of the list to -1 to ensure this
            // is the first time we are getting the list.
            if (_previousIndex >= 0)
            {
                int previousFrom = _previousIndex - halfCount;
                int previousTo = _previousIndex + halfCount;

                // Check if we are going out of bounds before resetting the agents position

                int approach = 0;
                // When the index jumps across the wrap point, one window is shifted by Count so
                // both lie on the same number line. With 8 slots, going from 0 to 7 shifts the new
                // window to -3..1 against the old -2..2, and Case 2 resets index 2.
                if (closestIndex > _previousIndex)
                {
                    approach = _previousIndex + count;
                    if (approach - closestIndex < closestIndex - _previousIndex)
                    {
                        from -= count;
                        to -= count;
                    }
                }
                else
                {
                    // With 8 slots, going from 7 to 0 shifts the old window to -3..1 against the
                    // new -2..2, so Case 1 resets the agent at -3, which is index 5.
                    approach = _previousIndex - count;
                    if (closestIndex - approach < _previousIndex - closestIndex)
                    {
                        previousFrom -= count;
                        previousTo -= count;
                    }
                }

                // The first 2 checks are always sure to reset since we know the center agents will always be in range to the new
                // closest agent.

                // Case 1: The old agents went behind
                if (!InRange(previousFrom, from, to))
                {
                    ResetBodyguard(previousFrom, from - 1);
                }
                    // Case 2: The old agents went in front
                else if (!InRange(previousTo, from, to))
                {
                    ResetBodyguard(to + 1, previousTo);
                }
                    // Case 3: The closest agent went in front/behind the old agent
                else
                {
                    ResetBodyguard(previousFrom, previousTo);
                }
            }

            _previousIndex = closestIndex;
        }

        // Runs every frame even when the window did not move, so the target angles follow the
        // player continuously.
        SetCircleAgentPositions(playerAngleDegrees, playerDistance, from, to);
    }

    private void SetCircleAgentPositions(float angle, float distance, int from, int to)
    {
        // In window mode only the window agents get new targets, and the others keep whatever
        // target they last had.
        List<LoboBodyguard> agents = _reachedBlockingAgents ? _bodyguardsInFormation : GetBodyguards(from, to);

        // If we reached blocking agents then the distance between each agent will be the same
        float differenceDegree = _reachedBlockingAgents ? 360 / 5f : _degrees;

        // Both counts use integer division before conversion to float, so 5 gives 2 and 4 gives 2.
        float half = _reachedBlockingAgents ? _bodyguardsInFormation.Count / 2 : _blockingCount / 2;

        // Perform a lerp between the min distance to the default formed angle, and the max distance to the angle difference
        // which will widen the distance of the agents.
        float minDist = _bodyguardSpawnDistance;
        float maxDist = _bodyguardSpawnDistance * 3;

        // The distance is clamped to between 1 and 3 times the spawn radius, then mapped to
        // 0.25..0.75. With radius 2 and the player at 4, (4 - 2) / (6 - 2) = 0.5, which maps to
        // 0.5.
        float percentage = (Mathf.Clamp(distance, minDist, maxDist) - minDist) / (maxDist - minDist);
        percentage = (0.75f - 0.25f) * percentage + 0.25f;

        // Interpolates the spacing between _angleDifference and differenceDegree by that fraction.
        float offset = (differenceDegree - _angleDifference) * percentage + _angleDifference;

        // Offset angle to the even half the total angle difference
        float extra = agents.Count % 2 == 0 && _reachedBlockingAgents ? offset * 0.5f : 0;

        for (int i = 0; i < agents.Count; i++)
        {
            // With 5 agents, half is 2, so the targets sit at -2, -1, 0, 1 and 2 steps from the
            // player's angle.
            agents[i].SetTargetAngle(angle + offset * (i - half) + extra);
        }
    }

    private void UpdateShootNormalStateTimer()
    {
        // With no bodyguards the timer does not advance.
        if (_bodyguardsInFormation.Count == 0)
        {
            return;
        }

        _bodyguardShootNormalTimer += Time.deltaTime;
        if (_bodyguardShootNormalTimer >= _bodyguardShootNormalInterval)
        {
            _bodyguardShootNormalTimer -= _bodyguardShootNormalInterval;
            NotifyBodyguardsToShootNormal();
        }
    }

    /// <summary>
    /// The interval is still used up while the boss retreats, so a skipped volley is not made up
    /// later.
    /// </summary>
    private void NotifyBodyguardsToShootNormal()
    {
        if(_ellaLoboBoss.IsRetreating)
        {
            return;
        }

        foreach (var agent in _bodyguardsInFormation)
        {
            agent.ChangeStateToShootNormal();
        }
    }
    
    /// <summary>
    /// Resetting both timers makes every burst last the full duration and fire its first forced
    /// shot one interval in.
    /// </summary>
    public void StartShootRapid()
    {
        _isBodyguardRapidFiring = true;
        _bodyguardShootRapidIntervalTimer = 0f;
        _bodyguardShootRapidStateTimer = 0f;
        
        foreach (var agent in _bodyguardsInFormation)
        {
            agent.ChangeStateToShootRapid();
        }
    }
    
    private void UpdateShootRapidStateTimer()
    {
        if(_bodyguardsInFormation.Count == 0)
        {
            return;
        }

        // One delta feeds both timers, so burst length and shot spacing stay in step.
        float deltaTime = Time.deltaTime;
        _bodyguardShootRapidIntervalTimer += deltaTime;
        _bodyguardShootRapidStateTimer += deltaTime;
        
        if(_bodyguardShootRapidIntervalTimer >= _bodyguardShootRapidInterval)
        {
            _bodyguardShootRapidIntervalTimer -= _bodyguardShootRapidInterval;
            // FireGunNormal is called directly on each agent without changing its state.
            NotifyBodyguardsToShootImmediate();
        }
        
        // The interval check comes first, so a shot due on the final frame still fires before the
        // burst ends.
        if(_bodyguardShootRapidStateTimer >= _bodyguardShootRapidStateDuration)
        {
            StopShootRapid();
        }
    }
    
    private void NotifyBodyguardsToShootImmediate()
    {
        foreach (var agent in _bodyguardsInFormation)
        {
            agent.FireGunNormal();
        }
    }
    
    /// <summary>
    /// Every agent is sent to formation, whatever state it is in at the time.
    /// </summary>
    private void StopShootRapid()
    {
        _isBodyguardRapidFiring = false;
        foreach (var agent in _bodyguardsInFormation)
        {
            agent.ChangeStateToInFormation();
        }
    }

    /// <summary>
    /// Every candidate has weight 1, so one of the bodyguards currently in formation is picked
    /// uniformly using Random.value.
    /// </summary>
    public void StartShootAtCeiling()
    {
        if(_bodyguardsInFormation.Count == 0)
        {
            return;
        }
        
        _bodyguardsInFormation
            .Where(lb => lb.GetCurrentState() is LoboBodyguardInFormationState)
            .RandomElementByWeightDeterministic(_ => 1, UnityEngine.Random.value)
            .ChangeStateToShootCeiling();
    }

    /// <summary>
    /// Sends every agent in the inclusive, wrapped range back to its own slot angle, and logs the
    /// indices.
    /// </summary>
    private void ResetBodyguard(int from, int to)
    {
        foreach (LoboBodyguard agent in GetBodyguards(from, to, debug: true))
        {
            agent.SetTargetAngle(agent.OriginalAngle);
        }
    }

    /// <param name="from">Start index of bodyguard</param>
    /// <param name="to">End index of bodyguard</param>
    /// <param name="debug">Enables debug logging</param>
    /// <returns>List of bodyguards</returns>
    private List<LoboBodyguard> GetBodyguards(int from, int to, bool debug = false)
    {
        List<LoboBodyguard> bodyguards = new List<LoboBodyguard>();

        string str = "";
        // The range is inclusive at both ends and wraps; with 8 agents, -1..1 yields indices 7, 0
        // and 1.
        for (int i = from; i <= to; i++)
        {
            // Ensure that the index is within range
            int j = (int)Mathf.Repeat(i, _bodyguardsInFormation.Count);

            bodyguards.Add(_bodyguardsInFormation[j]);
            str += (j) + " ";
        }

        if (debug)
        {
            Debug.Log(str);
        }

        return bodyguards;
    }

    /// <summary>
    /// Rotates the list so that index from becomes index 0, keeping the cyclic order; with 5 agents
    /// and from 3, the order is 3, 4, 0, 1, 2.
    /// </summary>
    private void SetFinalBodyguardList(int from)
    {
        var newBodyguardList = new List<LoboBodyguard>();

        for (int i = from; i < from + _bodyguardsInFormation.Count; i++)
        {
            // Ensure that the index is within range
            int j = (int)Mathf.Repeat(i, _bodyguardsInFormation.Count);
            newBodyguardList.Add(_bodyguardsInFormation[j]);
        }

        _bodyguardsInFormation.Clear();
        _bodyguardsInFormation.AddRange(newBodyguardList);
    }
    #endregion

    #region Static Methods

    /// <summary>
    /// Standard counterclockwise 2D rotation in the XY plane that leaves z untouched; up rotated by
    /// 90 gives (-1, 0), which is left.
    /// </summary>
    private static Vector3 RotateDirection(Vector3 dir, float degrees)
    {
        float s = Mathf.Sin(degrees * Mathf.Deg2Rad);
        float c = Mathf.Cos(degrees * Mathf.Deg2Rad);

        float tx = dir.x;
        float ty = dir.y;

        dir.x = c * tx - s * ty;
        dir.y = s * tx + c * ty;

        return dir;
    }

    /// <summary>
    /// Both bounds are inclusive.
    /// </summary>
    private static bool InRange(int value, int lower, int higher)
    {
        return value >= lower && value <= higher;
    }
    #endregion
    #endregion

}
