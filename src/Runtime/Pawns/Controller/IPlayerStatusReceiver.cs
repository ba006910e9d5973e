/// <summary>
/// Anything on the player's side that enemy attacks can afflict with a status.
/// </summary>
public interface IPlayerStatusReceiver
{
    void ApplyStatus(StatusType type);
}
