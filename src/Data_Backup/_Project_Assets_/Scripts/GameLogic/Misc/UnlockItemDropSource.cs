/// <summary>
/// Where an unlock item drop comes from: a level or an elite enemy.
/// </summary>
public enum UnlockItemDropSource
{
    Level,
    EliteEnemy
}
