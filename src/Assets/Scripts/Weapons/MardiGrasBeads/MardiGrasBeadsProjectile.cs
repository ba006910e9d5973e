/*
 * A single bead that the MardiGrasBeadsWeapon places under itself and pulls each frame toward a
 * local offset, using an exponential lerp for smooth motion. It also chooses which sprite variant
 * is visible for its level.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class MardiGrasBeadsProjectile : Weapon
    {
        private WeaponLevelingVisualsAddon _weaponLevelingVisualsAddon;
        private Vector3 _currentWorldPos;
        
        [Header("Settings")]
        [SerializeField]
        private float _moveSpeed = 16f;

        private void Awake()
        {
            _weaponLevelingVisualsAddon = GetComponent<WeaponLevelingVisualsAddon>();
        }
        
        public void Initialize()
        {
            // Starts the smoothed position at the spawn point, so the first lerp moves from there
            // rather than from the origin.
            _currentWorldPos = transform.position;
        }

        public void SetSpriteIndex(int spriteIndex)
        {
            var data = Data;
            
            // The level visuals are refreshed first, because the sprite component is looked up on
            // the visuals that are current after that.
            _weaponLevelingVisualsAddon.OnAfterLeveledUp(data.Level);
            var mardiGrasBeadsProjectileSprite =
                _weaponLevelingVisualsAddon.CurrentVisuals.GetComponent<MardiGrasBeadsProjectileSprite>();
            mardiGrasBeadsProjectileSprite.SetSpriteIndex(spriteIndex);
        }
        
        public void MoveToTargetLocalPosition(in Vector2 targetLocalPosition)
        {
            // The target is the parent's world position plus the offset, so parent rotation and
            // scale do not affect it.
            Vector3 targetWorldPosition =
                transform.parent.position + new Vector3(targetLocalPosition.x, targetLocalPosition.y);
            // Each frame closes a fraction deltaTime*_moveSpeed of the remaining gap: about 16/60,
            // or 0.27, at 60 fps. Vector3.Lerp clamps that fraction at 1 on long frames.
            _currentWorldPos = Vector3.Lerp(_currentWorldPos, targetWorldPosition,
                Time.deltaTime * _moveSpeed);
            transform.position = _currentWorldPos;
        }
    }
}
