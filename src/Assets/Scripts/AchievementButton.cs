/*
 * Exposes a press flag that the results screen polls and resets for each achievement prompt.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AchievementButton : MonoBehaviour
{
    public bool buttonPressed;
    public void OnPressed()
    {
        buttonPressed = true;
    }

    public void OnPressedRelease()
    {
        buttonPressed = false;
    }
}
