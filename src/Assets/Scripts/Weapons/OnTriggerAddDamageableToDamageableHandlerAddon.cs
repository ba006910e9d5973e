/*
 * Keeps a sibling IDamageableHandler's target set in step with 2D trigger contacts. Any collider
 * carrying an IDamageable is added on enter and removed on exit. The handler is fetched once in
 * Awake and must sit on the same GameObject.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class OnTriggerAddDamageableToDamageableHandlerAddon : MonoBehaviour
    {
        private IDamageableHandler _damageableHandler;

        private void Awake()
        {
            _damageableHandler = GetComponent<IDamageableHandler>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.TryGetComponent(out IDamageable damageable))
            {
                _damageableHandler.AddDamageable(damageable);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.TryGetComponent(out IDamageable damageable))
            {
                _damageableHandler.RemoveDamageable(damageable);
            }
        }
    }
}
