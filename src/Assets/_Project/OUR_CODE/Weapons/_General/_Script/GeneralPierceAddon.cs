using CalveDex.Weapons.Interfaces;
using UnityEngine;

/// <summary>
/// Destroys the object once it has damaged as many damageables as its pierce allows,
/// the pierce can be overriden from the inspector
/// </summary>
[DisallowMultipleComponent]
public class GeneralPierceAddon : MonoBehaviour, IHavePierce
{
    [SerializeField] private Optional<int> _overridePierce;
    public int Pierce { private get; set; }
    private IHaveDamageablesDamagedCount _haveDamageablesDamagedCount;

    private void Awake()
    {
        // The counter must be on this same GameObject. It is fetched in Awake because OnEnable
        // subscribes right after.
        _haveDamageablesDamagedCount = GetComponent<IHaveDamageablesDamagedCount>();
    }

    private void OnEnable()
    {
        _haveDamageablesDamagedCount.DamageablesDamagedCountChanged += OnDamageablesDamagedCountChanged;
    }

    private void OnDamageablesDamagedCountChanged(int count)
    {
        // An enabled override always wins over the injected value.
        var pierceCount = _overridePierce.Enabled ? _overridePierce.Value : Pierce;

        // Example: with pierce 3 the object is destroyed on the third damaged count. A pierce of 0
        // destroys it on the first change.
        if (count >= pierceCount)
        {
            Destroy(gameObject);
        }
    }

    private void OnDisable()
    {
        _haveDamageablesDamagedCount.DamageablesDamagedCountChanged -= OnDamageablesDamagedCountChanged;
    }
}
