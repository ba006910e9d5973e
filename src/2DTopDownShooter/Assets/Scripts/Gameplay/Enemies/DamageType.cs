/// <summary>
/// Three kinds of damage: by contact, by projectile, or lasting.
/// </summary>
public enum DamageType
{
    Contact,
    Projectile,
    Lasting
}
