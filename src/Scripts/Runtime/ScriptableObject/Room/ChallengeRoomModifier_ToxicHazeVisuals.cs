/*
 * Spawns the haze visuals prefab as a child of the current room when applied and destroys that
 * instance when unapplied. The field holds only the latest instance, so apply and unapply must
 * alternate.
 */
using UnityEngine;
using CalveDex.Managers;
using NoxCodex;

[CreateAssetMenu(fileName = "New Challenge Room Toxic Haze Visuals Modifier", menuName = "Challenge Room/Modifier/Toxic Haze Visuals")]
public class ChallengeRoomModifier_ToxicHazeVisuals : ChallengeRoomModifier
{
    [SerializeField]
    private ToxicHazeVisuals _visualsPrefab = null;

    private ToxicHazeVisuals _visuals = null;

    public override void ApplyModifier()
    {
        _visuals = Instantiate(_visualsPrefab, LevelManager.Services.CurrentRoom.transform);
    }

    public override void UnapplyModifier()
    {
        _visuals.DestroyGameObject();
    }
}
