using UnityEngine;

namespace CalveDex.Weapons
{
    /// <summary>
    /// Gives the direction an attack goes in (serialized by reference, picked in the inspector).
    /// </summary>
    public interface IDirectionProvider
    {
        void Initialize();
        Vector2 GetDirection();
        void OnValidate(MonoBehaviour monoBehaviour);
    }
}
