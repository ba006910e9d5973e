/// <summary>
/// Changes the damage an enemy is about to take (<see cref="Enemy.TakeDamage"/> applies each of its modifiers).
/// </summary>
public interface EnemyTakeDamageModifier
{
    void Apply(DamageEnemyInfo damageEnemyInfo);
}
