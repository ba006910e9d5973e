/*
 * Fills one weapon row on the results screen from a WinWeaponData: icon, localized name, rank or a
 * crown for evolved weapons, damage, time split into hours, minutes and seconds, and average DPS
 * as whole numbers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultsItem : MonoBehaviour
{
    public Image icon;
    public Image crownImg;
    public TextMeshProUGUI weaponNameText;
    public TextMeshProUGUI weaponRankText;
    public TextMeshProUGUI weaponDamageText;
    public TextMeshProUGUI hoursText;
    public TextMeshProUGUI minsText;
    public TextMeshProUGUI secsText;
    public TextMeshProUGUI dpsText;    

    public void Initialize(WinWeaponData data)
    {
        icon.sprite = data.weaponSprite;
        weaponNameText.text = data.weaponName.Localize();

        if (!data.isEvolve)
        {
            weaponRankText.text = data.rank.ToString();
        }
        else
        {
            weaponRankText.gameObject.SetActive(false);
            crownImg.gameObject.SetActive(true);
        }

        // Casting truncates, so 12.9 damage shows 12.
        weaponDamageText.text = ((int)data.damage).ToString();

        // Display seconds and minutes as-is
        secsText.text = ((int)(data.secs % 60)).ToString("00");
        // For 3725 secs: 3725 % 60 = 5 seconds, 3725 / 60 = 62.08, % 60 = 2.08, cast to 2 minutes,
        // and hours = 1.
        minsText.text = ((int)(data.secs/60 % 60)).ToString("00");

        // Hours (can go over 60)
        int hours = (int)data.secs / 3600;
        if (hours < 10)   // displays 09,08,07,06... less than 10 hours
        {
            hoursText.text =  hours.ToString("00");
        }
        else        // displays 10,11,12,13..... anything higher than 10 hours
        {
            hoursText.text = hours.ToString();
        }

        dpsText.text = ((int)data.averageDPS).ToString();
    }
}
