/*
 * Shows a boss's name and health bar. InitToBoss binds to an enemy's HP and death events, then a
 * coroutine reveals the intro animator and later the HP bar animator, which Awake hides. HP
 * changes refill the bar as a clamped fraction, and death sets the bar's "Outro" flag.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BossFightCanvas : MonoBehaviour
{
    public TextMeshProUGUI bossIntroNameDisplay;
    public TextMeshProUGUI bossHpBarNameDisplay;
    public Image bossHpBarFill;

    public Animator hpBarAnimator;
    public Animator introSequenceAnimator;
    public float showPredelay       = 1.5f;
    public float delayBeforeHpBar   = 2.5f;

    private Enemy attachedBoss;

    void Awake()
    {
        hpBarAnimator.gameObject.SetActive(false);
        introSequenceAnimator.gameObject.SetActive(false);
    }

    public void InitToBoss(Enemy boss)
    {
        attachedBoss = boss;
        bossIntroNameDisplay.SetText(boss.Name);
        bossHpBarNameDisplay.SetText(boss.Name);

        boss.OnHpChanged.AddListener(OnHpChanged);
        boss.OnDead.AddListener(OnBossDead);

        // Stopping earlier coroutines means a repeat InitToBoss restarts the reveal timing rather
        // than running two sequences at once.
        StopAllCoroutines();
        StartCoroutine(ShowSequence());
    }

    IEnumerator ShowSequence()
    {
        // With the defaults, the intro appears 1.5 s after InitToBoss and the HP bar 2.5 s after
        // that, at 4 s.
        yield return new WaitForSeconds(showPredelay);
        introSequenceAnimator.gameObject.SetActive(true);
        yield return new WaitForSeconds(delayBeforeHpBar);
        hpBarAnimator.gameObject.SetActive(true);
    }

    void OnBossDead()
    {
        if (attachedBoss)
        {
            hpBarAnimator.SetBool("Outro", true);
        }
    }

    void OnHpChanged()
    {
        // Skips the update when attachedBoss tests false, such as before InitToBoss has bound a
        // boss.
        if (attachedBoss)
        {
            UpdateBossHpBar(attachedBoss.HP / attachedBoss.InitialHP);
        }
    }

    void UpdateBossHpBar(float percentage)
    {
        // Clamp01 keeps the fill between 0 and 1, so an overkill ratio shows an empty bar; for
        // example, -0.04 becomes 0.
        bossHpBarFill.fillAmount = Mathf.Clamp01(percentage);
    }
}
