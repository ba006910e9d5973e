using DG.Tweening;
using CalveDex.Managers;
using CalveDex.MegaWeapons;
using UnityEditor;
using UnityEngine;
using UnityEngine.Serialization;

public class BlasDebug : MonoBehaviour
{
}
