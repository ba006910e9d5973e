/*
 * Instantiates each listed prefab as a child of the main camera at its origin. On the next room
 * change it stops their particle loops, hands each one to DelayedDestroy with an 8 second delay,
 * and unsubscribes. Instances are tracked in a serialized list on the asset.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine.Serialization;
using NoxCodex;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Challenge Room Spawn Completion Visual Reward", menuName = "Challenge Room/Reward/Spawn Completion Visual")]
public class ChallengeRoomReward_SpawnCompletionVisual : ChallengeRoomReward
{
    [SerializeField]
    private List<GameObject> _visualsList = new();

    [HideInInspector, SerializeField]
    private List<GameObject> _visuals = new();

    public override void ApplyReward()
    {
        _visuals.Clear();
        Transform parentTransform = Camera.main.transform;
        foreach (var visualPrefab in _visualsList)
        {
            var visualInstance = Instantiate(visualPrefab, parentTransform);
            visualInstance.transform.localPosition = Vector3.zero;
            _visuals.Add(visualInstance);
        }
        LevelManager.Services.onPlayerChangedRoom.AddListener(ResetReward);
    }

    public override void ResetReward()
    {
        foreach (var visual in _visuals)
        {
            // Skips entries that are already destroyed, which Unity reports as null.
            if (visual == null)
            {
                continue;
            }

            foreach (var ps in visual.GetComponentsInChildren<ParticleSystem>())
            {
                // Turning looping off lets each system finish its current cycle and then stop on
                // its own.
                ps.loop = false;
            }

            if (visual.TryGetComponent(out DelayedDestroy dD))
            {
                dD.DestroyGameObject(8f);
            }
        }

        _visuals.Clear();
        LevelManager.Services.onPlayerChangedRoom.RemoveListener(ResetReward);
    }
}
