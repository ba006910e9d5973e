/*
 * Keeps this object on the character's position every frame, after Start caches the character
 * transform.
 */
using UnityEngine;

public class MachineGunAppearVFX : MonoBehaviour
{
    Transform _tobeFollow;

    void Start()
    {
        _tobeFollow = CharacterController.Services.transform;
    }

    void Update()
    {
        gameObject.transform.position = _tobeFollow.position;
    }
}
