/*
 * Moves one spawned bat swarm sideways every frame and destroys it once it passes the x limit set
 * by BatFrenzy. Start picks the direction and mirrors the particle renderers so they face the way
 * the bat moves. Update translates the bat and then checks the limit.
 */
using CalveDex.Manager;
using UnityEngine;
using UnityEngine.Events;

public class BatFrenzyMovement : MonoBehaviour
{
    [Header("VFX Dependencies")]
    [SerializeField] private ParticleSystemRenderer[] _batSwarmsVFX;

    private Vector2 _direction;
    [SerializeField] public BatDirection batDirection;
    [SerializeField] public float _speed = 5f;
    [SerializeField] public float xConstraints;
    public BatFrenzy batFrenzy;

    private void Start()
    {
        // Left means the swarm entered from the left edge, so it moves toward +x.
        switch (batDirection)
        {
            case BatDirection.Left:
                _direction = Vector2.right;
                break;
            case BatDirection.Right:
                _direction = Vector2.left;
                break; 
        }

        // An exception while flipping is logged and does not stop Start. The direction is set
        // before this point either way.
        try
        {
            FlipBats();
        }
        catch
        {
            Debug.Log("Something went wrong in flipping bat particles during BatFrenzySwarm special attack ");
        }
        
    }


    private void Update()
    {
        // Moves speed units per second. For example, speed 5 at 60 frames per second moves about
        // 0.083 units per frame. Translate works in local space, and BatFrenzy spawns bats with no
        // rotation.
        transform.Translate(_direction * _speed * Time.deltaTime);
        DestroyBatFrenzy();
    }

    private void FlipBats()
    {
        foreach (ParticleSystemRenderer vfx in _batSwarmsVFX)
        {
            switch (batDirection)
            {
                case BatDirection.Left:
                    // Left swarms are mirrored on x, Right swarms are not.
                    vfx.flip = new Vector2(1, 0);
                    break;

                case BatDirection.Right:
                    vfx.flip = new Vector2(0, 0);
                    break;
            }
        }
    }

    public void DestroyBatFrenzy()
    {
        switch (batDirection)
        {
            case BatDirection.Left:
                if (transform.position.x >= xConstraints)
                {
                    // Each bat invokes _onAttackEnd once when it is removed, so one release raises
                    // it twice per pair.
                    batFrenzy._onAttackEnd?.Invoke();
                    Destroy(gameObject);
                }
                break;

            case BatDirection.Right:
                if (transform.position.x <= xConstraints)
                {
                    batFrenzy._onAttackEnd?.Invoke();
                    Destroy(gameObject);
                }
                break;
        }
    }
}
