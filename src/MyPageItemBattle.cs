/*
 * Runs the battle tab of the my-page menu, which shows three card panels for free, rank and room
 * matches. Tapping a card slides it left, fades the other two and brings in a submenu from the
 * right. Initialize saves the default positions that Show and the submenus later restore, and Show
 * puts the three panels back and rebinds the card buttons through ShowCardPanelMenu.
 * OnMyPageInfoReceive reloads the rank icons as one asset group, held in _rankIconPathList until
 * OnClose releases it. Free and rank taps go through FormatSelectCommon and a chosen format leads
 * to a deck request, while room creation and joining both end in JoinRoom and JoinRoomSub.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using RoomMatch = Wizard.RoomMatch;
using Tutorial;
using Zenvalor;
using Cute;
using static Cute.Toolbox;
/// <summary>
/// Battle tab of the my-page menu; the serialized fields below are scene references to the three
/// card panels, their format and room submenus, and the buttons and labels inside them.
/// </summary>
public class MyPageItemBattle : MyPageItem
{
	#region serialize field
	[SerializeField] private UIButton _freeMatchButton;
	[SerializeField] private UIButton _rankMatchButton;
	[SerializeField] private MyPageCardPanel _freeMatchCardPanel;
	[SerializeField] public MyPageCardPanel _rankMatchCardPanel;
	[SerializeField] private MyPageBattleCampaign _battleCampaignClass;

	[SerializeField] private MyPageCardPanel _roomMatchCardPanel;
	[SerializeField] private UIButton _roomMatchButton;
	[SerializeField] private UITexture _rankIcon;
	[SerializeField] private GameObject _inviteIconCardPanel;

	[SerializeField] private UIButton _roomCreateButton;
	[SerializeField] private UIButton _roomJoinButton;
	[SerializeField] private UIButton _roomWatchButton;

	[SerializeField] private GameObject _roomInviteIconOnJoinButton;

	[SerializeField] private UILabel _roomWatchLabel;

	[SerializeField] private UIButton _roomCreateNormalBattleButton;
	[SerializeField] private UIButton _roomCreate2PickBattleButton;
	[SerializeField] private UILabel _roomCreateNormalLabel;
	[SerializeField] private UILabel _roomCreateNormalCampaignEndTime;
	[SerializeField] private GameObject _roomActionRoot;
	[SerializeField] private GameObject _roomCreateTypeRoot;
	[SerializeField] private GameObject _cardPanelRoomMatch;

	[SerializeField] private GameObject _roomInviteMenuRoot;

	[SerializeField] private UIButton _roomIdInputButtonInInvite;
	[SerializeField] private UIButton _roomInviteReceiveButton;

	[SerializeField] private GameObject _inviteReceveDialog; //招待受付ダイアログ


	[SerializeField] private GameObject _formatSelectRootRankMatch;
	[SerializeField] private UIButton _rotationButtonRankMatch;
	[SerializeField] private UILabel _rotationButtonRankMatchLabel;
	[SerializeField] private UIButton _unlimitedButtonRankMatch;
	[SerializeField] private UILabel _unlimitedButtonRankMatchLabel;
	[SerializeField] private UIButton _winRewardButton;
	/// <summary>
	/// Prefab passed to MyPageRewardDialogBoxCount.Create in OnClickWinReward to build the box
	/// shown with the win-campaign reward dialog.
	/// </summary>
	[SerializeField] private GameObject _winRewardDialogBoxPrefab;

	[SerializeField] private GameObject _formatSelectRootFreeMatch;
	[SerializeField] private UIButton _rotationButtonFreeMatch;
	[SerializeField] private UILabel _rotationButtonFreeMatchLabel;
	[SerializeField] private UIButton _unlimitedButtonFreeMatch;
	[SerializeField] private UILabel _unlimitedButtonFreeMatchLabel;
	[SerializeField] private UITexture _rotationRankIcon;
	[SerializeField] private UITexture _unlimitedRankIcon;
	[SerializeField] private GameObject _roomCampaignRoot;
	[SerializeField] private GameObject _roomCampaignTimeRoot;
	[SerializeField] private UILabel _roomCampaignEndTime;

	[SerializeField] private GameObject _freeMatchPreReleaseApeal;
	[SerializeField] private UIButton _preReleaseFreeMatchButton;
	[SerializeField] private UILabel _preReleaseFreeMatchLabel;
	/// <summary>
	/// Instantiated at most once, by InitializeCardDetail, and the instance is kept in _cardDetail.
	/// </summary>
	[SerializeField] private CardDetailUI _cardDetailPrefab;

	/// <summary>
	/// Local y positions for the free-match rotation button: Show uses 163 when the pre-release
	/// free match is enabled and its button is shown, and 57 otherwise.
	/// </summary>
	private const int FREE_MATCH_TOP_BUTTON_Y_NORMAL = 57;
	private const int FREE_MATCH_TOP_BUTTON_Y_PRE_ROTATION = 163;
	/// <summary>
	/// Positions the rank-match rotation and unlimited buttons take while the win-reward campaign
	/// is running and its button is visible; outside the campaign their saved default positions are
	/// restored instead.
	/// </summary>
	private readonly Vector3 RANK_ROTATION_POSITION_WITH_REWARD = new Vector3(215, 106, 0);
	private readonly Vector3 RANK_UNLIMITED_POSITION_WITH_REWARD = new Vector3(215, -44, 0);

	/// <summary>
	/// Card detail view created inactive under this transform and later handed to the win-reward
	/// dialog.
	/// </summary>
	private CardDetailUI _cardDetail;

	[SerializeField] private UISprite _ntBoxSprite;
	[SerializeField] private UILabel _ntInfoLabel;
	#endregion

	/// <summary>
	/// Indexes passed to CardAnimation.OnClicked to say which of the three card panels was tapped.
	/// </summary>
	private const int CARD_INDEX_FREE_MATCH = 0;
	private const int CARD_INDEX_RANK_MATCH = 1;
	private const int CARD_INDEX_ROOM_MATCH = 2;

	/// <summary>
	/// Each plate starts null and is replaced by the return value of SetMaintenanceVisible, which
	/// receives the previous plate on every call, so the last plate is handed back on the next
	/// refresh of the same button.
	/// </summary>
	private CardPanelMaintenancePlate _roomWatchMaintenancePlate		= null;
	private CardPanelMaintenancePlate _roomCreateMaintenancePlate		= null;
	private CardPanelMaintenancePlate _roomJoinMaintenancePlate			= null;
	private CardPanelMaintenancePlate _roomCreateNormalMaintenancePlate	= null;
	private CardPanelMaintenancePlate _roomCreate2PickMaintenancePlate	= null;
	private CardPanelMaintenancePlate _freeRotationMaintenancePlate		= null;
	private CardPanelMaintenancePlate _freeUnlimitedMaintenancePlate	= null;
	private CardPanelMaintenancePlate _freePreReleaseMaintenancePlate	= null;
	private CardPanelMaintenancePlate _rankRotationMaintenancePlate		= null;
	private CardPanelMaintenancePlate _rankUnlimitedMaintenancePlate	= null;

	/// <summary>
	/// Rule settings for a room being created; OnPushRoomCreateButton replaces both with fresh
	/// instances on each press, and the rule dialogs reload saved preferences into them.
	/// </summary>
	private RoomMatch.RoomRuleSetting _roomCreateSetting;
	private RoomMatch.RoomRuleSetting _roomCreateSetting2Pick;

	/// <summary>
	/// ID entry control of the most recent StartRoomIDInput dialog; the join delegate reads its
	/// InputID when the decision button is pressed.
	/// </summary>
	private IDInput _roomInput;

	/// <summary>
	/// Asset paths of the group currently loaded for the rank display, in the order rotation icon,
	/// unlimited icon, rank card image. Empty until the first InitializeRankIcon and again after
	/// OnClose.
	/// </summary>
	private List<string> _rankIconPathList = new List<string>();

	[SerializeField] private GameObject _offlineCreateButton;
	[SerializeField] private GameObject _offlineJoinButton;
	[SerializeField] private GameObject _offlineFriendIcon;
	[SerializeField] private UILabel _offlineFriendInviteNum;
	[SerializeField] private GameObject _offlineWatchButton;
	[SerializeField] private GameObject OCFastCompetitionCreate;
	[SerializeField] private GameObject OCFastCompetitionJoin;


	[SerializeField] private GameObject _inviteFriendIcon;
	[SerializeField] private UILabel txtMatchRankDescription;

	/// <summary>
	/// Refreshes the rank display and invite badges once my-page data arrives. The large rank
	/// texture attached to _rankIcon comes from whichever format has the higher user rank.
	/// </summary>
	public override void OnMyPageInfoReceive()
	{
		base.OnMyPageInfoReceive();

		// Strict comparison, so a tie goes to Unlimited: ranks 12 and 12 load the Unlimited
		// texture, while 13 and 12 load Rotation.
		var format = (PlayerStaticData.UserRank(Format.Rotation) > PlayerStaticData.UserRank(Format.Unlimited)) ?
			Format.Rotation : Format.Unlimited;

		PlayerStaticData.LoadUserRankTexture(format);
		PlayerStaticData.AttachUserRankTexture(_rankIcon, PlayerStaticData.RankTexSize.L);

		// Also updates the per-format icons and the rank card image, loading new assets only when
		// the path list changed.
		InitializeRankIcon();

		_inviteIconCardPanel.SetActive(this.Parent.IsEnableRoomInvite);

		// Pending offline-competition invites turn the card panel invite icon on even when room
		// invites are disabled, overriding the line above.
		var ocReceiveInviteCount = OCFastCompetitionManager.GetInstance().oc_inivite_data_count;
		if (ocReceiveInviteCount > 0) {
			_offlineFriendIcon.SetActive(true);
			_inviteIconCardPanel.SetActive(true);
			// The badge holds one character: counts 1 to 9 show as digits, e.g. 3 shows "3", and
			// 10 or more shows "!".
			_offlineFriendInviteNum.text = ocReceiveInviteCount > 9 ? "!" : ocReceiveInviteCount.ToString();
		} else {
			_offlineFriendIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Records the starting positions of the objects that the menus later move or animate. Show and
	/// the submenus call RestoreDefaultPosition on them, so they depend on this having run first.
	/// </summary>
	public override void Initialize(MyPageMenu parent)
	{
		base.Initialize(parent);

		foreach (var uiObject in new[] {
			_roomCreateButton.gameObject,
			_roomJoinButton.gameObject,
			_roomWatchButton.gameObject,

			_roomCreateNormalBattleButton.gameObject,
			_roomCreate2PickBattleButton.gameObject,

			_roomCreateTypeRoot,
			_roomInviteMenuRoot,

			_formatSelectRootRankMatch,
			_formatSelectRootFreeMatch,

			_rotationButtonRankMatch.gameObject ,
			_unlimitedButtonRankMatch.gameObject,

			_roomActionRoot,


			_offlineCreateButton,
			_offlineJoinButton,
			_offlineWatchButton
		}) {
			SaveDefaultPosition(uiObject);
		}

		// Builds the card detail view that the win-reward dialog receives later.
		InitializeCardDetail();
	}

	//カード詳細UIの初期化
	private void InitializeCardDetail()
	{
		// Guard: repeated calls reuse the existing instance instead of instantiating a second one.
		if (_cardDetail != null) return;
		// Layer index looked up by name and passed to the detail view's Initialize below.
		int layer = LayerMask.NameToLayer("Detail");
		_cardDetail = UnityEngine.Object.Instantiate(_cardDetailPrefab) as CardDetailUI;
		// Parented under this page with zero offset and unit scale, then deactivated so it stays
		// hidden until opened.
		_cardDetail.transform.parent = this.transform;
		_cardDetail.transform.localPosition = Vector3.zero;
		_cardDetail.transform.localScale = Vector3.one;
		_cardDetail.gameObject.SetActive(false);

		_cardDetail.Initialize(layer, CardMaster.CardMasterId.Default);
		_cardDetail.IsShowFlavorTextButton = true;
		_cardDetail.IsShowVoiceButton = true;
		_cardDetail.IsShowEvolutionButton = true;
	}

	/// <summary>
	/// Builds the three asset paths the rank display needs and loads them as one group, but only
	/// when the list differs from the group already loaded. In both cases UpdateRankIcon then
	/// assigns the textures.
	/// </summary>
	private void InitializeRankIcon()
	{
		List<string> tmpList = new List<string>();

		// Ranks are zero-padded to two digits to form the icon name, e.g. rank 5 becomes "05" and
		// rank 12 stays "12".
		tmpList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(PlayerStaticData.UserRank(Format.Rotation).ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_L, false));
        tmpList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(PlayerStaticData.UserRank(Format.Unlimited).ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_L, false));
        // The third path is the activity image when NtActivityManager supplies one, otherwise the
        // rank card panel's own FilePath. UpdateRankIcon makes the same choice, so the texture it
        // looks up is the one in this group.
        var imgPlayerState = NtActivityManager.GetInstance().MypageRankBattleImg;
        if (!string.IsNullOrEmpty(imgPlayerState))
        {
            tmpList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(imgPlayerState, Cute.ResourcesManager.AssetLoadPathType.CardMenu, false));
        }
        else
        {
            var assetPath = _rankMatchCardPanel.FilePath;
            tmpList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetPath, Cute.ResourcesManager.AssetLoadPathType.CardMenu, false));
        }

        // LoadCheckRankIcon returns true when the count or any element differs from
        // _rankIconPathList.
        if (LoadCheckRankIcon(tmpList))
        {
            // The previous group is captured before the field is replaced. It is released inside
            // the callback, after the new group has loaded and UpdateRankIcon has moved the
            // textures onto the new assets.
            var oldFilePath = _rankIconPathList;
            _rankIconPathList = tmpList;

            Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(_rankIconPathList, () =>
            {
                UpdateRankIcon();

                // The first load, and the first one after OnClose, has an empty old list, so
                // nothing is removed.
                if (oldFilePath.Count > 0)
                {
                    Cute.Toolbox.ResourcesManager.RemoveAssetGroup(oldFilePath);
                }
            }, true);
        }
        else
        {
            // Paths unchanged: the assets are already in the loaded group, so the textures are
            // assigned without a new load.
            UpdateRankIcon();
        }
    }

	/// <summary>
	/// Assigns the loaded textures to the rotation and unlimited icons and to the rank card panel,
	/// and sets up the description label. It expects the assets of InitializeRankIcon's group to be
	/// loaded.
	/// </summary>
	private void UpdateRankIcon()
	{
		int rank;

		rank = PlayerStaticData.UserRank(Format.Rotation);
		string rotLoadFilePath = rank.ToString("00");

		rank = PlayerStaticData.UserRank(Format.Unlimited);
		string unlimitedLoadFilePath = rank.ToString("00");

		// The padded rank strings match those built in InitializeRankIcon, so these lookups hit
		// the assets of the loaded group.
		_rotationRankIcon.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(rotLoadFilePath, Cute.ResourcesManager.AssetLoadPathType.RankIcon_L, true), true) as Texture;
		_unlimitedRankIcon.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(unlimitedLoadFilePath, Cute.ResourcesManager.AssetLoadPathType.RankIcon_L, true), true) as Texture;

        var nc = NtActivityManager.GetInstance();
        // rank & playerState
        var imgPlayState = nc.MypageRankBattleImg;
        // With an activity image, that image is shown on the rank card and the description text is
        // replaced with MypageRankBattleDes. The StaticTextForUILabel component on the label is
        // disabled first, and the other path re-enables it.
        if (!string.IsNullOrEmpty(imgPlayState))
        {
            var texture = _rankMatchCardPanel.Texture;
            if (texture != null)
            {
                texture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(imgPlayState, Cute.ResourcesManager.AssetLoadPathType.CardMenu, true)) as UnityEngine.Texture;
            }

            var st = txtMatchRankDescription.GetComponent<StaticTextForUILabel>();
            if (st != null)
            {
                st.enabled = false;
            }

            this.txtMatchRankDescription.text = nc.MypageRankBattleDes;
            // Returns early so that the panel's default image below is not loaded over the
            // activity image.
            return;
        }

        // No activity image: falls back to the image at the card panel's FilePath.
        string filePath = _rankMatchCardPanel.FilePath;
        var texturePlay = _rankMatchCardPanel.Texture;
        if (texturePlay != null)
        {
            var fullPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(filePath, (Cute.ResourcesManager.AssetLoadPathType.CardMenu), true);
            texturePlay.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(fullPath, true) as UnityEngine.Texture;
        }

        // Re-enables the static text component that the activity path turns off, in case an
        // earlier call took that path.
        var rankSt = txtMatchRankDescription.GetComponent<StaticTextForUILabel>();
        if (rankSt != null)
        {
            rankSt.enabled = true;
        }
    }

	/// <summary>
	/// Releases the rank asset group and empties the path list. The next InitializeRankIcon then
	/// sees a count mismatch and reloads, and its callback finds no old group to remove.
	/// </summary>
	public override void OnClose()
	{
		base.OnClose();

		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_rankIconPathList);
		_rankIconPathList.Clear();
	}

	/// <summary>
	/// Returns true when newList differs from the loaded list. Example: loaded icons for ranks 12
	/// and 05 against new icons for 13 and 05 differ at index 0, so true. An empty loaded list
	/// against three new paths differs by count, so also true.
	/// </summary>
	private bool LoadCheckRankIcon(List<string> newList)
	{
		if (_rankIconPathList.Count != newList.Count)
		{
			return true;
		}

		for (int i = 0; i < newList.Count; ++i)
		{
			if (_rankIconPathList[i] != newList[i])
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the page to its top state of three card panels and refreshes the campaign labels,
	/// the tips and the pre-release free match entry. It then shows the card panel menu and rebinds
	/// its buttons.
	/// </summary>
	public override void Show(bool skipCardAnimation = false)
	{
		// 以前の catch-up の結果がどうであるに関わらず、ここで常に初期位置に戻すべき。

		{
			RestoreCardPanelPosition();

			//不要なgameobjectがうまい感じに下に隠れるように初期位置に戻す
			RestoreDefaultPosition(_roomCreateNormalBattleButton.gameObject);
			RestoreDefaultPosition(_roomCreate2PickBattleButton.gameObject);
			RestoreDefaultPosition(_roomCreateTypeRoot);
		}

		UpdateCampaignInfo();
		base.Show(skipCardAnimation);

		// Shows at most one first-time tip per call. If the general battle tip is still open it is
		// shown and the format-user tip is marked finished, so that tip does not appear
		// afterwards; otherwise the format-user tip is shown if it is still open.
		if (FirstTips.IsFirstTipsOpen(FirstTips.TipsType.Battle))
		{
			UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.Battle);
			FirstTips.SaveFinishFirstTips(FirstTips.TipsType.BattleBeforeFormatUser);
		}
		else if (FirstTips.IsFirstTipsOpen(FirstTips.TipsType.BattleBeforeFormatUser))
		{
			UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.BattleBeforeFormatUser);
		}

		// The pre-release free match banner and button follow
		// Prerelease.Instance.IsEnableFreeMatch, and the rotation button's y is set to match: 163
		// when enabled, 57 when not.
		_freeMatchPreReleaseApeal.SetActive(Prerelease.Instance.IsEnableFreeMatch);
		_preReleaseFreeMatchButton.gameObject.SetActive(Prerelease.Instance.IsEnableFreeMatch);
		var rotationButtonLocalPosition = _rotationButtonFreeMatch.transform.localPosition;
		rotationButtonLocalPosition.y = (Prerelease.Instance.IsEnableFreeMatch) ? FREE_MATCH_TOP_BUTTON_Y_PRE_ROTATION : FREE_MATCH_TOP_BUTTON_Y_NORMAL;
		_rotationButtonFreeMatch.transform.localPosition = rotationButtonLocalPosition;

		// Opens any tutorial registered for the battle page before the card menu is shown.
		Tutorial.NtTutorialMgr.Instance.OpenTutorialByPageId(Tutorial.NtTutorialPageId.BattlePage, this);

		ShowCardPanelMenu(skipCardAnimation);
	}

	/// <summary>
	/// Chooses what the room campaign box shows. Cases are checked in order: offline flag, lottery
	/// campaign period, Hof end time, Windfall end time, non-possession card campaign. The first
	/// match wins, and with none the box is hidden.
	/// </summary>
	private void UpdateCampaignInfo()
	{
		bool isOfflineFlag = Data.MyPage.data.IsOfflineFlag;
		// Offline: the end time label is hidden, and a fixed notice with its own sprite is shown
		// in the box instead.
		if (isOfflineFlag)
		{
			_roomCampaignEndTime.gameObject.SetActive(!isOfflineFlag);

			_ntBoxSprite.gameObject.SetActive(isOfflineFlag);
			_ntInfoLabel.gameObject.SetActive(isOfflineFlag);
			_ntInfoLabel.text = Wizard.Data.SystemText.Get("Nt_Activity_022");
			_ntBoxSprite.spriteName = "box_campaign_99";

			_roomCampaignRoot.gameObject.SetActive(true);
			return;
		}

		// Online: the end time label is visible and the offline notice is hidden for every case
		// below.
		_roomCampaignEndTime.gameObject.SetActive(!isOfflineFlag);
		_ntBoxSprite.gameObject.SetActive(isOfflineFlag);
		_ntInfoLabel.gameObject.SetActive(isOfflineFlag);

		// During the lottery campaign, the end time is converted to local time and formatted into
		// the MyPage_0048 text.
		if (Wizard.Data.MyPage.data._lotteryData.IsCampaignTimeNow())
		{
			_roomCampaignRoot.gameObject.SetActive(true);
			string strTimeEnd = Wizard.ConvertTime.ToLocal(Wizard.Data.MyPage.data._lotteryData.NtGetEndTime(), Wizard.ConvertTime.FORMAT.TIME_DATE_LONG).ToString();
			_roomCampaignEndTime.text = Wizard.Data.SystemText.Get("MyPage_0048", strTimeEnd);
		}
		else
		{
			this._roomCampaignTimeRoot.SetActive(true);

			// Hof is checked before Windfall, so if both are in NormalRuleFormatList only the Hof
			// end time is shown. The lookup assumes NormalRuleFormatEndTime has an entry for the
			// format found in the list.
			if (Wizard.Data.MyPage.data.RoomRule.NormalRuleFormatList.Contains(Format.Hof))
            {
                _roomCampaignRoot.gameObject.SetActive(true);
                _roomCampaignEndTime.text = Data.SystemText.Get("MyPage_0048", Wizard.Data.MyPage.data.RoomRule.NormalRuleFormatEndTime[Format.Hof]);
            }
			else if (Wizard.Data.MyPage.data.RoomRule.NormalRuleFormatList.Contains(Format.Windfall))
            {
                _roomCampaignRoot.gameObject.SetActive(true);
                _roomCampaignEndTime.text = Data.SystemText.Get("MyPage_0048", Wizard.Data.MyPage.data.RoomRule.NormalRuleFormatEndTime[Format.Windfall]);
            }
			else if (Data.MyPage.data.IsRoomNonPossessionCardCampaign()) // カードキャンペーン中
			{
                // Card campaign: the box is shown but its time row is hidden, because no end time
                // is written in this case.
                _roomCampaignRoot.gameObject.SetActive(true);
                _roomCampaignTimeRoot.SetActive(false);
            }
            else
            {
                // No campaign of any kind: the box is hidden.
                _roomCampaignRoot.gameObject.SetActive(false);
            }
        }
    }


	/// <summary>
	/// Puts the page in its three-panel state. Free and rank panels become active, all submenu and
	/// format select roots inactive, the card buttons are bound to their handlers and the invite
	/// icons are refreshed.
	/// </summary>
	private void ShowCardPanelMenu(bool skipCardAnimation = false)
	{
		if (!skipCardAnimation)
		{
			this.StartCardPanelAppearAnimation();
		}

		// Reactivates the free and rank panels that a room submenu may have hidden.
		this.SetNotRoomCardPanelVisible(true);
		_roomActionRoot.SetActive(false);
		_roomCreateTypeRoot.SetActive(false);
		_roomInviteMenuRoot.SetActive(false);

		_formatSelectRootRankMatch.SetActive(false);
		_formatSelectRootFreeMatch.SetActive(false);

		// Each card button's handlers are cleared before one is added, so repeated calls leave one
		// handler per button. FormatSelectCommon and ShowRoomActionMenu clear them again, which
		// leaves the tapped card with no click handler until this method runs again.
		_freeMatchButton.onClick.Clear();
		_freeMatchButton.onClick.Add(new EventDelegate(() => OnPushFreeMatch()));
		_rankMatchButton.onClick.Clear();
		_rankMatchButton.onClick.Add(new EventDelegate(() => OnPushRankMatch()));
		_roomMatchButton.onClick.Clear();
		_roomMatchButton.onClick.Add(new EventDelegate(() => OnPushRoomMatch()));

		_inviteIconCardPanel.SetActive(Parent.IsEnableRoomInvite);
		_inviteFriendIcon.SetActive(Parent.IsEnableRoomInvite);
        // Offline-competition invites also turn on the card panel icon, after the room-invite
        // setting above.
        if (OCFastCompetitionManager.GetInstance().oc_inivite_data_count > 0) {
			_inviteIconCardPanel.SetActive(true);
		}

		// Starts the battle campaign widget's Init as a coroutine on this page.
		StartCoroutine(_battleCampaignClass.Init());
	}

	#region Free Match
	/// <summary>
	/// Ignored while a card panel animation is running (IsCardMoving), so a tap during the slide
	/// does not start a second transition.
	/// </summary>
	private void OnPushFreeMatch()
	{
		if (IsCardMoving) return;

		ShowFreeMatchFormatSelect(true);
	}

    /// <summary>
    /// フリーマッチの形式選択画面を表示する
    /// </summary>
    /// <param name="isPlaySe">trueの場合は、SEを再生させる</param>
    public void ShowFreeMatchFormatSelect(bool isPlaySe)
    {
        // FormatSelectCommon clears the handlers of every format button and of the card button, so
        // the handlers below must be added after it, not before.
        FormatSelectCommon(
            Data.SystemText.Get("MyPage_0010"),
            CARD_INDEX_FREE_MATCH,
            _freeMatchButton,
            true,
            isPlaySe
            );
        _rotationButtonFreeMatch.onClick.Add(new EventDelegate(() => OnClickFormatFreeMatch(Format.Rotation)));
        _unlimitedButtonFreeMatch.onClick.Add(new EventDelegate(() => OnClickFormatFreeMatch(Format.Unlimited)));
        _preReleaseFreeMatchButton.onClick.Add(new EventDelegate(() => OnClickFormatFreeMatch(Format.PreRotation)));
        // The tapped panel slides left while the other two fade out and end inactive.
        MoveCardPanelLeftPosition(_freeMatchCardPanel.gameObject);
        FadeOutCardPanelAndNonActive(_roomMatchCardPanel);
        FadeOutCardPanelAndNonActive(_rankMatchCardPanel);
    }

    /// <summary>
    /// Plays the decide sound and opens deck selection for the chosen free-match format.
    /// </summary>
    private void OnClickFormatFreeMatch(Format type)
	{
		var se = GameMgr.GetIns().GetSoundMgr();
		se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		ShowMatchDeckSelect(type, DataMgr.BattleType.FreeBattle);
	}
	#endregion

	#region Rank Match
	/// <summary>
	/// Same animation guard as OnPushFreeMatch.
	/// </summary>
	private void OnPushRankMatch()
	{
		if (IsCardMoving) return;

		ShowRankMatchFormatSelect(true);
	}

    /// <summary>
    /// ランクマッチの形式選択画面を表示する
    /// </summary>
    /// <param name="isPlaySe">trueの場合は、SEを再生させる</param>
    public void ShowRankMatchFormatSelect(bool isPlaySe)
    {
        FormatSelectCommon(
            Data.SystemText.Get("MyPage_0011"),
            CARD_INDEX_RANK_MATCH,
            _rankMatchButton,
            false,
            isPlaySe
            );
        // Added after FormatSelectCommon, for the same reason as in the free-match version.
        _rotationButtonRankMatch.onClick.Add(new EventDelegate(() => OnClickFormatRankMatch(Format.Rotation)));
        _unlimitedButtonRankMatch.onClick.Add(new EventDelegate(() => OnClickFormatRankMatch(Format.Unlimited)));

        // The win-reward button is shown only while the battle-win campaign is in session.
        _winRewardButton.gameObject.SetActive(Data.MyPage.data.CampaignBattleWin.IsInSessionCampaign);

        // With the reward button visible, the two format buttons take the fixed positions in
        // RANK_ROTATION_POSITION_WITH_REWARD and RANK_UNLIMITED_POSITION_WITH_REWARD. Otherwise
        // they return to the positions saved in Initialize.
        if (Data.MyPage.data.CampaignBattleWin.IsInSessionCampaign)
        {
            // 空いたスペースを詰める
            _rotationButtonRankMatch.gameObject.transform.localPosition = RANK_ROTATION_POSITION_WITH_REWARD;
            _unlimitedButtonRankMatch.gameObject.transform.localPosition = RANK_UNLIMITED_POSITION_WITH_REWARD;
        } else
        {
            RestoreDefaultPosition(_rotationButtonRankMatch.gameObject);
            RestoreDefaultPosition(_unlimitedButtonRankMatch.gameObject);
        }

        // Bound whatever the campaign state; the visibility set above decides whether the button
        // is shown to be pressed.
        _winRewardButton.onClick.Add(new EventDelegate(() => OnClickWinReward()));
        MoveCardPanelLeftPosition(_rankMatchCardPanel.gameObject);
        FadeOutCardPanelAndNonActive(_freeMatchCardPanel);
        FadeOutCardPanelAndNonActive(_roomMatchCardPanel);
    }

    /// <summary>
    /// Shared setup for the free and rank format select. It plays the card tap animation, sets
    /// maintenance plates on all five format buttons and shows the chosen mode's format root with a
    /// slide-in. It then clears the handlers of every format button and of the card button, and
    /// points the back button and title at this submenu.
    /// </summary>
    private void FormatSelectCommon(string topBarTitle, int cardIndex, UIButton cardButton, bool isFreeMatch, bool isPlaySe)
    {
        CardAnimation.OnClicked(cardIndex, isPlaySe);

        var formatRootObject = isFreeMatch ? _formatSelectRootFreeMatch : _formatSelectRootRankMatch;

        bool isMaintenanceFreeRotation = false;
        bool isMaintenanceFreeUnlimited = false;
        bool isMaintenanceRankRotation = false;
        bool isMaintenanceRankUnlimited = false;
        bool isMaintenanceFreePreRotation = false;

        // Only the chosen mode's maintenance codes are read; the other mode's flags stay false, so
        // its plates are set hidden.
        if (isFreeMatch)
        {
            if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.FREEBATTLE_ROTATION))
            {
                isMaintenanceFreeRotation = true;
            }

            if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.FREEBATTLE_UNLIMITED))
            {
                isMaintenanceFreeUnlimited = true;
            }

            if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.FREEBATTLE_PREROTATION))
            {
                isMaintenanceFreePreRotation = true;
            }
        }
        else
        {
            if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.RANKBATTLE_ROTATION))
            {
                isMaintenanceRankRotation = true;
            }

            if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.RANKBATTLE_UNLIMITED))
            {
                isMaintenanceRankUnlimited = true;
            }
        }

        // Plates are drawn one depth above the button label. Each call receives the current plate,
        // and its result is stored back and passed in again on the next format select.
        _freeRotationMaintenancePlate      = SetMaintenanceVisible(isMaintenanceFreeRotation, _rotationButtonFreeMatch, _freeRotationMaintenancePlate, _rotationButtonFreeMatchLabel.depth + 1);
        _freeUnlimitedMaintenancePlate     = SetMaintenanceVisible(isMaintenanceFreeUnlimited, _unlimitedButtonFreeMatch, _freeUnlimitedMaintenancePlate, _unlimitedButtonFreeMatchLabel.depth + 1);
        _freePreReleaseMaintenancePlate    = SetMaintenanceVisible(isMaintenanceFreePreRotation, _preReleaseFreeMatchButton, _freePreReleaseMaintenancePlate, _preReleaseFreeMatchLabel.depth + 1);
        _rankRotationMaintenancePlate      = SetMaintenanceVisible(isMaintenanceRankRotation, _rotationButtonRankMatch, _rankRotationMaintenancePlate, _rotationButtonRankMatchLabel.depth + 1);
        _rankUnlimitedMaintenancePlate     = SetMaintenanceVisible(isMaintenanceRankUnlimited, _unlimitedButtonRankMatch, _rankUnlimitedMaintenancePlate, _unlimitedButtonRankMatchLabel.depth + 1);

        // Activated and reset to its saved position before the slide-in from the right starts.
        formatRootObject.SetActive(true);
        RestoreDefaultPosition(formatRootObject);
        AppearAnimationFromRight(formatRootObject);

        // Clears the handlers of both modes' buttons, the reward button included. The public
        // Show...FormatSelect callers add the new handlers afterwards.
        _rotationButtonRankMatch.onClick.Clear();
        _unlimitedButtonRankMatch.onClick.Clear();
        _winRewardButton.onClick.Clear();
        _rotationButtonFreeMatch.onClick.Clear();
        _unlimitedButtonFreeMatch.onClick.Clear();
        _preReleaseFreeMatchButton.onClick.Clear();
        cardButton.onClick.Clear();


        // The back button goes back to the default handler, and the footer's current menu is
        // marked enabled.
        Parent.SetBackButtonEnable();
        Parent.SetDefaultBackButtonHandler();
        IsEnableFooterCurrentMenu = true;
        TopBar.SetTitleLabel(topBarTitle);
    }

    private void OnClickFormatRankMatch(Format format)
	{
		var se = GameMgr.GetIns().GetSoundMgr();
		se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		ShowMatchDeckSelect(format, DataMgr.BattleType.RankBattle);
	}

	/// <summary>
	/// Display name of a campaign reward: sleeves and emblems come from their master tables, and
	/// any other type from UserGoods.getUserGoodsName.
	/// </summary>
	private static string GetRewardDialogName(CampaignRewardInfo info)
	{
		switch(info.Type)
		{
		case UserGoods.Type.Sleeve:		return Data.Master.SleeveMgr.Get(info.GoodsId).sleeve_name;
		case UserGoods.Type.Emblem:		return Data.Master.EmblemMgr.Get(info.GoodsId)._name;
		default:						return UserGoods.getUserGoodsName(info.Type, info.GoodsId);
		}
	}

	/// <summary>
	/// Converts Parent.WinnerRewardInfoCopy into dialog rows, one per entry and in the same order.
	/// Each row carries the reward name, its received flag and a single ShopCommonRewardInfo with
	/// type, count and goods id. An empty source gives an empty list.
	/// </summary>
	private List<PurchaseRewardInfo> GetWinnarRewardDialogData()
	{
		List<PurchaseRewardInfo> RewardPurcharseList = new List<PurchaseRewardInfo>();

		for(int i = 0; i < Parent.WinnerRewardInfoCopy.Count; ++i)
		{
			CampaignRewardInfo info = Parent.WinnerRewardInfoCopy[i];
			PurchaseRewardInfo NewData = new PurchaseRewardInfo();
			NewData.PurchaseNthText = GetRewardDialogName(info);
			NewData.IsGet = info.IsReceived;

			ShopCommonRewardInfo shop = new ShopCommonRewardInfo();
			// The goods type enum is stored as its integer value.
			shop.Type = (int)info.Type;
			shop.Num = info.GoodsCount;
			shop.UserGoodsId = info.GoodsId;
			NewData.RewardInfoList.Add(shop);

			RewardPurcharseList.Add(NewData);
		}

		return RewardPurcharseList;
	}

	/// <summary>
	/// Opens the battle-win campaign reward dialog with rows from GetWinnarRewardDialogData, a
	/// count box built from the campaign data, and the card detail view prepared in
	/// InitializeCardDetail.
	/// </summary>
	private void OnClickWinReward()
	{
		var se = GameMgr.GetIns().GetSoundMgr();
		se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		var RewardPurchaseList = GetWinnarRewardDialogData();

		GameObject CountBox = MyPageRewardDialogBoxCount.Create(_winRewardDialogBoxPrefab, Data.MyPage.data.CampaignBattleWin);

		DialogBase dialogBase = PurchaseRewardDialog.Create(RewardPurchaseList, _cardDetail, true, PurchaseRewardDialog.Layout.TITLE_BOTTOM, CountBox, Data.SystemText.Get("Mission_0025"));
		dialogBase.SetTitleLabel(Data.SystemText.Get("MyPage_0081"));
		dialogBase.SetLayer("Loading");
	}

	/// <summary>
	/// Sets the global current format and battle type first, then requests the deck list for that
	/// format. The request's callback opens the single-format deck list dialog, with
	/// deckSelectEnd.OnSelectDeck as the selection handler.
	/// </summary>
	public void ShowMatchDeckSelect(Format format, DataMgr.BattleType battleType)
	{
		Data.CurrentFormat = format; // 戦闘形式を変更
		GameMgr.GetIns().GetDataMgr().m_BattleType = battleType;

		DeckInfoTask task = new DeckInfoTask();
		task.SetParameter(format);

		// The request coroutine runs on the UIManager instance rather than on this page.
		UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, (result) =>
		{
			// デッキリクエストに成功していたら
			System.Action<DialogBase, DeckData> callBack = new System.Action<DialogBase, DeckData>(deckSelectEnd.OnSelectDeck);
			Format formatCopy = format;

			DeckListDialog.CreateDeckDialogSingleFormat(task.DisplayDeckListParamData, OnSelectDeck: callBack, format: formatCopy);
		}));
	}
    #endregion

    #region Home Match
    /// <summary>
    /// Room card tap, with the same animation guard as the other cards. It enables the back button,
    /// plays the card tap animation with sound, and slides in the room action menu while the free
    /// and rank panels fade.
    /// </summary>
    private void OnPushRoomMatch()
	{
		if (IsCardMoving) return;

		Parent.SetBackButtonEnable();
		Parent.SetDefaultBackButtonHandler();

        CardAnimation.OnClicked(CARD_INDEX_ROOM_MATCH, true);

		// false makes the other panels fade rather than vanish at once.
		this.ShowRoomActionMenu(false);
		this.MoveCardPanelLeftPosition(_cardPanelRoomMatch);
	}

	/// <summary>
	/// Activates or deactivates the free and rank panels at once; FadeOutNotRoomCardPanel is the
	/// animated alternative.
	/// </summary>
	private void SetNotRoomCardPanelVisible(bool visible)
	{
		_freeMatchCardPanel.gameObject.SetActive(visible);
		_rankMatchCardPanel.gameObject.SetActive(visible);
	}

	private void FadeOutNotRoomCardPanel()
	{
		FadeOutCardPanelAndNonActive(_freeMatchCardPanel);
		FadeOutCardPanelAndNonActive(_rankMatchCardPanel);
	}

	/// <summary>
	/// Enables or disables input on all six room action buttons (three room, three offline) without
	/// changing their visibility.
	/// </summary>
	private void SetRoomActionButtonEnable(bool isEnabled)
	{
		_roomCreateButton.isEnabled = isEnabled;
		_roomJoinButton.isEnabled = isEnabled;
		_roomWatchButton.isEnabled = isEnabled;

		_offlineCreateButton.GetComponent<UIButton>().isEnabled = isEnabled;
		_offlineJoinButton.GetComponent<UIButton>().isEnabled = isEnabled;
		_offlineWatchButton.GetComponent<UIButton>().isEnabled = isEnabled;
	}

	/// <summary>
	/// Shows or hides the three room buttons. When showing, it also sets the offline buttons'
	/// visibility from OC_FLAG and lays out the room buttons to match.
	/// </summary>
	private void SetRoomActionButtonGameObjectActive(bool isActive)
	{
		_roomCreateButton.gameObject.SetActive(isActive);
		_roomJoinButton.gameObject.SetActive(isActive);
		_roomWatchButton.gameObject.SetActive(isActive);

		if (isActive)
		{
			bool visibleOCButton = Zenvalor.OpenFlagMgr.IsEnabled(OpenFlagType.OC_FLAG);
			_offlineCreateButton.SetActive(visibleOCButton);
			_offlineJoinButton.SetActive(visibleOCButton);
			_offlineWatchButton.SetActive(visibleOCButton);

			// バトルボタンの場所を調整
			if (visibleOCButton)
			{
				// With offline buttons present the room buttons sit higher: create at y 153
				// instead of 50, and join and watch at 59 instead of -44.
				this._roomCreateButton.transform.localPosition = new Vector3(216.0f, 153.0f, 0);
				this._roomJoinButton.transform.localPosition = new Vector3(80.0f, 59.0f, 0);
				this._roomWatchButton.transform.localPosition = new Vector3(350.0f, 59.0f, 0);

				var ocCreateButton = _offlineCreateButton.GetComponent<UIButton>();
				var ocCreateLabel = _offlineCreateButton.GetComponentInChildren<UILabel>();
				// When OC_CREATE_ROOM_FLAG is set, the offline create button's UIButton is
				// disabled and drawn in its disabled state with a different label; otherwise it is
				// enabled with its normal label. The same block appears in FadeOutRoomActionButton
				// and BackOnRoomCreateMenu.
				if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.OC_CREATE_ROOM_FLAG)) {
					ocCreateButton.enabled = false;
					ocCreateButton.SetState(UIButtonColor.State.Disabled, true);
					ocCreateLabel.text = Wizard.Data.SystemText.Get("Nt_Offline_130");
				} else {
					ocCreateButton.enabled = true;
					ocCreateButton.SetState(UIButtonColor.State.Normal, true);
					ocCreateLabel.text = Wizard.Data.SystemText.Get("Nt_Offline_001");
				}

			}
			else
			{
				this._roomCreateButton.transform.localPosition = new Vector3(216.0f, 50.0f, 0);
				this._roomJoinButton.transform.localPosition = new Vector3(80.0f, -44.0f, 0);
				this._roomWatchButton.transform.localPosition = new Vector3(350.0f, -44.0f, 0);
			}

			// The chosen layout is saved as the default. ShowRoomActionMenu calls
			// RestoreDefaultPosition after this, so the buttons return to this layout rather than
			// to the one saved in Initialize.
			SaveDefaultPosition(_roomCreateButton.gameObject);
			SaveDefaultPosition(_roomJoinButton.gameObject);
			SaveDefaultPosition(_roomWatchButton.gameObject);
		}
		else
		{
			// Hiding: the offline buttons are hidden too, without checking OC_FLAG.
			_offlineCreateButton.SetActive(isActive);
			_offlineJoinButton.SetActive(isActive);
			_offlineWatchButton.SetActive(isActive);
		}
    }

	/// <summary>
	/// Opens the room action menu. It hides or fades the free and rank panels, activates and resets
	/// the six action buttons, binds their click handlers and refreshes the maintenance plates.
	/// cutCardPanelAnimation is true from BackOnRoomCreateMenu, JoinRoomFaildCallBack and
	/// GoToRoomMatch, where the panels are hidden without a fade.
	/// </summary>
	private void ShowRoomActionMenu(bool cutCardPanelAnimation)
	{
		IsEnableFooterCurrentMenu = true;

		if (cutCardPanelAnimation)
		{
			SetNotRoomCardPanelVisible(false);
		}
		else
		{
			FadeOutNotRoomCardPanel();
		}

		// The room card button has no handler while this menu is open; ShowCardPanelMenu binds it
		// again.
		_roomMatchButton.onClick.Clear();
		_roomActionRoot.gameObject.SetActive(true);

		// Visibility and layout are set first, so that the positions restored below are the ones
		// just saved.
		SetRoomActionButtonGameObjectActive(true);
		SetRoomActionButtonEnable(true);

		RestoreDefaultPosition(_roomCreateButton.gameObject);
		RestoreDefaultPosition(_roomJoinButton.gameObject);
		RestoreDefaultPosition(_roomWatchButton.gameObject);
		RestoreDefaultPosition(_roomActionRoot);

		// Alpha is reset and tweens are removed because an earlier fade in FadeOutRoomActionButton
		// may have left the buttons transparent.
		ResetAlphaAndRemoveTween(_roomCreateButton.gameObject.GetComponent<UISprite>());
		ResetAlphaAndRemoveTween(_roomJoinButton.gameObject.GetComponent<UISprite>());
		ResetAlphaAndRemoveTween(_roomWatchButton.gameObject.GetComponent<UISprite>());

		RestoreDefaultPosition(_offlineCreateButton);
		RestoreDefaultPosition(_offlineJoinButton);
		RestoreDefaultPosition(_offlineWatchButton);
		ResetAlphaAndRemoveTween(_offlineCreateButton.GetComponent<UISprite>());
		ResetAlphaAndRemoveTween(_offlineJoinButton.GetComponent<UISprite>());
		ResetAlphaAndRemoveTween(_offlineWatchButton.GetComponent<UISprite>());

		// The join button's invite badge follows Parent.IsEnableRoomInvite.
		_roomInviteIconOnJoinButton.gameObject.SetActive(Parent.IsEnableRoomInvite);

		_roomCreateButton.onClick.Clear();
		// Create: the buttons are disabled first so a second tap cannot restart the flow; then the
		// create-type menu opens while the action buttons fade.
		_roomCreateButton.onClick.Add(new EventDelegate(() =>
		{
			SetRoomActionButtonEnable(false);
			var se = GameMgr.GetIns().GetSoundMgr();
			se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			this.OnPushRoomCreateButton(isFadeOut: true);
		}));

		_roomJoinButton.onClick.Clear();
		_roomJoinButton.onClick.Add(new EventDelegate(() =>
		{
			var se = GameMgr.GetIns().GetSoundMgr();
			se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			// Join with pending room invites opens the invite submenu (ID input or invite list);
			// without invites it goes straight to ID input.
			if (Parent.IsEnableRoomInvite)
			{
				SetRoomActionButtonEnable(false);
				FadeOutRoomActionButton(isFadeOut: true);
				ShowRoomJoinMenuExistInvite();
			}
			else
			{
				this.StartRoomIDInput(false);
			}
		}));

		_roomWatchButton.onClick.Clear();
		_roomWatchButton.onClick.Add(new EventDelegate(() =>
		{
			var se = GameMgr.GetIns().GetSoundMgr();
			se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			// Watch goes to ID input in watcher mode.
			this.StartRoomIDInput(true);
		}));

        var sysTable = Data.SystemText;
        // Offline handlers are assigned with = on UIEventListener, which replaces any earlier
        // handler, so repeated calls do not stack them.
        UIEventListener.Get(_offlineCreateButton).onClick = (GameObject obj) =>
        {
			var se = GameMgr.GetIns().GetSoundMgr();
			se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// While OC_CREATE_ROOM_FLAG is set, the create tap shows an information dialog whose
			// button opens the Nt_Url_027 text entry in a web view. It then returns without
			// changing scene.
			if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.OC_CREATE_ROOM_FLAG)) {
			    var dialog = UIManager.GetInstance().CreateDialogClose(false);
			    dialog.SetSize(DialogBase.Size.M);
                dialog.SetTitleLabel(sysTable.Get("Nt_Offline_124"));
                dialog.SetText(sysTable.Get("Nt_Offline_125"));
                dialog.AddButton(DialogBase.ButtonType.Blue, true, sysTable.Get("Nt_Offline_126"));
			    dialog.SetButtonDelegate(() =>
			    {
					var sec = GameMgr.GetIns().GetSoundMgr();
					sec.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
					UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(sysTable.Get("Nt_Url_027"));
				});
			    return;
			}

			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionCreate);
		};

        UIEventListener.Get(_offlineJoinButton).onClick = (GameObject obj) =>
        {
			var se = GameMgr.GetIns().GetSoundMgr();
			se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // Join: a new instance of the OCFastCompetitionJoin prefab is created on each tap and
            // placed in a closeable dialog.
            var joinObj = GameObject.Instantiate(OCFastCompetitionJoin);
			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(sysTable.Get("Nt_Offline_005"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            dialog.SetObj(joinObj);
		};

        UIEventListener.Get(_offlineWatchButton).onClick = (GameObject obj) =>
        {
			var se = GameMgr.GetIns().GetSoundMgr();
			se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionWatch);
        };

		TopBar.SetTitleLabel(Data.SystemText.Get("RoomBattle_0001"));
		AppearAnimationFromRight(_roomActionRoot);

        // Runs last, after the buttons were enabled above, so the maintenance plates match the
        // current maintenance code list.
        RefreshRoomActionButtonMaintenancePlate();
    }

	/// <summary>
	/// Starts the create flow. It sets up fresh rule settings and the normal and 2Pick type buttons
	/// with their handlers and plates, disables and fades all action buttons, and installs a back
	/// handler that returns to the room action menu.
	/// </summary>
	private void OnPushRoomCreateButton(bool isFadeOut)
	{
		_roomCreateSetting = new RoomMatch.RoomRuleSetting();
		_roomCreateSetting2Pick = new RoomMatch.RoomRuleSetting();
		// Within this method, the 2Pick setting differs from the normal one only in its server
		// battle type, RoomTwoPick.
		_roomCreateSetting2Pick.BattleParameterInstance.BattleType = NetworkDefine.ServerBattleType.RoomTwoPick;

		//ローテーションメンテナンス時にデフォルトがローテーションだった場合アンリミテッドにする
		if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_ROTATION) && _roomCreateSetting.BattleParameterInstance.DeckFormat == Format.Rotation)
		{
			// A default Rotation format is moved to Unlimited while room rotation is under
			// maintenance.
			_roomCreateSetting.BattleParameterInstance.DeckFormat = Format.Unlimited;
		}

		RefreshRoomTypeSelectBattleButton();

		_roomCreateButton.isEnabled = false;
		_roomJoinButton.isEnabled = false;
		_roomWatchButton.isEnabled = false;

		_offlineCreateButton.GetComponent<UIButton>().isEnabled = false;
		_offlineJoinButton.GetComponent<UIButton>().isEnabled = false;
		_offlineWatchButton.GetComponent<UIButton>().isEnabled = false;

		FadeOutRoomActionButton(isFadeOut);

		RestoreDefaultPosition(_roomCreateTypeRoot);
		_roomCreateTypeRoot.SetActive(true);
		AppearAnimationFromRight(_roomCreateTypeRoot);

		_roomCreateNormalBattleButton.gameObject.SetActive(true);
		_roomCreate2PickBattleButton.gameObject.SetActive(true);

		// The current back handlers are copied into a new list before being replaced, so that
		// BackOnRoomCreateMenu can put the original set back.
		var tempBackButtonEvent = new List<EventDelegate>(TopBar.BackButton.onClick);
        TopBar.SetBackButtonEvent(null, UIManager.ViewScene.None, new EventDelegate(() =>
        {
			// Removes any running tween on the create-type root before going back.
			RemoveITween(_roomCreateTypeRoot);
			this.BackOnRoomCreateMenu(tempBackButtonEvent);
		}));
	}

	/// <summary>
	/// true: the action buttons are activated, then faded out so they end inactive, and the offline
	/// buttons fade only when OC_FLAG is set. false: they are deactivated at once.
	/// </summary>
	private void FadeOutRoomActionButton(bool isFadeOut)
	{
		if (isFadeOut)
		{
			SetRoomActionButtonGameObjectActive(true);
			FadeUtility.FadeOutObjectAndNonActive(_roomCreateButton.gameObject);
			FadeUtility.FadeOutObjectAndNonActive(_roomJoinButton.gameObject);
			FadeUtility.FadeOutObjectAndNonActive(_roomWatchButton.gameObject);

			if (Zenvalor.OpenFlagMgr.IsEnabled(OpenFlagType.OC_FLAG)) {
				FadeUtility.FadeOutObjectAndNonActive(_offlineCreateButton);
				FadeUtility.FadeOutObjectAndNonActive(_offlineJoinButton);
				FadeUtility.FadeOutObjectAndNonActive(_offlineWatchButton);

				var ocCreateButton = _offlineCreateButton.GetComponent<UIButton>();
				var ocCreateButtonLabel = _offlineCreateButton.GetComponentInChildren<UILabel>();
				if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.OC_CREATE_ROOM_FLAG)) {
					ocCreateButton.enabled = false;
					ocCreateButton.SetState(UIButtonColor.State.Disabled, true);
					ocCreateButtonLabel.text = Wizard.Data.SystemText.Get("Nt_Offline_130");
				} else {
					ocCreateButton.enabled = true;
					ocCreateButton.SetState(UIButtonColor.State.Normal, true);
					ocCreateButtonLabel.text = Wizard.Data.SystemText.Get("Nt_Offline_001");
				}

			}
		}
		else
		{
			SetRoomActionButtonGameObjectActive(false);
		}
	}

	/// <summary>
	/// Back from the create-type menu. It reactivates and resets the room and offline buttons,
	/// reopens the room action menu without a card fade, fades out the two create-type buttons and
	/// restores the back handlers saved in OnPushRoomCreateButton.
	/// </summary>
	private void BackOnRoomCreateMenu(List<EventDelegate> tempBackButtonEvent)
	{
		var se = GameMgr.GetIns().GetSoundMgr();
		se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		_roomCreateButton.gameObject.SetActive(true);
		UISprite roomCreateButtonSprite = _roomCreateButton.gameObject.GetComponent<UISprite>();
		ResetAlphaAndRemoveTween(roomCreateButtonSprite);

		_roomJoinButton.gameObject.SetActive(true);
		ResetAlphaAndRemoveTween(_roomJoinButton.gameObject.GetComponent<UISprite>());

		ShowRoomActionMenu(true);

		_roomWatchButton.gameObject.SetActive(true);
		ResetAlphaAndRemoveTween(_roomWatchButton.gameObject.GetComponent<UISprite>());

		bool visibleOCButton = Zenvalor.OpenFlagMgr.IsEnabled(OpenFlagType.OC_FLAG);
		_offlineCreateButton.SetActive(visibleOCButton);
		ResetAlphaAndRemoveTween(_offlineCreateButton.GetComponent<UISprite>());
		_offlineJoinButton.SetActive(visibleOCButton);
		ResetAlphaAndRemoveTween(_offlineJoinButton.GetComponent<UISprite>());
		_offlineWatchButton.SetActive(visibleOCButton);
		ResetAlphaAndRemoveTween(_offlineWatchButton.GetComponent<UISprite>());

		if (visibleOCButton) {
			var ocCreateButton = _offlineCreateButton.GetComponent<UIButton>();
			var ocCreateButtonLabel = _offlineCreateButton.GetComponentInChildren<UILabel>();

			if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.OC_CREATE_ROOM_FLAG)) {
				ocCreateButton.enabled = false;
				ocCreateButton.SetState(UIButtonColor.State.Disabled, true);
				ocCreateButtonLabel.text = Wizard.Data.SystemText.Get("Nt_Offline_130");
			} else {
				ocCreateButton.enabled = true;
				ocCreateButton.SetState(UIButtonColor.State.Normal, true);
				ocCreateButtonLabel.text = Wizard.Data.SystemText.Get("Nt_Offline_001");
			}

		}

        RefreshRoomActionButtonMaintenancePlate();

        // Each fade ends by deactivating its button and refreshing the panel of the create
        // button's sprite. AddMissingComponent supplies a UITweenAlpha if the button has none.
        FadeOutObject(_roomCreateNormalBattleButton.gameObject.AddMissingComponent<UITweenAlpha>(), () =>
        {
            _roomCreateNormalBattleButton.gameObject.SetActive(false);
            roomCreateButtonSprite.panel.Refresh();
        });
        FadeOutObject(_roomCreate2PickBattleButton.gameObject.AddMissingComponent<UITweenAlpha>(), () =>
        {
            _roomCreate2PickBattleButton.gameObject.SetActive(false);
            roomCreateButtonSprite.panel.Refresh();
        });

        // The saved list object itself becomes onClick again.
        TopBar.BackButton.onClick = tempBackButtonEvent;
    }

	/// <summary>
	/// Sets maintenance plates on the create, join and watch buttons. ROOM_ALL_MAINTENANCE covers
	/// all three buttons, while ROOM_WATCHING_MAINTENANCE covers only watch.
	/// </summary>
	private void RefreshRoomActionButtonMaintenancePlate()
	{
		bool isRoomMaintenance(List<NetworkDefine.MAINTENANCE_TYPE> codeList)
		{
			if (codeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_ALL_MAINTENANCE))
			{
				return true;
			}

			return false;
		}

		var maintenanceCodeList = Data.MaintenanceCodeList;

		// 作成・参加ボタンのメンテナンス判定
		if (isRoomMaintenance(Data.MaintenanceCodeList))
		{
			// These plates use the watch label's depth, without the +1 offset used for the format
			// buttons.
			_roomCreateMaintenancePlate = SetMaintenanceVisible(true, _roomCreateButton, _roomCreateMaintenancePlate, _roomWatchLabel.depth);
			_roomJoinMaintenancePlate   = SetMaintenanceVisible(true, _roomJoinButton, _roomJoinMaintenancePlate, _roomWatchLabel.depth);
		}
		else
		{
			_roomCreateMaintenancePlate = SetMaintenanceVisible(false, _roomCreateButton, _roomCreateMaintenancePlate, _roomWatchLabel.depth);
			_roomJoinMaintenancePlate   = SetMaintenanceVisible(false, _roomJoinButton, _roomJoinMaintenancePlate, _roomWatchLabel.depth);

			// Outside full room maintenance, all six action buttons are re-enabled here, including
			// after the create flow disabled them. Under full maintenance their enabled state is
			// left as it is.
			_roomCreateButton.isEnabled = true;
			_roomJoinButton.isEnabled = true;
			_roomWatchButton.isEnabled = true;

			_offlineCreateButton.GetComponent<UIButton>().isEnabled = true;
			_offlineJoinButton.GetComponent<UIButton>().isEnabled = true;
			_offlineWatchButton.GetComponent<UIButton>().isEnabled = true;
		}

		// 観戦ボタンのメンテナンス判定

		// メンテナンスしているとき
		bool isMaintenanceWatcher = false;
		if (maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_WATCHING_MAINTENANCE)		||
			maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_ALL_MAINTENANCE))
		{
			isMaintenanceWatcher = true;
		}

		_roomWatchMaintenancePlate = SetMaintenanceVisible(isMaintenanceWatcher, _roomWatchButton, _roomWatchMaintenancePlate, _roomWatchLabel.depth);
	}

	/// <summary>
	/// Prepares the create-type menu. The normal button gets its slide-in, handler, campaign
	/// remaining time and maintenance plate, and the 2Pick button then gets its handler and plate.
	/// </summary>
	private void RefreshRoomTypeSelectBattleButton()
	{
		_roomCreateNormalBattleButton.gameObject.SetActive(true);
		ResetAlphaAndRemoveTween(_roomCreateNormalBattleButton.gameObject.GetComponent<UISprite>());
		AppearAnimationFromRight(_roomCreateNormalBattleButton.gameObject);

		// 通常対戦の処理
		_roomCreateNormalBattleButton.onClick.Clear();
		_roomCreateNormalBattleButton.onClick.Add(new EventDelegate(() =>
		{
			var se = GameMgr.GetIns().GetSoundMgr();
			se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			this.OnClickRoomCreateNormalRule();
		}));

		// 残り時間
		if (Data.MyPage.data.IsRoomNonPossessionCardCampaign())
		{

			// The remaining-time label is shown only while time is left; at 0 or less the text
			// below is still set, but stays hidden.
			int restTimeSec = Data.MyPage.data.GetRoomNonPossessionCardCampaignRemainTimeSec();
			this._roomCreateNormalCampaignEndTime.gameObject.SetActive(restTimeSec > 0);
			SystemText systemText = Data.SystemText;
			// Under an hour, minutes are whole minutes plus one, e.g. 125 s gives 2 + 1 = 3 and
			// 3599 s gives 60. Under a day it shows whole hours, e.g. 7199 s gives 1. Otherwise it
			// shows whole days, e.g. 90000 s gives 1.
			if (restTimeSec < 3600)
			{
				//60分未満
				int min = restTimeSec / 60 + 1;
				this._roomCreateNormalCampaignEndTime.text = systemText.Get("MyPage_0064", min.ToString());
			}
			else if (restTimeSec < 86400)
			{
				//24時間未満
				int hour = restTimeSec / 3600;
				this._roomCreateNormalCampaignEndTime.text = systemText.Get("MyPage_0063", hour.ToString());
			}
			else
			{
				//1日以上
				int day = restTimeSec / 86400;
				this._roomCreateNormalCampaignEndTime.text = systemText.Get("MyPage_0062", day.ToString());
			}
		}
		else
		{
			this._roomCreateNormalCampaignEndTime.gameObject.SetActive(false);
		}

		// 通常マッチのメンテナンス判定
		bool isMaintenanceRoomNormal = false;
		if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_BATTLE_MAINTENANCE))
		{
			isMaintenanceRoomNormal = true;
		}
		// The normal button's plate is set when ROOM_BATTLE_MAINTENANCE is listed; the 2Pick
		// button below checks ROOM_TWOPICK_MAINTENANCE, using the same label depth.
		_roomCreateNormalMaintenancePlate = SetMaintenanceVisible(isMaintenanceRoomNormal, _roomCreateNormalBattleButton, _roomCreateNormalMaintenancePlate, _roomCreateNormalLabel.depth + 1);

		// 2PICKのボタンも表示
		_roomCreate2PickBattleButton.gameObject.SetActive(true);
		ResetAlphaAndRemoveTween(_roomCreate2PickBattleButton.gameObject.GetComponent<UISprite>());

		_roomCreate2PickBattleButton.onClick.Clear();
		_roomCreate2PickBattleButton.onClick.Add(new EventDelegate(() =>
		{
			var se = GameMgr.GetIns().GetSoundMgr();
			se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			this.OnClickRoomCreateTwoPick();
		}));

		// 2PICKのメンテナンス判定
		bool isMaintenanceTwoPick = false;
		if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_TWOPICK_MAINTENANCE))
		{
			isMaintenanceTwoPick = true;
		}
		_roomCreate2PickMaintenancePlate = SetMaintenanceVisible(isMaintenanceTwoPick, _roomCreate2PickBattleButton, _roomCreate2PickMaintenancePlate, _roomCreateNormalLabel.depth + 1);
	}

	/// <summary>
	/// Loads the saved format and the last rule from player prefs into the normal setting, opens
	/// the rule dialog on it, and sets OnDecide to create the room.
	/// </summary>
	private void OnClickRoomCreateNormalRule()
	{
		// The stored preference value is cast straight to Format.
		_roomCreateSetting.BattleParameterInstance.DeckFormat = (Format)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ROOM_MATCH_FORMAT);
		_roomCreateSetting.BattleParameterInstance.Rule = RoomMatch.RoomRuleSelectDialog.GetLastRule(PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE, _roomCreateSetting.BattleParameterInstance.Rule);

		RoomMatch.RoomRuleSelectDialog tmp;
		RoomMatch.RoomRuleSelectDialog.Create(_roomCreateSetting, out tmp, false);

		// OnDecide is set on the setting object after Create returns; the dialog was given this
		// same object.
		_roomCreateSetting.OnDecide = OnSelectRoomCreateNormalRule;
	}

	private void OnClickRoomCreateTwoPick()
	{
		_roomCreateSetting2Pick.BattleParameterInstance.Rule = RoomMatch.RoomRuleSelectDialog.GetLastRule(PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE_2PICK, _roomCreateSetting2Pick.BattleParameterInstance.Rule);
		// The 2Pick flow reads its own preference keys and leaves DeckFormat unchanged.
		_roomCreateSetting2Pick.BattleParameterInstance.TwoPickFormat = RoomMatch.RoomRuleSelectDialog.GetLastTwoPickFormat(PlayerPrefsWrapper.LAST_ROOM_MATCH_FORMAT_2PICK, TwoPickFormat.Normal);

		RoomMatch.RoomRuleSelectDialog tmp;
		RoomMatch.RoomRuleSelectDialog.Create(_roomCreateSetting2Pick, out tmp, true);

		_roomCreateSetting2Pick.OnDecide = OnSelectRoomCreateRule2Pick;
	}
    #endregion

    /// <summary>
    /// Creates a room as owner from the normal setting, copying its friend and guild watch
    /// permissions, and connects through JoinRoom as a non-invite join.
    /// </summary>
    private void OnSelectRoomCreateNormalRule()
	{
		var param = new RoomMatch.RoomConnectController.InitializeParameter(RoomMatch.RoomConnectController.PositionMode.OWNER, _roomCreateSetting.BattleParameterInstance);
		param.IsPermitFriendWatch = _roomCreateSetting.EnableFriendWatch;
		param.IsPermitGuildWatch = _roomCreateSetting.EnableGuildWatch;
		StartCoroutine(JoinRoom(param, false));
	}

	/// <summary>
	/// Public variant that takes the setting as an argument; it builds the same owner parameters as
	/// the two private handlers.
	/// </summary>
	public void OnSelectRoomCreateRule(RoomMatch.RoomRuleSetting rrs)
	{
		var param = new RoomMatch.RoomConnectController.InitializeParameter(RoomMatch.RoomConnectController.PositionMode.OWNER, rrs.BattleParameterInstance);
		param.IsPermitFriendWatch = rrs.EnableFriendWatch;
		param.IsPermitGuildWatch = rrs.EnableGuildWatch;
		StartCoroutine(JoinRoom(param, false));
	}

	/// <summary>
	/// 2Pick counterpart of OnSelectRoomCreateNormalRule.
	/// </summary>
	private void OnSelectRoomCreateRule2Pick()
	{
		var param = new RoomMatch.RoomConnectController.InitializeParameter(RoomMatch.RoomConnectController.PositionMode.OWNER, _roomCreateSetting2Pick.BattleParameterInstance);
		param.IsPermitFriendWatch = _roomCreateSetting2Pick.EnableFriendWatch;
		param.IsPermitGuildWatch = _roomCreateSetting2Pick.EnableGuildWatch;
		StartCoroutine(JoinRoom(param, false));
	}

	/// <summary>
	/// Invite submenu of the join button: one button opens room ID entry, and the other fetches the
	/// invite list and then opens the invite dialog.
	/// </summary>
	private void ShowRoomJoinMenuExistInvite()
	{
		RestoreDefaultPosition(_roomInviteMenuRoot);
		_roomInviteMenuRoot.gameObject.SetActive(true);
		AppearAnimationFromRight(_roomInviteMenuRoot);

		_roomIdInputButtonInInvite.onClick.Clear();
		_roomIdInputButtonInInvite.onClick.Add(new EventDelegate(() =>
		{
			var se = GameMgr.GetIns().GetSoundMgr();
			se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			this.StartRoomIDInput(false);
		}));

		_roomInviteReceiveButton.onClick.Clear();
		_roomInviteReceiveButton.onClick.Add(new EventDelegate(() =>
		{
			var se = GameMgr.GetIns().GetSoundMgr();
			se.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			InviteGetListTask task = new InviteGetListTask();
			task.SetParameter();
			// Error popups for this request are suppressed; CreateInviteFriendDialog receives the
			// result code when the request completes.
			task.SkipAllCuteResultCodeCheckErrorPopup();
			StartCoroutine(Toolbox.NetworkManager.Connect(task, CreateInviteFriendDialog));
		}));
	}

	/// <summary>
	/// 招待を受ける部屋をリストで表示します。
	/// </summary>
	/// <param name="inResultCode">通信結果</param>
	protected void CreateInviteFriendDialog(NetworkTask.ResultCode inResultCode)
	{
		// Instantiates the invite receive dialog prefab, hands it the parent menu, then calls
		// SetFriendList.
		var obj = GameObject.Instantiate(_inviteReceveDialog);
		var inviteCreateDialogBase = obj.GetComponent<RoomInviteReceiveDialog>();
		inviteCreateDialogBase.MyPageClass = Parent;
		inviteCreateDialogBase.SetFriendList();
	}

	/// <summary>
	/// Opens the room ID dialog for joining as guest, or as watcher when isWatch is set. The first
	/// button joins with the typed ID, and the second starts a QR scan and leaves the dialog open.
	/// When conventionInfo is given, it adds turn selection and convention data to the join.
	/// </summary>
	public void StartRoomIDInput(bool isWatch, ConventionInfo conventionInfo = null)
	{
		var sysTable = Data.SystemText;

        var dialogBase = UIManager.GetInstance().CreateDialogClose(false);
		dialogBase.SetSize(DialogBase.Size.XL);
        dialogBase.SetTitleLabel(sysTable.Get("RoomBattle_0006"));

        // [QRコードで参加] ボタンを追加する
        dialogBase.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn_QRCodeJoin);
        dialogBase.SetButtonIcon(new DialogBase.NTButtonIconType[2] {
		    DialogBase.NTButtonIconType.None, DialogBase.NTButtonIconType.QRCode
		});
        dialogBase.NTSetButtonPos(new int[4] { -264, -8, 8, 264 });
        dialogBase.isNotCloseWindowButton2 = true;
        dialogBase.onPushButton2 = delegate
        {
            // The watch mode is stored in QRCodeMgr before scanning and reset to false when the
            // dialog closes, so a later scan does not carry it over.
            QRCodeMgr.RoomBattleIsWatch = isWatch;
            BrivoRix.Unity3d.SdkU3d.ntScannerQRCode("");
        };
        // 画面を閉じた時には初期化する。
        dialogBase.OnClose = delegate
        {
            QRCodeMgr.RoomBattleIsWatch = false;
        };

        dialogBase.onPushButton1 = () =>
        {
            var mode = (isWatch) ? RoomMatch.RoomConnectController.PositionMode.WATCHER : RoomMatch.RoomConnectController.PositionMode.GUEST;
            // Battle parameters here are fixed values (Free, Format.Max, no 2Pick format, no
            // rule); the room ID from _roomInput selects the room.
            var param = new RoomMatch.RoomConnectController.InitializeParameter(mode, new BattleParameter(NetworkDefine.ServerBattleType.Free,
                        Format.Max,
                        TwoPickFormat.None,
                        RoomMatch.RoomConnectController.BattleRule.None,
                        false), _roomInput.InputID);

            if (conventionInfo != null)
            {
                param.IsEnableTurnSelect = conventionInfo.IsSelectableTurn;
                param.ConventionInfo = conventionInfo;
            }

            // The join coroutine is started on Parent rather than on this page.
            this.Parent.StartCoroutine(this.JoinRoom(param, false));
        };

        // _roomInput is created after the delegate above is defined. The delegate reads the field
        // when pressed, so it sees this instance.
        _roomInput = IDInput.Create(dialogBase.gameObject);
		_roomInput.CurrentDialogBase = dialogBase;
		_roomInput.InitInputID(5);
	}

	/// <summary>
	/// Disables the top bar back button while the connection runs, then sets it to the input
	/// manager's back-key state read at the start. Failures go to JoinRoomFaildCallBack.
	/// </summary>
	public IEnumerator JoinRoom(RoomMatch.RoomConnectController.InitializeParameter param, bool isInvite)
	{
		bool oldBackKeyEnable = GameMgr.GetIns().GetInputMgr().isBackKeyEnable;
		this.TopBar.SetBackButtonEnable(false);
		yield return JoinRoomSub(param, isInvite, JoinRoomFaildCallBack);
		this.TopBar.SetBackButtonEnable(oldBackKeyEnable);
	}

	/// <summary>
	/// After a failed invite join with at most one invite counted and no deck-count error, it
	/// clears the invite icons and returns to the room action menu with the invite submenu closed.
	/// For example, a _receiveInviteCount of 1 clears the icons and 2 leaves them.
	/// </summary>
	private void JoinRoomFaildCallBack(bool isInvite, RoomMatch.RoomConnectController room)
	{
		if (isInvite && Wizard.Data.Load.data._receiveInviteCount <= 1 && !room.IsEnterErrorDeckCount)
		{
			ClearInviteIcon();
			ShowRoomActionMenu(true);
			_roomInviteMenuRoot.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Static, so it can be called without this page instance. It shows a loading overlay, sets the
	/// battle type to RoomBattle and connects. On success it switches to the Room scene with the
	/// my-page menu index ROOM and finishChangeRoomView as the completion callback; on failure it
	/// calls failCall if one was given.
	/// </summary>
	public static IEnumerator JoinRoomSub(RoomMatch.RoomConnectController.InitializeParameter param, bool isInvite, Action<bool, RoomMatch.RoomConnectController> failCall = null, System.Action finishChangeRoomView = null)
	{
		UIManager.GetInstance().createInSceneCenterLoading(true, false, true, null);
		GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;

		var room = new RoomMatch.RoomConnectController(param);
		// Waits for the connection coroutine, run on UIManager, to finish before reading
		// ConnectRoomResultType.
		yield return UIManager.GetInstance().StartCoroutine(room.StartConnect(""));

		if (room.ConnectRoomResultType == RoomMatch.RoomConnectController.ConnectRoomResult.SUCCESS)
		{
			// On success the footer invite icon is hidden unless offline-competition invites are
			// pending.
			if (OCFastCompetitionManager.GetInstance().oc_inivite_data_count <= 0) {
				UIManager.GetInstance()._Footer.InviteIconDisp(false);
			}

			UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();
			changeViewSceneParam.MyPageMenuIndex = (int)MyPageMenu.TYPE.ROOM;
			changeViewSceneParam.OnFinishChangeView = finishChangeRoomView;
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Room, changeViewSceneParam);
		}
		else if (failCall != null)
		{
			failCall(isInvite, room);
		}

		// The loading overlay is closed on both the success and failure paths.
		UIManager.GetInstance().closeInSceneCenterLoading(true, false);
	}

	/// <summary>
	/// Clears the room invite indicators and counts, but only while the current scene is MyPage;
	/// outside it nothing changes. The footer and friend icons stay if offline-competition invites
	/// are pending.
	/// </summary>
	private void ClearInviteIcon()
	{
		//招待ひとつでアイコン出てたのを消すようにしました
		if(UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.MyPage){
			if (OCFastCompetitionManager.GetInstance().oc_inivite_data_count <= 0) {
				UIManager.GetInstance()._Footer.InviteIconDisp(false);
				_inviteFriendIcon.SetActive(false);
			}
			
			_inviteIconCardPanel.SetActive(false);
			_roomInviteIconOnJoinButton.SetActive(false);
			Parent.RoomInviteClear();
			Data.Load.data._receiveInviteCount = 0;
		}
	}

	/// <summary>
	/// Jumps straight to the room action menu. It resets the card menu, moves the room panel left,
	/// hides the other panels without fading and skips the card move animation.
	/// </summary>
	public void GoToRoomMatch()
	{
		ShowCardPanelMenu(false);
		RestoreCardPanelPosition();
		MoveCardPanelLeftPosition(_cardPanelRoomMatch);
		ShowRoomActionMenu(true);
		CardAnimation.SkipMoveAnimation();
	}

	/// <summary>
	/// Jumps straight to free-match format selection without animation. OnPushFreeMatch is called
	/// last and does nothing if IsCardMoving is still true at that point.
	/// </summary>
	public void GotoFreeMactch()
	{
		ShowCardPanelMenu(true);
		CardAnimation.StopMove();
		RestoreCardPanelPosition();
		CardAnimation.SkipMoveAnimation();
		OnPushFreeMatch();
	}

	/// <summary>
	/// Rank-match counterpart of GotoFreeMactch.
	/// </summary>
	public void GotoRankMactch()
	{
		ShowCardPanelMenu(true);
		CardAnimation.StopMove();
		RestoreCardPanelPosition();
		CardAnimation.SkipMoveAnimation();
		OnPushRankMatch();
	}

	/// <summary>
	/// Re-syncs the card panel and friend invite icons with Parent.IsEnableRoomInvite; unlike
	/// ShowCardPanelMenu, it does not look at offline-competition invites.
	/// </summary>
	public void RefreshInviteStatus()
	{
		_inviteIconCardPanel.SetActive(Parent.IsEnableRoomInvite);
		_inviteFriendIcon.SetActive(Parent.IsEnableRoomInvite);
	}
}
