// Stand-in for Tymski's SceneReference: a scene chosen in the inspector, kept as the scene's path ("Assets/Scenes/Level1.unity").
using System;
using UnityEngine;

namespace Tymski
{
    [Serializable]
    public class SceneReference
    {
        [SerializeField] string scenePath = string.Empty;

        public string ScenePath { get => scenePath; set => scenePath = value; }

        public static implicit operator string(SceneReference sceneReference) => sceneReference.ScenePath;

        public override string ToString() => scenePath;
    }
}
