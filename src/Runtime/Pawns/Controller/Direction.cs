/// <summary>
/// Four direction values; RIGHT comes first, so it is the zero default.
/// </summary>
public enum Direction
{
    RIGHT,
    LEFT,
    UP,
    DOWN
}
