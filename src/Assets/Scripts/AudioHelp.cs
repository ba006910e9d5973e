using DG.Tweening;
using CalveDex.Managers;
using UnityEditor;
using UnityEngine;
using UnityEngine.Serialization;

public class BlasDebug : MonoBehaviour
{
}
