/*
 * Drives a fill gauge that shows the inverse of the value passed in and only ever grows. A lower
 * fill is ignored until Show resets the high-water mark.
 */
namespace CalveDex.Pawns.Player.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    [DisallowMultipleComponent]
    public class RoomProgressGauge : MonoBehaviour
    {
        
        [Header("Local Dependencies")]
        [SerializeField] private Image _image;


        private float _highestValueEver; // to work around healing things
        private bool _hasSetEver; // to work around the gauge being 0 when it shows

        void Start()
        {
            // SetValue(1) gives a fill of 0. Start sets it only if no SetValue call has run yet.
            if (!_hasSetEver)
                SetValue(1);
        }

        public void Show()
        {
            gameObject.SetActive(true);
            _highestValueEver = 0f;
            SetValue(1);
        }

        public void SetValue(float value)
        {
            // The value is clamped and inverted, so 0.3 gives 0.7. A later 0.5 gives 0.5, which is
            // below 0.7, so the fill stays at 0.7.
            float newVal = Mathf.Clamp01(1f - Mathf.Clamp01(value));
            if(newVal > _highestValueEver)
                _highestValueEver = newVal;
            _image.fillAmount = _highestValueEver;
            _hasSetEver = true;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
