/*
 * Runs boss death effects. On Awake it subscribes to its Enemy's OnDead. On death it switches
 * music for bosses, then draws random artifacts from the drop table until their total value passes
 * a minimum while staying below a maximum. A coroutine on GameplayManager spawns them one by one
 * around the death position.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

public class BossConfiguration : MonoBehaviour
{
    public bool onlyDropOnSaveRoute = true;
    public float totalArtifactMinimumValue;
    public float totalArtifactMaximumValue;
    public ArtifactDropTable artifactDropTable;
    private float artifactDropRadius = 0.5f;
    private float delayPerArtifactDrop = 0.35f;

    private Enemy self;

    public float BonusRoll { get; set; }

    private void Awake()
    {
        self = GetComponent<Enemy>();
        // The listener is attached only when an Enemy sits on the same object.
        if (self) self.OnDead.AddListener(OnBossDead);
    }

    private void OnBossDead()
    {

        if (self.Data.IsBoss)
        {

            if (LevelManager.Services.EndlessMode)
            {
                AudioManager.Services.TransitionToBGM(LevelManager.Services.Data.LevelMusicName);
            }
            else
            {
                AudioManager.Services.ChangeBGM("Renfield - Victory");
            }
        }
        
        
        
        
        if (!artifactDropTable) return;
        if (!artifactDropTable.HasAnyArtifacts()) return;

        if (totalArtifactMaximumValue <= 0) return;

        // With onlyDropOnSaveRoute set, drops happen only on the Save extraction phase or in
        // endless mode.
        if (onlyDropOnSaveRoute &&
            LevelManager.Services.ExtractionPhaseSelection != LevelManager.ExtractionPhase.Save &&
            !LevelManager.Services.EndlessMode)
            return;

        // This caps the number of draws. For example, a BonusRoll of 0.5 allows 225 attempts.
        var guard = (int)(150 * (1f + BonusRoll));

        var purchased = 0;
        var droppedArtifacts = new List<Artifact>();

        for (var i = 0; i < guard; i++)
        {
            var artifact = artifactDropTable.GetRandom();

            if (!artifact) continue;

            // Any draw that would bring the total to or above the maximum is skipped, so the total
            // stays strictly below it.
            if (purchased + artifact.artifactData.currencyValue >= totalArtifactMaximumValue) continue;

            purchased += artifact.artifactData.currencyValue;
            droppedArtifacts.Add(artifact);

            // For example, with a minimum of 100 and a maximum of 300, drawing values 80 then 50
            // stops at 130.
            if (purchased > totalArtifactMinimumValue) break;
        }

        // Hosting the coroutine on GameplayManager ties its lifetime to that object, not to the
        // boss.
        GameplayManager.Services.StartCoroutine(DropRoutine(transform.position, droppedArtifacts));
    }

    private IEnumerator DropRoutine(Vector3 centerPos, List<Artifact> artifacts)
    {
        foreach (var artifact in artifacts)
        {
            // The wait comes before every drop, including the first, so n artifacts finish after
            // 0.35×n seconds.
            yield return new WaitForSeconds(delayPerArtifactDrop);
            // Each artifact lands at a random point within 0.5 units of the death position.
            var randomInCircle = Random.insideUnitCircle * artifactDropRadius;
            var spawnPosition = centerPos + new Vector3(randomInCircle.x, randomInCircle.y);
            CollectiblesManager.Services.SpawnArtifacts(artifact, spawnPosition);
        }
    }
}
