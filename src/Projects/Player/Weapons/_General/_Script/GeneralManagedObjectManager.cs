using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This component is used when an object wants to keep track (or do some global behavior like destroy important objects)
/// instantiated objects, the common caller is DestroyActiveObjectsOnAffect special attack tag, which hooks to the
/// ManagedObjectAdded event and index all the objects instantiated from this manager. the special attack can then
/// use this code: GetComponentInParent<GeneralManagedObjectManager>().ActiveManagedObjects for the enumerable
/// of all the instantiated objects
/// </summary>
[DisallowMultipleComponent]
public class GeneralManagedObjectManager : MonoBehaviour
{
    public event Action<GeneralManagedObject> ManagedObjectAdded;

    public IReadOnlyCollection<GeneralManagedObject> ActiveManagedObjects => _activeManagedObjects;

    public T InstantiateManagedObject<T>(T prefab, in Vector3 position, in Quaternion rotation, Transform parentTransform = null)
        where T : MonoBehaviour
    {
        T obj = Instantiate(prefab, position, rotation, parentTransform);

        // An existing component is reused rather than duplicated, in line with
        // DisallowMultipleComponent.
        if (!obj.TryGetComponent(out GeneralManagedObject managedObject))
        {
            managedObject = obj.gameObject.AddComponent<GeneralManagedObject>();
        }

        managedObject.InitializeManagedObject(this);

        // The set holds each object once.
        _activeManagedObjects.Add(managedObject);
        // Raised after the add, so subscribers already see the object in ActiveManagedObjects.
        ManagedObjectAdded?.Invoke(managedObject);

        return obj;
    }

    public void OnManagedObjectDestroyed(GeneralManagedObject managedObject)
    {
        _activeManagedObjects.Remove(managedObject);
    }

    protected void OnDestroy()
    {
        // Destroy is deferred, so the removals in OnManagedObjectDestroyed happen after this loop
        // rather than during enumeration.
        foreach (var obj in _activeManagedObjects)
        {
            Destroy(obj.gameObject);
        }
    }

    private readonly HashSet<GeneralManagedObject> _activeManagedObjects = new();
}
