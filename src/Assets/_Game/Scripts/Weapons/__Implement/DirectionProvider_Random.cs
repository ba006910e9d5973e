/*
 * Returns a random unit direction by taking an angle between -π and π as its cosine and sine.
 * OnValidate fills the familiar reference, but aiming never reads it.
 */
using System;
using CalveDex.Pawns;
using CalveDex.Weapons;
using CalveDex.Weapons.Interfaces;
using UnityEngine;

[Serializable]
public class DirectionProvider_Random : IDirectionProvider
{
    [SerializeField]
    private Familiar _familiar;
    
    public void Initialize()
    {
    }

    public Vector2 GetDirection()
    {
        float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    public void OnValidate(MonoBehaviour monoBehaviour)
    {
        if (_familiar == null)
            _familiar = monoBehaviour.GetComponentInParent<Familiar>();
    }
}
