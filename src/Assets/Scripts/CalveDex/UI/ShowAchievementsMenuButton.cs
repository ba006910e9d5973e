/*
 * Gives a button's click event an OnButtonClicked target, which runs no code.
 */
using UnityEngine;

public class ShowAchievementsMenuButton : MonoBehaviour
{
    public void OnButtonClicked()
    {
    }
}
