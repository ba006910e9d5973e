using DG.Tweening;
using CalveDex.Managers;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.Serialization;

public class BlasDebug : MonoBehaviour
{
}
