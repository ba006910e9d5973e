/*
 * Button component whose click handler has an empty body, so clicking it does nothing.
 */
using CalveDex.Managers;
using MoreLinq;
using UnityEngine;

public class ContinueGameButton : MonoBehaviour
{
    public void OnButtonClicked()
    {

    }
}
