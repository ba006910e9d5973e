/*
 * Object that exists for the length of one bat form. It sets its circle collider to the weapon
 * radius and, each frame, repositions a shared VFX object or flips a bat sprite to match the
 * character's facing. BatFormWeapon creates it and calls Initialize with the visuals object,
 * whether the form is the evolved critical one, and itself, then destroys it when the form ends.
 * In the evolved case, its own visuals are hidden and a permanent damage multiplier is added.
 * GainHP heals only once the weapon has raised canHeal.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class BatFormProjectile : Weapon
    {
        [SerializeField]
        [Header("Local Dependencies")]
        private PlayerWeapon _playerWeapon;
        [SerializeField]
        private CircleCollider2D _circleCollider;
        [SerializeField]
        private GameObject batCore;
        [SerializeField]
        private GameObject _visuals;
        [SerializeField]
        [Header("Settings")]
        private float _additionalDamageFromEvolution = 0.5f;
        [SerializeField]
        [Header("Events")]
        private UnityEvent _onStart;
        GameObject vfxTransform;
        bool hasTransform;
        BatFormWeapon _batformWeapon;

        private void Start()
        {
            _circleCollider.enabled = true;
            _circleCollider.radius = Radius;
            _onStart?.Invoke();
        }

        /// <summary>
        /// Must run before the first Update, which dereferences vfxTransform; BatFormWeapon calls
        /// it right after Instantiate.
        /// </summary>
        public void Initialize(GameObject vfx, bool isTransform, BatFormWeapon weapon)
        {
            vfxTransform = vfx;
            hasTransform = isTransform;
            _batformWeapon = weapon;
            if (hasTransform)
            {
                _visuals.SetActive(false);
                // Adds _additionalDamageFromEvolution, 0.5 by default, to the player weapon's
                // permanent damage multiplier.
                _playerWeapon.AddPermanentDamageMultiplier(_additionalDamageFromEvolution);
            }
        }
        void Update()
        {
            // The evolved path moves the VFX to a per-direction offset; otherwise the VFX is
            // recentred and the bat is flipped.
            if (hasTransform)
                SetEvolveBatDirection();
            else
                SetBatDirection();
        }
        private void SetEvolveBatDirection()
        {
            switch (CharacterController.Services.Direction)
            {
                case Direction.LEFT:
                    vfxTransform.transform.localPosition = new Vector3(0,-0.26f,0);
                    break;
                case Direction.RIGHT:
                    vfxTransform.transform.localPosition = new Vector3(0, 0.253f, 0);
                    break;
                case Direction.UP:
                    vfxTransform.transform.localPosition = new Vector3(0.24f, 0, 0);
                    break;
                case Direction.DOWN:
                    vfxTransform.transform.localPosition = new Vector3(-0.31f, 0, 0);
                    break;
            }
        }

        private void SetBatDirection()
        {
            // Resetting the VFX to zero each frame clears any offset. Left and up mirror the core
            // with x scale -1, and right and down restore 1.
            vfxTransform.transform.localPosition = Vector3.zero;

            switch (CharacterController.Services.Direction)
            {
                case Direction.LEFT:
                    batCore.transform.localScale = new Vector3(-1, 1, 1);
                    break;
                case Direction.RIGHT:
                    batCore.transform.localScale = new Vector3(1, 1, 1);
                    break;
                case Direction.UP:
                    batCore.transform.localScale = new Vector3(-1, 1, 1);
                    break;
                case Direction.DOWN:
                    batCore.transform.localScale = new Vector3(1, 1, 1);
                    break;
            }
        }

        /// <summary>
        /// Also runnable from the "Refresh" context menu. Fills the player weapon from the same
        /// object and stops there if Data is null; otherwise it syncs the collider radius and
        /// particle sizes. Every child of batCore needs a ParticleSystem. Example with Radius 1:
        /// the core gets start size 1.4 and each child a random size between 0.8 and 0.86.
        /// </summary>
        [ContextMenu("Refresh")]
        private void OnValidate()
        {
            if (_playerWeapon == null)
            {
                _playerWeapon = GetComponent<PlayerWeapon>();
            }

            if (Data == null)
            {
                return;
            }

            _circleCollider.radius = Radius;

            var EvolveVFXControl1 = batCore.GetComponent<ParticleSystem>().main;
            EvolveVFXControl1.startSize = Radius + 0.4f;

            foreach (Transform child in batCore.GetChildren())
            {
                var EvolveVFXControl = child.GetComponent<ParticleSystem>().main;
                EvolveVFXControl.startSize = new ParticleSystem.MinMaxCurve(Radius - 0.2f, Radius - 0.14f);
            }
        }

        /// <summary>
        /// Adds 0.1 HP per call while the flag is set; GainHpContract raises the flag and Attack
        /// clears it when the form ends.
        /// </summary>
        public void GainHP() 
        { 
            if(_batformWeapon.canHeal)
            {
                GameplayManager.Services.AddHp(0.1f);
            }
        }
    }
}
