/*
 * Shows exactly one of its bead objects, picked by index modulo the array length.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class MardiGrasBeadsProjectileSprite : MonoBehaviour
    {
        [Header("Local VFX Dependencies")]
        [SerializeField]
        private GameObject[] _mardiGrasBeads;

        public void SetSpriteIndex(int spriteIndex)
        {
            // For example, index 5 with 3 beads shows slot 2. A negative index leaves a negative
            // remainder in C#, which matches no slot.
            var moddedIndex = spriteIndex % _mardiGrasBeads.Length;
            for (var i = 0; i < _mardiGrasBeads.Length; i++)
            {
                _mardiGrasBeads[i].SetActive(i == moddedIndex);
            }
        }
    }
}
