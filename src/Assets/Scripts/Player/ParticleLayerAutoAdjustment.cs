/*
 * Each frame, sets the particle renderer's sorting order to layerIndex while the character
 * sprite's order is above zero, and back to the order captured in Start otherwise.
 */
using CalveDex;
using UnityEngine;

public class ParticleLayerAutoAdjustment : MonoBehaviour
{
    [SerializeField] private ParticleSystemRenderer particleSystemRenderer;
    [SerializeField] private int layerIndex;
    private int originalLayerIndex;
    
    private void Start()
    {
        originalLayerIndex = particleSystemRenderer.sortingOrder;
    }

    private void Update()
    {
        if (CharacterAnimationController.Services.SpriteRenderer.sortingOrder > 0)
        {
            particleSystemRenderer.sortingOrder = layerIndex;
        }
        else
        {
            particleSystemRenderer.sortingOrder = originalLayerIndex;
        }
    }
}
