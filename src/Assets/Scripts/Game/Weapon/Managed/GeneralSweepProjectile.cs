using DG.Tweening;
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using System.Collections;
using UnityEngine;
using CalveDex.Pawns;

/// <summary>
/// A general weapon projectile that sweeps along a weapon's arc angle.
///
/// You should use the public Initialize() to initialize important variables (e.g. originTransform to
/// workaround local parenting) before calling SetActive(true) to activate this GameObject.
///
/// Call SetFamiliar() to optionally initialize variables if this is a familiar projectile.
///
/// Requires the following scripts:
/// - <see cref="DamageOverTimeAddon"/> (e.g. Because a Shotgun blast (weapon) is actually composed of multiple projectiles (i.e. Homing Bullets) (hence projectile "blast")
/// </summary>
[DisallowMultipleComponent]
public class GeneralSweepProjectile : MonoBehaviour, IDamageableHandler, IHaveArcDegrees, IHaveDuration
{
    [Header("Local Dependencies")]

    [SerializeField] private DamageOverTimeAddon _damageOverTimeAddon;
    [SerializeField] private GeneralKnockbackDealer _knockbackDealer;
    [SerializeField] private GeneralDamageDealer _damageDealer;
    [SerializeField] private Transform _damageDealingTransform;
    [SerializeField] private Transform _visualsTransform;

    [Header("Settings")]

    [SerializeField] private AnimationCurve _projectileScaleToTimeCurve;

    private GeneralManagedObjectManager _managedObjectManager;
    private float _swingAngle;
    private Quaternion _damageDealingColliderRotation;
    private Quaternion _visualsRotation;

    [field: SerializeField]
    public WeaponType DurationType { get; private set; }

    [field: SerializeField]
    public WeaponType ArcDegreesType { get; private set; }
    public float ArcDegrees { get; set; }
    public float Duration { private get; set; }

    /// <summary>
    /// Only stores the swing angle. Start reads it, so this must run before the object's first
    /// frame.
    /// </summary>
    public void Initialize(Transform originTransform, float swingAngle, GeneralManagedObjectManager managedObjectManager)
    {
        _managedObjectManager = managedObjectManager;

        if (_knockbackDealer != null)
        {
            _knockbackDealer.KnockbackOriginTransform = originTransform;
        }

        _swingAngle = swingAngle;
    }

    /// <summary>
    /// Runs the swing once; the object destroys itself when the sweep finishes.
    /// </summary>
    public IEnumerator Start()
    {
        yield return SwingCoroutine(_swingAngle);
    }

    private IEnumerator SwingCoroutine(float facingAngleDegrees)
    {
        float halfArcDegrees = ArcDegrees / 2f;

        // swingAngle is the angle in between arc degrees
        // divide by 2 to get the additional angle to facingAngle

        float startAttackAngleDegrees = facingAngleDegrees - halfArcDegrees;

        // For example, facing 90 with ArcDegrees 60 starts the sweep at 60 and ends it at 120,
        // while t runs from 0 to 1 over Duration.
        float t = 0;

        void SetScale(float value)
        {
            t = value;
            // The visual angle is unclamped and the collider angle clamped to the arc. For t in
            // 0..1 they match; an ease that overshoots 1 would only push the visuals past the arc.
            float startAlpha = Mathf.LerpUnclamped(0, ArcDegrees, t);
            float endAlpha = Mathf.Lerp(0, ArcDegrees, t);
            float startAngle = startAttackAngleDegrees + startAlpha;
            float endAngle = startAttackAngleDegrees + endAlpha;
            // The curve is sampled by normalized time, so its keys should span 0 to 1.
            float projectileScale = _projectileScaleToTimeCurve.Evaluate(t);

            // Cached so LateUpdate can reapply them after the parent has moved.
            _damageDealingColliderRotation = Quaternion.Euler(0, 0, endAngle);
            _visualsRotation = Quaternion.Euler(0, 0, startAngle);

            // Cancel the local position from the parent (Familiar) because this is meant to vary only in z axis.
            transform.localPosition = Vector3.zero;

            // Apply the changes in the same step as the tween update.
            _damageDealingTransform.rotation = _damageDealingColliderRotation;
            // Visual rotation is applied only in LateUpdate. The collider gets its rotation here
            // so physics uses the new angle in the same fixed step.
            _visualsTransform.localScale = Vector3.one * projectileScale;
        }

        // Applies the start pose immediately, so the first frame does not show the prefab's
        // authored rotation and scale.
        SetScale(0);

        // Runs on fixed update, keeping the collider's rotation in step with physics. The sweep
        // lasts Duration, which must be set before Start.
        yield return (DOTween.To(() => t, (x) => SetScale(x), 1, Duration)
            .SetUpdate(UpdateType.Fixed)
            .WaitForCompletion());

        Destroy(gameObject);
    }

    private void LateUpdate()
    {
        // Parented under a Familiar, but upon late updating, familiar will change its localPosition to fit aesthetics.
        // We want to stop this projectile from moving along, because it doesnt look good. We only want it to rotate
        // and have a start/end angle.

        transform.localPosition = Vector3.zero;
        // World-space rotations, so the parent's rotation does not turn the sweep.
        _damageDealingTransform.rotation = _damageDealingColliderRotation;
        _visualsTransform.rotation = _visualsRotation;
    }

    #region Damageables
    public void AddDamageable(IDamageable enemy) => _damageOverTimeAddon.AddDamageable(enemy);
    public void RemoveDamageable(IDamageable enemy) => _damageOverTimeAddon.RemoveDamageable(enemy);
    public void ClearAll() => _damageOverTimeAddon.ClearAll();

    #endregion

    #region Inspector Helper Functions

    private void OnValidate()
    {
        if (_damageOverTimeAddon == null)
        {
            _damageOverTimeAddon = GetComponent<DamageOverTimeAddon>();
        }

        if (_knockbackDealer == null)
        {
            _knockbackDealer = GetComponent<GeneralKnockbackDealer>();
        }

        if (_damageDealer == null)
        {
            _damageDealer = GetComponent<GeneralDamageDealer>();
        }
    }

    #endregion

    #region Initialization

    public void SetFamiliar(Familiar familiar)
    {
        _damageDealer.Familiar = familiar;
    }

    #endregion
}
