/*
 * Manages one room of a generated level: its camera confinement shape, the gates on its four
 * connector sides, generation of neighbouring rooms, its share of the A* pathfinding graph, and
 * the challenge modifiers and rewards tied to its type. Entering the room runs
 * OnPlayerEnteredRoom, which applies modifiers, loads and places the room's saved grid graphs,
 * turns on enemy spawning and re-layers the top walls; OnRoomClear later undoes the modifiers and
 * redeems rewards. Gates and neighbouring rooms are both decided by comparing Coordinates with
 * LevelManager's PreviousRoom, so the side facing the room just left is treated differently.
 * Editor helpers fill references from named children and choose spawn points by position.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using System.Linq;
using Pathfinding;
using CalveDex;
using CalveDex.Managers;

public class RoomSegments : MonoBehaviour
{
    /// <summary>
    /// Challenge category of the room; the value is passed to the modifier and reward containers
    /// and to the connector sprites of neighbouring rooms.
    /// </summary>
    public enum RoomType {
        Normal,
        FamiliarSummoning,
        VaultOfValuables,
        HallOfSurvival,
        EclipsedChamber,
        HazardRoom
    }

    /// <summary>
    /// Graph name looked up by GetBossGraphMask; the most recently added graph with this name wins.
    /// </summary>
    public const string BOSS_GRAPH_NAME = "Boss Grid Graph";
    /// <summary>
    /// Fixed 16:9 ratio used instead of the live camera aspect when shrinking the path in
    /// GetRoomPath and growing bounds in GetRoomBounds.
    /// </summary>
    private const float ASSUMED_BASE_CAMERA_ASPECT = 16f / 9f;

    /// <summary>
    /// Filled by HookUpReferences from the SpawnPoints children; read by
    /// SetupClosestSpawnPointToCenter and OnValidate.
    /// </summary>
    public List<Transform> SpawnPoints = new List<Transform>();
    
    /// <summary>
    /// Passed unchanged to every room this room generates, and set by HookUpReferences when a
    /// VictimPos child exists.
    /// </summary>
    public bool isExtractionRoom;
    public bool isBossRoom;

    public Transform VictimPos;
    public Transform BossPos;

    //The collider used in the room to guide Unity's camera
    public PolygonCollider2D CameraBoundCollider;

    //Will have the locks to make the rooms unreachable
    //They will be spawned when needed
    [SerializeField] RoomGate _gateTopPrefab;

    /// <summary>
    /// Side gate prefab, used for left and right gates; top and bottom gates both use
    /// _gateTopPrefab.
    /// </summary>
    [SerializeField] RoomGate _gateSidePrefab;

    //Transforms that decide where the room locks will be created
    //For now let's be all honest, it will be just where the LevelGenerator will
    //Generate rooms at
    //Usually they will be placed in the Editor lets just leave it public so I can drag it from
    //The editor independently for each room prefab
    public Transform TopConnectorPosition, BottomConnectorPosition, LeftConnectorPosition, RightConnectorPosition;

    //This here is to indicate where the boss will be spawned if this is a BOSS room
    //Otherwise this is just dead weight
    
    [SerializeField] List<Transform> _bossWaypoints;

    //The tilemap for the top wall area of the room
    //Swaps between
    //Objects with the background layer if current room
    //Or front objects layer if not
    [SerializeField] private TilemapRenderer _topWall;
    [SerializeField] private TilemapRenderer _topWall2;


    /// <summary>
    /// Declared but not read or written by any method in this class.
    /// </summary>
    private GameObject _topInvisibleGateGameObject, _bottomInvisibleGateGameObject;
    private GameObject _leftInvisibleGateGameObject, _rightInvisibleGateGameObject;

    /// <summary>
    /// Grid position of the room; each neighbour is exactly one unit away, so (2,3) has its top
    /// neighbour at (2,4).
    /// </summary>
    private Vector2Int _coordinates = Vector2Int.zero;

    //Our top and bottom locks spawned in
    //So we can delete them
    private RoomGate _topGate, _bottomGate, _rightGate, _leftGate;

    /// <summary>
    /// Set by SetupClosestSpawnPointToCenter and used as the spawn position for rare skeletons.
    /// </summary>
    [field: SerializeField]
    public Transform SpawnPointClosestToCenter { get; private set; }

    [field: Tooltip("Used to spawn items immediately upon player entering a room")]
    [field: SerializeField]
    public Transform LootItemSpawnTransform { get; private set; }
    
    /// <summary>
    /// Serialized A* graph data that is deserialized additively into the active AstarPath when the
    /// player enters.
    /// </summary>
    [field: SerializeField, Header("AStar Settings")]
    private TextAsset _pathData;

    /// <summary>
    /// Endless rooms pass reference hooking with only camera bounds; gates and connectors are not
    /// required.
    /// </summary>
    [field: SerializeField, Header("Endless Mode Settings")]
    private bool _isEndlessRoom = false;
    /// <summary>
    /// Per-category waypoint lists returned by GetBossWaypoints only when the level manager is in
    /// endless mode.
    /// </summary>
    [field: SerializeField]
    private SerializableDictionary<WaypointCategory, List<Transform>> _endlessBossWaypoints;

    /// <summary>
    /// Copy of the camera collider's first path taken in Awake, before any SetPath call, so each
    /// refresh starts from the unchanged shape instead of compounding earlier growth.
    /// </summary>
    private Vector2[] _originalCameraColliderPath;
    /// <summary>
    /// Guards unloading and segment reloads so they run only after LoadAStarPathNavMeshData has
    /// added this room's graphs.
    /// </summary>
    private bool _loadedGraph = false;

    #region PROPERTIES
    public Vector2Int Coordinates { get => _coordinates; set => _coordinates = value; }
    /// <summary>
    /// Each connector flag is true only when its transform is assigned; HookUpReferences leaves
    /// missing sides null, which turns that side off.
    /// </summary>
    public bool TopConnector { get => TopConnectorPosition != null; }
    public bool BottomConnector { get => BottomConnectorPosition != null; }
    public bool LeftConnector { get => LeftConnectorPosition != null; }
    public bool RightConnector { get => RightConnectorPosition != null; }
    public RoomType Type { get; set; } = RoomType.Normal;
    public bool IsFamiliarSummoningRoom { get => Type == RoomType.FamiliarSummoning; }
    public bool IsVaultOfValuablesRoom { get => Type == RoomType.VaultOfValuables; }
    public bool PlayerHasEntered { get; private set; } = false;
    #endregion

    /// <summary>
    /// Falls back to a child named "CameraBounds" when no collider is assigned, then saves path 0
    /// as the baseline for later camera-bound refreshes.
    /// </summary>
    void Awake()
    {
        if (CameraBoundCollider == null)
        {
            CameraBoundCollider = transform.Find("CameraBounds").gameObject.GetComponent<PolygonCollider2D>();
        }

        _originalCameraColliderPath = (Vector2[])CameraBoundCollider.GetPath(0).Clone();
    }

    public void Initialize() {
        AdjustTopWallLayering();
    }

    /// <summary>
    /// Rebuilds the camera confiner from the saved path: GetRoomPath first pulls each corner inward
    /// by the 16:9 half-view, then this method pushes it outward by the live camera half-view.
    /// Corner 0 is treated as bottom-left, 1 top-left, 2 top-right, 3 bottom-right, so the path
    /// needs at least four points in that order. With orthographic size 5 at 16:9 both steps use
    /// 8.89 by 5 and cancel; in endless mode the inward step uses 2.5 and 4.44, so each corner ends
    /// 2.5 and 4.44 further out.
    /// </summary>
    public void RefreshCameraBounds(bool isEndlessMode = false)
    {
        var brain = CinemachineCore.Instance.GetActiveBrain(0);
        var outputCamera = brain.OutputCamera;

        // Without an output camera there is no view size to measure, so the collider is left
        // untouched.
        if (outputCamera == null)
        {
            return;
        }

        var orthographicSize = outputCamera.orthographicSize;
        var width = orthographicSize * outputCamera.aspect;
        var roomPath = GetRoomPath(isEndlessMode);
        roomPath[0] += new Vector2(-width, -orthographicSize);
        roomPath[1] += new Vector2(-width, orthographicSize);
        roomPath[2] += new Vector2(width, orthographicSize);
        roomPath[3] += new Vector2(width, -orthographicSize);
        // Folds the collider offset into the transform position and zeroes it, so the new path is
        // placed at the world point the offset used to mark.
        var colliderOffset = CameraBoundCollider.offset;
        var colliderWorldPos = (Vector2)CameraBoundCollider.transform.position + colliderOffset;
        CameraBoundCollider.SetPath(0, roomPath);
        CameraBoundCollider.offset = Vector2.zero;
        CameraBoundCollider.transform.position = colliderWorldPos;
    }

    /// <summary>
    /// Resets the entry flag so a re-enabled room counts as not yet entered.
    /// </summary>
    private void OnDisable()
    {
        PlayerHasEntered = false;
    }


    #region SPAWN ENTITIES
    public void SpawnVictimInRoom()
    {
        LevelManager.Services.SpawnVictim(VictimPos.position);
    }

    public void SpawnBossInRoom()
    {
        LevelManager.Services.SpawnBoss(BossPos.position);
    }

    public void SpawnRareSkeleton()
    {
        LevelManager.Services.SpawnRareSkeletonBugNormal(SpawnPointClosestToCenter.position);
    }

    public void SpawnEndlessSkeleton() {
        LevelManager.Services.SpawnRareSkeletonEndless(SpawnPointClosestToCenter.position);
    }

    public void DestroySkeleton()
    {
        LevelManager.Services.DestroyRareSkeletonNormalBug();
    }

    #endregion






    #region GATE CONTROLS
    /// <summary>
    /// Destroys the gates spawned by PlaceRoomGate, except the one facing the previous room. With
    /// Coordinates (2,3) and the previous room at (2,4), the top gate stays and the others go; with
    /// no previous room, every existing gate is destroyed.
    /// </summary>
    public void RemoveGates()
    {
        LevelManager levelManager = LevelManager.Services;
        if (levelManager.PreviousRoom != null)
        {
            Vector2Int other = levelManager.PreviousRoom.Coordinates;
            if (_topGate != null && other != Coordinates + Vector2Int.up)
            {
                _topGate.DestroySelf();
            }
            if (_bottomGate != null && other != Coordinates + Vector2Int.down)
            {
                _bottomGate.DestroySelf();
            }
            if (_rightGate != null && other != Coordinates + Vector2Int.right)
            {
                _rightGate.DestroySelf();
            }
            if (_leftGate != null && other != Coordinates + Vector2Int.left)
            {
                _leftGate.DestroySelf();
            }
        }
        else
        {
            if (_topGate != null)
            {
                _topGate.DestroySelf();
            }
            if (_bottomGate != null)
            {
                _bottomGate.DestroySelf();
            }
            if (_rightGate != null)
            {
                _rightGate.DestroySelf();
            }
            if (_leftGate != null)
            {
                _leftGate.DestroySelf();
            }
        }
    }

    //Invokes Initialize to quickly setup
    //The Invisible gate for at the direction that was just unlocked
    public void PlaceRoomGate(string posException)
    {
        //Little switch to prevent creation of invisible wall walking back onto the
        //room we just came from
        switch (posException)
        {
            case "Top":
                if (TopConnectorPosition != null)
                    TopConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = false;
                if (BottomConnectorPosition != null)
                    BottomConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                if (LeftConnectorPosition != null)
                    LeftConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                if (RightConnectorPosition != null)
                    RightConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                break;
            case "Bottom":
                if (TopConnectorPosition != null)
                    TopConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                if (BottomConnectorPosition != null)
                    BottomConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = false;
                if (LeftConnectorPosition != null)
                    LeftConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                if (RightConnectorPosition != null)
                    RightConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                break;
            case "Left":
                if (TopConnectorPosition != null)
                    TopConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                if (BottomConnectorPosition != null)
                    BottomConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                if (LeftConnectorPosition != null)
                    LeftConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = false;
                if (RightConnectorPosition != null)
                    RightConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                break;
            case "Right":
                if (TopConnectorPosition != null)
                    TopConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                if (BottomConnectorPosition != null)
                    BottomConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                if (LeftConnectorPosition != null)
                    LeftConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = true;
                if (RightConnectorPosition != null)
                    RightConnectorPosition.GetComponent<RoomConnectors>().CanGenerate = false;
                break;
        }

        //Spawn all the gates we need to spawn
        //Because of the way the room is generated, this should work as when you
        //leave a room, previous one DestroySelf gets called
        //This way we avoid destroying the gate we just spawned if
        //Two separate calls to this method happen

        if (TopConnector && posException != "Top")
        {
            BoxCollider2D topTransform = TopConnectorPosition.GetComponent<BoxCollider2D>();
            Vector3 topV3 = TopConnectorPosition.position;
            _topGate = Instantiate(_gateTopPrefab, topV3, Quaternion.identity, transform);
            _topGate.Initialize(this, topTransform.size, topTransform.offset, 180f, RoomGate.GateDirection.Top);
        }
        if (BottomConnector && posException != "Bottom")
        {
            BoxCollider2D bottomTransform = BottomConnectorPosition.GetComponent<BoxCollider2D>();
            Vector3 bottomV3 = BottomConnectorPosition.position;
            _bottomGate = Instantiate(_gateTopPrefab, bottomV3, Quaternion.identity, transform);
            _bottomGate.Initialize(this, bottomTransform.size, bottomTransform.offset, 0f, RoomGate.GateDirection.Bottom);
        }
        if (LeftConnector && posException != "Left")
        {
            BoxCollider2D leftTransform = LeftConnectorPosition.GetComponent<BoxCollider2D>();
            Vector3 leftV3 = LeftConnectorPosition.position;
            _leftGate = Instantiate(_gateSidePrefab, leftV3, Quaternion.identity, transform);
            _leftGate.Initialize(this, leftTransform.size, leftTransform.offset, -90f, RoomGate.GateDirection.Left);
        }
        if (RightConnector && posException != "Right")
        {
            BoxCollider2D rightTransform = RightConnectorPosition.GetComponent<BoxCollider2D>();
            Vector3 rightV3 = RightConnectorPosition.position;
            _rightGate = Instantiate(_gateSidePrefab, rightV3, Quaternion.identity, transform);
            _rightGate.Initialize(this, rightTransform.size, rightTransform.offset, 90, RoomGate.GateDirection.Right);

        }
    }

    //Method to turn off the invisible blockers
    public void ShowGates()
    {
        if (_topGate != null)
        {
            _topGate.Show();
            TopConnectorPosition.GetComponent<RoomConnectors>().enabled = false;
            TopConnectorPosition.GetComponent<BoxCollider2D>().enabled = false;
        }
        if (_bottomGate != null)
        {
            _bottomGate.Show();
            BottomConnectorPosition.GetComponent<RoomConnectors>().enabled = false;
            BottomConnectorPosition.GetComponent<BoxCollider2D>().enabled = false;
        }
        if (_rightGate != null)
        {
            _rightGate.Show();
            RightConnectorPosition.GetComponent<RoomConnectors>().enabled = false;
            RightConnectorPosition.GetComponent<BoxCollider2D>().enabled = false;
        }
        if (_leftGate != null)
        {
            _leftGate.Show();
            LeftConnectorPosition.GetComponent<RoomConnectors>().enabled = false;
            LeftConnectorPosition.GetComponent<BoxCollider2D>().enabled = false;
        }
    }
    //Disables the connectors neccessary for generation if the player hasnt entered the room yet.
    public void DisableConnectors()
    {

        if (TopConnectorPosition != null && TopConnectorPosition.TryGetComponent<BoxCollider2D>(out BoxCollider2D bc))
        {
            bc.enabled = false;
        }
        if (BottomConnectorPosition != null && BottomConnectorPosition.TryGetComponent<BoxCollider2D>(out BoxCollider2D bc1))
        {
            bc1.enabled = false;
        }
        if (RightConnectorPosition != null && RightConnectorPosition.TryGetComponent<BoxCollider2D>(out BoxCollider2D bc2))
        {
            bc2.enabled = false;
        }
        if (LeftConnectorPosition != null && LeftConnectorPosition.TryGetComponent<BoxCollider2D>(out BoxCollider2D bc3))
        {
            bc3.enabled = false;
        }
    }
    #endregion

    /// <summary>
    /// Asks LevelManager to build a room behind each connector except the one leading back to the
    /// previous room; the first room, which has no previous room, builds on every side. When the
    /// next room is a boss room it stops after generation, before room types are assigned and
    /// connector indicators updated.
    /// </summary>
    public void GenerateConnectedRooms()
    {
        LevelManager levelManager = LevelManager.Services;
        var previousRoom = levelManager.PreviousRoom;

        /*
         Generate next rooms after gates are dispatched,
         unlock them if needed
         EXTRACTION ROOMS SHOULD NOT GENERATE ROOMS BY THEMSELVES
         
         Just do nothing and let the player enter the boss room.
        */

        bool setExtractionRoom = isExtractionRoom;
        RoomSegments topRoom, bottomRoom, leftRoom, rightRoom;
        topRoom = bottomRoom = leftRoom = rightRoom = null;

        //These if statements might look scary but they just generate rooms we need to spawn based
        //On if we went into them already
        if (TopConnector)
        {
            if (previousRoom == null) {
                 topRoom = levelManager.GenerateRoom("Top", setExtractionRoom, TopConnectorPosition);
            }
            else if (previousRoom != null && (Coordinates + Vector2Int.up != previousRoom.Coordinates)) {
                topRoom = levelManager.GenerateRoom("Top", setExtractionRoom, TopConnectorPosition);
            }
        }

        if (BottomConnector)
        {
            if (previousRoom == null) {
                bottomRoom = levelManager.GenerateRoom("Bottom", setExtractionRoom, BottomConnectorPosition);
            }
            else if (previousRoom != null && (Coordinates + Vector2Int.down != previousRoom.Coordinates)) {
                bottomRoom = levelManager.GenerateRoom("Bottom", setExtractionRoom, BottomConnectorPosition);
            }
        }
        
        if (LeftConnector)
        {
            if (previousRoom == null) {
                leftRoom = levelManager.GenerateRoom("Left", setExtractionRoom, LeftConnectorPosition);
            } 
            else if (previousRoom != null && (Coordinates + Vector2Int.left != previousRoom.Coordinates)) {
                leftRoom = levelManager.GenerateRoom("Left", setExtractionRoom, LeftConnectorPosition);
            } 
        }
        
        if (RightConnector)
        {
            if (previousRoom == null) {
                rightRoom = levelManager.GenerateRoom("Right", setExtractionRoom, RightConnectorPosition);
            }
            else if (previousRoom != null && (Coordinates + Vector2Int.right != previousRoom.Coordinates)) {
                rightRoom = levelManager.GenerateRoom("Right", setExtractionRoom, RightConnectorPosition);
            }
        }

        //For generation purposes, he needs to know what room type it is so it knows if he
        //Can go into or not
        if (levelManager.NextRoomIsBoss)
        {
            return; //Do not set any room types and let the old flow get disrupted by entering
        }

        // Types must be set before the indicators below, because each indicator reads the Type of
        // the room generated on its side.
        levelManager.SetRoomTypesOfGeneratedRooms();

        // An indicator is updated only when the connector exists, carries a RoomConnectors with a
        // VisualIndicator, and a room was generated on that side this call.
        if (TopConnector && TopConnectorPosition.TryGetComponent<RoomConnectors>(out RoomConnectors topRC) 
                && topRC.VisualIndicator != null && topRoom != null) {
            topRC.VisualIndicator.UpdateConnectorSpriteThroughRoomType(topRoom.Type);
        }
        if (BottomConnector && BottomConnectorPosition.TryGetComponent<RoomConnectors>(out RoomConnectors bottomRC) 
                && bottomRC.VisualIndicator != null && bottomRoom != null) {
            bottomRC.VisualIndicator.UpdateConnectorSpriteThroughRoomType(bottomRoom.Type);
        }
        if (LeftConnector && LeftConnectorPosition.TryGetComponent<RoomConnectors>(out RoomConnectors leftRC) 
                && leftRC.VisualIndicator != null && leftRoom != null) {
            leftRC.VisualIndicator.UpdateConnectorSpriteThroughRoomType(leftRoom.Type);
        }
        if (RightConnector && RightConnectorPosition.TryGetComponent<RoomConnectors>(out RoomConnectors rightRC) 
                && rightRC.VisualIndicator != null && rightRoom != null) {
            rightRC.VisualIndicator.UpdateConnectorSpriteThroughRoomType(rightRoom.Type);
        }
    }

    #region AI NAVMESH MANAGEMENT
    /// <summary>
    /// Will be called when player enteres the room
    /// </summary>
    public void OnPlayerEnteredRoom()
    {
        PlayerHasEntered = true;
        LevelManager.Services.Data.ChallengeRoomModifierContainer.ApplyModifiers(Type);
        LoadAStarPathNavMeshData();
        EnemyManager.Services.ToggleSpawning(true);
        AdjustTopWallLayering();
    }

    /// <summary>
    /// Draws the top wall tilemaps on the Background layer when this room is LevelManager's current
    /// room and on ObjectsFront otherwise; each room re-layers only when its own method runs.
    /// </summary>
    public void AdjustTopWallLayering() {
        if (_topWall != null) {
            if (LevelManager.Services.CurrentRoom == this) {
                _topWall.sortingLayerID = SortingLayer.NameToID("Background");
            }
            else {
                _topWall.sortingLayerID = SortingLayer.NameToID("ObjectsFront");
            }
            
        }
        if (_topWall2 != null) { 
            if (LevelManager.Services.CurrentRoom == this) {
                _topWall2.sortingLayerID = SortingLayer.NameToID("Background");
            }
            else {
                _topWall2.sortingLayerID = SortingLayer.NameToID("ObjectsFront");
            }
        }
    }

    /// <summary>
    /// Grid graphs this room added, kept so they can be shifted back and removed on unload.
    /// </summary>
    readonly List<GridGraph> _graphs = new List<GridGraph>();
    /// <summary>
    /// Appends the serialized graphs to the active AstarPath and moves only the newly added grid
    /// graphs to this room. With 2 graphs loaded and 3 in the file, indices 2 to 4 are handled.
    /// Each graph's center is offset by the room's world position and rotated -90 degrees about X;
    /// FlushWorkItems runs these queued moves before returning. Graphs of other types are not
    /// tracked in _graphs.
    /// </summary>
    public void LoadAStarPathNavMeshData()
    {
        // No active pathfinder means there is nowhere to add the graphs, so nothing is loaded and
        // the flag stays false.
        if (AstarPath.active == null || AstarPath.active.gameObject == null)
        {
            return;
        }

        var current = AstarPath.active;
        var data = current.data;
        var preLoadCount = data.graphs.Length;

        data.DeserializeGraphsAdditive(_pathData.bytes);
        for (var i = preLoadCount; i < data.graphs.Length; i++)
        {
            var graph = data.graphs[i];
            if (graph is GridGraph gridGraph)
            {
                current.AddWorkItem(() => gridGraph.RelocateNodes(gridGraph.center + transform.position, Quaternion.Euler(-90, 0, 0), gridGraph.nodeSize));
                _graphs.Add(gridGraph);
            }

        }
        current.FlushWorkItems();

        _loadedGraph = true;
    }

    /// <summary>
    /// Reverses the load by taking the room position back off each tracked graph's center before
    /// removing it from the pathfinder.
    /// </summary>
    public void UnloadAStarPathNavMeshData()
    {
        if (!_loadedGraph || AstarPath.active == null || AstarPath.active.gameObject == null || AstarPath.active.data == null)
        {
            return;
        }

        foreach (var graph in _graphs)
        {
            graph.center -= transform.position;
            AstarPath.active.data.RemoveGraph(graph);
        }

        _loadedGraph = false;
    }
    /// <summary>
    /// Padding added to every axis of an updated segment, 0.25 units on each side.
    /// </summary>
    private const float EXTRA_DIM_SIZE = 0.5f;

    /// <summary>
    /// Updates the graph over a collider's area. Depth is forced to 100 so the box reaches the
    /// graph wherever it sits on Z, and then padded: a 1 by 1 collider becomes 1.5 by 1.5 by 100.5.
    /// With rescan the area is rechecked against physics a frame later; without it the nodes are
    /// marked walkable at once with no physics check.
    /// </summary>
    public void ReloadAStarGraphSegment(Collider2D collider2D, bool rescan) {
        var current = AstarPath.active;
        if (!_loadedGraph || current == null || current.gameObject == null || current.data == null) return;

        Bounds segmentBounds = collider2D.bounds;
        Vector3 size = segmentBounds.size;
        size.z = 100;
        segmentBounds.size = size;
        segmentBounds.size += Vector3.one * EXTRA_DIM_SIZE;

        if (rescan)
        {
            //Updates the graph segments by potentially destroyed tiles with areas not marked as walkable.
            StartCoroutine(Co_ReloadAStarGraphSegment(segmentBounds));
        }
        else
        {
            current.AddWorkItem(() => {
                var graphUpdateObject = new GraphUpdateObject(segmentBounds) {
                    setWalkability = true,
                    modifyWalkability = true,
                    updatePhysics = false
                };
                current.UpdateGraphs(graphUpdateObject);
            });
            current.FlushWorkItems();
        }

    }

    /// <summary>
    /// Waits one frame before queueing the update, so it sees collider changes made during the
    /// current frame. The work item is queued but not flushed, so it runs when the pathfinder next
    /// processes its queue.
    /// </summary>
    IEnumerator Co_ReloadAStarGraphSegment(Bounds segmentBounds) {
        yield return null;
        var current = AstarPath.active;
        current.AddWorkItem(() => {
            var graphUpdateObject = new GraphUpdateObject(segmentBounds) {
                updatePhysics = true
            };
            current.UpdateGraphs(graphUpdateObject);
        });
    }
    #endregion

    /// <summary>
    /// Returns the camera-bounds collider's bounds grown by one full view, height twice the
    /// orthographic size and width at 16:9. At size 5 a 20 by 12 box becomes 37.78 by 22.
    /// </summary>
    public Bounds GetRoomBounds() {
        var brain = CinemachineCore.Instance.GetActiveBrain(0);
        var outputCamera = brain.OutputCamera;
        var bounds = CameraBoundCollider.bounds;
        Vector3 size = bounds.size;
        float height = outputCamera.orthographicSize * 2f;
        float width = height * ASSUMED_BASE_CAMERA_ASPECT;
        size.y += height;
        size.x += width;
        bounds.size = size;
        return bounds;
    }

    /// <summary>
    /// Copies the saved path and pulls each corner inward by half a 16:9 view, using a fixed
    /// orthographic size of 2.5 in endless mode and the live camera size otherwise. The copy leaves
    /// the saved original unchanged.
    /// </summary>
    private Vector2[] GetRoomPath(bool isEndlessMode = false)
    {
        var brain = CinemachineCore.Instance.GetActiveBrain(0);
        var outputCamera = brain.OutputCamera;
        Vector2[] roomPath = (Vector2[])_originalCameraColliderPath.Clone();
        var orthographicSize = isEndlessMode ? 2.5f : outputCamera.orthographicSize;
        var width = orthographicSize * ASSUMED_BASE_CAMERA_ASPECT;
        roomPath[0] += new Vector2(width, orthographicSize);
        roomPath[1] += new Vector2(width, -orthographicSize);
        roomPath[2] += new Vector2(-width, -orthographicSize);
        roomPath[3] += new Vector2(-width, orthographicSize);

        return roomPath;
    }

    #region MASK
    /// <summary>
    /// Builds a mask selecting only the boss graph: graph index 3 gives 1 &lt;&lt; 3, which is 8.
    /// Returns null when no graph has the boss name.
    /// </summary>
    public GraphMask? GetBossGraphMask()
    {
        var bossGraph = AstarPath.active.data.graphs.LastOrDefault(g => {
            return g.name == BOSS_GRAPH_NAME;
        });

        if (bossGraph == null) return null;

        var mask = (int)bossGraph.graphIndex;
        return new GraphMask(1 << mask);
    }
    #endregion

    public enum WaypointCategory {
        AngleBracket,
        SideWalls,
        Triangle,
        FourCorners,
        FourSides
    }
    /// <summary>
    /// Outside endless mode the category is ignored and the single boss waypoint list is returned.
    /// </summary>
    public List<Transform> GetBossWaypoints(WaypointCategory category) {

        if (!LevelManager.Services.EndlessMode) {
            return _bossWaypoints;
        }
        return _endlessBossWaypoints[category];
    }

    //Method to be used to resolve challenge #2 or any other challenge that doesnt require player
    //To be in the room for both in-combat and in-not-combat estates
    public void OnRoomClear() {
        var levelData = LevelManager.Services.Data;
        levelData.ChallengeRoomModifierContainer.UnapplyModifiers(Type);
        levelData.ChallengeRoomRewardContainer.RedeemRewards(Type);
    }

    #region REFERENCE INITIALIZATION
    [ContextMenu("Hook Up References")]
    public void HookUpReferences() {
        bool loadedGates = false;
        bool haveConnectors = false;
        bool haveLooseConnectors = false;
        bool haveBounds = false;
        bool haveExtract = false;
        bool haveBoss = false;
        Transform bosspos = null;
        Transform victpos = null;
        int cCount = 0;
        Transform topc = null, bottomc = null, leftc = null, rightc = null;
        List<Transform> spawnpoints = new List<Transform>();
        PolygonCollider2D roomCameraBounds = null;
        Debug.Log("Started Reference Hooking");
        RoomGate _gateTop, _gateSide;
        loadedGates = TryLoadGates(out _gateTop, out _gateSide);
        foreach(Transform child in transform) {
            // A "Connectors" parent is read only if no loose connector was met earlier in the
            // child order; once it yields a connector, loose connector children are ignored.
            if (!haveLooseConnectors && !haveConnectors && child.name == "Connectors") {
                //It better be the connectors parent
                foreach (Transform cchild in child) {
                    switch (cchild.name) {
                        case "TopConnector":
                            topc = cchild;
                            cCount++;
                            break;
                        case "BottomConnector":
                            bottomc = cchild;
                            cCount++;
                            break;
                        case "LeftConnector":
                            leftc = cchild;
                            cCount++;
                            break;
                        case "RightConnector":
                            rightc = cchild;
                            cCount++;
                            break;
                    }
                }
                if (cCount > 0) haveConnectors = true;
                else Debug.LogError("Could not find any connectors under Connectors object");
            }
            else if (child.name == "SpawnPoints") {
                int preCount = spawnpoints.Count;
                foreach (Transform subchild in child) {
                    spawnpoints.Add(subchild);
                }
                if (spawnpoints.Count <= preCount) Debug.LogError("Currently no spawn points under the spawn points object");
            }
            else if (!haveBounds && child.name == "CameraBounds") {
                if (child.TryGetComponent<PolygonCollider2D>(out PolygonCollider2D poly)) {
                    roomCameraBounds = poly;
                    haveBounds = true;
                }
                else Debug.LogError("Could not find polygon collider 2D in CameraBounds object");
            }
            else if (!haveExtract && child.name == "VictimPos") {
                victpos = child;
                haveExtract = true;
            }
            else if (!haveBoss && (child.name == "BossPos" || child.name == "BossSpawn")) {
                bosspos = child;
                haveBoss = true;
            }
            else if (!haveConnectors) {
                switch (child.name) {
                    case "TopConnector":
                        topc = child;
                        haveLooseConnectors = true;
                        cCount++;
                        break;
                    case "BottomConnector":
                        bottomc = child;
                        haveLooseConnectors = true;
                        cCount++;
                        break;
                    case "LeftConnector":
                        leftc = child;
                        haveLooseConnectors = true;
                        cCount++;
                        break;
                    case "RightConnector":
                        rightc = child;
                        haveLooseConnectors = true;
                        cCount++;
                        break;
                }
            }
        }
        // Camera bounds are always required; gates and at least one connector are required only
        // for non-endless rooms.
        if ((!_isEndlessRoom && (!loadedGates || !(haveConnectors || haveLooseConnectors))) || !haveBounds) {
            if (!_isEndlessRoom) {
                if (!loadedGates) Debug.LogError("Could not load valid gates");
                if (!(haveConnectors || haveLooseConnectors)) Debug.LogError("Could not load valid connectors");
            }
            if (!haveBounds) Debug.LogError("Could not load valid camera bounds");
            Debug.LogError("References need to be resolved. Reverting changes...");
            Debug.Log("End Reference Hooking");
            return;
        }
        if(spawnpoints.Count > 0) {
            SpawnPoints = new List<Transform>(spawnpoints);
            SetupClosestSpawnPointToCenter();
        }
        else {
            Debug.LogWarning("Room does not have spawn points. Will default to random enemy spawn placement");
        }
        if (haveBoss && haveExtract) Debug.LogWarning("Room is both extraction and boss? Recommendeded to resolve before committing changes");
        else if (haveBoss) Debug.Log("Room is a BOSS room");
        else if (haveExtract) Debug.Log("Room is a EXTRACTION room");
        else Debug.Log("Room is a NORMAL room");
        // Missing items are written as null or false, so a room without a BossPos child is no
        // longer flagged as a boss room.
        isExtractionRoom = haveExtract;
        VictimPos = victpos;
        isBossRoom = haveBoss;
        BossPos = bosspos;
        TopConnectorPosition = topc;
        BottomConnectorPosition = bottomc;
        LeftConnectorPosition = leftc;
        RightConnectorPosition = rightc;
        _gateTopPrefab = _gateTop;
        _gateSidePrefab = _gateSide;
        CameraBoundCollider = roomCameraBounds;
        Debug.Log("Successfully hooked references");
        Debug.Log("End Reference Hooking");
    }

    /// <summary>
    /// Picks the spawn point nearest the center of the spawn points' bounding box, not their
    /// average. For (0,0), (10,0) and (2,4) the center is (5,2), and (2,4) wins at 3.61 against
    /// 5.39. A tie keeps the earlier point; an empty list leaves the property unchanged.
    /// </summary>
    public void SetupClosestSpawnPointToCenter() {

        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;
        float minY = float.MaxValue;
        foreach (Transform spawnPos in SpawnPoints) {
            var pos = spawnPos.position;
            if (pos.x < minX) minX = pos.x;
            if (pos.x > maxX) maxX = pos.x;
            if (pos.y > maxY) maxY = pos.y;
            if (pos.y < minY) minY = pos.y;
        }
        float smallestMag = float.MaxValue;
        var center = new Vector2((minX + maxX) * 0.5f, (maxY + minY) * 0.5f);
        foreach (Transform spawnPos in SpawnPoints) {
            var displacementVector = center - (Vector2)spawnPos.position;
            var mag = displacementVector.magnitude;
            if (mag < smallestMag) {
                SpawnPointClosestToCenter = spawnPos;
                smallestMag = mag;
            }
        }
    }

    /// <summary>
    /// Loads the top and side gate prefabs from Resources by name; the result is true when at least
    /// one of the two loads with a RoomGate component.
    /// </summary>
    public bool TryLoadGates(out RoomGate topGate, out RoomGate sideGate) {
        bool output = false;
        topGate = null;
        sideGate = null;
        GameObject loader = Resources.Load("GatedLockBarrierTop_Resource") as GameObject;
        if (loader != null) {
            if (loader.TryGetComponent<RoomGate>(out RoomGate gateGotten)) {
                topGate = gateGotten;
                output = true;
            }
            else {
                Debug.LogError("Loaded prefab does not have gate component");
            }
        }
        else {
            Debug.LogError("Could not find Top Gate Prefab Resource");
        }
        loader = Resources.Load("GatedLockBarrierSide_Resource") as GameObject;
        if (loader != null) {
            if (loader.TryGetComponent<RoomGate>(out RoomGate gateGotten)) {
                sideGate = gateGotten;
                output = true;
            }
            else {
                Debug.LogError("Loaded prefab does not have gate component");
            }
        }
        else {
            Debug.LogError("Could not find Side Gate Prefab Resource");
        }
        return output;
    }
    // Call this function when a value in the inspector changes
    void OnValidate()
    {
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        foreach (Transform spawnPos in SpawnPoints) {
            var x = spawnPos.position.x;
            if (x < minX) minX = x;
            if (x > maxX) maxX = x;
        }
        SpawnPointsAtEdges.Clear();
        foreach (Transform spawnPos in SpawnPoints) {
            var x = spawnPos.position.x;
            if (x - minX < _findSpawnPointsAtEdgesThreshold) {
                SpawnPointsAtEdges.Add(spawnPos);
            }
            else if (maxX - x < _findSpawnPointsAtEdgesThreshold) {
                SpawnPointsAtEdges.Add(spawnPos);
            }
        }
        // Collapses transforms that appear more than once in SpawnPoints into a single entry.
        SpawnPointsAtEdges = SpawnPointsAtEdges.Distinct().ToList();
    }
    #endregion
    /// <summary>
    /// Horizontal distance from either extreme X within which a spawn point counts as an edge
    /// point; the inspector keeps it at 0.1 or more.
    /// </summary>
    [Min(0.1f), SerializeField]
    private float _findSpawnPointsAtEdgesThreshold = 2f;
    /// <summary>
    /// Recomputed by OnValidate whenever inspector values change; hidden because it is derived and
    /// not edited by hand.
    /// </summary>
    [HideInInspector]
    public List<Transform> SpawnPointsAtEdges = new List<Transform>();
}
