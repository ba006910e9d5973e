/*
 * Stores a name and radius values pushed in through IHaveName and IHaveRadius, which only this
 * component can read back because the getters are private. Callers switch the radius visual and
 * its label on or off together through SetVisualsIsActive.
 */
using UnityEngine;
using TMPro;
using CalveDex.Weapons.Interfaces;
using CalveDex.Weapons;

public class GeneralRadiusVisualizer : MonoBehaviour, IHaveName, IHaveRadius
{
    [Header("Local Dependencies")]

    [SerializeField] private Transform _radiusVisualizerTransform;
    [SerializeField] private TMP_Text _radiusText;

    [Header("Local Dependencies - Optional")]

    [Tooltip("If left as null, will use WeaponType instead.")]
    [SerializeField] private CircleCollider2D _circleCollider2D;

    private const float RADIUS_TEXT_FONTSIZE_SCALE = 0.75f;
    private const float RADIUS_TEXT_FONTSIZE_MIN = 0.5f;
    private const float RADIUS_TEXT_FONTSIZE_MAX = 3f;

    [field: Header("Settings")]

    [field: SerializeField]
    public WeaponType RadiusType { get; private set; }

    public string Name { private get; set; }
    public float Radius { private get; set; }
    public float RadiusOriginal { private get; set; }

    private void OnEnable()
    {
        // Runs each time the component is enabled and deactivates its own GameObject, children
        // included.
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {

    }

    public void SetVisualsIsActive(bool isActive)
    {
        // Both child objects are toggled together rather than this GameObject, so the visual and
        // its label never disagree.
        _radiusVisualizerTransform.gameObject.SetActive(isActive);
        _radiusText.gameObject.SetActive(isActive);
    }

    public void Show(bool isShow)
    {

    }

    private void LateUpdate()
    {

    }

    private void UpdateRadiusVisualizerTransform()
    {

    }

    private void UpdateRadiusText()
    {

    }

    private float GetRealRadius()
    {
        return 0;
    }

    #region Inspector Helper Functions

    private void Reset()
    {

    }

    #endregion
}
