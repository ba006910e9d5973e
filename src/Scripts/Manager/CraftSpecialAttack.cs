/*
 * Lets a UI pair a weapon with a talent and look up the special attack crafted from that pair. The
 * two Initialize methods store the chosen data and fill their icon and name slots. Click flags in
 * hasClicked are set and cleared by index. Once IsAllClicked finds every flag set, it calls
 * Checker, which looks the pair up in dict and shows the result's name. Checker keeps the first
 * match in specialAttack, so changing the pair later does not replace it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace CalveDex.Manager
{
    public class CraftSpecialAttack : MonoBehaviour
    {
        private static CraftSpecialAttack _;
        public static CraftSpecialAttack Services
        {
            get
            {
                // Unity's overloaded equality makes a destroyed instance compare as null, so the
                // service is fetched again. A null result is not cached, and the lookup repeats on
                // the next access.
                if (_ == null)
                {
                    _ = CalveDex.Services.Game.Services.Get<CraftSpecialAttack>();
                }
                return _;
            }
        }

        public List<SpecialAttack> _data;
        /// <summary>
        /// Keyed on the weapon/talent pair itself: a lookup only matches when both the weapon and
        /// the talent equal the ones used as the key.
        /// </summary>
        Dictionary<KeyValuePair<WeaponData, TalentData>, SpecialAttack> dict = new Dictionary<KeyValuePair<WeaponData, TalentData>, SpecialAttack>();

        private WeaponData weaponData;
        private TalentData talentData;

        public Image weaponIcon;
        public TextMeshProUGUI weaponName;
        public Image talentIcon;
        public TextMeshProUGUI talentName;
        public Image specialAttackIcon;
        public TextMeshProUGUI specialAttackName;

        private SpecialAttack specialAttack;

        public List<bool> hasClicked;
        public Sprite defaultIcon;
        public List<Image> combinationIcon;
        public List<TextMeshProUGUI> combinationText;

        public void InitializeWeaponData(WeaponData data)
        {
            weaponData = data;
            weaponIcon.sprite = weaponData.WeaponIcon;
            weaponName.text = weaponData.WeaponName;
        }

        public void InitializeTalentData(TalentData data)
        {
            talentData = data;
            talentIcon.sprite = talentData.TalentIcon;
            talentName.text = talentData.TalentName;
        }

        public void Checker()
        {
            // Once a special attack has been found it is kept, and later calls skip the lookup
            // even if the weapon or talent has changed.
            if (specialAttack == null)
            {
                try
                {
                    // A missing pair throws KeyNotFoundException, which is caught and only logged.
                    // specialAttack stays null, so the next call tries again.
                    specialAttack = dict[new KeyValuePair<WeaponData, TalentData>(weaponData, talentData)];
                    specialAttackName.text = specialAttack._data.specialName;
                }
                catch (KeyNotFoundException)
                {
                    Debug.Log("Keynotfound");
                }
            }
        }


        public void BoolChecker(int index)
        {
            hasClicked[index] = true;
        }
        
        public void DisableBoolChecker(int index)
        {
            hasClicked[index] = false;
            combinationIcon[index].sprite = defaultIcon;
            combinationText[index].text = "Shotgun with Silver Bullet";

            // Removes the current pair's entry, so a later Checker call on the same pair logs a
            // miss instead of finding it.
            dict.Remove(new KeyValuePair<WeaponData, TalentData>(weaponData, talentData));

        }

        public void ResetBool()
        {
            for (int i = 0; i < hasClicked.Count; i++)
            {
                hasClicked[i] = false;
            }
        }

        /// <summary>
        /// Counts the set flags and compares the count with Count. For example, flags [true, true,
        /// false] give 2 of 3 and return false. An empty list gives 0 == 0, so it returns true and
        /// runs Checker.
        /// </summary>
        public bool IsAllClicked()
        {
            int counter = 0;
            for (int i = 0; i < hasClicked.Count; i++)
            {
                if (hasClicked[i])
                {
                    counter++;
                }
            }

            if (counter == hasClicked.Count)
            {
                Checker();
                return true;
            }
            return false;
        }
    }
}
