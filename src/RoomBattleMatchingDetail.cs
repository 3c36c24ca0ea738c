/// <summary>
/// Holds two integer state codes, battle_state and matching_state, for room matching.
/// </summary>
public class RoomBattleMatchingDetail
{
    public int battle_state;
    public int matching_state;
}
