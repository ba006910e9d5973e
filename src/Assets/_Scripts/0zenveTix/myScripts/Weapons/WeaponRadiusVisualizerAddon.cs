/*
 * Visual helper that holds a weapon, a radius marker transform and a text label. Because of
 * ExecuteAlways, OnEnable runs in edit mode as well as play mode, and it deactivates the
 * component's own GameObject, so the object switches itself off whenever it is enabled.
 * SetVisualsIsActive toggles the marker and the label together. GetWeaponName returns the weapon's
 * object name, or an empty string when there is no weapon. The other methods have empty bodies or
 * return 0.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalveDex.Weapons
{
    [ExecuteAlways]
    public class WeaponRadiusVisualizerAddon : MonoBehaviour
    {
        private const float RADIUS_TEXT_FONTSIZE_SCALE = 0.75f;
        private const float RADIUS_TEXT_FONTSIZE_MIN = 0.5f;
        private const float RADIUS_TEXT_FONTSIZE_MAX = 3f;
        
        [Header("Local Dependencies")]
        [SerializeField] private Weapon _weapon;
        [SerializeField] private Transform _radiusVisualizerTransform;
        [SerializeField] private TMP_Text _radiusText;
        
        [Header("Local Dependencies - Optional")]
        [Tooltip("If left as null, will use WeaponType instead.")]
        [SerializeField] private CircleCollider2D _circleCollider2D;
        
        [Header("Settings")]
        [SerializeField] private WeaponType _weaponType;

        private void OnEnable()
        {
            gameObject.SetActive(false);
        }

        private void OnDisable()
        {
        }

        public void SetVisualsIsActive(bool isActive)
        {
            _radiusVisualizerTransform.gameObject.SetActive(isActive);
            _radiusText.gameObject.SetActive(isActive);
        }

        public void Show(bool isShow)
        {
        }

        private void LateUpdate()
        {
        }
        
        private void UpdateRadiusVisualizerTransform()
        {
        }

        private void UpdateRadiusText()
        {
        }

        private string GetWeaponName()
        {
            return _weapon != null ? _weapon.name : string.Empty;
        }

        private float GetRealRadius()
        {
            return 0f;
        }

        private float GetRadiusByWeaponType()
        {
            return 0f;
        }
        
        private void OnValidate()
        {
        }
    }
}
