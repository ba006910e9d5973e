/*
 * Fills the compendium's weapon stat panel from a WeaponData. UpdateDescriptionBox builds each
 * label through a helper, then writes all nine text fields, with damage and projectile count shown
 * as raw numbers. Range, speed and knockback become localized word labels by banding the weapon's
 * values, while pierce, radius and cooldown fall back to a symbol or N/A for special values.
 */
using TMPro;
using UnityEngine;

public class CompendiumWeaponStats : MonoBehaviour
{
    public TMP_Text damageValue;
    public TMP_Text criticalValue;
    public TMP_Text cooldownValue;
    public TMP_Text rangeValue;
    public TMP_Text radiusValue;
    public TMP_Text projectileSpeedValue;
    public TMP_Text projectileCountValue;
    public TMP_Text pierceValue;
    public TMP_Text knockbackValue;

    string rangeText;
    string pierceText;
    string speedText;
    string knockbackText;
    string effectRadiusText;
    string rechargeTimeText;
    string critRateText;

    /// <summary>
    /// All labels are stored in fields before any text is set, so the fields match the last weapon
    /// shown.
    /// </summary>
    public void UpdateDescriptionBox(WeaponData weaponData)
    {
        rangeText = SetRangeText(weaponData);
        pierceText = SetPierceText(weaponData);
        speedText = SetProjectileSpeed(weaponData);
        knockbackText = SetKnockback(weaponData);
        effectRadiusText = SetEffectRadiusText(weaponData);
        rechargeTimeText = SetCooldownText(weaponData);
        critRateText = SetCriticalRate(weaponData);

        damageValue.SetText(weaponData.CompendiumDamage.ToString());
        criticalValue.SetText(critRateText);
        cooldownValue.SetText(rechargeTimeText);
        rangeValue.SetText(rangeText);
        radiusValue.SetText(effectRadiusText);
        projectileSpeedValue.SetText(speedText);
        projectileCountValue.SetText(weaponData.ProjectileCount.ToString());
        knockbackValue.SetText(knockbackText);
        pierceValue.SetText(pierceText);
    }

    string SetCooldownText(WeaponData weaponData)
    {
        // A weapon without a cooldown shows the localized N/A instead of a time.
        if (!weaponData.HasWeaponCooldown)
        {
            return "N/A".Localize();
        }
        else
        {
            // The template is localized before the marker is replaced. With RechargeTime 2.5, "=
            // #s" becomes "2.5s", as long as the localized text keeps "= #".
            return "= #s".Localize().Replace("= #", weaponData.RechargeTime.ToString());
        }
    }

    string SetCriticalRate(WeaponData weaponData)
    {
        // The percent sign is added without localization; for example, 15 becomes "15%".
        return weaponData.CompendiumCritRate.ToString() + "%";
    }

    string SetRangeText(WeaponData weaponData)
    {
        // Maps each range value to an English key that is localized on return.
        switch (weaponData.WeaponRange)
        {
            case WeaponRange.ENTIRE_SCREEN:
                rangeText = "ENTIRE SCREEN";
                break;
            case WeaponRange.LONG:
                rangeText = "LONG";
                break;
            case WeaponRange.NORMAL:
                rangeText = "NORMAL";
                break;
            case WeaponRange.SHORT:
                rangeText = "SHORT";
                break;
            case WeaponRange.MELEE:
                rangeText = "MELEE";
                break;
        }

        return rangeText.Localize();
    }

    string SetEffectRadiusText(WeaponData weaponData)
    {
        // Any negative radius is shown as a dash instead of a number.
        if (weaponData.CompendiumEffectRadius < 0)
        {
            return "-";
        }
        else
        {
            return weaponData.CompendiumEffectRadius.ToString();
        }
    }

    string SetPierceText(WeaponData weaponData)
    {
        // A pierce of 1000 or more is shown as infinity, while 999 still prints as "999".
        if (weaponData.Pierce >= 1000)
        {
            pierceText = "∞";
        }
        else
        {
            pierceText = weaponData.Pierce.ToString();
        }

        return pierceText;
    }

    string SetProjectileSpeed(WeaponData weaponData)
    {
        float speed = weaponData.CompendiumSpeed;

        // Bands are checked from fastest down: 600 gives VERY FAST, 500 FAST, 300 NORMAL, 150
        // SLOW, 100.5 VERY SLOW, and 0 or below N/A.
        if (speed >= 551.0f)
        {
            speedText = "VERY FAST";
        }
        else if (speed >= 451.0f)
        {
            speedText = "FAST";
        }
        else if (speed >= 251.0f)
        {
            speedText = "NORMAL";
        }
        else if (speed >= 101.0f)
        {
            speedText = "SLOW";
        }
        else if (speed > 0)
        {
            speedText = "VERY SLOW";
        }
        else
        {
            speedText = "N/A";
        }

        return speedText.Localize();
    }

    string SetKnockback(WeaponData weaponData)
    {
        float power = weaponData.KnockbackForce;

        // A force of 256 or more gives the long-distance text, 67 up to 256 the plain text, 1 up
        // to 67 the short text, and anything below 1 gives N/A. For example, 100 yields "Knocks
        // back enemies."
        if (power >= 256)
        {
            knockbackText = "Knocks back enemies for a long distance.";
        }
        else if (power >= 67)
        {
            knockbackText = "Knocks back enemies.";
        }
        else if (power >= 1)
        {
            knockbackText = "Knocks back enemies for a short distance.";
        }
        else
        {
            knockbackText = "N/A";
        }
        return knockbackText.Localize();
    }

}
