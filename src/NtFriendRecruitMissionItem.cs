/*
 * Renders one friend-recruit mission row: a title, the reward icon and text, a progress gauge, a
 * claim button or "received" label, and a row of achievement stars. SetData stores the mission,
 * the resource handler and the claim callback, then SetMission picks a state from Status (0
 * running, 1 claimable, 2 received). Each state method calls SetType, then SetMissionCommon, then
 * SetMissionStars, passing cleared as true only for the received state. The claim button forwards
 * the stored mission and this row to the callback, and the caller does the network work.
 */
using System;
using AdvHashUtil;
using Cute;
using static Cute.Toolbox;
using UnityEngine;
using Wizard;

public class NtFriendRecruitMissionItem : UIBase
{
	/// <summary>
	/// SetType treats PointRunning like Nonattainment and PointReceived like AlreadyReceived.
	/// SetMission itself only produces Nonattainment, Reward and AlreadyReceived.
	/// </summary>
	public enum MissionType
	{
		None,
		Reward,					// 報酬受け取り可能
		Nonattainment,			// 未達成
		AlreadyReceived,		// 受取済
        PointRunning,		// 未達成
		PointClear,		    // 報酬受け取り可能
		PointReceived,		// 受取済
	}

	public GameObject goButtonReward;
	public UITexture missionIconTexture;
	public UILabel labelMissionTitle;
	public UILabel labelMissionData;

	// Achievement 用の星
	[SerializeField]
	private UITable StarTable;
	[SerializeField]
	private UISprite StarOriginal;

	[SerializeField]
	private UIWidget _StarsWidget;

	// ゲージ
	[SerializeField]
	private UISprite GaugeBg;

	[SerializeField]
	private UISprite GaugeFg;

	[SerializeField]
	private UILabel GaugeLabel;

	[SerializeField]
	private UILabel FinishLabel;


	private ResourceHandler _resourceHandler;

	/// <summary>
	/// アチーブメントの最大星数.
	/// </summary>
	private const int	ACHIEVEMENT_STARS_MAX = 5;

	private NtFriendRecruitActivityInfo.FRMissionInfo _missionInfo;

	/// <summary>
	/// Plain assignment in SetData replaces any earlier handler, so a reused row only calls the
	/// latest callback.
	/// </summary>
	private event Action<NtFriendRecruitActivityInfo.FRMissionInfo, NtFriendRecruitMissionItem> _onRewardCallBack;

	/// <summary>ミッションデータ設定</summary>
	/// <param name="mission"></param>
	/// <param name="resourceHandler"></param>
	public void SetData(NtFriendRecruitActivityInfo.FRMissionInfo mission, ResourceHandler resourceHandler, Action<NtFriendRecruitActivityInfo.FRMissionInfo, NtFriendRecruitMissionItem> onRewardCallBack)
	{
		this._missionInfo = mission;
		this._resourceHandler = resourceHandler;
		this._onRewardCallBack = onRewardCallBack;

        // SetMissionCommon uses _resourceHandler for the reward icon, so the handler has to be
        // stored before SetMission runs.
        SetMission(mission);
	}

	/// <summary>
	/// ミッションの共通部分をセットする.
	/// </summary>
	///	 <param name="mission">設定するミッションデータ.</param>
	public void SetMissionCommon(NtFriendRecruitActivityInfo.FRMissionInfo mission)
	{
		// チケット
		bool isTicket = (mission.Reward.RewardType == 4);
		SystemText txt = Data.SystemText;

		this.labelMissionTitle.text = txt.Get("Nt_FriendRecruit_0005") + mission.Name;
		// With relative 0 the title's right anchor sits on the left edge of the stars widget, so
		// the title stretches up to where the stars begin.
		this.labelMissionTitle.rightAnchor.target = this._StarsWidget.transform;
		this.labelMissionTitle.rightAnchor.relative = 0f;   // 支点が左上なので注意

		// 交換チケット
		bool isExchangeTicket = (mission.Reward.RewardType == 254);

		// 報酬ID
		if (isTicket)
		{
			// RewardType 4 takes the ticket path, which fills both the icon and the reward text in
			// one call.
			ReceiveReward.SetTicket(mission.Reward.RewardUserGoodsId, mission.Reward.RewardNumber, missionIconTexture, labelMissionData, _resourceHandler);
		}
		else if (isExchangeTicket)
		{
			// 交換チケット用
			ReceiveReward.SetExchangeTicketTexture(mission.Reward.RewardUserGoodsId, mission.Reward.RewardNumber, missionIconTexture, labelMissionData, _resourceHandler);
		}
		else
		{
			// For all other reward types the number is cast to UserGoods.Type, and the icon and
			// the title text are set separately.
			ReceiveReward.SetTexture((UserGoods.Type)mission.Reward.RewardType, missionIconTexture, _resourceHandler);
			labelMissionData.text = ReceiveReward.getTitle((UserGoods.Type)mission.Reward.RewardType, mission.Reward.RewardUserGoodsId, mission.Reward.RewardNumber);
		}

		GaugeBg.gameObject.SetActive(true);
		// Progress is clamped to NeedProcess. FinishProcess 7 with NeedProcess 5 shows "5/5" and a
		// full bar.
		int nowValue = (mission.FinishProcess > mission.NeedProcess) ? mission.NeedProcess : mission.FinishProcess;
		int needValue = mission.NeedProcess;
		GaugeLabel.text = nowValue.ToString() + "/" + needValue.ToString();
		// The foreground is hidden when either value is 0, which also avoids dividing by a zero
		// NeedProcess. 3 out of 10 gives a fill of 0.3.
		if (nowValue != 0 && needValue != 0)
		{
			GaugeFg.gameObject.SetActive(true);
			float rate = ((float)nowValue) / ((float)needValue);
			GaugeFg.fillAmount = rate;
		}
		else
		{
			GaugeFg.gameObject.SetActive(false);
		}

		// ボタン共通処理
		UIButton	button = goButtonReward.GetComponent<UIButton>();

		// The click handler is assigned rather than added, so re-setting the row keeps a single
		// handler. The label text comes from the first UILabel under the button.
		UIEventListener.Get(goButtonReward).onClick = onClickReward;
		button.GetComponentInChildren<UILabel>().text = txt.Get("Nt_FriendRecruit_0006");
	}

	void onClickReward( GameObject go )
	{
		// コールバック.
		if (_onRewardCallBack != null)
		{
			// The row passes itself so the caller can attach the reward dialog to this row's
			// object.
			_onRewardCallBack(_missionInfo, this);
		}
	}

	public void SetMission(NtFriendRecruitActivityInfo.FRMissionInfo mission)
	{
		switch (mission.Status)
		{
			case 0:
				SetRunning(mission);
				break;
			case 1:
				SetCanReceive(mission);
				break;
			case 2:
				SetAlreadyReceived(mission);
				break;
			default:
				// Any other status only logs an error and leaves the row's previous display in
				// place.
				Debug.LogError("unkown mission status");
				break;
		}
	}

	/// <summary>
	/// タイプを切り替える
	/// </summary>
	/// <param name="typeBase">タブの切り替え</param>
	public void SetType(MissionType typeBase)
	{
		// In received states the finish label is shown and the button is hidden. In running states
		// the button stays visible but grey. In Reward the button is visible and not grey.
		FinishLabel.gameObject.SetActive(typeBase == MissionType.AlreadyReceived || typeBase == MissionType.PointReceived);
		goButtonReward.SetActive(typeBase != MissionType.AlreadyReceived && typeBase != MissionType.PointReceived);

		UIManager.SetObjectToGrey(goButtonReward, typeBase == MissionType.Nonattainment || typeBase == MissionType.PointRunning);
	}

    // Running

    /// <summary>
    /// 報酬受取前
    /// </summary>
    /// <param name="mission"></param>
    private void SetRunning(NtFriendRecruitActivityInfo.FRMissionInfo mission)
    {
        // 表示タイプを切り替える
        SetType(MissionType.Nonattainment);

        // 共通部を設定する
        SetMissionCommon(mission);

        // 星の出力
        SetMissionStars( mission, false );
    }

    // CanReceive
    /// <summary>
    /// 報酬受取可能
    /// </summary>
    /// <param name="mission"></param>
    private void SetCanReceive(NtFriendRecruitActivityInfo.FRMissionInfo mission)
    {
        // 表示タイプを切り替える
        SetType(MissionType.Reward);

        // 共通部を設定する
        SetMissionCommon(mission);

        // 星の出力
        SetMissionStars( mission, false );
    }

    // AlreadyReceived
    /// <summary>
    /// 報酬受取済み
    /// </summary>
    /// <param name="mission"></param>
    private void SetAlreadyReceived(NtFriendRecruitActivityInfo.FRMissionInfo mission)
    {
        // 表示タイプを切り替える
        SetType(MissionType.AlreadyReceived);

        // 共通部を設定する
        SetMissionCommon(mission);

        // 星の出力
        SetMissionStars( mission, true );
    }

    /// <summary>
    /// Achievement 用の星をセットアップするメソッド.
    /// </summary>
    /// <param name="mission">設定する mission データ.</param>
    private void	SetMissionStars(NtFriendRecruitActivityInfo.FRMissionInfo mission, bool cleared)
    {
        // When MaxLevel is 5 or less these values are used unchanged: MaxLevel stars, with Level
        // of them counted.
        int starMax			= mission.MaxLevel;
        int starCount		= mission.Level;

        StarOriginal.transform.localPosition = Vector3.zero;

        // まずテーブルの子をすべて非アクティブだあ.
        for( int index = 0; index < StarTable.transform.childCount; index ++ )
        {
            Transform	transStar			= StarTable.transform.GetChild( index );

            transStar.localPosition		= Vector3.zero;
            transStar.gameObject.SetActive( false );
        }

        // Above 5 levels, stars are drawn in cycles of 5. With MaxLevel 12, loopNumber is 2 and
        // sabunNum is 2. Level 7 gives 5 stars with 2 counted, Level 10 gives 5 with 5 counted,
        // and Level 0 gives 5 with 0 counted.
        if( mission.MaxLevel > ACHIEVEMENT_STARS_MAX )
        {
            // 連続性の星.
            int		loopNumber	= mission.MaxLevel / ACHIEVEMENT_STARS_MAX;
            int		sabunNum	= mission.MaxLevel % ACHIEVEMENT_STARS_MAX;

            if( mission.Level <= loopNumber * ACHIEVEMENT_STARS_MAX )
            {
                // サブループが存在する.
                // レベルアップ後.
                starMax		= ACHIEVEMENT_STARS_MAX;

                // Inside this branch Level can equal MaxLevel only when MaxLevel is a multiple of
                // 5. For example, MaxLevel 15 at Level 15 shows all 5 stars.
                if( mission.Level == mission.MaxLevel )
                {
                    // 星5でしか発生しない.
                    starCount	= ACHIEVEMENT_STARS_MAX;
                }
                else if( mission.Level > 0 && mission.Level % ACHIEVEMENT_STARS_MAX == 0 )
                {
                    // 星の数と累積レベル数が5の倍数.
                    starCount	= ACHIEVEMENT_STARS_MAX;
                }
                else
                {
                    // 一周終了後.
                    starCount	= mission.Level % ACHIEVEMENT_STARS_MAX;
                }
            }
            else
            {
                // サブループが消滅した.
                starMax	= sabunNum;

                // The final partial cycle shows only the remainder. MaxLevel 12 at Level 11 gives
                // 2 stars with 2 - 1 = 1 counted, and Level 12 gives 2 with 2 counted.
                starCount	= starMax - ( mission.MaxLevel - mission.Level );
            }
        }
            
        // レベルの数だけ星を出力する.
        for( int starIndex = 0; starIndex < starMax; starIndex ++ )
        {
            // 星を生成する.
            UISprite	starObj;

            // Child 0 is never reused as a star; star n uses child n + 1. When that child does not
            // exist, a copy of StarOriginal is instantiated.
            if( starIndex >= StarTable.transform.childCount - 1 )
            {
                // 足りないので作る.
                starObj	= (GameObject.Instantiate( StarOriginal
                    , StarOriginal.transform.localPosition
                    , StarOriginal.transform.localRotation
                ) as UISprite );
            }
            else
            {
                // 存在するものを使用する.
                starObj	= StarTable.transform.GetChild( starIndex + 1).GetComponent<UISprite>();
            }

            // Every star, reused or new, is reparented under the table and has its position and
            // scale reset before the table lays it out.
            starObj.transform.parent		= StarTable.transform;
            starObj.transform.localPosition	= Vector3.zero;
            starObj.transform.localScale	= Vector3.one;

            // Stars below the count are always filled. The star at the count is filled only when
            // cleared is true, so at Level 3 a running row fills 2 stars and a received row fills
            // 3.
            if( ( starCount == starIndex + 1 && cleared ) || starCount > starIndex + 1 )
            {
                starObj.spriteName	= "achievement_star_02";
            }
            else
            {
                starObj.spriteName	= "achievement_star_01";
            }

            starObj.gameObject.SetActive( true );
        }

        // 並び替える
        StarTable.repositionNow	= true;
    }
}
