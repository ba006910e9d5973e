/*
 * Acts as a trigger at a room's doorway: when the player walks into it after the current room is
 * cleared, it makes the connector's room current and runs the room-entry sequence. That sequence
 * points the camera confiner at the new room, places its gate, and starts enemy spawning. It
 * starts an extraction timer in the victim phase and spawns a victim, boss or rare skeleton by
 * room type. It then generates the next rooms. OnEnable resolves the owning room and attaches a
 * visual indicator.
 */
using UnityEngine;
using CalveDex.Managers;

public class RoomConnectors : MonoBehaviour {
    [SerializeField]
    private bool isExtractionPoint;
    [SerializeField]
    private bool savePathConnector;
    [SerializeField]
    private bool isOverridingVisualIndicatorSpawnPoint;
    [SerializeField]
    private Transform visualIndicatorSpawnPointOverride;

    [HideInInspector]
    public bool _roomGenerated;

    private RoomSegments _room;
    private ConnectionVisualIndicator _indicator;

    public ConnectionVisualIndicator VisualIndicator {
        get {
            return _indicator;
        }
        
        set {
            _indicator = value;
        }
    }

    public bool CanGenerate = true;

    private void OnTriggerEnter2D(Collider2D col) {
        // Falls back to resolving the owning room here if it is still unset.
        if (_room == null) {
            _room = GetMyRoom();
        }

#nullable enable
        // Runs only for the player, only once the current room is cleared, and only when this
        // connector belongs to a room other than the current one, so touching a connector of the
        // room already occupied does nothing.
        if(transform.parent != null && 
            LevelManager.Services.CurrentRoom != _room && LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.Cleared &&
            col.gameObject.tag.Equals("Player")) {
            _roomGenerated = true;

            // The room must become current first, because the confiner, gate, entry and spawning
            // calls below all read CurrentRoom.
            LevelManager.Services.ChangeCurrentRoom(_room, false);
            LevelManager.Services.Confiner.m_BoundingShape2D = LevelManager.Services.CurrentRoom.CameraBoundCollider;
            LevelManager.Services.RoomCount++;
            LevelManager.Services.CurrentRoom.PlaceRoomGate("");
            LevelManager.Services.CurrentRoom.OnPlayerEnteredRoom();
            EnemyManager.Services.ToggleSpawning(true);

            LevelManager.Services.CurrentRoom.DestroySkeleton();

            // In the victim phase, a save-path connector starts the save extraction and any other
            // connector starts the kill extraction, each after setting the timer value.
            if (LevelManager.Services.ExtractionPhaseSelection == LevelManager.ExtractionPhase.VictimArea) {
                if (savePathConnector) {
                    LevelManager.Services.SetTimerValue();
                    LevelManager.Services.StartExtractionSave();
                }
                else {
                    LevelManager.Services.SetTimerValue();
                    LevelManager.Services.StartExtractionKill();
                }
            }

            // An extraction room switches the level into the victim phase, so the next connector
            // crossed takes the branch above. PassiveOnTrigger fires both before and after the
            // victim spawns; passives guarded by a flag act only on the first call.
            if (_room.isExtractionRoom) {
                GameplayManager.Services.PassiveOnTrigger?.Invoke();
                LevelManager.Services.ExtractionPhaseSelection = LevelManager.ExtractionPhase.VictimArea;

                LevelManager.Services.UpdateTotalRoomCount();
                EnemyManager.Services.BeginNewEnemyWaveFromRoomChange();
                _room.SpawnVictimInRoom();

                GameplayManager.Services.PassiveOnTrigger?.Invoke();
            }
            else {
                // Boss rooms start a wave but turn its spawning off, so only the boss appears;
                // ordinary rooms start a wave and add a rare skeleton.
                if (_room.isBossRoom) {
                    EnemyManager.Services.BeginNewEnemyWaveFromRoomChange();
                    EnemyManager.Services.ToggleSpawningForWave(false);
                    _room.SpawnBossInRoom();
                }
                else {
                    EnemyManager.Services.BeginNewEnemyWaveFromRoomChange();
                    LevelManager.Services.CurrentRoom.SpawnRareSkeleton();
                }
            }
            // Further rooms are generated only after the new room is populated, and
            // onPlayerChangedRoom is raised last so listeners see the finished state.
            LevelManager.Services.CurrentRoom.GenerateConnectedRooms();
            LevelManager.Services.PreviousRoom.AdjustTopWallLayering();

            LevelManager.Services.onPlayerChangedRoom.Invoke();
        }
#nullable restore
    }

    /// <summary>
    /// The owning RoomSegments sits on the parent or, failing that, the grandparent; a parent
    /// transform is required, and the result is null if neither level has the component.
    /// </summary>
    public RoomSegments GetMyRoom() {
        Transform roomSpawnLocation = transform.parent;
        RoomSegments roomSegment = roomSpawnLocation.GetComponent<RoomSegments>();

        if (roomSegment == null) {
            roomSegment = roomSpawnLocation.parent.GetComponent<RoomSegments>();
        }

        return roomSegment;
    }

    /// <summary>
    /// Extraction connectors are either save or kill paths, decided by savePathConnector; the
    /// familiar and vault queries below only hold for non-extraction connectors.
    /// </summary>
    public bool IsSavePath() {
        return isExtractionPoint && savePathConnector ? true : false;
    }

    public bool IsKillPath() {
        return isExtractionPoint && !savePathConnector ? true : false;
    }

    public bool IsFamiliarSummoningPath() {
        // Reads _room, so it relies on OnEnable or a trigger having resolved it first.
        return !isExtractionPoint && _room.IsFamiliarSummoningRoom ? true : false;
    }

    public bool IsVaultOfValuablesPath() {
        return !isExtractionPoint && _room.IsVaultOfValuablesRoom ? true : false;
    }

    public void OnEnable() {
        _room = GetMyRoom();
        // Connectors of an extraction room get no indicator. The prefab is loaded by name from a
        // Resources folder, and nothing is spawned if it is absent.
        if (_room.isExtractionRoom) return;

        GameObject indicatorPrefab = Resources.Load<GameObject>("ConnectorIndicator");

        if (!indicatorPrefab) { return; }

        // The indicator always appears at the connector's position but is parented to the override
        // transform when that option is set.
        Transform spawnLocation = isOverridingVisualIndicatorSpawnPoint ? visualIndicatorSpawnPointOverride : transform;
        _indicator = Instantiate(indicatorPrefab, transform.position, Quaternion.identity, spawnLocation).GetComponent<ConnectionVisualIndicator>();
        if(_indicator != null) {
            _indicator.InitToConnector(this);
        }
    }

    public bool IsExtractionPoint() {
        return isExtractionPoint;
    }

    public void SetIsExtractionPoint(bool value) {
        isExtractionPoint = value;
    }

    public void SetIsSavePath(bool value) {
        savePathConnector = value;
    }
}
