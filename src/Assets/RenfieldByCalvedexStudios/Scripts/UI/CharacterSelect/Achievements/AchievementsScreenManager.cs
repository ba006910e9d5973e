/*
 * Builds and drives the achievements screen. Each time it is enabled, it registers itself in
 * AchievementsManager.Services so that the rows it spawns can call back into it. It then destroys
 * the old rows, spawns one item per entry in AchievementDataContainer.AllData, and links their
 * buttons with explicit up/down navigation. Clicking an item rebuilds three tier requirement rows,
 * and clicking a requirement shows that tier's reward. UI Move input steps _index through the
 * list, which is used to reselect a row when the controller device changes or focus returns.
 * Cancel goes back to the title screen.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.InputSystem;

/// <summary>
/// Order 100 makes Unity run this script's callbacks after those of scripts left at the default
/// order of 0.
/// </summary>
[DefaultExecutionOrder(100)]
public class AchievementsScreenManager : MonoBehaviour
{
    public ScreensManager screenManager;
    public GameObject achievementItemObj;
    public Transform achievementItemContent;
    public GameObject achievementRequirementItemObj;
    public Transform achievementRequirementContent;
    public List<AchievementsScreenItem> achievementItemList;
    public List<AchievementsScreenRequirement> achievementRequirementList;

    [Space(10)]
    public Image achievementImage; 
    public TextMeshProUGUI achievementNameText;

    public TextMeshProUGUI rewardsText;
    public GameObject rewardsG;
    public Sprite coinLogo;

    public event System.Action SelectableContentPopulated;

    /// <summary>
    /// Index into achievementItemList of the row to select for a controller. Move_performed clamps
    /// it at 0 going up and at Count - 1 going down, and OnDisable resets it to 0.
    /// </summary>
    public int _index;

    /// <summary>
    /// Read through InputManager.Instance on every access rather than cached, so subscribe and
    /// unsubscribe both reach the current PInput.
    /// </summary>
    private CharacterControls CharacterControls => InputManager.Instance.PInput;

    private void OnEnable()
    {
        InputManager.Instance.OnControllerDeviceChanged += Instance_OnControllerDeviceChanged;
        CharacterControls.UI.Cancel.performed += Cancel_performed;
        CharacterControls.UI.Move.performed += Move_performed;

        // The reward panel stays hidden until a requirement row is clicked.
        rewardsG.SetActive(false);

        // Must happen before rows are spawned, since item and requirement OnClick handlers look
        // the manager up here.
        AchievementsManager.Services.achievementScreenManagerInstance = this;
        // Clearing first keeps rows from piling up when the screen is opened again.
        ClearAchievementItems();
        ClearRequirementItems();
        PopulateAchievementItems();

    }

    private void OnDisable()
    {
        InputManager.Instance.OnControllerDeviceChanged -= Instance_OnControllerDeviceChanged;
        CharacterControls.UI.Cancel.performed -= Cancel_performed;
        CharacterControls.UI.Move.performed -= Move_performed;
        // Resets so the next opening starts from the top row.
        _index = 0;
    }
    
    /// <summary>
    /// Any input with magnitude of at least 0.01 moves one row. Positive y moves up (index down),
    /// and anything else, including purely horizontal input, moves down. Example: with 5 items at
    /// index 4, moving down gives 5, which is clamped back to 4. At index 1, moving up gives 0,
    /// which is kept and the method returns.
    /// </summary>
    private void Move_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            var input = obj.ReadValue<Vector2>();
            if (input.magnitude >= 0.01f)
            {
                if (input.y > 0)
                {
                    _index--;
                    if (_index <= 0)
                    {
                        _index = 0;
                        return;
                    }
                }
                else
                {
                    _index++;
                    if (_index >= achievementItemList.Count - 1)
                    {
                        _index = achievementItemList.Count - 1;
                    }
                }
            }
        }
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        if (obj.performed)
        {
            ExitCharacterSelect();
        }
    }

    /// <summary>
    /// Plays the "Back" UI sound, then hands control to ScreensManager to show the title screen.
    /// </summary>
    public void ExitCharacterSelect()
    {
        AudioManager.Services.PlaySfx("Back", AudioManager.Services.UISoundEffectsList);
        screenManager.ActivateScreen(ScreenID.TitleScreen);
    }

    /// <summary>
    /// Scans all achievement data for the ID and applies every match. The requirement rows are
    /// rebuilt for the matched achievement's three tiers, and its name and image are shown.
    /// </summary>
    public void OnClickAchievement(string uniqueID)
    {
        foreach (AchievementData achievementData in AchievementDataContainer.AllData)
        {
            if (uniqueID == achievementData.AchievementUniqueId)
            {
                ClearRequirementItems();
                PopulateRequirementItems(achievementData);
                achievementNameText.text = achievementData.AchievementName.Localize();
                // When imageRef is null, the sprite from the previously shown achievement stays on
                // screen.
                if(achievementData.imageRef != null) achievementImage.sprite = achievementData.imageRef;
            }
        }
    }

    /// <summary>
    /// Hides the reward panel first, so an ID with no match leaves it hidden. Otherwise
    /// SetRewardDetails shows it for the given tier.
    /// </summary>
    public void OnClickRequirement(string uniqueID, int tier)
    {
        rewardsG.SetActive(false);
        foreach (AchievementData achievementData in AchievementDataContainer.AllData)
        {
            if (uniqueID == achievementData.AchievementUniqueId)
            {
                SetRewardDetails(achievementData, tier);
            }
        }
    }

    /// <summary>
    /// Destroys each row's GameObject, then swaps in a fresh list. The name text is also blanked,
    /// so no achievement appears selected.
    /// </summary>
    private void ClearAchievementItems()
    {
        foreach (AchievementsScreenItem item in achievementItemList)
        {
            Destroy(item.gameObject);
        }
        achievementNameText.text = "";
        achievementItemList.Clear();
        achievementItemList = new List<AchievementsScreenItem>();
    }

    private void ClearRequirementItems()
    {
        foreach (AchievementsScreenRequirement item in achievementRequirementList)
        {
            // Skips entries whose objects Unity already treats as destroyed.
            if(item != null) Destroy(item.gameObject);
        }
        achievementRequirementList.Clear();
        achievementRequirementList = new List<AchievementsScreenRequirement>();

        rewardsText.text = "";
    }

    private void PopulateAchievementItems()
    {
        foreach (AchievementData achievementData in AchievementDataContainer.AllData)
        {
            SpawnAchievementItem(achievementData.AchievementName, achievementData.AchievementUniqueId);
        }

        // Runs after every item is spawned, because each button's navigation points at its
        // neighbours in the list.
        SetNavigation();
    }

    /// <summary>
    /// Always spawns three rows in a fixed order: Bronze, Silver, Gold.
    /// </summary>
    private void PopulateRequirementItems(AchievementData aData)
    {
        SpawnRequirementItem(aData, aData.BronzeTier);
        SpawnRequirementItem(aData, aData.SilverTier);
        SpawnRequirementItem(aData, aData.GoldTier);
    }

    private void SpawnAchievementItem(string aName, string uID)
    {
        GameObject itemObject = Instantiate(achievementItemObj, achievementItemContent);
        AchievementsScreenItem aItem = itemObject.GetComponent<AchievementsScreenItem>();
        aItem.Initialize(aName, uID);
        achievementItemList.Add(aItem);
    }

    private void SpawnRequirementItem(AchievementData aData, AchievementData.Tier tier)
    {
        GameObject requirementObj = Instantiate(achievementRequirementItemObj, achievementRequirementContent);
        AchievementsScreenRequirement aReq = requirementObj.GetComponent<AchievementsScreenRequirement>();
        aReq.Initialize(aData, tier);
        achievementRequirementList.Add(aReq);
    }

    /// <summary>
    /// Tier 1 maps to Bronze, 2 to Silver and 3 to Gold. An item reward shows the item name and its
    /// icon; otherwise the Reward amount is shown with coinLogo. Any other tier value shows the
    /// panel but leaves its previous text and sprite.
    /// </summary>
    void SetRewardDetails(AchievementData a, int tier)
    {
        rewardsG.SetActive(true);
      
        if (tier == 1)
        {
            if (a.BronzeTier.isItemReward)
            {
                rewardsText.SetText($"{a.BronzeTier.itemReward}");
                // The sprite goes on the Image component of rewardsG itself.
                rewardsG.GetComponent<Image>().sprite = a.BronzeTier.itemIcon;
            } else
            {
                rewardsText.SetText($"{a.BronzeTier.Reward}");
                rewardsG.GetComponent<Image>().sprite = coinLogo;
            }

        }else if (tier == 2)
        {
            if (a.SilverTier.isItemReward)
            {
                rewardsText.SetText($"{a.SilverTier.itemReward}");
                rewardsG.GetComponent<Image>().sprite = a.SilverTier.itemIcon;
            }
            else
            {
                rewardsText.SetText($"{a.SilverTier.Reward}");
                rewardsG.GetComponent<Image>().sprite = coinLogo;
            }

        } else if (tier == 3)
        {
            if (a.GoldTier.isItemReward)
            {
                rewardsText.SetText($"{a.GoldTier.itemReward}");
                rewardsG.GetComponent<Image>().sprite = a.GoldTier.itemIcon;
            }
            else
            {
                rewardsText.SetText($"{a.GoldTier.Reward}");
                rewardsG.GetComponent<Image>().sprite = coinLogo;
            }
        }

    }

    private void Instance_OnControllerDeviceChanged(ControlDevice curDevice)
    {
        SetGamepadDefaultSelected();
    }

    /// <summary>
    /// Only acts when a controller is in use, and selects the row at _index.
    /// </summary>
    public void SetGamepadDefaultSelected()
    {
        if (InputManager.Instance.UsingController)
        {
            InputManager.Instance.SetEventsystemCurrent(achievementItemList[_index].gameObject);
        }
    }

    /// <summary>
    /// Uses explicit navigation, so moving stops at the ends instead of wrapping. Example with 3
    /// items: item 0 has only down to 1; item 1 has up to 0 and down to 2; item 2 has only up to 1.
    /// Afterwards the first row is selected whatever the input device.
    /// </summary>
    private void SetNavigation()
    {
        for (int i = 0; i < achievementItemList.Count; i++)
        {
            Navigation cardNav;
            cardNav = new Navigation
            {
                mode = Navigation.Mode.Explicit
            };

            if (i > 0)
            {
                Button buttonCache = achievementItemList[i - 1].GetComponent<Button>();
                cardNav.selectOnUp = buttonCache;
            }

            if (i < achievementItemList.Count - 1)
            {
                Button buttonCache = achievementItemList[i + 1].GetComponent<Button>();
                cardNav.selectOnDown = buttonCache;
            }

            achievementItemList[i].GetComponent<Button>().navigation = cardNav;

        }

        if (achievementItemList.Count > 0)
        {
            InputManager.Instance.SetEventsystemCurrent(achievementItemList[0].gameObject);
        }
       
    }

    /// <summary>
    /// Losing focus sets Time.timeScale to 0. Regaining it sets timeScale back to 1, whatever it
    /// was before, and reselects the row at _index.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Time.timeScale = 1;
            InputManager.Instance.SetEventsystemCurrent(achievementItemList[_index].gameObject);
        }
        else
            Time.timeScale = 0;
    }
}
