/*
 * Rank match result built on MatchFinishBase. It adds battle and master point values, win streak
 * data, promotion match state, rank protection flags, a home dialog payload and NtActivityData.
 */
using Wizard;

public class RankMatchFinishDetail : MatchFinishBase
{
	/**
	対戦前ポイント
	*/
	public int before_battle_point;

	/**
	獲得ランク
	*/
	public int user_rank;

	/**
	獲得ポイント
	*/
	public int battle_point;

	/**
	対戦後ポイント
	*/
	public int after_battle_point;

	public int before_master_point;
	
	/**  マスターポイントの獲得量 */
	public int master_point;

	public int after_master_point;
	
	/*
	 * 通常の連勝数
	 */
	public int successive_win_number;

	/*
	 * 通常連勝ボーナスの付与値
	 */
	public int successive_win_bonus;
	
	public int user_rank_total_win_count;

	public MyPageHomeDialogData HomeDialogData;
	
	// 昇格戦モードの時にだけ使う
	public UserPromotionMatch user_promotion_match;

	public int rankMatchCount;
	
	// 現在の勝利数
	public int rankMatchWinCount;

	/// <summary>
	/// Holds the five integer values that NtActivityData reads from JSON.
	/// </summary>
	public NtActivityData nt_activity_data;

	// 昇格保護対象かどうか
	public int rank_protect_trigger;
	// 昇格保護設定が開始されたか
	public int rank_protect_setting;
}
