/*
 * Deactivates the GameObject it sits on whenever DisableSelf is invoked.
 */
using CalveDex;
using UnityEngine;

public class BlasHelper : MonoBehaviour
{
    public void DisableSelf()
    {
        gameObject.SetActive(false);
    }
}
