/*
 * Artifact that, once collected, adds one to the run's crown count and destroys itself.
 */
using CalveDex.Managers;
using CalveDex.Services.Game;

public class CrownArtifact : Artifact
{
    protected override void OnCollect()
    {
        base.OnCollect();
        CurrentRunTransientData.Get().CrownsCollected++;
        Destroy(gameObject);
    }
}
