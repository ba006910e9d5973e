/// <summary>
/// Options for when, if at all, an object's delayed destruction is triggered.
/// </summary>
public enum DelayedDestroyType
{
    None,
    OnStart,
    OnAttachedWeaponDurationPrimary,
    OnAttachedWeaponDurationSecondary,
    OnAttachedWeaponDurationTertiary
}
