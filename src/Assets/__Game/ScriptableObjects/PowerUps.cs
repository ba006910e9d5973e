/*
 * Holds one power-up's tuning as a ScriptableObject asset: spawn weight, duration, effect values,
 * sprite, prefab, id and compendium texts. HasDiscover asks the player's saved stats whether this
 * id has been found. InitializeStatText rebuilds _compendiumStatText from the id. Most cases
 * localize a template with two <#> markers, split it on '<' into three parts, and put formatted
 * values where the markers were.
 */
using CalveDex;
using CalveDex.Managers;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "New Power-Up", menuName = "Power-Ups")]
public class PowerUps : ScriptableObject
{
    public float SpawnWeight;
    public string Name;
    public float Duration;
    //  For Ladybug, this is the amount of attacks to ignore
    //  For Grasshopper, this is the percentage of speed increase
    //  For Kissingbug, this is the amount of HP restored instantly upon collection
    //  For Eggenhut, this is the percentage of bonus Power and Radius to give
    public float Effect;
    //  For Bloodsucker, this is the maximum amount of bonus HP to restore
    //  For Kissingbug, this is the percentage of missing HP to restore
    public float BonusEffect;
    /// <summary>
    /// Only the firefly text reads this, as the first value, the seconds between damage ticks.
    /// </summary>
    public float EffectValueCondition;
    public Sprite Sprite;
    public PowerUpCollectible powerupPrefab;
    [FormerlySerializedAs("powerUpID")] public PowerUpID powerUpId;
    
    [SerializeField]
    [TextArea(2, 4)]
    [FormerlySerializedAs("_compendiumDescription")] public string _compendiumDescriptionText;

    [SerializeField]
    [TextArea(2, 4)]
    [FormerlySerializedAs("_compendiumDescription")] public string _compendiumStatText;

    /// <summary>
    /// Reads the persistent stats on every access; nothing is cached.
    /// </summary>
    public bool HasDiscover => GameplayManager.GetPlayerPersistenceStats().GetPowerUpHasDiscover(powerUpId);
    public void InitializeStatText()
    {
        // Ids without a case keep whatever stat text the asset already holds.
        switch (powerUpId)
        {
            case PowerUpID.FIREFLY:
                // The split gives "Deals Power Stat every ", "#> seconds for " and "#> seconds to
                // all ...". Each part is trimmed and rejoined with single spaces; e.g.
                // EffectValueCondition 1.5 and Duration 5 read "...every 1.5 seconds for 5 seconds
                // to all...". The localized text must keep both markers, because parts [1] and [2]
                // are indexed directly.
                string fireflyDescription = "Deals Power Stat every <#> seconds for <#> seconds to all enemies within a short distance from the character.".Localize();
                string fireflyDescriptionPart1 = fireflyDescription.Split('<', StringSplitOptions.None)[0].Trim();
                string fireflyDescriptionPart2 = fireflyDescription.Split('<',StringSplitOptions.None)[1].Trim().Replace("#>", EffectValueCondition.ToString("0.##"));
                string fireflyDescriptionPart3 = fireflyDescription.Split('<',StringSplitOptions.None)[2].Trim().Replace("#>", Duration.ToString("0.##"));
                _compendiumStatText = fireflyDescriptionPart1 + " " + fireflyDescriptionPart2 + " " + fireflyDescriptionPart3;
                break;
            case PowerUpID.EGGHEAD:
                string eggenhutDescription = "Increases Power and Radius by <#>% for <#> seconds.".Localize();
                string eggenhutDescriptionPart1 = eggenhutDescription.Split('<', StringSplitOptions.None)[0].Trim();
                // Effect is stored as a fraction and shown as a percent; e.g. 0.25 becomes "25%
                // for", and "0.##" drops trailing zeros, so 2 shows as "2".
                string eggenhutDescriptionPart2 = eggenhutDescription.Split('<',StringSplitOptions.None)[1].Trim().Replace("#>", (Effect * 100).ToString("0.##"));
                string eggenhutDescriptionPart3 = eggenhutDescription.Split('<',StringSplitOptions.None)[2].Trim().Replace("#>", Duration.ToString("0.##"));
                _compendiumStatText = eggenhutDescriptionPart1 + " " + eggenhutDescriptionPart2 + " " + eggenhutDescriptionPart3;
                break;
                
            case PowerUpID.BLOODSUCKER:
                // Built by plain concatenation, with Effect inserted as stored, so an Effect of 10
                // reads as 10%.
                _compendiumStatText = "The next attack that hits at least 1 enemy heals the player for " + Effect + "% of the damage it deals (capped at " + BonusEffect + "HP).";
                break;
            case PowerUpID.GRASSHOPPER:
                string grasshopperDescription = "Increases Movement Speed and Attack Speed by <#>% for <#> seconds.".Localize();
                string grasshopperDescriptionPart1 = grasshopperDescription.Split('<', StringSplitOptions.None)[0].Trim();
                // Same three-part pattern; Effect 0.2 and Duration 8 read "...by 20% for 8
                // seconds."
                string grasshopperDescriptionPart2 = grasshopperDescription.Split('<',StringSplitOptions.None)[1].Trim().Replace("#>", (Effect * 100).ToString("0.##"));
                string grasshopperDescriptionPart3 = grasshopperDescription.Split('<',StringSplitOptions.None)[2].Trim().Replace("#>", Duration.ToString("0.##"));
                _compendiumStatText = grasshopperDescriptionPart1 + " " + grasshopperDescriptionPart2 + " " + grasshopperDescriptionPart3;
                break;
            case PowerUpID.KISSINGBUG:
                string kissingbugDescription = "Restores <#> + <#>% missing health instantenously.".Localize();
                string kissingbugDescriptionPart1 = kissingbugDescription.Split('<', StringSplitOptions.None)[0].Trim();
                // The first marker takes Effect as flat HP and the second takes BonusEffect as a
                // percent; e.g. 5 and 0.1 read "Restores 5 + 10% missing health...".
                string kissingbugDescriptionPart2 = kissingbugDescription.Split('<',StringSplitOptions.None)[1].Trim().Replace("#>", Effect.ToString("0.##"));
                string kissingbugDescriptionPart3 = kissingbugDescription.Split('<',StringSplitOptions.None)[2].Trim().Replace("#>", (BonusEffect * 100f).ToString("0.##"));
                _compendiumStatText = kissingbugDescriptionPart1 + " " + kissingbugDescriptionPart2 + " " + kissingbugDescriptionPart3;
                break;
            case PowerUpID.BLACKBUTTERFLY:
                // This template has a single marker, so a direct Replace of "<#>" does the job
                // without splitting.
                _compendiumStatText = "Automatically fills up the special attack meter and prevents decay for <#> seconds.".Localize().Replace("<#>", Duration.ToString("0.##"));
                break;
            case PowerUpID.LADYBUG:
                string ladybugDescription = "Negates <#> instances of damage for up to <#> seconds.".Localize();
                string ladybugDescriptionPart1 = ladybugDescription.Split('<', StringSplitOptions.None)[0].Trim();
                // Effect is a count shown as stored; e.g. 3 with Duration 10 reads "Negates 3
                // instances of damage for up to 10 seconds."
                string ladybugDescriptionPart2 = ladybugDescription.Split('<',StringSplitOptions.None)[1].Trim().Replace("#>", Effect.ToString("0.##"));
                string ladybugDescriptionPart3 = ladybugDescription.Split('<',StringSplitOptions.None)[2].Trim().Replace("#>", Duration.ToString("0.##"));
                _compendiumStatText = ladybugDescriptionPart1 + " " + ladybugDescriptionPart2 + " " + ladybugDescriptionPart3;
                break;
            case PowerUpID.RAREBUG:
                // Fixed text with no values filled in.
                _compendiumStatText = "Permanently increases the value of a character's stat.".Localize();
                break;
        }
    }
    
}
