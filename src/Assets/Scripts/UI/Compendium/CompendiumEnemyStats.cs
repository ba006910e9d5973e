/*
 * Shows an enemy's HP and contact damage, each rounded up to a whole number, so 9.2 HP reads 10.
 */
using CalveDex.Managers;
using CalveDex.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CompendiumEnemyStats : MonoBehaviour
{
    public TMP_Text hpValue;
    public TMP_Text damageValue;

    public void UpdateDescriptionBox(EnemyData enemydata)
    {
        float hp = Mathf.CeilToInt(enemydata.HP);
        float dmg = Mathf.CeilToInt(enemydata.ContactDamage);
        damageValue.SetText(dmg.ToString());
        hpValue.SetText(hp.ToString());

    }
}
