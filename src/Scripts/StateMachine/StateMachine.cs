namespace CalveDex.StateMachine
{
    /// <summary>
    /// Runs one <see cref="IState"/> at a time and remembers the one it left, so an interruption can go back to it.
    /// </summary>
    public class StateMachine
    {
        public IState CurrentlyRunningState { get; private set; }

        public IState PreviousState { get; private set; }

        public void ChangeState(IState newState)
        {
            CurrentlyRunningState?.Exit();

            PreviousState = CurrentlyRunningState;
            CurrentlyRunningState = newState;

            CurrentlyRunningState.Enter();
        }

        public void ExecuteStateUpdate()
        {
            CurrentlyRunningState?.Execute();
        }

        public void SwitchToPreviousState()
        {
            if (PreviousState == null)
            {
                return;
            }

            ChangeState(PreviousState);
        }
    }
}
