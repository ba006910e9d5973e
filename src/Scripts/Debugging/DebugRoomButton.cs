using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// A debug panel button that puts the player in a new room made from its room prefab, in place of the current one.
/// </summary>
public class DebugRoomButton : DebugButton
{
    public void Initialize(GameObject roomPrefab)
    {
        var room = roomPrefab.GetComponent<RoomSegments>();
        Initialize(() => LevelManager.Services.ResetRoom(room), roomPrefab.name);
    }
}
