/*
 * Controls a room connector's marker: which icon it shows and when it appears. Each enable hides
 * the visuals and subscribes to three level events, and each disable unsubscribes. The marker
 * appears when the current room turns clear and its connector qualifies, or when a victim is
 * picked up at an extraction connector, which gets a save or kill icon. After it has been shown,
 * the next room change deactivates the whole object. InitToConnector has to run before these
 * events, because the handlers read the connector.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

public class ConnectionVisualIndicator : MonoBehaviour
{
    public Sprite saveRoutineIcon;
    public Sprite killRoutineIcon;
    public Sprite standardDoorIcon;
    public Sprite familiarSummoningIcon;
    public Sprite vaultOfValuablesIcon;
    public Sprite hallOfSurvivalIcon;
    public Sprite eclipsedChamberIcon;
    public Sprite hazardRoomIcon;
    public UnityEvent onShow;
    public UnityEvent onHide;
    public SpriteRenderer spriteRenderer;
    public Transform visualsRoot;

    private RoomConnectors myConnector;
    private bool hasBeenShown;

    public void InitToConnector(RoomConnectors connector)
    {
        myConnector = connector;
    }
    
    /// <summary>
    /// Leaves the current sprite as it is when the connector is neither a save nor a kill path.
    /// </summary>
    public void UpdateConnectorSpriteWithExtractionIcons()
    {
        if (myConnector.IsSavePath())
        {
            spriteRenderer.sprite = saveRoutineIcon;
        }
        else if (myConnector.IsKillPath())
        {
            spriteRenderer.sprite = killRoutineIcon;
        }
    }

    /// <summary>
    /// Any room type without its own icon falls back to the standard door icon.
    /// </summary>
    public void UpdateConnectorSpriteThroughRoomType(RoomSegments.RoomType type)
    {
        switch (type)
        {
            case RoomSegments.RoomType.FamiliarSummoning:
                spriteRenderer.sprite = familiarSummoningIcon;
                break;
            case RoomSegments.RoomType.VaultOfValuables:
                spriteRenderer.sprite = vaultOfValuablesIcon;
                break;
            case RoomSegments.RoomType.HallOfSurvival:
                spriteRenderer.sprite = hallOfSurvivalIcon;
                break;
            case RoomSegments.RoomType.EclipsedChamber:
                spriteRenderer.sprite = eclipsedChamberIcon;
                break;
            case RoomSegments.RoomType.HazardRoom:
                spriteRenderer.sprite = hazardRoomIcon;
                break;
            default:
                spriteRenderer.sprite = standardDoorIcon;
                break;
        }
    }

    private void Awake()
    {
        // Sets the default icon before any room-type or extraction update replaces it.
        spriteRenderer.sprite = standardDoorIcon;
    }

    private void OnEnable()
    {
        // The visuals are hidden on every enable; only the two show handlers turn them back on.
        visualsRoot.gameObject.SetActive(false);
        LevelManager.Services.onRoomStatusChanged.AddListener(ReactToRoomStatusState);
        LevelManager.Services.onPlayerChangedRoom.AddListener(ReactToPlayerChangingRooms);
        LevelManager.Services.onVictimPickedUp.AddListener(OnVictimPickedUp);
    }

    private void OnVictimPickedUp()
    {
        // Only extraction connectors react to victim pickups, and they show the marker even if the
        // room is not clear.
        if (myConnector && !myConnector.IsExtractionPoint()) return;
        UpdateConnectorSpriteWithExtractionIcons();
        visualsRoot.gameObject.SetActive(true);
        hasBeenShown = true;
        onShow.Invoke();
    }

    private void OnDisable()
    {
        // Unity's object check skips unsubscribing when the level service no longer exists or has
        // been destroyed.
        if (LevelManager.Services)
        {
            LevelManager.Services.onRoomStatusChanged.RemoveListener(ReactToRoomStatusState);
            LevelManager.Services.onPlayerChangedRoom.RemoveListener(ReactToPlayerChangingRooms);
            LevelManager.Services.onVictimPickedUp.RemoveListener(OnVictimPickedUp);
        }
    }

    private void ReactToPlayerChangingRooms()
    {
        // A marker that was never shown stays active across room changes, so it can still appear
        // later.
        if (hasBeenShown)
            gameObject.SetActive(false);
    }

    private void ReactToRoomStatusState(LevelManager.RoomStatus status)
    {
        if (status == LevelManager.RoomStatus.Clear)
        {
            // Other statuses are ignored. The room must exist and the player must have entered it,
            // and the connector must be able to generate and not have generated its room yet. This
            // path also re-enables spriteRenderer, which the victim path does not.
            RoomSegments room = myConnector.GetMyRoom();

            if (room && room.PlayerHasEntered && myConnector.CanGenerate && !myConnector._roomGenerated)
            {
                visualsRoot.gameObject.SetActive(true);
                spriteRenderer.enabled = true;
                hasBeenShown = true;
                onShow.Invoke();
            }
        }
    }
}
