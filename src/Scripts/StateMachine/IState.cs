namespace CalveDex.StateMachine
{
    /// <summary>
    /// A state run by a <see cref="StateMachine"/>: entered once when switched to, executed every update while running,
    /// exited once when switched away from.
    /// </summary>
    public interface IState
    {
        void Enter();

        void Execute();

        void Exit();
    }
}
