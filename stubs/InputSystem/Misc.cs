// Stand-in for the Input System namespaces the game only imports: UnityEngine.InputSystem.Interactions (the interaction types,
// which the stand-in does not evaluate: a press performs at once) and UnityEngine.InputSystem.LowLevel (InputEventTrace).
using System;

namespace UnityEngine.InputSystem.Interactions
{
    public class PressInteraction : IInputInteraction
    {
        public float pressPoint;
        public void Reset() { }
    }

    public class HoldInteraction : IInputInteraction
    {
        public float duration;
        public float pressPoint;
        public void Reset() { }
    }

    public class TapInteraction : IInputInteraction
    {
        public float duration;
        public float pressPoint;
        public void Reset() { }
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    /// <summary>Records nothing: the stand-in has no input event stream.</summary>
    public sealed class InputEventTrace : IDisposable
    {
        public void Dispose() { }
    }
}
