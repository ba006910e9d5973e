/// <summary>
/// Three outcomes after a boss falls: victim saved, victim killed, or endless.
/// </summary>
public enum BossDefeatedType
{
    SaveVictim,
    KillVictim,
    Endless
}
