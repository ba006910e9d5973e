/*
 * Empty MonoBehaviour: its Start and Update methods do nothing.
 */
using CalveDex.Managers;
using UnityEngine;

public class Renfield : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
