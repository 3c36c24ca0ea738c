/// <summary>Values the battle compares card parameters against.</summary>
public static class CostUtil
{
    /// <summary>Classes as the card filters name them.</summary>
    public static class Clan
    {
        /// <summary>A card of no class (neutral).</summary>
        public const CardBasePrm.ClanType BATTLECARD_CLAN_NOTHING = CardBasePrm.ClanType.NEUTRAL;
    }
}
