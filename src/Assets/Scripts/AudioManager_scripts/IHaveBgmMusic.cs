/// <summary>
/// An enemy (a boss) that has its own background music, played by name while it is the room's boss.
/// </summary>
public interface IHaveBgmMusic
{
    string BgmMusicName { get; }
}
