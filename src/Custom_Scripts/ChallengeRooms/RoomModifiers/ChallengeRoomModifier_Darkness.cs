using UnityEngine;

/// <summary>
/// This script makes it so that the screen goes dark, except for certain light spots around Cherry.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Darkness Modifier", menuName = "Challenge Room/Modifier/Darkness")]
public class ChallengeRoomModifier_Darkness : ChallengeRoomModifier
{
    [SerializeField]
    private GameObject _darknessPostProcessingEffect;

    private EclipseCurtain _curtain;

    public override void ApplyModifier()
    {
        // Parented to the character so the effect follows it. The local position is zeroed to
        // centre it there.
        GameObject effect = Instantiate(_darknessPostProcessingEffect, CharacterController.Services.transform);
        effect.transform.localPosition = Vector3.zero;

        _curtain = effect.GetComponent<EclipseCurtain>();
    }

    public override void UnapplyModifier()
    {
        // Only the curtain from the most recent Apply is referenced, so only that one fades.
        _curtain.FadeOut();
    }
}
