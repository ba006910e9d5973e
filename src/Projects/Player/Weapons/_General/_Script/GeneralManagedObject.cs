using UnityEngine;

/// <summary>
/// This component is automatically added by GeneralManagedObjectManager,
/// this is used to make any object created through the manager used to notify the manager,
/// to avoid polluting a dictionary with instance IDs
/// </summary>
[DisallowMultipleComponent]
public class GeneralManagedObject : MonoBehaviour
{
    private GeneralManagedObjectManager _managedObjectManager;

    /// <summary>
    /// Set by the manager right after instantiation. OnDestroy depends on it being set.
    /// </summary>
    public void InitializeManagedObject(GeneralManagedObjectManager managedObjectManager)
    {
        _managedObjectManager = managedObjectManager;
    }

    private void OnDestroy()
    {
        // Removes itself from the manager's set so the manager does not keep references to
        // destroyed objects.
        _managedObjectManager.OnManagedObjectDestroyed(this);
    }
}
