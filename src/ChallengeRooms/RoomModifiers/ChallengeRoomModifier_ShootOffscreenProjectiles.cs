/*
 * Runs a timed hazard loop while a challenge room modifier is applied. ApplyModifier starts a
 * coroutine on LevelManager and adds a HUD panel. After a start delay, the coroutine spawns a
 * shooter at LevelManager's position and hands it the panel, repeating at a fixed interval.
 * UnapplyModifier stops the coroutine and removes the panel.
 */
using UnityEngine;
using CalveDex.Managers;
using System.Collections;

[CreateAssetMenu(fileName = "New Challenge Room Shoot Offscreen Projectiles Modifier", menuName = "Challenge Room/Modifier/Shoot Offscreen Projectiles")]
public class ChallengeRoomModifier_ShootOffscreenProjectiles : ChallengeRoomModifier
{
    [SerializeField]
    HazardRoom_OffscreenProjectileShooter _offscreenProjectilePrefab;

    [SerializeField]
    RectTransform _panelPrefab;

    [SerializeField]
    float _startWaitTime;

    [SerializeField]
    float _shootWaitTime;

    Coroutine _shootingRoutine;
    RectTransform _panel;

    public override void ApplyModifier()
    {
        // The coroutine runs on LevelManager because this ScriptableObject cannot host one; the
        // handle is kept so UnapplyModifier can stop it.
        _shootingRoutine = LevelManager.Services.StartCoroutine(Co_ShootOffscreenProjectiles());
        _panel = GameplayUIManager.Services.AddNewBackAdditionalHudElementsPanel(_panelPrefab);
    }

    public override void UnapplyModifier()
    {
        LevelManager.Services.StopCoroutine(_shootingRoutine);
        _shootingRoutine = null;
        GameplayUIManager.Services.RemoveBackAdditionalHudElementsPanel(_panel);
    }

    IEnumerator Co_ShootOffscreenProjectiles()
	{
        // Control returns to ApplyModifier at this first yield, so _panel is assigned before any
        // shooter is initialized.
        yield return new WaitForSeconds(_startWaitTime);

        // The loop ends only when UnapplyModifier stops the coroutine.
        while (true)
        {
            HazardRoom_OffscreenProjectileShooter hazard = Instantiate(_offscreenProjectilePrefab, LevelManager.Services.transform.position, Quaternion.identity);
            hazard.Initialize(_panel);
            yield return new WaitForSeconds(_shootWaitTime);
        }
    }
}
