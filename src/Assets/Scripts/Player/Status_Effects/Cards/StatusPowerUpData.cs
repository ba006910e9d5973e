/*
 * Status data that carries a PowerUps reference, whose Effect and Duration the power-up statuses
 * use in place of their defaults.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "Status Power Up Data", menuName = "Status/Status Power Up Data")]
public class StatusPowerUpData : StatusData
{
    [SerializeField] private PowerUps _powerUpData;

    public PowerUps PowerUpData => _powerUpData;
}
