/*
 * Grows a circular trigger from zero to Radius over Duration on the fixed timestep with the
 * configured ease, then disables it, so the circle touches things only while it expands.
 * OnValidate shows the full radius in the editor when Data is assigned.
 */
using DG.Tweening;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class PralineProjectile : Weapon
    {
        [Header("Settings")] 
        [SerializeField] 
        private Ease _tweenEase = Ease.Linear;

        [Header("Local Dependencies")]
        [SerializeField]
        private CircleCollider2D _circleCollider;

        private System.Collections.IEnumerator Start()
        {
            _circleCollider.enabled = true;
            
            _circleCollider.radius = 0f;

            yield return DOTween.To(() => _circleCollider.radius, r => _circleCollider.radius = r, Radius, Duration)
                .SetEase(_tweenEase)
                .SetUpdate(UpdateType.Fixed).WaitForCompletion();

            _circleCollider.enabled = false;
        }
        
        [ContextMenu("Refresh")]
        private void OnValidate()
        {
            if (!Data)
                return;
            
            _circleCollider.radius = Radius;
        }
    }
}
