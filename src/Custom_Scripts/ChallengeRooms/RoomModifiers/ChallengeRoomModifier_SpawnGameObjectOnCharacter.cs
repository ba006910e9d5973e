using UnityEngine;

/// <summary>
/// This script is a room modifier that allows a specified gameobject to be spawned under Cherry.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Spawn GameObject On Character Modifier", menuName = "Challenge Room/Modifier/Spawn GameObject On Character")]
public class ChallengeRoomModifier_SpawnGameObjectOnCharacter : ChallengeRoomModifier
{
    [SerializeField]
    private GameObject _prefab;

    private GameObject _spawnedGameObject;

    public override void ApplyModifier()
    {
        // Parented under CenterTransform, so it follows the character and goes away with it.
        _spawnedGameObject = Instantiate(_prefab, CharacterController.Services.CenterTransform);
    }

    public override void UnapplyModifier()
    {
        Destroy(_spawnedGameObject);
    }
}
