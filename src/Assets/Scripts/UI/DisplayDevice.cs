/// <summary>
/// Which input device a display is for; BOTH means keyboard and mouse as well as controller.
/// </summary>
public enum DisplayDevice
{
    BOTH,
    KEYBOARD_AND_MOUSE,
    CONTROLLER
}
