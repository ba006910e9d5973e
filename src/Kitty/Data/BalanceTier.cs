/// <summary>
/// Four balance tiers, declared in the order S, A, B, C.
/// </summary>
public enum BalanceTier
{
    STier,
    ATier,
    BTier,
    CTier
}
