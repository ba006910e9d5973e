/*
 * Drives one character tile on the select screen. It maps a character's ID, or its chosen costume,
 * to a hashed Animator state and plays that state. It writes the localized name, plus the
 * costume's shop name in brackets, into a text field the caller passes in. It also turns UI
 * selection into a click on the tile's button. The manager calls InitPanel when it builds tiles
 * and SetButtonBehavior to hook the click. It calls SetCostume whenever the character or costume
 * changes, and SetCostume falls back to InitPanel for costume index 0.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterPanelItem : MonoBehaviour, ISelectHandler
{
    /// <summary>
    /// Every Play call below goes through this Animator. The state hashes are computed once per
    /// instance when the fields are initialized, so no string is hashed per call. Each string must
    /// match an Animator state name exactly, or the state will not be found.
    /// </summary>
    public Animator animator;
    //Int Animators IDS
    private int renfieldAnim = Animator.StringToHash("RenfieldSimpleAnim");
    private int rebeccaAnim = Animator.StringToHash("RebeccaSimpleAnim");
    private int makeoverRenfieldAnim = Animator.StringToHash("MakeoverRenfieldSimpleAnim");
    private int teddyLoboAnim = Animator.StringToHash("TeddyLoboSimpleAnim");
    private int draculaAnim = Animator.StringToHash("DraculaSimpleAnim");
    private int markAnim = Animator.StringToHash("MarkSimpleAnim");
    private int sunKissAnim = Animator.StringToHash("SunKissedDraculaSimpleAnim");
    private int sisterCharlotteAnim = Animator.StringToHash("SisterCharlotteSimpleAnim");
    private int cheerleaderAnim = Animator.StringToHash("CheerleaderSimpleAnim");
    private int batheadAnim = Animator.StringToHash("BatheadSimpleAnim");
    private int maestroAnim = Animator.StringToHash("MaestroSimpleAnim");
    private int harkerAnim = Animator.StringToHash("MinaHarkerSimpleAnim");
    private int richardAnim = Animator.StringToHash("RichardTheWerewolfSimpleAnim");
    private int reddeathAnim = Animator.StringToHash("RedDeathSimpleAnim");
    private int goregolemAnim = Animator.StringToHash("GoreGolemSimpleAnim");
    private int remyAnim = Animator.StringToHash("RemyBroussardAnim");

    //COSTUMES
    private int countRenfieldAnim = Animator.StringToHash("CountRenfieldSimpleAnim");
    /// <summary>
    /// A costume state is played instead of the base character state whenever SetCostume sees a
    /// nonzero costume index.
    /// </summary>
    private int specialAgentRebecca = Animator.StringToHash("SpecialAgentRebeccaSimpleAnim");
    private int VictoriousRobertAnim = Animator.StringToHash("VictoriousRobertSimpleAnim");
    private int MonochromeRedDeathAnim = Animator.StringToHash("MonochromRedDeathSimpleAnim");
    private int cheerleaderRainbowMenaceAnim = Animator.StringToHash("CheerleaderRainbowMenaceSimpleAnim");
    private int charlotteTheWhiteAnim = Animator.StringToHash("CharlotteTheWhiteSimpleAnim");
    private int marketingMaestroAnim = Animator.StringToHash("MarketingMaestroSimpleAnim");
    private int bikerTeddyLoboAnim = Animator.StringToHash("BikerTeddyLoboSimpleAnim");
    private int couchPotatoMarkAnim = Animator.StringToHash("CouchPotatoMarkSimpleAnim");
    private int sunProofedDraculaAnim = Animator.StringToHash("SunProofedDraculaSimpleAnim");
    private int plantiaMinaAnim = Animator.StringToHash("PlantiaMinaSimpleAnim");
    private int streetWolfRichardAnim = Animator.StringToHash("StreetWolfRichardSimpleAnim");
    private int scarredDraculaAnim = Animator.StringToHash("ScarredDraculaSimpleAnim");
    private int racerRemyAnim = Animator.StringToHash("RacerRemySimpleAnim");
    private int supernaturalHunterAnim = Animator.StringToHash("SupernaturalHunterSimpleAnim");
    private int hawaiianBatHeadAnim = Animator.StringToHash("HawaiianBatheadSimpleAnim");
    private int dashingGoreGolemAnim = Animator.StringToHash("DashingGoreGolemSimpleAnim");

    public TMP_Text name;
    /// <summary>
    /// Carries the selection callback added by SetButtonBehavior. The manager also gives it
    /// explicit left and right Navigation to the neighbouring tiles.
    /// </summary>
    public Button btn;

    /// <summary>
    /// Plays the base-look state for character.CharacterID. An ID with no case here leaves the
    /// animator unchanged. This is used for freshly built tiles and as SetCostume's fallback for
    /// costume index 0.
    /// </summary>
    public void InitPanel(CharacterData character)
    {
        switch (character.CharacterID)
        {
            case PlayableCharacter.RENFIELD:
                animator.Play(renfieldAnim);
                break;
            case PlayableCharacter.REBECCAQ:
                animator.Play(rebeccaAnim);
                break;
            case PlayableCharacter.MAKEOVERRENFIELD:
                animator.Play(makeoverRenfieldAnim);
                break;
            case PlayableCharacter.TEDDYLOBO:
                animator.Play(teddyLoboAnim);
                break;
            case PlayableCharacter.DRACULA:
                animator.Play(draculaAnim);
                break;
            case PlayableCharacter.CHEERLEADER:
                animator.Play(cheerleaderAnim);
                break;
            case PlayableCharacter.SISTERCHARLOTTE:
                animator.Play(sisterCharlotteAnim);
                break;
            case PlayableCharacter.SUNKISSEDDRACULA:
                animator.Play(sunKissAnim);
                break;
            case PlayableCharacter.MARK:
                animator.Play(markAnim);
                break;
            case PlayableCharacter.BATHEAD:
                animator.Play(batheadAnim);
                break;
            case PlayableCharacter.RICHARDTHEWEREWOLF:
                animator.Play(richardAnim);
                break;
            case PlayableCharacter.MINAHARKER:
                animator.Play(harkerAnim);
                break;
            case PlayableCharacter.THEMAESTRO:
                animator.Play(maestroAnim);
                break;
            case PlayableCharacter.REDDEATH:
                animator.Play(reddeathAnim);
                break;
            case PlayableCharacter.GOREGOLEM:
                animator.Play(goregolemAnim);
                break;
            case PlayableCharacter.REMYBROUSSARD:
                animator.Play(remyAnim);
                break;
        }
    }

    /// <summary>
    /// Costume index 0 is treated as the base look. Any higher index is read from
    /// CharacterCostume[costumeIndex], so the index must lie within that list.
    /// </summary>
    public void SetCostume(TMP_Text nameField, CharacterData character)
    {
        if (character.costumeIndex > 0)
        {
            // The field is activated only on the costume path. On the base-look path its active
            // state is left to the caller, and the manager toggles it itself.
            nameField.gameObject.SetActive(true);
            // Builds a two-line label: the localized character name, a newline, then the costume's
            // localized shop name wrapped in square brackets, such as "Name" over "[Shop Name]".
            nameField.SetText(character.CharacterName.Localize() + "\n" + "[" + character.CharacterCostume[character.costumeIndex].ShopName.Localize() + "]");
            switch (character.CharacterCostume[character.costumeIndex].CostumeID)
            {
                // This costume plays no state, so the animator keeps running whatever state it
                // last played.
                case CostumeID.PIZZAGUYREMY:
                    break;
                case CostumeID.COUNTRENFIELD:
                    animator.Play(countRenfieldAnim);
                    break;
                case CostumeID.SPECIALAGENTREBECCA:
                    animator.Play(specialAgentRebecca);
                    break;
                case CostumeID.VICTORIOUSROBERT:
                    animator.Play(VictoriousRobertAnim);
                    break;
                case CostumeID.MONOCHROMEDEATH:
                    animator.Play(MonochromeRedDeathAnim);
                    break;
                case CostumeID.RAINBOWMENACE:
                    animator.Play(cheerleaderRainbowMenaceAnim);
                    break;
                case CostumeID.CHARLOTTETHEWHITE:
                    animator.Play(charlotteTheWhiteAnim);
                    break;
                case CostumeID.MARKETINGMAESTRO:
                    animator.Play(marketingMaestroAnim);
                    break;
                case CostumeID.BIKERTEDDY:
                    animator.Play(bikerTeddyLoboAnim);
                    break;
                case CostumeID.COUCHPOTATOMARK:
                    animator.Play(couchPotatoMarkAnim);
                    break;
                case CostumeID.SUNPROFFEDDRACULA:
                    animator.Play(sunProofedDraculaAnim);
                    break;
                case CostumeID.PLANTIAMIA:
                    animator.Play(plantiaMinaAnim);
                    break;
                case CostumeID.STREETWOLFRICHARD:
                    animator.Play(streetWolfRichardAnim);
                    break;
                case CostumeID.SCARREDDRACULA:
                    animator.Play(scarredDraculaAnim);
                    break;
                case CostumeID.RACERREMY:
                    animator.Play(racerRemyAnim);
                    break;
                case CostumeID.SUPERNATURALHUNTERCHARLOTTE:
                    animator.Play(supernaturalHunterAnim);
                    break;
                case CostumeID.HAWAIIANBAT:
                    animator.Play(hawaiianBatHeadAnim);
                    break;
                case CostumeID.DASHINGGOLEM:
                    animator.Play(dashingGoreGolemAnim);
                    break;
            }
        }
        else
        {
            // Base look: writes the plain localized name, and InitPanel replays the base character
            // state, replacing any costume state shown earlier.
            nameField.SetText(character.CharacterName.Localize());
            InitPanel(character);
        }
    }

    /// <summary>
    /// The EventSystem raises this when the tile becomes selected. Invoking onClick makes selecting
    /// the tile act the same as clicking it, which runs the callback the manager attached.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        btn.onClick?.Invoke();
    }

    /// <summary>
    /// Each call adds one more listener and keeps the earlier ones. The manager calls it once per
    /// newly instantiated tile.
    /// </summary>
    public void SetButtonBehavior(Action onClick)
    {
        // The lambda adapts the Action to the UnityEvent listener form. onClick must be non-null,
        // or invoking it throws when the button fires.
        btn.onClick.AddListener(() =>
        {
            onClick.Invoke();
        });
    }
}
