/*
 * Runs one beam from spawn to removal. Awake shows only the warning visuals. The Start coroutine
 * then fires the warning event, waits WarningDuration, and swaps in the beam visuals and damage
 * collider along with the release event. It disables the collider after AttackDuration and
 * destroys the object after PostAttackDuration. With the defaults 1, 2 and 1, the collider is live
 * from second 1 to second 3 and the object is removed at second 4.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class DraculaEnergyBeamProjectile : MonoBehaviour
{
    [field: Header("Settings")]
    [field: SerializeField, Min(0)] public float WarningDuration { private get; set; } = 1;
    [field: SerializeField, Min(0)] public float AttackDuration { private get; set; } = 2;
    [field: SerializeField, Min(0)] public float PostAttackDuration { private get; set; } = 1;

    [SerializeField, Header("Local Dependencies")] private GameObject _mainVisualsGameObject;
    [SerializeField] private GameObject _warningVisualsGameObject;
    [SerializeField] private GameObject _damageDealingColliderGameObject;

    [SerializeField, Header("Events")] public UnityEvent _onWarningSignsAppears;
    [SerializeField] public UnityEvent _onReleaseBeam;

    private void Awake()
    {
        _mainVisualsGameObject.SetActive(false);
        _damageDealingColliderGameObject.SetActive(false);
        _warningVisualsGameObject.SetActive(true);
    }

    private IEnumerator Start()
    {
        _onWarningSignsAppears?.Invoke();

        yield return new WaitForSeconds(WarningDuration);

        _warningVisualsGameObject.SetActive(false);
        _mainVisualsGameObject.SetActive(true);
        _damageDealingColliderGameObject.SetActive(true);
        
        _onReleaseBeam?.Invoke();

        yield return new WaitForSeconds(AttackDuration);

        _damageDealingColliderGameObject.SetActive(false);

        yield return new WaitForSeconds(PostAttackDuration);

        Destroy(gameObject);
    }

    private void OnValidate()
    {
        if (_damageDealingColliderGameObject == null)
        {
            // Editor-time fill-in that uses the first Collider2D found on this object or its
            // children.
            _damageDealingColliderGameObject = GetComponentInChildren<Collider2D>().gameObject;
        }
    }
}
