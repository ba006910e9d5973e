/*
 * Applies each listed status to its owning enemy every time the component is enabled; the owner
 * defaults to an Enemy on the same object.
 */
using UnityEngine;

public class AddStatusOnEnable : MonoBehaviour
{
    [SerializeField]
    private Enemy _owner;
    [SerializeField]
    private StatusType[] _statusesToAdd;

    void OnValidate()
    {
        if (_owner == null)
        {
            _owner = GetComponent<Enemy>();
        }
    }

    private void OnEnable()
    {
        foreach (var statusType in _statusesToAdd)
        {
            _owner.ApplyStatus(statusType);
        }
    }
}
