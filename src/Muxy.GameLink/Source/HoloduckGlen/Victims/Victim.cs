using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// The stage's victim, spawned in the extraction room. Once that room is cleared, the player grabs it (GrabVictim) when
/// close enough and carries it: the room's gates open, the exits show their save and kill routes and the extraction
/// countdown starts. The route the player leaves through decides its fate, and it leaves the player then.
/// </summary>
public class Victim : MonoBehaviour
{
    [SerializeField]
    private VictimData _victimData;

    [SerializeField]
    [Tooltip("The victim's center, from its position")]
    private Vector3 _centerOffset;

    [Header("Pick Up Settings")]
    [SerializeField]
    [Min(0f)]
    [Tooltip("How close the player has to be to grab the victim")]
    private float _pickUpRadius = 1.5f;

    [SerializeField]
    [Tooltip("Where the carried victim is held, from the player's position")]
    private Vector3 _carryOffset = new Vector3(0f, 0.5f, 0f);

    [Header("Audio")]
    [SerializeField]
    private SFXClip _onExtractionSavedSfxClip;
    [SerializeField]
    private SFXClip _onExtractionKilledSfxClip;

    private bool _canBePickedUp;

    public VictimData VictimData => _victimData;
    public SFXClip OnExtractionSavedSfxClip => _onExtractionSavedSfxClip;
    public SFXClip OnExtractionKilledSfxClip => _onExtractionKilledSfxClip;
    public Vector3 CenterPosition => transform.position + _centerOffset;
    public bool IsCarried { get; private set; }

    private void OnEnable()
    {
        GameplayManager.Services.OnRoomCleared.AddListener(OnRoomCleared);
        LevelManager.Services.SaveVictim.AddListener(OnRouteChosen);
        LevelManager.Services.SacrificeVictim.AddListener(OnRouteChosen);
    }

    private void OnDisable()
    {
        if (GameplayManager.Services)
        {
            GameplayManager.Services.OnRoomCleared.RemoveListener(OnRoomCleared);
        }

        if (LevelManager.Services)
        {
            LevelManager.Services.SaveVictim.RemoveListener(OnRouteChosen);
            LevelManager.Services.SacrificeVictim.RemoveListener(OnRouteChosen);
        }
    }

    private void Update()
    {
        if (IsCarried || !_canBePickedUp)
        {
            return;
        }

        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
        {
            return;
        }

        if (!InputManager.Instance.PInput.Character.GrabVictim.WasPerformedThisFrame())
        {
            return;
        }

        Vector2 playerToVictim = (Vector2)CenterPosition - CharacterController.Services.CenterPosition;
        if (playerToVictim.sqrMagnitude > _pickUpRadius * _pickUpRadius)
        {
            return;
        }

        PickUp();
    }

    private void LateUpdate()
    {
        if (!IsCarried)
        {
            return;
        }

        transform.position = CharacterController.Services.transform.position + _carryOffset;
    }

    /// <summary>
    /// The player takes the victim: the extraction room opens, its exits show the save and kill routes and the
    /// extraction countdown starts.
    /// </summary>
    public void PickUp()
    {
        IsCarried = true;

        LevelManager levelManager = LevelManager.Services;
        levelManager.isCarryingVictim = true;

        // The extraction room stays closed when its enemies are cleared; taking the victim opens it.
        levelManager.CurrentRoom.RemoveGates();
        levelManager.RoomClearStatus = LevelManager.RoomStatus.Cleared;

        levelManager.onVictimPickedUp.Invoke();
        levelManager.StartTimer();

        if (TutorialCanvas.Instance != null)
        {
            TutorialCanvas.Instance.TryShowVictimTutorialPhaseTwo();
        }
    }

    private void OnRoomCleared()
    {
        _canBePickedUp = true;
    }

    private void OnRouteChosen()
    {
        IsCarried = false;
        Destroy(gameObject);
    }
}
