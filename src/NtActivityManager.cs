/// <summary>
/// The cheer activity of rank battles, as the server last told it: what my page shows of it, the
/// camps' images of both sides in a rank battle, and the camp's currency before and after the
/// last rank battle.
/// </summary>
public class NtActivityManager
{
    private static NtActivityManager _instance;

    public static NtActivityManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new NtActivityManager();
        }
        return _instance;
    }

    /// <summary>My page's text and image of the activity (null: none running).</summary>
    public string MypageRankBattleDes { get; set; }
    public string MypageRankBattleImg { get; set; }

    /// <summary>The camp images of the player's side and the opponent's in a rank battle.</summary>
    public string RankBattleMyImg { get; set; }
    public string RankBattleEnemyImg { get; set; }

    /// <summary>The player's camp and its currency before and after the last rank battle.</summary>
    public string RankBattleFinishCampName { get; set; }
    public int RankBattleFinishCurrency_type { get; set; }
    public int RankBattleFinishCurrency_id { get; set; }
    public long RankBattleFinishCurrency_before { get; set; }
    public long RankBattleFinishCurrency_after { get; set; }
}
