/*
 * Holds tuning shared by every familiar: the post-hit invincibility length in seconds, and the
 * base stopping distance that FamiliarMovement multiplies by the familiar's index plus one.
 */
using UnityEngine;

namespace CalveDex.Pawns
{
    [CreateAssetMenu(menuName = "Familiars/Common Data")]
    public class FamiliarCommonData : ScriptableObject
    {
        [field: Header("Health")] [field: SerializeField] public float InvincibilityFramesDuration { get; private set; } = 1f;

        [field: SerializeField]
        [field: Header("Movement")]
        public float DestinationReachedThresholdPerFamiliar { get; private set; } = 0.5f;
    }
}
