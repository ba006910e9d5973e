/*
 * Fades the aura image's alpha to zero over half a second with a DOTween tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ExpMeter : MonoBehaviour
{
    [SerializeField]
    private Image _aura;

    public void FadeAura()
    {
        _aura.DOFade(0f, 0.5f);
    }
}
