namespace CalveDex.Pawns
{
    /// <summary>
    /// A familiar action that the <see cref="FamiliarActionsController"/> performs on FixedUpdate, once every interval.
    /// </summary>
    public interface IFamiliarActionOnFixedUpdate
    {
        /// <summary>In seconds, the time between two performances of the action.</summary>
        float ActionFixedIntervalDuration { get; }

        /// <summary>
        /// Takes no arguments, so anything the action needs must come from the implementing object
        /// itself.
        /// </summary>
        void OnFixedUpdateAct();
    }
}
