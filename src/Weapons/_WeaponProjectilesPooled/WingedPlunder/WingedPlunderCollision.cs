/*
 * Trigger handler for the plunder object's collider. It acts only once the room is no longer
 * NotCleared: Artifact or MoneyBags pickups it touches are sent toward the plunder object's gold
 * transform. Setting carryingGoldBacktoPlayer switches WingedPlunderObject's movement to the
 * return flight.
 */
using CalveDex.Managers;
using UnityEngine;

namespace CalveDex.Weapons
{
  public class WingedPlunderCollision : Weapon
  {
    WingedPlunderObject plunderObject;

    private void Awake()
    {
      // Requires a WingedPlunderObject on the same GameObject; the trigger handler uses it without
      // a null check.
      plunderObject = GetComponent<WingedPlunderObject>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
      if (LevelManager.Services.RoomClearStatus != LevelManager.RoomStatus.NotCleared)
      {
        if (collision.TryGetComponent<Artifact>(out var artifact))
        {
          artifact.MoveTowardsPlayer(plunderObject.goldTransform);
          artifact.transform.localRotation = Quaternion.identity;
          plunderObject.carryingGoldBacktoPlayer = true;
        }

        // Checked separately from Artifact, so a collider with both components is handled twice.
        if (collision.TryGetComponent<MoneyBags>(out var gold))
        {
          gold.MoveTowardsPlayer(plunderObject.goldTransform);
          gold.transform.localRotation = Quaternion.identity;
          plunderObject.carryingGoldBacktoPlayer = true;
        }
      }
    }
  }
}
