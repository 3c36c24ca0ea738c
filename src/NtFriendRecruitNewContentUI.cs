/*
 * Runs the newcomer side of friend recruitment. It offers sub-tabs that switch between the "not
 * yet joined" page and the mission page, a reward preview list, and either a code entry form or
 * the card of the player this user is already linked with. InitData must be called first: it wires
 * the toggles, buttons and input, fills the preview table from Data.NtFriendRecruitActivityInfo,
 * and chooses which block to show. Submitting a code first searches for the user, then on
 * confirmation sends an invite request and maps its error codes to dialogs. The player-asset
 * loader is cleared at init and on destroy.
 */
using System;
using System.Collections.Generic;
using static Cute.Toolbox;
using UnityEngine;
using Wizard;

public class NtFriendRecruitNewContentUI : MonoBehaviour
{
	/// <summary>サブタブの協力者はまだ未加入</summary>
	[SerializeField]
	private UIToggle	_sureTg;

	/// <summary>サブタブのミッション達成数</summary>
	[SerializeField]
	private UIToggle	_missionTg;


	/// <summary>ミッション達成数赤点</summary>
	[SerializeField]
	private UISprite	_missionRed;

	/// <summary>ミッション達成数着数表示</summary>
	[SerializeField]
	private UILabel		_missionRedNum;

	/// <summary>協力者まだ未加入が表示されているコンポーネント全体</summary>
	[SerializeField]
	private GameObject	_sureContent;

	/// <summary>期間設定表示するのボタン</summary>
	[SerializeField]
	private GameObject	_sureDetailBt;

	/// <summary>報酬表示スクロールビュー</summary>
	[SerializeField]
	private UIScrollView	_sureRewardScrollView;

	/// <summary>報酬表示領域</summary>
	[SerializeField]
	private UITable			_sureRewardWrapContent;

	/// <summary>報酬アイテム</summary>
	[SerializeField]
	private NtFriendRecruitRewardItem	_sureRewardItemOri;

	[SerializeField]
	private BoxCollider	_sureDragArea;

	[SerializeField]
	private GameObject	_submitContent;

	[SerializeField]
	private GameObject	_submitBt;
	[SerializeField]
	private UIInput		_submitCodeInput;

	[SerializeField]
	private GameObject	_sureSureContent;

	[SerializeField]
	private NtFriendRecruitPlayerItem	_surePlayerItem;

	private NtFriendRecruitPlayerLoad _playerLoad = new NtFriendRecruitPlayerLoad();

	[SerializeField]
	private NtFriendRecruitActivity _parent;
	private ResourceHandler _resourceHandler;

    /// <summary>
    /// データ設定
    /// </summary>
    public void InitData(ResourceHandler resourceHandler)
    {
        NtFriendRecruitActivityInfo info = Data.NtFriendRecruitActivityInfo;

		_resourceHandler	= resourceHandler;

        // The loader is cleared before any new asset load is started for the linked player.
        _playerLoad.LoadClear();

		// 招待中タブをクリックしたら表示中の画面を切り替える
		EventDelegate.Add (_sureTg.onChange, () =>
			{
				// UIToggle raises onChange both when turned on and when turned off, so the
				// handlers check the value themselves.
				this.onTogSureClick();
			});

		// ミッションタブをクリックしたら表示中の画面を切り替える
		EventDelegate.Add (_missionTg.onChange, () =>
			{
				this.onTogMissionClick();
			});

        // 赤点を更新
        RefreshRedPoint();

        // 期間設定表示するボタン
        UIEventListener.Get( _sureDetailBt ).onClick	= onClickDetail;

        // 提出ボタン
        UIEventListener.Get( _submitBt ).onClick	= onClickSubmit;
        // The submit button starts grey and is only enabled once the input reaches 9 characters.
        UIManager.SetObjectToGrey( _submitBt, true );

        // 入力テキスト
        _submitCodeInput.onChange.Add( new EventDelegate(new EventDelegate.Callback(OnInputChange) ) );

        // 報酬マスタで表示制御するものを作って
        UIManager.RefreshTableItem<NtFriendRecruitRewardItem>(
            _sureRewardWrapContent,

            info.RewardPreviewList.Count,
            _sureRewardItemOri,
            (rewardItem, index) =>
            {
                // One preview row is built per RewardPreviewList entry, with _sureRewardItemOri as
                // the template.
                rewardItem.SetData( info.RewardPreviewList[ index ], _resourceHandler );
            }
        );

		// 最初は全部非表示
		_submitContent.SetActive( false );
		// Both blocks are hidden first, so exactly one of them ends up shown by the branch below.
		_sureSureContent.SetActive( false );

		// The linked-player block is shown only when that data exists and IsSure is true;
		// otherwise the code entry form appears.
		if(info.SurePlayerDataForNewer != null && info.SurePlayerDataForNewer.IsSure)
		{
            // 表示する
            _sureSureContent.SetActive( true );

			// プレイヤーの画像設定も先にしとく
			_parent.StartCoroutine(_playerLoad.LoadAssetGroup(_parent, new List<NtFriendRecruitActivityInfo.FRPlayerInfo>(){info.SurePlayerDataForNewer}, null));

            // リストに設定する
			_surePlayerItem.SetPlayerData (
				info.SurePlayerDataForNewer,
				_playerLoad.LoadedList,
				null,
                null,
                // 送るボタン
                (playerInfo) =>
                {
                    // 友人メンバー画面に遷移してあげて
					_parent.SendToPlayer( playerInfo );
                }
			);
		}
		else
		{
			// コードいれる方を出して置く
			_submitContent.SetActive( true );
		}
    }

    /// <summary>
    /// 未報酬受取があった場合報酬タブに赤点を表示する
    /// </summary>
    public void RefreshRedPoint()
    {
		// 報酬受け取り可能なミッション数
		var receivedCount = Data.NtFriendRecruitActivityInfo.MissionInfoList.FindAll(
			missionData => missionData.Status == 1).Count;

		// The badge is shown only when at least one mission is claimable (Status 1). The number is
		// written even when it is 0.
		MonoUtils.SetActive(_missionRed, receivedCount > 0);
		_missionRedNum.text = receivedCount.ToString();
	}

    private void onClickDetail(GameObject go)
    {
        // Opens a simple-browser web view built from two system text entries.
        UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(
            Data.SystemText.Get("Nt_FriendRecruit_0007"),
            Data.SystemText.Get("Nt_FriendRecruit_0008"),
            null,
            null,
            webViewType: WebViewHelper.WebViewType.SimpleBrowser
        );
    }

    private void onClickSubmit(GameObject go)
    {
		// An empty input returns before any request is made.
		if( _submitCodeInput.value == "" )
		{
			return;
		}

		int viewerId = int.Parse(_submitCodeInput.value);

		FriendUserSearchTask task = new FriendUserSearchTask();
        SystemText txt = Data.SystemText;

		task.SetParameter(viewerId);
		// The search result is read from Data.SearchUserInfo after success, and a dialog then asks
		// to confirm the found name and viewer ID. No failure handler is passed for the search.
		StartCoroutine( NetworkManager.Connect( task
            , (resultCode) =>
            {
                UserFriend user = Data.SearchUserInfo.data.user;

                DialogBase dlg = UIManager.GetInstance().CreateDialogClose(false);
                dlg.SetTitleLabel( txt.Get("Nt_FriendRecruit_0009") );
                dlg.SetText( txt.Get(
                        "Nt_FriendRecruit_0010"
                        ,new string[]
                        {
                            user.name
                            ,user.viewerId.ToString()
                        }
                    )
                    ,false
                );
                dlg.SetButtonLayout( DialogBase.ButtonLayout.BlueBtn_CancelBtn );
                dlg.SetButtonText( Data.SystemText.Get("Nt_FriendRecruit_0009" ));

                // ok 協力者申請
                dlg.onPushButton1	= () =>
                {
					FriendRecruitInviteHandleTask	task2	= new FriendRecruitInviteHandleTask();

					task2.SetParameter( viewerId );
					StartCoroutine( NetworkManager.Connect( task2
                        , (rCode) =>
						{
							UIManager.GetInstance().CreateConfirmationDialog(
							txt.Get("Nt_FriendRecruit_0011"),
							txt.Get("Nt_FriendRecruit_0012"),
							null,
							"");
						}
						, null
						, (rCode) =>
						{
							// Each known invite error code shows its own dialog and returns, so at
							// most one dialog appears. 99722 additionally moves to MyPage when the
							// dialog is confirmed. Codes not listed get no dialog here.
							if( rCode == 99724 )
							{
								 UIManager.GetInstance().CreateConfirmationDialog(txt.Get("Nt_FriendRecruit_0013"), txt.Get("Nt_FriendRecruit_0009"), null, "");
								 return;
							}
							if( rCode == 99723 )
							{
							      UIManager.GetInstance().CreateConfirmationDialog(txt.Get("Nt_FriendRecruit_0014"), txt.Get("Nt_FriendRecruit_0009"), null, "");
								  return;
							}
							if( rCode == 99725 )
							{
							      UIManager.GetInstance().CreateConfirmationDialog(txt.Get("Nt_FriendRecruit_0015"), txt.Get("Nt_FriendRecruit_0009"), null, "");
								  return;
							}
							if( rCode == 99726 )
							{
							      UIManager.GetInstance().CreateConfirmationDialog(txt.Get("Nt_FriendRecruit_0016"), txt.Get("Nt_FriendRecruit_0009"), null, "");
								  return;
							}
							if (rCode == 99722)
							{
								UIManager.GetInstance().CreateConfirmationDialog(
								Data.SystemText.Get("Nt_FriendRecruit_0046"), "",
								() => {
								UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, null, null);
								}, 
								"");
								return;
							}

							if (rCode == 99728)
							{
								UIManager.GetInstance().CreateConfirmationDialog(
								Data.SystemText.Get("Nt_FriendRecruit_0048"), "",
								null, 
								"");
								return;
							}

							if (rCode == 99727)
							{
								UIManager.GetInstance().CreateConfirmationDialog(
								Data.SystemText.Get("Nt_FriendRecruit_0021"), "",
								null, 
								"");
							}
						}
						, true, false, true, true)
					);
                };
            }
            , null
            , null
            , true
            , false
            , true
            , true
        ));

		return;
    }

    private void onTogSureClick()
    {
        // The handler acts only when the toggle turns on, so switching tabs triggers one parent
        // refresh rather than two.
        if (_sureTg.value)
        {
            _parent.RefreshUIType(NtFriendRecruitActivity.EUIType.NewSure);
        }
    }

    private void onTogMissionClick()
    {
        if (_missionTg.value)
        {
            _parent.RefreshUIType(NtFriendRecruitActivity.EUIType.NewMission);
        }
    }

    /// <summary>入力テキストの文字数9以上かチェックしてボタン表示を更新</summary>
    private void OnInputChange()
    {
        // Only length is checked. "12345678" keeps the button grey, while any 9 characters enable
        // it.
        if( _submitCodeInput.value.Length >= 9 )
        {
            UIManager.SetObjectToGrey( _submitBt, false, true );
            return;
        }

        UIManager.SetObjectToGrey( _submitBt, true, true );
    }

    /// <summary>
    /// 自身の表示・非表示を設定する
    /// </summary>
    /// <param name="uiType">引数</param>
    public void RefreshUIType(NtFriendRecruitActivity.EUIType uiType)
    {
        // NewSure shows the panel together with the sure content. NewMission shows the panel
        // without it. Every other type hides both.
        switch (uiType)
        {
            case NtFriendRecruitActivity.EUIType.NewSure:
            {
                this.gameObject.SetActive(true);
                _sureContent.SetActive( true );
                break;
            }
            case NtFriendRecruitActivity.EUIType.NewMission:
            {
                this.gameObject.SetActive(true);
                _sureContent.SetActive( false );
                break;
            }
            default:
            {
                this.gameObject.SetActive(false);
                _sureContent.SetActive( false );
                break;
            }
        }
    }

    /// <summary>
    /// のぞいたブロックの終了処理
    /// </summary>
    void OnDestroy()
    {
        // 破棄します.
        _playerLoad.LoadClear();
    }
}
