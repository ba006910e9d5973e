/*
 * Drives the closing sequence after endless mode: on enable it plays the character's victory
 * animation, disables weapons and, one frame later, points the active Cinemachine camera at this
 * object. The public methods are entry points for later steps. The zoom needs SetCinemachineCamera
 * to have supplied _camera and uses the Animator fetched in OnEnable.
 */
using Cinemachine;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

public class BatSwarmOnEndlessModeExit : MonoBehaviour
{
    [SerializeField]
    [Header("Teaser Settings")]
    [FormerlySerializedAs("cameraZoomCurve")]
    private AnimationCurve _cameraZoomCurveTransform;
    [SerializeField]
    private float _zoomUpperValueTransform;
    [SerializeField]
    private float _zoomLowerValueTransform;

    private CinemachineVirtualCamera _camera;
    private Animator _animator;

    public void SetCinemachineCamera(CinemachineVirtualCamera newCamera)
    {
        _camera = newCamera;
    }
    private void OnEnable()
    {
        CharacterAnimationController.Services.PlayVictoryAnimation();
        CalveDex.Weapons.WeaponManager.Services.DisableWeapons();
        StartCoroutine(Co_DelayCameraAttach());
        _animator = GetComponent<Animator>();
    }

    private IEnumerator Co_DelayCameraAttach()
    {
        yield return null;

        // Only the brain at index 0 is checked; with no brain or no active camera, nothing is
        // attached.
        CinemachineBrain brain = CinemachineCore.Instance.GetActiveBrain(0);
        if (brain != null && brain.ActiveVirtualCamera != null)
        {
            brain.ActiveVirtualCamera.Follow = transform;
            brain.ActiveVirtualCamera.LookAt = transform;
        }
    }

    public void AnimateCameraZoomTransform()
    {
        StartCoroutine(Co_AnimateCameraZoom(_cameraZoomCurveTransform, _zoomUpperValueTransform, _zoomLowerValueTransform));
    }

    private IEnumerator Co_AnimateCameraZoom(AnimationCurve curve, float upper, float lower)
    {
        var state = _animator.GetCurrentAnimatorStateInfo(0);

        // The zoom lasts for what remains of the current state on layer 0: a 2 s clip at
        // normalized time 0.25 leaves 1.5 s.
        float animateTime = state.length - state.length * state.normalizedTime;
        float currentTime = 0f;

        while (currentTime <= animateTime)
        {
            currentTime += Time.deltaTime;
            // A curve output of 1 gives upper and 0 gives lower; bounds refresh every frame to
            // follow the new size.
            _camera.m_Lens.OrthographicSize = curve.Evaluate(currentTime / animateTime) * (upper - lower) + lower;
            CalveDex.Managers.LevelManager.Services.RefreshRoomCameraBounds(true);
            yield return null;
        }

        // Ends on lower regardless of the curve's value at the final step.
        _camera.m_Lens.OrthographicSize = lower;
    }

    public void TurnCharacterInvisible()
    {
        CharacterAnimationController.Services.TurnTransparencyOn(0);
    }

    public void DisplayWinScreen()
    {
        CalveDex.Managers.GameplayManager.Services.DisplayWinScreen();
    }
}
