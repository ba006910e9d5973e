// Weapons that count as one family for a character passive (Bathead's bats, Gore Golem's body parts); None for the rest.
public enum UniqueWeaponIdentifier
{
    None,
    BATS,
    BODYPART
}
