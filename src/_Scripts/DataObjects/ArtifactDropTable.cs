/*
 * A drop-table asset listing artifact prefabs, with a uniform random pick and a check for whether
 * any prefabs are listed.
 */
using CalveDex;
using UnityEngine;

[CreateAssetMenu(fileName = "ArtifactDropTable", menuName = "ScriptableObjects/ArtifactDropTable", order = 0)]
public class ArtifactDropTable : ScriptableObject
{
    public Artifact[] artifactPrefabs;

    public Artifact GetRandom()
    {
        return artifactPrefabs.RandomElementEvenDist();
    }

    public bool HasAnyArtifacts() { return artifactPrefabs.Length > 0; }
}
