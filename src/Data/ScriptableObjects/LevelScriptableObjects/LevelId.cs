/// <summary>
/// Identifiers for eight numbered levels, endless mode and a debug level.
/// </summary>
public enum LevelId
{
    LEVEL1,
    LEVEL2,
    LEVEL3,
    LEVEL4,
    LEVEL5,
    LEVEL6,
    LEVEL7,
    LEVEL8,
    ENDLESS,
    DEBUG
}
