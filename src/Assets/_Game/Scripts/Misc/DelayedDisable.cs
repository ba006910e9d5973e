/*
 * Deactivates its game object delay seconds after each enable; every re-enable starts the wait
 * over.
 */
using System.Collections;
using UnityEngine;

public class DelayedDisable : MonoBehaviour
{
    public float delay = 1f;

    private void OnEnable()
    {
        StartCoroutine(DelayedDisableRoutine());
    }

    private IEnumerator DelayedDisableRoutine()
    {
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(false);
    }
}
