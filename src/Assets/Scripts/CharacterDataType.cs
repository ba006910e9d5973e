namespace CalveDex.Managers
{
    // The layers of a character's stats: its base data, then one modifier layer each (GameplayManager skips the first).
    public enum CharacterDataType
    {
        Base,
        StatModifierShopUpgrade,
        StatModifierRareBug,
        StatModifierCharacterPassive,
        StatModifierTalent,
        StatModifierWeapon,
        StatModifierFamiliarPassive,
        StatModifierPartner,
        StatModifierPowerUp,
        StatModifierCoffin,
        StatModifierRoom,
        StatModifierEnemy,
        StatModifierNightmareMode
    }
}
