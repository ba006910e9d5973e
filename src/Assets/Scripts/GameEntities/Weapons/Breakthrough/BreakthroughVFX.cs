/*
 * Places the Breakthrough afterimage particle effect at the character once on start. It mirrors
 * the particles horizontally whenever the character's sprite is flipped and destroys itself after
 * a fixed ten seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveDex.Managers;
using CalveDex.Pawns;

public class BreakthroughVFX : MonoBehaviour
{
    Transform _tobeFollow;

    [SerializeField]
    [Header("Asset Dependencies")]
    ParticleSystem _afterImageVFX;
    ParticleSystemRenderer _afterImageVFXR;
    SpriteRenderer _renfieldSR;

    void Start()
    {
        _afterImageVFXR = _afterImageVFX.GetComponent<ParticleSystemRenderer>();

        try
        {
            _renfieldSR = CharacterController.Services.CharSpriteRenderer;
        }
        catch
        {
            Debug.Log("BREAKTHROUGH! Special Attack: Failed to fetch SpriteRenderer!");
        }

        _tobeFollow = CharacterController.Services.transform;
        gameObject.transform.position = _tobeFollow.position;

        StartCoroutine(Co_Vfx());
    }

    void Update()
    {
        // A flip of 1 on x mirrors each particle horizontally, matching the sprite's facing every
        // frame.
        if (_renfieldSR.flipX)
        {
            _afterImageVFXR.flip = new Vector3(1f, 0, 0);
        }
        else
        {
            _afterImageVFXR.flip = new Vector3(0, 0, 0);
        }
    }

    IEnumerator Co_Vfx()
    {
        // This lifetime is fixed and does not use the special attack's duration.
        yield return new WaitForSeconds(10f);
        Destroy(gameObject);
    }
}
