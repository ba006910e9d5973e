namespace CalveDex.Pawns
{
    using UnityEngine;

    /// <summary>
    /// Gives the transform an action spawns from (serialized by reference, picked in the inspector).
    /// </summary>
    public interface ITransformProvider
    {
        void Initialize();
        Transform GetTransform();
        void OnValidate(MonoBehaviour monoBehaviour);
    }
}
