/*
 * Fades a set of sprite renderers and tilemaps toward _alphaValue while the player stands in this
 * trigger, and back to full opacity when the player leaves. Enter and exit only set the sign of
 * _percentIncrement. A single coroutine moves the shared _percent between 0 and 1, so a reversal
 * mid-fade continues from the current point rather than restarting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class ReduceAlphaOnPlayerEnterTrigger : MonoBehaviour
{
    [SerializeField]
    [Min(0f)]
    private float _transitionTimer = 0.25f;
    [SerializeField]
    [Range(0f, 1f)]
    private float _alphaValue = 0.4f;
    [SerializeField]
    private List<Tilemap> _tilemaps;
    [SerializeField]
    private List<SpriteRenderer> _spriteRenderers;

    private Coroutine _alphaRoutine;
    private float _start;
    private float _end;
    private float _percent;
    private float _percentIncrement;

    private void Awake()
    {
        // Moves the object onto the EnvironmentTrigger layer at startup, whatever layer it was set
        // to before.
        gameObject.layer = LayerMask.NameToLayer("EnvironmentTrigger");
    }

    private void OnEnable()
    {
        // The fade always runs between full alpha and _alphaValue, starting from fully opaque each
        // time the component is enabled.
        _start = 1;
        _end = _alphaValue;
        _percent = 0f;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Player"))
        {
            if (_spriteRenderers.Count <= 0 && _tilemaps.Count <= 0) return;

            // Rate per second: the default 0.25 s transition gives 4, so _percent goes from 0 to 1
            // in a quarter second.
            _percentIncrement = 1 / _transitionTimer;
            // If a fade is already running, it simply continues in the new direction instead of
            // starting a second one.
            if (_alphaRoutine == null) _alphaRoutine = StartCoroutine(Co_TransitionAlphaValue());
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.CompareTag("Player"))
        {
            if (_spriteRenderers.Count <= 0 && _tilemaps.Count <= 0) return;

            _percentIncrement = -1 / _transitionTimer;
            if (_alphaRoutine == null) _alphaRoutine = StartCoroutine(Co_TransitionAlphaValue());
        }
    }

    private IEnumerator Co_TransitionAlphaValue()
    {
        // Colors are copied once so only alpha changes; RGB stays as it was when the fade started.
        Color[] spriteRendererColors = new Color[_spriteRenderers.Count];
        Color[] tilemapColors = new Color[_tilemaps.Count];

        for (int i = 0; i < _spriteRenderers.Count; i++)
        {
            spriteRendererColors[i] = _spriteRenderers[i].color;
        }
        for (int i = 0; i < _tilemaps.Count; i++)
        {
            tilemapColors[i] = _tilemaps[i].color;
        }

        // Loops while _percent still has room to move in the current direction.
        while ((_percent < 1f && _percentIncrement > 0f) || (_percent > 0f && _percentIncrement < 0f))
        {
            _percent += _percentIncrement * Time.deltaTime;

            // Lerp clamps its factor, so an overshoot past 0 or 1 still gives exactly _start or
            // _end.
            float curAlpha = Mathf.Lerp(_start, _end, _percent);
            for (int i = 0; i < _spriteRenderers.Count; i++)
            {
                spriteRendererColors[i].a = curAlpha;
                _spriteRenderers[i].color = spriteRendererColors[i];
            }
            for (int i = 0; i < _tilemaps.Count; i++)
            {
                tilemapColors[i].a = curAlpha;
                _tilemaps[i].color = tilemapColors[i];
            }

            yield return null;
        }

        // Snaps _percent back into the 0 to 1 range and sets the final alpha before freeing the
        // routine slot.
        for (int i = 0; i < _spriteRenderers.Count; i++)
        {
            if (_percent >= 1f)
            {
                _percent = 1f;
                spriteRendererColors[i].a = _end;
            }
            else if (_percent <= 0f)
            {
                _percent = 0f;
                spriteRendererColors[i].a = _start;
            }
            _spriteRenderers[i].color = spriteRendererColors[i];
        }
        _alphaRoutine = null;
    }
}
