/// <summary>
/// Two directions for a bat: left and right.
/// </summary>
public enum BatDirection
{
    Left,
    Right
}
