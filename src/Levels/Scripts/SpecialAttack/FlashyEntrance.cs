/*
 * Hides the player sprite, waits out two timed phases with particle effects, then damages every
 * enemy currently inside the trigger circle and shows a range effect for a while. OnTriggerEnter2D
 * and OnTriggerExit2D keep the set of enemies in range up to date, and Co_Blink reads that set
 * once the sprite is shown again.
 */
using UnityEngine;
using CalveDex.Manager;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
/// This code is used for the special attack FlashyEntrance
/// this script allows enemies inside the attack circle to lose Hp at the time of Blinking
/// </summary>

public class FlashyEntrance : SpecialAttack
{
    public float _radius;

    public float _damage;

    public float _renfieldDisappears;
    public float _renfieldAppears;

    public GameObject flashyEntranceVFX;
    public float vfxDuration;

    [SerializeField] private ParticleSystem disappearVfx;

    [SerializeField] private ParticleSystem appearVfx;

    /// <summary>
    /// Enemies inside this object's trigger. It is a HashSet, so a repeated enter for the same
    /// enemy still adds it only once and it is damaged once per blink.
    /// </summary>
    private readonly HashSet<Enemy> _enemies = new HashSet<Enemy>();

    private void Awake()
    {
        
    }

    private void Start()
    {
        // Scales the object, and so its trigger collider, by _radius. For example, a _radius of 3
        // gives a localScale of (3, 3, 3).
        transform.localScale = Vector3.one * _radius;
    }

    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();

        StartCoroutine(Co_Blink());
    }

    public IEnumerator Co_Blink()
    { 
        //transparent at first
        Color spriteColor = CharacterController.Services.CharSpriteRenderer.color;
        spriteColor.a = 0;
        CharacterController.Services.CharSpriteRenderer.color = spriteColor;

        Transform _player = CharacterController.Services.transform;

        GameObject _vfx = flashyEntranceVFX;

        // The disappear effect is placed at the player's position at the start, so it stays where
        // the blink began.
        ParticleSystem disappear = Instantiate(disappearVfx, _player.position, Quaternion.identity);

        yield return new WaitForSeconds(_renfieldDisappears);

        // The two waits run one after the other, so the sprite stays hidden for
        // _renfieldDisappears + _renfieldAppears seconds.
        yield return new WaitForSeconds(_renfieldAppears);

        ParticleSystem appear = Instantiate(appearVfx, _player.position, Quaternion.identity);

        spriteColor.a = 255;
        CharacterController.Services.CharSpriteRenderer.color = spriteColor;

        DamageEnemy();

        //Attack Range Effect 
        GameObject targetEffect = Instantiate(_vfx, _player);
        targetEffect.transform.localScale = Vector3.one * _radius;
        targetEffect.transform.localPosition = Vector3.zero;

        yield return new WaitForSeconds(vfxDuration);

        // All three effect objects live for vfxDuration seconds after the damage and are then
        // removed together.
        disappear.Stop();
        appear.Stop();

        Destroy(disappear.gameObject);
        Destroy(appear.gameObject);

        Destroy(targetEffect);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.TryGetComponent<Enemy>(out var enemy))
        {
            _enemies.Add(enemy);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.TryGetComponent<Enemy>(out var enemy))
        {
            _enemies.Remove(enemy);
        }
    }

    private void DamageEnemy()
    {

        // Loops over a copy of the set, so removals from _enemies during the loop, for instance by
        // OnTriggerExit2D, do not break the enumeration.
        foreach (var enemy in _enemies.ToList())
        {
            if (_enemies != null)
            {
                enemy.TakeDamage(_damage);
            }
        }

    }
}
