/*
 * Exposes a SampleManager fetched from the game's service registry and cached, whose one method
 * logs a message showing that the binding resolved.
 */
using UnityEngine;

namespace CalveDex.Manager
{
    public class SampleManager : MonoBehaviour
    {
        private static SampleManager _sampleManager;
        public static SampleManager Services
        {
            get
            {
                // Unity's null check fetches again when the cached instance is missing or
                // destroyed.
                if (_sampleManager == null)
                {
                    _sampleManager = CalveDex.Services.Game.Services.Get<SampleManager>();
                }

                return _sampleManager;
            }
        }

        public void SampleMethod()
        {
            Debug.Log("Sample Manager : Game Bindings is Working!");
        }
    
    }
}
