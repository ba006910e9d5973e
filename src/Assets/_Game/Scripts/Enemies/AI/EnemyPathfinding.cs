/*
 * Requests one A* path on Start, from this object's position to the player's, with both cast to
 * int; the cast truncates toward zero, so -0.7 and 0.7 both become 0.
 */
using UnityEngine;

public class EnemyPathfinding : MonoBehaviour
{
    [SerializeField] private Transform _player;

    private AStarPathfinding _aStarPathfinding;
    private Vector2Int _startPos;
    private Vector2Int _endPos;

    private void Start()
    {
        _aStarPathfinding = GetComponent<AStarPathfinding>();

        _startPos = new Vector2Int((int)transform.position.x, (int)transform.position.y);
        _endPos = new Vector2Int((int)_player.position.x, (int)_player.position.y);

        _aStarPathfinding.FindPath(_startPos, _endPos);
    }
}
