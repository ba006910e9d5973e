using CalveDex.StateMachine;

/// <summary>
/// A boss state: bosses forward their animation events' "animation finished" to the running state.
/// </summary>
public interface IBossState : IState
{
    void OnAnimationFinished();
}
