/*
 * Sends pairs of bats across the screen from both edges, one pair per entry in leftBatLocations.
 * Each bat's height comes from the matching location transform, and each gets a stopping x past
 * the opposite edge. IsActive is cleared as soon as the bats are spawned; the bats then move and
 * remove themselves, and each calls _onAttackEnd when it does.
 */
using CalveDex.Manager;
using CalveDex.Weapons;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BatFrenzy : SpecialAttack
{
    public GameObject batPrefab;
    [SerializeField] public List<Transform> leftBatLocations;
    [SerializeField] public List<Transform> rightBatLocations;
    public BatFrenzyCollision leftCollision;
    public BatFrenzyCollision rightCollision;
    /// <summary>
    /// Fraction of the computed screen width added to both spawn x positions.
    /// </summary>
    private float _padding = 0.01f;
    private int _count;

    [Header("Events")]
    [SerializeField] private UnityEvent _onAttack;   
    public UnityEvent _onAttackEnd;


    private void Awake() {
        // The pair count comes from leftBatLocations only. rightBatLocations must hold at least as
        // many entries, or SpawnBats runs past its end.
        _count = leftBatLocations.Count;
        // The collision objects get their direction here. BatFrenzyCollision reads it when it is
        // enabled, to choose its travel direction.
        leftCollision.batDirection = BatDirection.Left;
        rightCollision.batDirection = BatDirection.Right;
    }

    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();

        SpawnBats();
        IsActive = false;
    }

    private void SpawnBats()
    {
        Camera mainCamera = Camera.main;
        // World points for the bottom-left and bottom-right screen corners at the near clip plane.
        // Only their x values are used.
        Vector3 leftBound = mainCamera.ScreenToWorldPoint(new Vector3(0, 0, mainCamera.nearClipPlane));
        Vector3 rightBound = mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, mainCamera.nearClipPlane));

        // For example, with corners at x -8 and 8 this is 16, so padding adds 0.16, giving
        // leftBoundX -7.84 and rightBoundX 8.16.
        float screenWidth = Mathf.Abs(leftBound.x) + Mathf.Abs(rightBound.x);

        float leftBoundX = leftBound.x + screenWidth * _padding;
        float rightBoundX = rightBound.x + screenWidth * _padding;

        for (int i = 0; i < _count; i++)
        {
            float leftY = leftBatLocations[i].position.y;
            float rightY = rightBatLocations[i].position.y;

            Vector3 leftBatSpawnPosition = new Vector3(leftBoundX, leftY, 10f);
            Vector3 rightBatSpawnPosition = new Vector3(rightBoundX, rightY, 10f);

            BatFrenzyMovement leftBat = Instantiate(batPrefab, leftBatSpawnPosition, Quaternion.identity).GetComponent<BatFrenzyMovement>();
            leftBat.batFrenzy = this;
            leftBat.batDirection = BatDirection.Left;
            // A left bat moves right and is removed once its x reaches 2 past rightBoundX, which
            // is 10.16 in the example above.
            leftBat.xConstraints = rightBoundX + 2;

            BatFrenzyMovement rightBat = Instantiate(batPrefab, rightBatSpawnPosition, Quaternion.identity).GetComponent<BatFrenzyMovement>();
            rightBat.batFrenzy = this;
            rightBat.batDirection = BatDirection.Right;
            // A right bat moves left and is removed once its x is at or below 2 before leftBoundX,
            // which is -9.84 in the example.
            rightBat.xConstraints = leftBoundX - 2;

        }

        // Invoked once per release, after all pairs are spawned.
        _onAttack?.Invoke();
    }
}
