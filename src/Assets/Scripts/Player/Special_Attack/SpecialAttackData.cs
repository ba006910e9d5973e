/*
 * ScriptableObject holding a special attack's name, description, prefab and four tuning values,
 * plus InitializeStatText, which rebuilds description from a per-character template chosen by
 * playableCharacter. Templates mark values with "<#>". They are filled either by replacing the
 * marker or by splitting the text at each '<', substituting each piece's leading "#>" and
 * rejoining the pieces with single spaces. Values are formatted with "0.##" (at most two decimals,
 * e.g. 3 gives "3" and 1.5 gives "1.5"), and fractions shown as percentages are multiplied by 100
 * first.
 */
using System;
using UnityEngine;
using Utilities.Extensions;

/// <summary>
/// This lets instances be created from the editor's Create menu under "Special Attack".
/// </summary>
[CreateAssetMenu(fileName = "New Special Attack", menuName = "Special Attack")]
public class SpecialAttackData : ScriptableObject
{
    public String specialName = string.Empty;
    public String description = string.Empty;

    public GameObject specialAttackPrefab;

    /// <summary>
    /// What each of these four values means depends on the character; InitializeStatText shows
    /// which one fills each placeholder. For SonicDisruption, EffectValueCondition is the number of
    /// seconds before its projectiles are destroyed.
    /// </summary>
    public float Effect;
    public float BonusEffect;
    public float EffectValueCondition;
    public float BonusEffectValueCondition;

    public PlayableCharacter playableCharacter;

    public void InitializeStatText()
    {
        // Characters without a case here leave description unchanged.
        switch (playableCharacter)
        {
            case PlayableCharacter.RENFIELD:
                // Member access binds tighter than +, so Localize applies to the literal alone and
                // specialName is prepended to its result; the MAKEOVERRENFIELD case works the same
                // way.
                description = specialName + ": A wave of expanding energy centered on Renfield. Deals major damage to any enemy it touches.".Localize();
                break;
            case PlayableCharacter.REBECCAQ:
                // Split('<') cuts the text at each placeholder: piece 0 is the lead text, and each
                // later piece begins with "#>", which Replace turns into a value. Trimming the
                // pieces and joining them with spaces rebuilds the sentence; for example, with
                // EffectValueCondition 3 and Effect 12.5 the result ends "for 3 seconds. Each
                // bullet deals 12.5 damage."
                var rebeccaDescription = (specialName + ": Fires a barrage of bullets over a wide arc for <#> seconds. Each bullet deals <#> damage.".Localize());
                // The indexes need the localized text to hold at least as many '<' as are read, or
                // IndexOutOfRangeException is thrown; a '<' inside specialName would shift every
                // piece by one.
                var rebeccaDescriptionIndex = rebeccaDescription.Split('<')[0].Trim();
                var rebeccaDescriptionIndex2 = rebeccaDescription.Split('<')[1].Trim().Replace("#>", EffectValueCondition.ToString("0.##"));
                var rebeccaDescriptionIndex3 = rebeccaDescription.Split('<')[2].Trim().Replace("#>", Effect.ToString("0.##"));
                description = rebeccaDescriptionIndex + " " + rebeccaDescriptionIndex2 + " " + rebeccaDescriptionIndex3;
                break;
            case PlayableCharacter.TEDDYLOBO:
                var teddyDescription = (specialName + ": Decreases the cooldown on all weapons by <#>% for <#> seconds. Increases the damage of all weapons by <#>% for <#> seconds.".Localize());
                var teddyDescriptionIndex = teddyDescription.Split('<')[0].Trim();
                // Effect is a fraction, so 0.25 shows as "25%". Pieces 1 to 4 take, in order,
                // Effect as a percent, EffectValueCondition, BonusEffect as a percent and
                // BonusEffectValueCondition.
                var teddyDescriptionIndex2 = teddyDescription.Split('<')[1].Trim().Replace("#>", (Effect * 100).ToString("0.##"));
                var teddyDescriptionIndex3 = teddyDescription.Split('<')[2].Trim().Replace("#>", EffectValueCondition.ToString("0.##"));
                var teddyDescriptionIndex4 = teddyDescription.Split('<')[3].Trim().Replace("#>", (BonusEffect * 100).ToString("0.##"));
                var teddyDescriptionIndex5 = teddyDescription.Split('<')[4].Trim().Replace("#>", BonusEffectValueCondition.ToString("0.##"));
                description = teddyDescriptionIndex + " " + teddyDescriptionIndex2 + " " + teddyDescriptionIndex3 + " " + teddyDescriptionIndex4 + " " + teddyDescriptionIndex5;
                break;
            case PlayableCharacter.DRACULA:
                // Replace substitutes every "<#>", which suits this template because it has a
                // single placeholder.
                description = (specialName + ": Creates <#> swarms of bats that move across the screen and pass through enemies, dealing high damage to any they touch.").Localize().Replace("<#>", Effect.ToString("0.##"));
                break;
            case PlayableCharacter.MAKEOVERRENFIELD:
                description = specialName + ": The character is invincible, gets a speed boost, and destroys enemies on contact for <#> seconds.".Localize().Replace("<#>", EffectValueCondition.ToString("0.##"));
                break;
            case PlayableCharacter.CHEERLEADER:
                description = (specialName + ": A large metal ball with spikes that rolls around the room dealing major damage and crushing enemies for <#> seconds.").Localize().Replace("<#>", Effect.ToString("0.##"));
                break;
            case PlayableCharacter.SUNKISSEDDRACULA:
                var sunkissedDescription = (specialName + ": A swarm of burning bats come down from the sky and bomb random enemies, dealing <#> damage and a small knockback to enemies upon impact. The bombing lasts for <#> seconds.").Localize();
                var sunkissedDescriptionIndex = sunkissedDescription.Split('<')[0].Trim();
                // Damage (Effect) fills the first placeholder and duration (EffectValueCondition)
                // the second, the reverse of the REBECCAQ order.
                var sunkissedDescriptionIndex2 = sunkissedDescription.Split('<')[1].Trim().Replace("#>", Effect.ToString("0.##"));
                var sunkissedDescriptionIndex3 = sunkissedDescription.Split('<')[2].Trim().Replace("#>", EffectValueCondition.ToString("0.##"));
                description = sunkissedDescriptionIndex + " " + sunkissedDescriptionIndex2 + " " + sunkissedDescriptionIndex3;
                break;
            case PlayableCharacter.MARK:
                var markDescription = (specialName + ": Increases crit rate of all the weapons by <#>% and also increases the effect radius of all projectiles by <#>% for <#> seconds.").Localize();
                var markDescriptionIndex = markDescription.Split('<')[0].Trim();
                // The two percentages, Effect and BonusEffect, come before the duration,
                // EffectValueCondition; BonusEffectValueCondition is not shown.
                var markDescriptionIndex2 = markDescription.Split('<')[1].Trim().Replace("#>", (Effect * 100).ToString("0.##"));
                var markDescriptionIndex3 = markDescription.Split('<')[2].Trim().Replace("#>", (BonusEffect * 100).ToString("0.##"));
                var markDescriptionIndex4 = markDescription.Split('<')[3].Trim().Replace("#>", EffectValueCondition.ToString("0.##"));
                description = markDescriptionIndex + " " + markDescriptionIndex2 + " " + markDescriptionIndex3 + " " + markDescriptionIndex4;
                break;
            case PlayableCharacter.SISTERCHARLOTTE:
                description = (specialName + ": Flaming doves appear around Sister Charlotte and spin around her for <#> seconds while dealing damage to enemies. She is invincible during this time.").Localize().Replace("<#>", EffectValueCondition.ToString("0.##"));
                break;
            case PlayableCharacter.THEMAESTRO:
                var maestroDescription = (specialName + ": A bunch of cards will circle around the player as a protective barrier that increases armor by <#>%, this lasts for <#> seconds. Speed is increased by <#>% until the duration is done and inflicts <#> damage to enemies hit by the barrier.").Localize();
                var maestroDescriptionIndex = maestroDescription.Split('<')[0].Trim();
                // Values go in the order Effect as a percent, EffectValueCondition, BonusEffect as
                // a percent, BonusEffectValueCondition.
                var maestroDescriptionIndex2 = maestroDescription.Split('<')[1].Trim().Replace("#>", (Effect * 100).ToString("0.##"));
                var maestroDescriptionIndex3 = maestroDescription.Split('<')[2].Trim().Replace("#>", EffectValueCondition.ToString("0.##"));
                var maestroDescriptionIndex4 = maestroDescription.Split('<')[3].Trim().Replace("#>", (BonusEffect * 100).ToString("0.##"));
                var maestroDescriptionIndex5 = maestroDescription.Split('<')[4].Trim().Replace("#>", BonusEffectValueCondition.ToString("0.##"));
                description = maestroDescriptionIndex + " " + maestroDescriptionIndex2 + " " + maestroDescriptionIndex3 + " " + maestroDescriptionIndex4 + " " + maestroDescriptionIndex5;
                break;
            case PlayableCharacter.BATHEAD:
                var bathearDescription = (specialName + ": The player emits a large sound wave in front of them. It deals <#> damage and knockback to all enemies it hits. Enemies who are knocked back temporarily have their movement speed decreased by <#>%. The effects will last for <#> seconds.").Localize();
                var bathearDescriptionIndex = bathearDescription.Split('<')[0].Trim();
                // Effect fills the damage and EffectValueCondition the duration; BonusEffect is
                // multiplied by 10 before it is shown next to the % sign.
                var bathearDescriptionIndex2 = bathearDescription.Split('<')[1].Trim().Replace("#>", Effect.ToString("0.##"));
                var bathearDescriptionIndex3 = bathearDescription.Split('<')[2].Trim().Replace("#>", (BonusEffect * 10).ToString("0.##"));
                var bathearDescriptionIndex4 = bathearDescription.Split('<')[3].Trim().Replace("#>", EffectValueCondition.ToString("0.##"));
                description = bathearDescriptionIndex + " " + bathearDescriptionIndex2 + " " + bathearDescriptionIndex3 + " " + bathearDescriptionIndex4;
                break;
            case PlayableCharacter.MINAHARKER:
                description = (specialName + ": Big spiky thorns will appear within a large area around Mina, hitting enemies for <#> damage with a decent knockback effect.").Localize().Replace("<#>", Effect.ToString("0.##"));
                break;
            case PlayableCharacter.RICHARDTHEWEREWOLF:
                // string.Replace would put one value into every "<#>", but these templates need
                // different values, so the ReplaceFirst calls are chained with Effect first and
                // EffectValueCondition second.
                description = (specialName + ": The player releases a howl and is invincible for <#> seconds. A gang of wolves spawn from behind the player and follow him around like familiars for <#>s while dealing damage.").Localize().ReplaceFirst("<#>", Effect.ToString("0.##")).ReplaceFirst("<#>", EffectValueCondition.ToString("0.##"));
                break;
            case PlayableCharacter.REDDEATH:
                description = (specialName + ":  The clock hands will spin, damaging enemies they pass through in a wide area around the user by <#> damage per 0.25s to enemies for <#> seconds.").Localize().ReplaceFirst("<#>", Effect.ToString("0.##")).ReplaceFirst("<#>", EffectValueCondition.ToString("0.##"));
                break;
            case PlayableCharacter.GOREGOLEM:
                // Values go in the order EffectValueCondition, Effect, BonusEffect as a percent,
                // BonusEffectValueCondition.
                description = (specialName + ": The Gore Golem throws a bigger severed head which explodes in the air and rains down smaller, rapid heads across the entire floor for <#> seconds. They deal <#> damage per hit. The user gains <#>% power for <#> seconds.").Localize().ReplaceFirst("<#>", EffectValueCondition.ToString("0.##"))
                    .ReplaceFirst("<#>", Effect.ToString("0.##")).ReplaceFirst("<#>", (BonusEffect * 100).ToString("0.##")).ReplaceFirst("<#>", BonusEffectValueCondition.ToString("0.##"));
                break;
            case PlayableCharacter.REMYBROUSSARD:
                // Duration (EffectValueCondition) comes before damage (Effect) here, matching the
                // order in the text.
                description = (specialName + ": Two flaming wheels spin around the player for <#> seconds while slowly expanding. It deals <#> damage to enemies and once it reaches its max range, it will knockback enemies.").Localize().ReplaceFirst("<#>", EffectValueCondition.ToString("0.##")).ReplaceFirst("<#>", Effect.ToString("0.##"));
                break;
        }
    }
}
