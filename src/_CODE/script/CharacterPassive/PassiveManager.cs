/*
 * An empty component: Start and Update have no bodies, so it does nothing at runtime.
 */
using UnityEngine;
using UnityEngine.Events;

public class PassiveManager : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
