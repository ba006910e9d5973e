namespace CalveDex.Pawns
{
    /// <summary>
    /// A familiar action that the <see cref="FamiliarActionsController"/> performs on Update, once every interval.
    /// </summary>
    public interface IFamiliarActionOnUpdate
    {
        /// <summary>In seconds, the time between two performances of the action.</summary>
        float ActionIntervalDuration { get; }

        /// <summary>
        /// Takes no arguments or delta time; any state the action needs lives on the implementer.
        /// </summary>
        void OnUpdateAct();
    }
}
