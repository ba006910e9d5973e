/*
 * Moves a grenade from its current position to a target along a sine arc over a set duration, then
 * passes itself to the callback. The indicator object given at start is kept on the grenade for
 * the caller to read.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Encapsulates Grenade's Movement, Damage Radius, VFX
/// </summary>
[DisallowMultipleComponent]
public class BossGrenadeProjectile : MonoBehaviour
{
    [field: SerializeField, Min(0f)]  public float Radius { get; private set; } = 1f;
    [Header("Settings")]
    [SerializeField, Min(0f)] private float _duration = 1f;
    [SerializeField, Min(0f), Tooltip("Grenade's max height")]  private float _amplitude = 1f;
    
    public GameObject AreaIndicatorGameObject { get; private set; }

    public void Initialize(
        GameObject areaIndicatorGameObject,
        in Vector3 targetPosition,
        Action<BossGrenadeProjectile> onAnimationFinished)
    {
        AreaIndicatorGameObject = areaIndicatorGameObject;
        StartCoroutine(Co_Update(targetPosition, onAnimationFinished));
    }

    private IEnumerator Co_Update(Vector3 targetPosition, Action<BossGrenadeProjectile> onAnimationFinished)
    {
        Vector3 startPos = transform.position;
        float timer = 0f;

        while (timer < _duration)
        {
            // t runs from 0 toward 1, and the height is sin(pi times t) times amplitude; e.g. an
            // amplitude of 1 gives 0 at the start, 1 at t = 0.5, and close to 0 near the end.
            float t = timer / _duration;
            Vector3 linearPos = Vector3.Lerp(startPos, targetPosition, t);
            float height = Mathf.Sin(Mathf.PI * t) * _amplitude;
            transform.position = linearPos + new Vector3(0f, height, 0f);
            // Time is added after the yield, so the first frame sits exactly at the start
            // position. A zero duration skips the loop and calls back at once without moving.
            yield return null;
            timer += Time.deltaTime;
        }

        onAnimationFinished?.Invoke(this);
    }
}
