/*
 * Virtual camera that, once enabled, waits killSecs seconds, sets the Cinemachine brain ease
 * through UtilityManager, then destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using CalveDex.Managers;
using UnityEngine;

public class SpawnedBossCam : MonoBehaviour
{
    public int killSecs;
    public CinemachineVirtualCamera vCam;

    public void SetVCamTarget(Transform t)
    {
        // Retargets what the camera follows.
        vCam.m_Follow = t;
    }

    private void OnEnable()
    {
        StartCoroutine(CorKill());
    }

    private IEnumerator CorKill()
    {
        yield return new WaitForSeconds(killSecs);
        UtilityManager.Services.SetCinemachineBrainEase(2);
        Destroy(gameObject);
    }
}
