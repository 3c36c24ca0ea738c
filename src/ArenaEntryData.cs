/*
 * Cost and participation fields shared by the arena entry modes, plus a two-pick variant that
 * fills them from a JSON object.
 */
using Wizard;

public abstract class ArenaEntryDataBase
{
    public bool isJoin;
    public int crystalCost;
    public int rupyCost;
    public int ticketCost;
    public int DailyLimit;
    public int DailyCount;
    public PlayerStaticData.LootBoxType LootBoxType { get; set; }
}

public class ArenaTwoPickData : ArenaEntryDataBase
{
    /// <summary>
    /// Reads is_join, cost, rupy_cost and ticket_cost. DailyLimit and DailyCount stay at zero here,
    /// and the loot box type is always set to two-pick.
    /// </summary>
    public ArenaTwoPickData(LitJson.JsonData data)
    {
        isJoin = data["is_join"].ToBoolean();
        crystalCost = data["cost"].ToInt();
        rupyCost = data["rupy_cost"].ToInt();
        ticketCost = data["ticket_cost"].ToInt();
        LootBoxType = PlayerStaticData.LootBoxType.TWOPICK;
    }
}
