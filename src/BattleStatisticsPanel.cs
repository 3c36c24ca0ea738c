/*
 * Shows the end-of-battle statistics comparison. Setup hands each side's PlayCardData to the two
 * BattleStatisticsPlayer cards, caches the data and fills the center labels with turn, life,
 * damage, destroy, evolve and extra-draw values. FadeIn and FadeOut move both side cards and tween
 * the center UIPanel alpha with iTween, which reports progress to OnUpdateAnime and the end to
 * OnCompleteAnime, where OnFadeCallback learns which fade finished. SetStatus applies the shown or
 * hidden end state at once, with no animation. Setup must run first, because it caches the center
 * panel that the tween writes to.
 */
using UnityEngine;
using System;
using Wizard;

public class BattleStatisticsPanel : MonoBehaviour
{
	#region SerializeField

	[SerializeField]
	public BattleStatisticsPlayer playerStatistics;

	[SerializeField]
	public BattleStatisticsPlayer enemyStatistics;

	[SerializeField]
	private GameObject centerFrame;

	[SerializeField]
	private UILabel labelTurnHead;

	[SerializeField]
	private UILabel labelTurnCnt;

	[SerializeField]
	private UILabel labelHealthCenter;

	[SerializeField]
	private UILabel labelHealthPlayer;

	[SerializeField]
	private UILabel labelHealthEnemy;

	[SerializeField]
	private UILabel labelDamageCenter;

	[SerializeField]
	private UILabel labelDamagePlayer;

	[SerializeField]
	private UILabel labelDamageEnemy;

	[SerializeField]
	private UILabel labelDestroyCenter;

	[SerializeField]
	private UILabel labelDestroyPlayer;

	[SerializeField]
	private UILabel labelDestroyEnemy;

	[SerializeField]
	private UILabel labelEvoCenter;

	[SerializeField]
	private UILabel labelEvoPlayer;

	[SerializeField]
	private UILabel labelEvoEnemy;

	[SerializeField]
	private UILabel labelExtraCenter;

	[SerializeField]
	private UILabel labelExtraPlayer;

	[SerializeField]
	private UILabel labelExtraEnemy;
	#endregion

	// Fieldの一時的データ
	private BattleResultUIController.PlayCardData playerData;
	private BattleResultUIController.PlayCardData enemyData;
	/// <summary>
	/// Cached by Setup; OnUpdateAnime writes its alpha on every tween step, so it is null until
	/// Setup has run.
	/// </summary>
	private UIPanel centerPanel;


	/// <summary>
	/// パネルの状態
	/// </summary>
	public enum PanelStatus
	{
		Idle,
		FadeIn,
		FadeOut,
	}
	/// <summary>
	/// Records which fade is running, so that OnCompleteAnime can tell the callback whether the
	/// panel ended shown or hidden.
	/// </summary>
	private PanelStatus _status = PanelStatus.Idle;

	/// <summary>
	/// Receives true when a fade-in ends and false when a fade-out ends; it may be left null.
	/// </summary>
	public System.Action<bool> OnFadeCallback;

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(BattleResultUIController.PlayCardData player, BattleResultUIController.PlayCardData enemy, bool isWin)
    {
        // Only the player card gets the win flag; the enemy uses the one-argument overload, which
        // leaves its frame sprite unchanged.
        playerStatistics.Setup(player, isWin);
        enemyStatistics.Setup(enemy);

        playerData = player;
        enemyData = enemy;

        centerPanel = centerFrame.GetComponent<UIPanel>();

        // Runs after the data fields are assigned, because it reads both of them.
        UpdateCenterPanel();
       
        _status = PanelStatus.Idle;
    }

	/// <summary>
	/// フェードイン
	/// </summary>
	public void FadeIn()
	{
		_status = PanelStatus.FadeIn;

		playerStatistics.FadeIn();
		enemyStatistics.FadeIn();

		// iTween sends OnUpdateAnime to this GameObject with values from 0 to 1 over 0.5 seconds,
		// then sends OnCompleteAnime.
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from",0f,"to",1f,"time",0.5f,"onupdate","OnUpdateAnime",
			"oncomplete","OnCompleteAnime","easetype",iTween.EaseType.easeOutExpo
			));
	}

	/// <summary>
	/// フェードアウト
	/// </summary>
	public void FadeOut()
	{
		_status = PanelStatus.FadeOut;

		playerStatistics.FadeOut();
		enemyStatistics.FadeOut();

		// Mirrors FadeIn with alpha going from 1 down to 0; both fades share the same update and
		// complete handlers.
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from",1f,"to",0f,"time",0.5f,"onupdate","OnUpdateAnime",
			"oncomplete","OnCompleteAnime","easetype",iTween.EaseType.easeOutExpo
			));
	}

	void OnUpdateAnime(float val)
	{
		centerPanel.alpha = val;
	}

	void OnCompleteAnime()
	{
		// If the status is already Idle, no callback fires and the status stays Idle.
		if(_status == PanelStatus.FadeIn)
		{
			if(OnFadeCallback != null)
				OnFadeCallback(true);
		}
		else if(_status == PanelStatus.FadeOut)
		{
			if(OnFadeCallback != null)
				OnFadeCallback(false);
		}

		_status = PanelStatus.Idle;
	}

    /// <summary>
    /// SetStatus
    /// </summary>
    /// <param name="isShowStatus"></param>
    public void SetStatus(bool isShowStatus)
    {
        // Sets the final alpha directly, with no tween, so OnFadeCallback is not called.
        if (isShowStatus)
            centerFrame.GetComponent<UIPanel>().alpha = 1.0f;
        else
            centerFrame.GetComponent<UIPanel>().alpha = 0.0f;

        playerStatistics.SetStatus(isShowStatus);
        enemyStatistics.SetStatus(isShowStatus);
    }

	/// <summary>
	/// ランクを更新する
	/// </summary>
	public void UpdateRank(int rankLevel, bool isPlayer) 
	{
		// The panel only forwards the rank; BattleStatisticsPlayer decides whether the icon
		// changes.
		if(isPlayer)
			playerStatistics.UpdatePlayerRank(rankLevel);
		else
			enemyStatistics.UpdatePlayerRank(rankLevel);
	}


	void UpdateCenterPanel()
	{
		// The larger of the two turn counts is shown as the single turn figure; with player 8 and
		// enemy 7 the label reads "8".
		labelTurnCnt.text = Mathf.Max(playerData.Turn,enemyData.Turn).ToString();
		labelHealthPlayer.text = playerData.PlayerLife.ToString();
		labelHealthEnemy.text = enemyData.PlayerLife.ToString();

		// Formats normal and hero damage as one pair; NormalDamage 12 and HeroDamage 5 give
		// "12/5".
		labelDamagePlayer.text = string.Format("{0}/{1}",playerData.NormalDamage,playerData.HeroDamage);
		labelDamageEnemy.text = string.Format("{0}/{1}",enemyData.NormalDamage,enemyData.HeroDamage);

		labelDestroyPlayer.text = playerData.KillNormalCard.ToString();
		labelDestroyEnemy.text = enemyData.KillNormalCard.ToString();

		labelEvoPlayer.text = playerData.EvolCnt.ToString();
		labelEvoEnemy.text = enemyData.EvolCnt.ToString();

		labelExtraPlayer.text = playerData.ExtraDraw.ToString();
		labelExtraEnemy.text = enemyData.ExtraDraw.ToString();
	}
    
}
