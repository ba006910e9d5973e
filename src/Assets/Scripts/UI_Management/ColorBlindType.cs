/// <summary>
/// Kinds of colour blindness the UI may adjust for, with None meaning no adjustment.
/// </summary>
public enum ColorBlindType
{
    None,
    Protanopia,
    Deuteranopia,
    Tritanopia
}
