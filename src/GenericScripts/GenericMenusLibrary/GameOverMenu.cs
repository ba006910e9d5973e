using System.Collections;
using CalveDex.Managers;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NayaSoft.NoxCodex
{
    /// <summary>
    /// The Game Over canvas of a lost run (GameplayUIManager.ShowGameEndCanvas): it fades in once the death animation had
    /// its time, then its Continue button leads to the end-of-run screen (coins earned and unlocks), which leads to the
    /// results, as after a win.
    /// </summary>
    [DisallowMultipleComponent]
    public class GameOverMenu : MonoBehaviour
    {
        [SerializeField, Header("Local Dependencies")] private CanvasGroup _canvasGroup;
        [SerializeField] private Button _continueButton;

        [Header("Settings")]
        [SerializeField] private float _showDelay = 1.5f;
        [SerializeField] private float _fadeInDuration = 0.5f;

        [Header("Events")]
        [SerializeField] private UnityEvent _onShowStart;

        private bool _isControllable;

        private void Awake()
        {
            _continueButton.onClick.AddListener(OnContinueButtonClicked);
        }

        public void Show()
        {
            _isControllable = false;

            gameObject.SetActive(true);
            StopAllCoroutines();

            StartCoroutine(Co_Show());

            _onShowStart?.Invoke();
        }

        private IEnumerator Co_Show()
        {
            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;

            yield return new WaitForSecondsRealtime(_showDelay);

            yield return _canvasGroup.DOFade(1f, _fadeInDuration).SetUpdate(true).WaitForCompletion();

            _canvasGroup.interactable = true;
            _isControllable = true;

            InputManager.Instance.SetEventsystemCurrent(_continueButton.gameObject);
        }

        private void OnContinueButtonClicked()
        {
            if (!_isControllable)
            {
                return;
            }

            _isControllable = false;

            UtilityManager.Services.SpawnWinScreen();
            gameObject.SetActive(false);
        }
    }
}
