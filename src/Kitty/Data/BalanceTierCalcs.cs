public static class BalanceTierCalcs
{
    /// <summary>
    /// Lower tiers are drawn more often. For example, a C tier talent is drawn 1.35 / 0.225 = 6
    /// times as often as an S tier one. Unlisted tiers fall back to 1.
    /// </summary>
    public static float SpawnWeightMulti(BalanceTier tier)
    {
        return tier switch
        {
            BalanceTier.STier => 0.225f,
            BalanceTier.ATier => 0.5f,
            BalanceTier.BTier => 1f,
            BalanceTier.CTier => 1.35f,
            _ => 1f
        };
    }

    public static float DamageMulti(BalanceTier tier)
    {
        return tier switch
        {
            //since the s tier adds more weight immediately when levelling up, makes sense that his doesnt also do a lot of damage immediately when spawning
            BalanceTier.STier => 1f,
            BalanceTier.ATier => 1f,
            BalanceTier.BTier => 1f,
            BalanceTier.CTier => 0.75f,
            _ => 1f
        };
    }
}
