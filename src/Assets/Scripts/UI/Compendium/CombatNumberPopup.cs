/*
 * Shows a damage number rounded up, so 12.1 reads 13, then plays the "Popup" or "CritPopup"
 * animation state by name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CombatNumberPopup : MonoBehaviour
{
    public TextMeshPro text;
    public Animator animator;

    // Set the popup text and play the popup animation.
    public void SetToNumber(float damage)
    {
        text.SetText(Mathf.CeilToInt(damage).ToString());
        animator.Play("Popup");
    }

    public void SetToCritNumber(float damage)
    {
        text.SetText(Mathf.CeilToInt(damage).ToString());
        animator.Play("CritPopup");
    }
}
