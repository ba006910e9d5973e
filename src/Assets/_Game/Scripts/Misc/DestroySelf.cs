/*
 * Offers a public parameterless method that destroys this component's whole game object, not just
 * the component.
 */
using UnityEngine;

public class DestroySelf : MonoBehaviour
{
    public void Destroy()
    {
        Destroy(gameObject);
    }
}
