/*
 * Gives the Image its own copy of its material in Awake, then adds Time.unscaledDeltaTime to the
 * shader's _TimingSeed each frame, so the value keeps advancing even when Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[DefaultExecutionOrder(-1000)]
public class UIUnscaledTimeWrapper : MonoBehaviour
{
    [SerializeField]
    [Header("Local Dependencies")]
    private Image _image;

    private Material _material;
    private static readonly int TIMING_SEED = Shader.PropertyToID("_TimingSeed");

    private void Awake()
    {
        // Changing a copy means other Images that share the source material are not affected.
        _material = new Material(_image.material);
        _image.material = _material;
    }

    private void Update()
    {
        _material.SetFloat(
            TIMING_SEED,
            _material.GetFloat(TIMING_SEED) + Time.unscaledDeltaTime);
    }

    private void OnValidate()
    {
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }
    }
}
