using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// This script is a room modifier that has the player player perpetually lose HP over a set duration.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Deal Continuous Damage To Player Modifier", menuName = "Challenge Room/Modifier/Deal Continuous Damage To Player")]
public class ChallengeRoomModifier_DealContinuousDamageToPlayer : ChallengeRoomModifier
{
    #region Private Variables
    [SerializeField]
    [Min(0f)]
    private float _damage = 1f;

    [SerializeField]
    private float _damageIntervalAddition;
    #endregion

    public override void ApplyModifier()
    {
        // Both values are deltas. Unapply sends the negated pair, so +1/+0.5 followed by -1/-0.5
        // cancels out.
        GameplayManager.Services.AddDamageOverTimeToPlayer(_damage, _damageIntervalAddition);
    }

    public override void UnapplyModifier()
    {
        GameplayManager.Services.AddDamageOverTimeToPlayer(-_damage, -_damageIntervalAddition);
    }
}
