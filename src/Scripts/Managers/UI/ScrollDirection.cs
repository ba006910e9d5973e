/// <summary>
/// The two axes along which a list can scroll: vertical or horizontal.
/// </summary>
public enum ScrollDirection
{
    Vertical,
    Horizontal
}
