/// <summary>
/// Declares no values; a variable of it can still hold zero.
/// </summary>
public enum LevelUpType
{
}
