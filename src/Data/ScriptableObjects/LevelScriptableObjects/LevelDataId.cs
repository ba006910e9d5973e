/// <summary>
/// Identifiers for level data; only one deprecated entry is defined.
/// </summary>
public enum LevelDataId
{
    Deprecated_1RoomMainMenu
}
