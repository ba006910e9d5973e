/*
 * Pulls any power-up collectible that enters this trigger toward the player's transform.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class SonicScreechCollision : Weapon
    {
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if(collision.TryGetComponent<PowerUpCollectible>(out var powerUpCollectible))
            {
                powerUpCollectible.MoveTowardsPlayer(CharacterController.Services.transform);
            }
        }
    }
}
