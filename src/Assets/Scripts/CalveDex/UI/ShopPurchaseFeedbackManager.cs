/*
 * Plays one shop purchase animation at a time. PlayEffect and PlayPurchaseEffect replace the
 * single pending request, and a coroutine started in OnEnable polls for that request every 0.1
 * seconds. When one is pending, the coroutine hides every effect object, shows the one indexed by
 * the effect's enum value, plays a sound, waits 1 or 3 seconds and hides it again. The shared
 * stopEffect flag lets a new request cut the running effect short, so a newer purchase takes over
 * from the one on screen. Disabling the component ends the loop, and enabling it again clears
 * pending requests and restarts the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveDex.Managers;
using UnityEngine.UI;


public class ShopPurchaseFeedbackManager : MonoBehaviour
{
    #region PUBLIC ENUMS

    /// <summary>
    /// Each value doubles as an index into purchaseEffects, so NONE is 0, ATKSPD is 1, ARMOR is 2
    /// and so on. Inserting or reordering members shifts every later index, and the serialized list
    /// must be changed to match.
    /// </summary>
    public enum PURCHASE_EFFECT
    {
        NONE,
        ATKSPD,
        ARMOR,
        CRIT,
        FAVOR,
        MAXHEALTH,
        MOVESPEED,
        POWER,
        RADIUS,
        RANGE,
        REBECCA,
        FRENCHQUARTERS,
        PARADEWAREHOUSE,
        WEAPONTALENT,
        RENFIELDM,
        APARTMENTCOMPLEX,
        TEDDYLOBO,
        LIVESPRING,
        LOBOSTRONGHOLD,
        ABANDONEDHOSPITAL,
        DRACULA, 
        MURDERROOM,
        CHEERLEADER,
        MARK,
        SUNKISSEDDRACULA,
        SISTERCHARLOTTE,
        DRACULACASTLE,
        THEMAESTRO,
        BATHEAD,
        MINAHARKER,
        RICHARDTHEWEREWOLF,
        RAREBUGS,
        WHITECHAPEL,
        REDDEATH,
        GOREGOLEM,
        REMYBROUSSARD,
        CRITDMG,
        COUNTRENFIELD,
        SPECIALAGENTREBECCA,
        VICTORIOUSROBERT,
        BIKERTEDDY,
        SCARREDDRACULA,
        SUNPROFFEDDRACULA,
        COUCHPOTATOMARK,
        RAINBOWMENACE,
        SUPERNATURALHUNTERCHARLOTTE,
        CHARLOTTETHEWHITE,
        PLANTIAMIA,
        HAWAIIANBAT,
        STREETWOLFRICHARD,
        MARKETINGMAESTRO,
        PIZZAGUYREMY,
        RACERREMY,
        DASHINGGOLEM,
        MONOCHROMEDEATH,
        GINGERCAT,
        BONEHOUND,
        COUNTDRACOWL,
        ANGELICCHAMELEON,
        MADSCIENTISTTOAD,
    }

    #endregion


    /// <summary>
    /// Effect objects in enum order: element i is the object for the PURCHASE_EFFECT whose numeric
    /// value is i. The list needs an entry for the highest value played, or indexing it throws.
    /// </summary>
    [SerializeField] List<GameObject> purchaseEffects;
    /// <summary>
    /// Image whose sprite is replaced with the purchased item's shop icon before a WEAPONTALENT
    /// effect plays.
    /// </summary>
    [SerializeField] Image unlockableIcon;


    #region PRIVATE VARIABLES

    /// <summary>
    /// Set by each new request. It cuts the running wait short and makes the loop drop the rest of
    /// the current batch; the loop resets it when it takes a request.
    /// </summary>
    bool stopEffect = false;
    /// <summary>
    /// Pending requests. Each request clears the list before adding, so it holds at most the latest
    /// effect.
    /// </summary>
    readonly List<PURCHASE_EFFECT> _effectQueue = new List<PURCHASE_EFFECT>();
    /// <summary>
    /// Copy of the request the loop is playing, so new requests can land in _effectQueue in the
    /// meantime.
    /// </summary>
    List<PURCHASE_EFFECT> _queuedEffects = new List<PURCHASE_EFFECT>();
    bool isEnabled = true;

    #endregion



    /// <summary>
    /// StopAllCoroutines before StartCoroutine keeps a single processing loop on this component.
    /// The Clear calls discard anything requested while the object was inactive.
    /// </summary>
    void OnEnable()
    {
        StopAllCoroutines();

        foreach (var effect in purchaseEffects)
        {
            if (effect != null)
            {
                effect.SetActive(false);
            }
        }
        isEnabled = true;
        _effectQueue.Clear();
        _queuedEffects.Clear();
        StartCoroutine(CorPurchaseEffectProcess());
    }

    /// <summary>
    /// Makes the while condition false, so the loop exits at its next check.
    /// </summary>
    void OnDisable()
    {
        isEnabled = false;
    }

    /// <summary>
    /// Takes the effect from the shop item. For WEAPONTALENT the icon is set here, before the loop
    /// can show the effect object.
    /// </summary>
    public void PlayEffect(IShopItem shopItem)
    {
        stopEffect = true;
        if (shopItem.PurchaseEffect == PURCHASE_EFFECT.WEAPONTALENT)
        {
            SetWeaponTalentSprite(shopItem);
        }
        _effectQueue.Clear();
        _effectQueue.Add(shopItem.PurchaseEffect);
    }

    /// <summary>
    /// Replaces the pending request in the same way as PlayEffect, for callers that have only an
    /// effect value; the weapon icon is left unchanged.
    /// </summary>
    public void PlayPurchaseEffect(PURCHASE_EFFECT pURCHASE_EFFECT)
    {
        stopEffect = true;
        _effectQueue.Clear();
        _effectQueue.Add(pURCHASE_EFFECT);
    }

    void SetWeaponTalentSprite(IShopItem shopItem)
    {
        unlockableIcon.sprite = shopItem.ShopIcon;
    }

    /// <summary>
    /// Worked case: a 3-second unlock effect has been on screen for 1 second when
    /// PlayPurchaseEffect(ARMOR) arrives. stopEffect ends CorPurchaseEffectDelay within a frame,
    /// the unlock object is hidden and the batch is dropped. The next pass then plays ARMOR for 1
    /// second with the upgrade sound.
    /// </summary>
    IEnumerator CorPurchaseEffectProcess()
    {

        while (isEnabled)
        {
            if (_effectQueue.Count == 0)
            {
                // Nothing is pending: the loop waits 0.1 s and falls through with an empty batch,
                // which only re-hides the effect objects.
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                _queuedEffects = new List<PURCHASE_EFFECT>(_effectQueue);
                _effectQueue.Clear();
                // The request that filled the queue also set stopEffect. Without this reset, the
                // new effect would end on its first frame.
                stopEffect = false;
            }

            // Hides every effect object so that only the one about to play is visible.
            foreach (var feedbackManager in purchaseEffects)
            {
                if (feedbackManager != null)
                {
                    feedbackManager.SetActive(false);
                }
            }

            foreach (var pe in _queuedEffects)
            {
                // NONE has no object to show and is skipped without a sound.
                if (pe == PURCHASE_EFFECT.NONE)
                {
                    continue;
                }

                const float oneSecondFxLength = 1f;
                // Durations are only ever 1 or 3, so this tolerance compare picks the upgrade
                // sound for 1-second effects and the unlock sound for 3-second ones.
                if (Mathf.Abs(GetEffectDuration(pe) - oneSecondFxLength) < 0.01f)
                {
                    AudioManager.Services.PlaySfx("ShopUpgrade", AudioManager.Services.UISoundEffectsList, null, 0f);
                }
                else
                {
                    AudioManager.Services.PlaySfx("ShopUnlock", AudioManager.Services.UISoundEffectsList, null, 0f);
                }

                purchaseEffects[(int)pe].SetActive(true);
                // Waiting on the nested coroutine lets the effect end early when a new request
                // sets stopEffect.
                yield return StartCoroutine(CorPurchaseEffectDelay(GetEffectDuration(pe)));
                purchaseEffects[(int)pe].SetActive(false);

                // A request arrived during this effect, so the rest of the batch is dropped and
                // the flag is reset. The new request stays in _effectQueue for the next pass.
                if (stopEffect)
                {
                    _queuedEffects.Clear();
                    stopEffect = false;
                    break;
                }
            }
            _queuedEffects.Clear();
        }
    }

    /// <summary>
    /// Adds Time.deltaTime each frame instead of using one fixed wait, so stopEffect is checked
    /// every frame. While Time.timeScale is 0 the timer does not advance, and only stopEffect ends
    /// the wait.
    /// </summary>
    IEnumerator CorPurchaseEffectDelay(float duration)
    {
        float timer = 0;
        while (timer < duration && !stopEffect)
        {
            timer += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Returns 3 seconds for every value from REBECCA onward except CRITDMG. Everything else gets 1
    /// second: NONE, the values ATKSPD through RANGE, and CRITDMG. A new enum member gets 1 second
    /// unless it is added to this list.
    /// </summary>
    float GetEffectDuration(PURCHASE_EFFECT effect)
    {
        bool isLongEffect =
           (effect == PURCHASE_EFFECT.REBECCA
            || effect == PURCHASE_EFFECT.FRENCHQUARTERS
            || effect == PURCHASE_EFFECT.PARADEWAREHOUSE
            || effect == PURCHASE_EFFECT.WEAPONTALENT
            || effect == PURCHASE_EFFECT.RENFIELDM
            || effect == PURCHASE_EFFECT.APARTMENTCOMPLEX
            || effect == PURCHASE_EFFECT.TEDDYLOBO
            || effect == PURCHASE_EFFECT.LOBOSTRONGHOLD
            || effect == PURCHASE_EFFECT.LIVESPRING
            || effect == PURCHASE_EFFECT.ABANDONEDHOSPITAL
            || effect == PURCHASE_EFFECT.DRACULA
            || effect == PURCHASE_EFFECT.MURDERROOM
            || effect == PURCHASE_EFFECT.MARK
            || effect == PURCHASE_EFFECT.SUNKISSEDDRACULA
            || effect == PURCHASE_EFFECT.CHEERLEADER
            || effect == PURCHASE_EFFECT.SISTERCHARLOTTE
            || effect == PURCHASE_EFFECT.DRACULACASTLE
            || effect == PURCHASE_EFFECT.THEMAESTRO
            || effect == PURCHASE_EFFECT.BATHEAD
            || effect == PURCHASE_EFFECT.RICHARDTHEWEREWOLF
            || effect == PURCHASE_EFFECT.MINAHARKER
            || effect == PURCHASE_EFFECT.RAREBUGS
            || effect == PURCHASE_EFFECT.WHITECHAPEL
            || effect == PURCHASE_EFFECT.REDDEATH
            || effect == PURCHASE_EFFECT.GOREGOLEM
            || effect == PURCHASE_EFFECT.REMYBROUSSARD
            || effect == PURCHASE_EFFECT.COUNTRENFIELD
            || effect == PURCHASE_EFFECT.SPECIALAGENTREBECCA
            || effect == PURCHASE_EFFECT.VICTORIOUSROBERT
            || effect == PURCHASE_EFFECT.BIKERTEDDY
            || effect == PURCHASE_EFFECT.SCARREDDRACULA
            || effect == PURCHASE_EFFECT.SUNPROFFEDDRACULA
            || effect == PURCHASE_EFFECT.COUCHPOTATOMARK
            || effect == PURCHASE_EFFECT.RAINBOWMENACE
            || effect == PURCHASE_EFFECT.SUPERNATURALHUNTERCHARLOTTE
            || effect == PURCHASE_EFFECT.CHARLOTTETHEWHITE
            || effect == PURCHASE_EFFECT.PLANTIAMIA
            || effect == PURCHASE_EFFECT.HAWAIIANBAT
            || effect == PURCHASE_EFFECT.STREETWOLFRICHARD
            || effect == PURCHASE_EFFECT.MARKETINGMAESTRO
            || effect == PURCHASE_EFFECT.PIZZAGUYREMY
            || effect == PURCHASE_EFFECT.RACERREMY
            || effect == PURCHASE_EFFECT.DASHINGGOLEM
            || effect == PURCHASE_EFFECT.MONOCHROMEDEATH
            || effect == PURCHASE_EFFECT.BONEHOUND
            || effect == PURCHASE_EFFECT.GINGERCAT
            || effect == PURCHASE_EFFECT.MADSCIENTISTTOAD
            || effect == PURCHASE_EFFECT.ANGELICCHAMELEON
            || effect == PURCHASE_EFFECT.COUNTDRACOWL
            );

        if (isLongEffect)
        {
            return 3f;
        }

        return 1f;
    }
}
