/*
 * Shows a floating "+N xp" counter that counts up toward the experience gained. Each gain raises
 * an accumulated total and starts one counting coroutine if none is running, with the animator's
 * "GainedExpState" flag on while it counts. OnHideAnimFinished zeroes both totals and clears the
 * text.
 */
using System.Collections;
using CalveDex.Managers;
using TMPro;
using UnityEngine;

public class AttachedExpCounter : MonoBehaviour
{
    public Animator animator;
    public TextMeshPro text;
    public Vector3 attachmentOffset;

    private float _incrementPerSecond = 36f;

    private float currentDisplayedExp;
    private float currentAccumulatedExp;

    private Coroutine incrementRoutine;

    private void Start()
    {
        GameplayManager.Services.OnExpGained.AddListener(AccumulateExp);
    }

    public void InitToCharacter(Transform character)
    {
        transform.localPosition = attachmentOffset;
    }

    public void AccumulateExp(float amnt)
    {
        currentAccumulatedExp += amnt;

        // Only one routine runs at a time; later gains just raise the target it is chasing.
        if (incrementRoutine == null)
        {
            incrementRoutine = StartCoroutine(IncrementToAccumulatedExpRoutine());
        }
    }

    public void OnHideAnimFinished()
    {
        currentAccumulatedExp = 0f;
        currentDisplayedExp = 0f;
        text.SetText("");
    }

    private void SetTextToExp(float exp)
    {
        int intExp = Mathf.CeilToInt(currentDisplayedExp);
        text.SetText("+" + intExp.ToString() + "xp");
    }

    private IEnumerator IncrementToAccumulatedExpRoutine()
    {
        animator.SetBool("GainedExpState", true);

        float currentRate = _incrementPerSecond;
        while (!Mathf.Approximately(currentDisplayedExp, currentAccumulatedExp))
        {
            currentDisplayedExp += Time.deltaTime * currentRate;
            // The clamp stops the display exactly at the target, so the Approximately check can
            // end the loop.
            currentDisplayedExp = Mathf.Clamp(currentDisplayedExp, 0f, currentAccumulatedExp);

            SetTextToExp(currentDisplayedExp);

            // The rate starts at 36 per second and grows by 80 per second each second, so after
            // one second the counter climbs about 116 per second.
            currentRate += 80f * Time.deltaTime;

            yield return null;
        }

        incrementRoutine = null;
        animator.SetBool("GainedExpState", false);
    }
}
