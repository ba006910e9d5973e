using UnityEngine;

/// <summary>
/// This script is a room modifier the spawns a specific gameobject at the world's 0,0 position.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Spawn GameObject Modifier", menuName = "Challenge Room/Modifier/Spawn GameObject")]
public class ChallengeRoomModifier_SpawnGameObject : ChallengeRoomModifier
{
    [SerializeField]
    private GameObject _prefab;

    private GameObject _spawnedGameObject;

    public override void ApplyModifier()
    {
        // No position is given, so the prefab's own transform is used. Only the latest instance is
        // tracked for Destroy.
        _spawnedGameObject = Instantiate(_prefab);
    }

    public override void UnapplyModifier()
    {
        Destroy(_spawnedGameObject);
    }
}
