namespace CalveDex.Managers
{
    /// <summary>
    /// A display of popups whose turn is given by the <see cref="PopupDisplayOrchestrator"/>.
    /// </summary>
    public interface IPopupDisplay
    {
        /// <summary>
        /// Called when this display's turn starts.
        /// </summary>
        void StartPopupDisplay();

        /// <summary>
        /// Called when popups are enqueued again while this display already has its turn.
        /// </summary>
        void RefreshPopupDisplay();
    }
}
