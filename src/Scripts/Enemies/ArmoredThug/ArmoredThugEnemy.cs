/*
 * Armored thug that adds or removes a fixed armor bonus on request.
 */
using UnityEngine;

public class ArmoredThugEnemy : BatonThugEnemy
{
    [SerializeField] private float _armorModifier;
    
    public void AddArmorModifier()
    {
        Armor += _armorModifier;
    }

    public void ReduceArmorModifier()
    {
        Armor -= _armorModifier;
    }
}
