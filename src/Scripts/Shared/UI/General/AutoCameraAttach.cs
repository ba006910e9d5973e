/*
 * Points this object's Canvas, if it has one, at the main camera on Start.
 */
using UnityEngine;

public class AutoCameraAttach : MonoBehaviour
{
    void Start()
    {
        var can = GetComponent<Canvas>();
        if ((bool)can)
            can.worldCamera = Camera.main;
    }
}
