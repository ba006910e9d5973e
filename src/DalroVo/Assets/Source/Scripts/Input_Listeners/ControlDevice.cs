/// <summary>
/// The kinds of input device a player can be using.
/// </summary>
public enum ControlDevice
{
    Keyboard,
    Mouse,
    Controller
}
