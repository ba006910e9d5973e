using UnityEngine;
namespace CalveDex.Managers // purposefully put this in the managers namespace because this is FalseBloom game logic, not platform engine logic.
{
    /// <summary>
    /// Data asset describing one artifact, created from the ScriptableObjects/Artifact menu.
    /// </summary>
    [CreateAssetMenu(fileName = "ArtifactData", menuName = "ScriptableObjects/Artifact", order = 0)]
    public class ArtifactData : ScriptableObject
    {
        public ArtifactType artifactType;
        public string displayName;
        public int currencyValue;
        public Sprite shopDisplaySprite;
    }
}
