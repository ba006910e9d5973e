using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace NayaSoft.NoxCodex.Utilities
{
    /// <summary>
    /// A filled bar (the HUD's EXP bar) that eases to each new amount with an elastic wobble. A lower amount than the
    /// current one means the bar wrapped (a level was gained), so it refills from empty.
    /// </summary>
    public class WobblyFillController : MonoBehaviour
    {
        [SerializeField]
        [Header("Local Dependencies")]
        private Image _fillImage;

        [Header("Settings")]
        [SerializeField] private float _fillDuration = 0.5f;
        [SerializeField] private Ease _fillEase = Ease.OutElastic;
        [SerializeField] private float _wobbleAmplitude = 1f;
        [SerializeField] private float _wobblePeriod = 0.3f;

        private Tween _fillTween;

        public void SetFillPercent(float percent)
        {
            percent = Mathf.Clamp01(percent);

            _fillTween?.Kill();

            if (percent < _fillImage.fillAmount)
            {
                _fillImage.fillAmount = 0f;
            }

            // The bar also moves on the level-up screen, while the game's time is stopped.
            _fillTween = _fillImage.DOFillAmount(percent, _fillDuration)
                .SetEase(_fillEase, _wobbleAmplitude, _wobblePeriod)
                .SetUpdate(true)
                .SetLink(gameObject);
        }
    }
}
