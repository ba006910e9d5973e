/*
 * Drives the camera during the Dracula teaser sequence. On enable it waits one frame, then makes
 * the active Cinemachine camera follow and look at this object. The zoom methods animate the
 * orthographic size of the camera handed in through SetCinemachineCamera, so that camera must be
 * set first. Each zoom lasts for whatever remains of the current animation, and the remaining
 * methods pass wave and HUD requests on to the managers.
 */
using System.Collections;
using Cinemachine;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Serialization;

public class DraculaTeaser : MonoBehaviour
{
    [Header("Teaser Settings")]
    [FormerlySerializedAs("cameraZoomCurve")]
    [SerializeField] AnimationCurve _cameraZoomCurveTransform;
    [SerializeField] float _zoomUpperValueTransform;
    [SerializeField] float _zoomLowerValueTransform;
    
    [SerializeField] AnimationCurve _cameraZoomCurveLaugh;
    [SerializeField] float _zoomUpperValueLaugh;
    [SerializeField] float _zoomLowerValueLaugh;

    CinemachineVirtualCamera _camera;
    Animator _animator;

    public void SetCinemachineCamera(CinemachineVirtualCamera newCamera)
    {
        _camera = newCamera;
    }

    void OnEnable()
    {
        // The one-frame delay gives the Cinemachine brain a chance to pick its active virtual
        // camera before it is read.
        StartCoroutine(Co_DelayCameraAttach());
        // The animator must be cached before either zoom starts, because the zoom reads the
        // current state's length from it.
        _animator = GetComponent<Animator>();
    }

    IEnumerator Co_DelayCameraAttach()
    {
        yield return null;
        var brain = CinemachineCore.Instance.GetActiveBrain(0);
        // Both the brain and its active camera are checked, so with no live camera the teaser
        // simply isn't followed.
        if (brain != null && brain.ActiveVirtualCamera is not null)
        {
            brain.ActiveVirtualCamera.Follow = transform;
            brain.ActiveVirtualCamera.LookAt = transform;
        }
    }
    
    public void AnimateCameraZoomTransform()
    {
        StartCoroutine(Co_AnimateCameraZoom(_cameraZoomCurveTransform, _zoomUpperValueTransform, _zoomLowerValueTransform));
    }
    
    public void AnimateCameraZoomLaugh()
    {
        StartCoroutine(Co_AnimateCameraZoom(_cameraZoomCurveLaugh, _zoomUpperValueLaugh, _zoomLowerValueLaugh));
    }

    IEnumerator Co_AnimateCameraZoom(AnimationCurve curve, float upper, float lower)
    {
        var info = _animator.GetCurrentAnimatorStateInfo(0);
        // Remaining time of the current state on layer 0. Example: a 2 s clip at normalizedTime
        // 0.25 leaves 1.5 s of zoom.
        var animateTime = info.length - info.length * info.normalizedTime;
        var currentTime = 0f;
        while (currentTime <= animateTime)
        {
            currentTime += Time.deltaTime;
            // Maps the curve onto the size range: a curve value of 0 gives the lower size and 1
            // gives the upper size.
            _camera.m_Lens.OrthographicSize = curve.Evaluate(currentTime / animateTime) * (upper - lower) + lower;
            yield return null;
        }
    }

    public void StartWave()
    {
        LevelManager.Services.StartWave();
    }

    public void HideHUD()
    {
        GameplayUIManager.Services.HideHUD(0);
    }

    public void ShowHUD(float displayTime)
    {
        GameplayUIManager.Services.DisplayHUD(displayTime);
    }
}
