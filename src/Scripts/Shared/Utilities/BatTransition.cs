/*
 * Plays a wipe on this Image's material. On enable, the bat particles play and the shader's
 * "_CutOff" is tweened from -2 to 2 over duration with DOTween; Start runs the fade again.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BatTransition : MonoBehaviour
{
    [SerializeField] private ParticleSystem batVFX;
    public float duration = 1f;
    Material mat;

    private void Start()
    {
        Fade();
    }

    private void Fade()
    {
        mat = GetComponent<Image>().material;
        mat.SetFloat("_CutOff_Height", -1f);
        StartCoroutine(Transition());
    }

    private IEnumerator Transition()
    {
        // Starting the sweep at -2 sets the shader value before the tween. The coroutine only
        // launches the tween and then ends.
        float percentage = -1.5f - 0.5f; //to refresh the shader
        mat.SetFloat("_CutOff", -1.5f - 0.5f);
        DOTween.To(() => percentage, x => percentage = x, 1.5f + 0.5f, duration).OnUpdate(() =>
        {
            mat.SetFloat("_CutOff", percentage);
        });
        yield return new WaitForSeconds(0f);
    }

    private void OnEnable()
    {
        if (batVFX != null)
        {
            batVFX.Play();
        }

        Fade();
    }
}
