/*
 * Gives a button's click event an OnButtonClicked target, which runs no code.
 */
using UnityEngine;

public class ShowShopMenuButton : MonoBehaviour
{
    public void OnButtonClicked()
    {
    }
}
