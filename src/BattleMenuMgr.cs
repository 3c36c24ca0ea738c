/*
 * Builds and opens the in-battle pause menu: a panel with both sides' names, points, honour,
 * emblem, degree, rank and flag images, class info and class art, plus one of two button rows.
 * DisplayBattleMenu calls InitializeBattleMenu first, which fills every widget from DataMgr,
 * NetworkUserInfoData, PlayerStaticData or puzzle master data depending on whether the battle is
 * watched, networked, quest, puzzle or rank, stores the panels' resting positions in defPosDict
 * and parks them off to the side. DisplayBattleMenu then tweens the panels back and fades them in
 * over OPEN_DURATION_TIME, and wires the quest or default buttons to the caller's actions. Close
 * and the back sprite both route through the active back button, so every exit path destroys the
 * menu.
 */
using Cute;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;
using Wizard.Battle.View;

/// <summary>
/// Popup whose lifetime ends when one of its buttons destroys its GameObject; Close never destroys
/// it directly.
/// </summary>
public class BattleMenuMgr : NonDialogPopup {
	[SerializeField]
	private GameObject	UserPanel;
	/// <summary>
	/// Both user panels share one slot layout, as used below: labels[0] name, labels[1] points,
	/// textures[0] emblem, textures[1] degree, textures[2] rank icon, textures[3] country flag,
	/// objs[0] holds ClassInfoParts.
	/// </summary>
	[SerializeField]
	private NguiObjs	UserPanelP;
	[SerializeField]
	private NguiObjs	UserPanelE;
	[SerializeField]
	private GameObject	CharPanelP;
	[SerializeField]
	private GameObject	CharPanelE;
	[SerializeField]
	private UITexture	CharTextureP;
	[SerializeField]
	private UITexture	CharTextureE;

	[SerializeField]
	private GameObject _roomIDRoot;
	[SerializeField]
	private UILabel _roomIDLabel;

	[SerializeField]
	private GameObject _winnerRewardRoot;
	[SerializeField]
	private UISprite _winnerRewardBox;
	[SerializeField]
	private UILabel _winnerRewardNameLabel;

	[SerializeField]
	private GameObject _vsRoot;

	[SerializeField]
	private GameObject _ratingRoot;

	[SerializeField]
	private GameObject _backSpriteRoot;
	[SerializeField]
	private UIButton _backSpriteButton;

	[SerializeField]
	private GameObject _defaultMenuRoot;
	[SerializeField]
	private GameObject _titleLine;
	[SerializeField]
	private GameObject _titleLineWithFormat;
	[SerializeField]
	private UILabel _formatLabel;
	[SerializeField]
	private UISprite _formatIcon;
	[SerializeField]
	private UIButton _retireButton;
	[SerializeField]
	private UILabel _retireButtonLabel;
	[SerializeField]
	private UIButton _settingButton;
	[SerializeField]
	private UILabel _settingButtonLabel;
	[SerializeField]
	private UIButton _backButton;
	[SerializeField]
	private UILabel _backButtonLabel;

	[SerializeField]
	private GameObject _questMenuRoot;
	[SerializeField]
	private UIButton _questRetireButton;
	[SerializeField]
	private UILabel _questRetireButtonLabel;
	[SerializeField]
	private UIButton _questSettingButton;
	[SerializeField]
	private UILabel _questSettingButtonLabel;
	[SerializeField]
	private UIButton _questBackButton;
	[SerializeField]
	private UILabel _questBackButtonLabel;
	[SerializeField]
	private UIButton _questMissionButton;
	[SerializeField]
	private UILabel _questMissionButtonLabel;
	[SerializeField]
	private GameObject _questMissionDialogPrefab;

	[SerializeField]
	private UIButton _ntPerformanceButton;
	[SerializeField]
	private UILabel _ntPerformanceButtonLabel;

	[SerializeField]
	private UIButton _questNtPerformanceButton;
	[SerializeField]
	private UILabel _questNtPerformanceLabel;

	/// <summary>
	/// Shared by every open tween (panel moves, panel fades, popup fade and back sprite fade), so
	/// changing it keeps them in step.
	/// </summary>
	public const float OPEN_DURATION_TIME = 0.3f;

	/// <summary>
	/// Read fresh from DataMgr on each access; it picks the button layout together with IsPuzzleMgr
	/// and adds the quest-only vertical offset to UserPanel's resting position.
	/// </summary>
	private bool IsQuestBattle {
		get {
			return GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.Quest;
		}
	}

	//	前パネルの位置などを記憶しておく辞書
	private Dictionary<string, Vector3> defPosDict = new Dictionary<string, Vector3>();

	//	初期化
	public void DisplayBattleMenu(System.Action retireAction, System.Action settingAction, System.Action backAction,
		System.Action questMissionAction, System.Action performanceMenuAction = null) {
		// Must run before the tweens: it fills defPosDict and parks the panels, and the MoveTo
		// calls below would throw KeyNotFoundException on an empty dictionary.
		InitializeBattleMenu();

		//	【メニュー】start
		iTween.MoveTo(this.UserPanel, iTween.Hash(
			"position", this.defPosDict["UserPanel"],
			"time", OPEN_DURATION_TIME,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo
		));
		iTween.MoveTo(this.CharPanelP, iTween.Hash(
			"position", this.defPosDict["CharPanelP"],
			"time", OPEN_DURATION_TIME,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo
		));
		iTween.MoveTo(this.CharPanelE, iTween.Hash(
			"position", this.defPosDict["CharPanelE"],
			"time", OPEN_DURATION_TIME,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo
		));
		// The zero-duration tween snaps alpha to 0 first, so the 0.3 second fade to 1 always
		// starts from fully transparent whatever alpha the panel had.
		TweenAlpha.Begin(this.UserPanel, 0f, 0f);
		TweenAlpha.Begin(this.UserPanel, OPEN_DURATION_TIME, 1f);

		// Puzzle quests report Quest as their battle type but still get the default button row;
		// only non-puzzle quests use the quest row with the mission button.
		if (IsQuestBattle && !BattleManagerBase.GetIns().IsPuzzleMgr) {
			SetupQuestButtonMenu(retireAction, settingAction, backAction, questMissionAction, performanceMenuAction);
		}
		else {
			SetupDefaultButtonMenu(retireAction, settingAction, backAction, performanceMenuAction);
		}

		// The whole popup and the back sprite get the same snap-to-0 then fade-to-1 as UserPanel,
		// so everything appears together.
		TweenAlpha.Begin(this.gameObject, 0f, 0f);
		TweenAlpha.Begin(this.gameObject, OPEN_DURATION_TIME, 1f);

		TweenAlpha.Begin(this._backSpriteRoot.gameObject, 0f, 0f);
		TweenAlpha.Begin(this._backSpriteRoot.gameObject, OPEN_DURATION_TIME, 1f);
	}

	/// <summary>
	/// Fills both panels top to bottom, then records and parks panel positions, mirrors enemy art
	/// if needed, and finally sets up the room ID and winner reward.
	/// </summary>
	private void InitializeBattleMenu() {

		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		NetworkUserInfoData netInfo = GameMgr.GetIns().GetNetworkUserInfoData();
		PuzzleQuestData puzzleData = null;
		bool isPuzzle = BattleManagerBase.GetIns().IsPuzzleMgr;
		if (isPuzzle) {
			// Enumerable.First throws InvalidOperationException if no PuzzleQuestDataList entry
			// matches PuzzleQuestId; outside puzzle battles puzzleData stays null and is only read
			// in branches guarded by the puzzle flag.
			puzzleData = System.Linq.Enumerable.First(Data.Master.PuzzleQuestDataList, data => data.Id == GameMgr.GetIns().GetDataMgr().PuzzleQuestId);
		}

		//	プレイヤー名
		string selfName = PlayerStaticData.UserName.ToString();
		// When watching, the "self" side is the watched player from netInfo rather than the local
		// profile.
		if (GameMgr.GetIns().IsWatchBattle) {
			selfName = netInfo.GetSelfName();
		}
		this.UserPanelP.labels[0].text = selfName;

		if (GameMgr.GetIns().IsNetworkBattle) {
			// Network opponents' names pass through VideoHostingUtil.GetUserNameHidden before
			// display; offline opponents show the enemy character's name as is.
			this.UserPanelE.labels[0].text = VideoHostingUtil.GetUserNameHidden(netInfo.GetOpponentName().ToString());
		}
		else {
			this.UserPanelE.labels[0].text = dataMgr.GetEnemyCharaData().chara_name;
		}

		//	バトルポイント(ランクバトルのみ)
		if (dataMgr.m_BattleType == DataMgr.BattleType.RankBattle) {
			// Master-rank players show master points instead of battle points; in rank battles the
			// opponent side makes the same choice from netInfo.
			if (PlayerStaticData.IsMasterRankCurrentFormat()) {
				UserPanelP.labels[1].text = PlayerStaticData.UserMasterPointCurrentFormat().ToString();
			}
			else {
				int selfBattlePoint = PlayerStaticData.UserBattlePointCurrentFormat();
				if (GameMgr.GetIns().IsWatchBattle) {
					selfBattlePoint = netInfo.GetSelfBattlePoint();
				}

				UserPanelP.labels[1].text = selfBattlePoint.ToString();
			}
			if (netInfo.GetOpponentIsMasterRank()) {
				UserPanelE.labels[1].text = netInfo.GetOpponentMasterPoint().ToString();
			}
			else {
				UserPanelE.labels[1].text = netInfo.GetOpponentBattlePoint().ToString();
			}
		}
		else {
			// Outside rank battles the point labels are hidden on both sides rather than left
			// blank.
			this.UserPanelP.labels[1].gameObject.SetActive(false);
			this.UserPanelE.labels[1].gameObject.SetActive(false);
		}
		//	NtHonour
		const int defaultNtHonourId = 100000;
		// Both ids start at defaultNtHonourId; the self id is always replaced below, while the
		// opponent keeps the default unless the battle is networked or a quest with
		// QuestBattleData.
		int selfNtHonourId = defaultNtHonourId;
		int oppNtHonourId = defaultNtHonourId;
		if (GameMgr.GetIns().IsWatchBattle) {
			selfNtHonourId = netInfo.GetSelfNtHonourId();
		} else {
			selfNtHonourId = NtHonourMgr.UserNtHonourId;
		}

		if (GameMgr.GetIns().IsNetworkBattle) {
			oppNtHonourId = netInfo.GetOpponentNtHonourId();
		} else if (dataMgr.m_BattleType == DataMgr.BattleType.Quest) {
			if (dataMgr.QuestBattleData != null) {
				oppNtHonourId = dataMgr.QuestBattleData.NtHonourId;
			} else {
				oppNtHonourId = defaultNtHonourId;
			}
		}

		// Textures are assigned first, then setHonourAndNamePos places each name label relative to
		// its honour image.
		Data.Master.NtHonourMgr.SetTextureOrMaterial(UserPanelP_NtHonourTex, selfNtHonourId, null);
		Data.Master.NtHonourMgr.SetTextureOrMaterial(UserPanelE_NtHonourTex, oppNtHonourId, null);

		NtHonourMgr.setHonourAndNamePos(selfNtHonourId, UserPanelP_NtHonourTex, UserPanelP.labels[0], -1);
		NtHonourMgr.setHonourAndNamePos(oppNtHonourId, UserPanelE_NtHonourTex, UserPanelE.labels[0], -1);
		//	自分側　エンブレム
		if (GameMgr.GetIns().IsWatchBattle) {
			// Self emblem source in priority order: watched player from netInfo, puzzle master
			// data's player emblem, then the local user's emblem.
			Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(this.UserPanelP.textures[0], netInfo.GetSelfEmblemId(), PlayerStaticData.EmblemTexSize.M, null);
		}
		else if (isPuzzle) {
			Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(this.UserPanelP.textures[0], puzzleData.PlayerEmblemId, PlayerStaticData.EmblemTexSize.M, null);
		}
		else {
			Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(this.UserPanelP.textures[0], PlayerStaticData.UserEmblemID, PlayerStaticData.EmblemTexSize.M, null);
		}

		if (GameMgr.GetIns().IsNetworkBattle) {
			Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(this.UserPanelE.textures[0], netInfo.GetOpponentEmblemId(), PlayerStaticData.EmblemTexSize.M, null);
		}
		else {
			// Fallback emblem for offline battles that are not quests; quests replace it with the
			// puzzle enemy emblem or QuestBattleData.EmblemId.
			int emblemId = 100000000;
			if (dataMgr.m_BattleType == DataMgr.BattleType.Quest) {
				if (isPuzzle) {
					emblemId = puzzleData.EnemyEmblemId;
				}
				else {
					emblemId = dataMgr.QuestBattleData.EmblemId;
				}
			}

			// filePath is only used to ask whether the Emblem_M bundle for emblemId is already
			// loaded.
			var filePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(emblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_M, false);
			if (Cute.Toolbox.ResourcesManager.IsLoadedAssetBundle(filePath)) {
				Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(this.UserPanelE.textures[0], emblemId, PlayerStaticData.EmblemTexSize.M, null);
			} else {
				Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(this.UserPanelE.textures[0], emblemId, PlayerStaticData.EmblemTexSize.M, null);
			}
		}

		//	自分側　称号
		if (GameMgr.GetIns().IsWatchBattle) {
			Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(this.UserPanelP.textures[1], netInfo.GetSelfDegreeId(), PlayerStaticData.DegreeTexSize.S, null);
		}
		else if (isPuzzle) {
			Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(this.UserPanelP.textures[1], puzzleData.PlayerDegreeId, PlayerStaticData.DegreeTexSize.M, null);
		}
		else {
			Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(this.UserPanelP.textures[1], PlayerStaticData.UserDegreeID, PlayerStaticData.DegreeTexSize.S, null);
		}

		//	敵側　称号
		int degreeTexId;
		// Opponent degree comes from netInfo for network battles, from puzzle or quest data for
		// quests, and from PracticeDifficultyDegreeId otherwise.
		if (GameMgr.GetIns().IsNetworkBattle) {
			degreeTexId = netInfo.GetOpponentDegreeId();
		}
		else if (dataMgr.m_BattleType == DataMgr.BattleType.Quest) {
			if (BattleManagerBase.GetIns().IsPuzzleMgr) {
				degreeTexId = puzzleData.EnemyDegreeId;
			}
			else {
				degreeTexId = dataMgr.QuestBattleData.DegreeId;
			}
		}
		else {
			degreeTexId = dataMgr.PracticeDifficultyDegreeId;
		}
		// The degree texture is set unless the battle is Story or a Practice whose
		// PracticeDifficultyDegreeId is -1; e.g. RankBattle sets it, Practice with -1 skips it.
		if (dataMgr.m_BattleType != DataMgr.BattleType.Practice || dataMgr.PracticeDifficultyDegreeId != -1) {
			if (dataMgr.m_BattleType != DataMgr.BattleType.Story) {
				Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(this.UserPanelE.textures[1], degreeTexId, PlayerStaticData.DegreeTexSize.S, null);
			}
		}
		UserPanelE.textures[1].gameObject.SetActive(true);

		//	ランク(練習・ストーリー・クエストでは非表示)
		if (dataMgr.m_BattleType == DataMgr.BattleType.Practice || dataMgr.m_BattleType == DataMgr.BattleType.Story || dataMgr.m_BattleType == DataMgr.BattleType.Quest) {
			// Otherwise the self rank icon is loaded from netInfo when watching or when no texture
			// is assigned yet, else attached from PlayerStaticData, and the opponent icon always
			// comes from netInfo; ranks are formatted "00", so rank 7 becomes "07" in the asset
			// path.
			this.UserPanelP.textures[2].gameObject.SetActive(false);
			this.UserPanelE.textures[2].gameObject.SetActive(false);
		}
		else {
			//	自分側
			if ((GameMgr.GetIns().IsWatchBattle || this.UserPanelP.textures[2].mainTexture == null))
				this.UserPanelP.textures[2].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(netInfo.GetSelfRank().ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, true), true, false) as Texture;
			else
				PlayerStaticData.AttachUserRankTexture(UserPanelP.textures[2], PlayerStaticData.RankTexSize.S);

			//	敵側
			this.UserPanelE.textures[2].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(netInfo.GetOpponentRank().ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, true), true, false) as Texture;
		}

		//	自分側　国旗
		if (GameMgr.GetIns().IsWatchBattle) {
			// A null or empty country code hides the flag; otherwise the flag is shown and loaded
			// as a Country_M asset named by the code.
			string countryCode = netInfo.GetSelfCountryCode().ToString();
			if (string.IsNullOrEmpty(countryCode)) {
				this.UserPanelP.textures[3].gameObject.SetActive(false);
			} else {
				this.UserPanelP.textures[3].gameObject.SetActive(true);
				this.UserPanelP.textures[3].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(countryCode, ResourcesManager.AssetLoadPathType.Country_M, true), true, false) as Texture;
			}
		}
		else {
			string countryCode = Data.Load.data._userInfo.country_code;
			if (string.IsNullOrEmpty(countryCode)) {
				this.UserPanelP.textures[3].gameObject.SetActive(false);
			} else {
				this.UserPanelP.textures[3].gameObject.SetActive(true);
				this.UserPanelP.textures[3].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(countryCode, ResourcesManager.AssetLoadPathType.Country_M, true), true, false) as Texture;
			}
		}

		//	敵側　国旗
		if (GameMgr.GetIns().IsNetworkBattle) {
			string countryCode = netInfo.GetOpponentCountryCode().ToString();
			if (string.IsNullOrEmpty(countryCode)) {
				this.UserPanelE.textures[3].gameObject.SetActive(false);
			} else {
				this.UserPanelE.textures[3].gameObject.SetActive(true);
				this.UserPanelE.textures[3].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(countryCode, ResourcesManager.AssetLoadPathType.Country_M, true), true, false) as Texture;
			}
		}
		else {
			// Offline opponents never show a flag.
			this.UserPanelE.textures[3].gameObject.SetActive(false);
		}

		//	自分側　クラス
		this.UserPanelP.objs[0].GetComponent<ClassInfoParts>().InitByCharaPrm(dataMgr.GetPlayerCharaData(), netInfo.GetSelfChaosId(), dataMgr.GetPlayerClassId());

		//	敵側　クラス
		this.UserPanelE.objs[0].GetComponent<ClassInfoParts>().InitByCharaPrm(dataMgr.GetEnemyCharaData(), netInfo.GetOpponentChaosId(), dataMgr.GetEnemyClassId());

		//　自分側　クラスイメージ
		var PlayerClassAssetName = Cute.Toolbox.ResourcesManager.GetAssetTypePath(dataMgr.GetPlayerSkinId().ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, false);
		var EnemyClassAssetName  = Cute.Toolbox.ResourcesManager.GetAssetTypePath(dataMgr.GetEnemySkinId().ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, false);

		// If the class art bundle is already loaded the texture is set immediately; otherwise a
		// coroutine loads it, so CharTextureP can stay empty for some frames after the menu opens.
		if (Cute.Toolbox.ResourcesManager.IsLoadedAssetBundle(PlayerClassAssetName)) {
			this.CharTextureP.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(dataMgr.GetPlayerSkinId().ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, true), true, false);
		} else {
			StartCoroutine(
				Cute.Toolbox.ResourcesManager.LoadAssetAsync(
					PlayerClassAssetName
					, () => {
						// Only the async branch records the path in BattleListAssetPathList before
						// setting the texture.
						Cute.Toolbox.ResourcesManager.BattleListAssetPathList.Add(PlayerClassAssetName);
						this.CharTextureP.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(dataMgr.GetPlayerSkinId().ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, true), true, false);
					}
				)
			);
		}

		//	敵側　クラスイメージ
		if (Cute.Toolbox.ResourcesManager.IsLoadedAssetBundle(EnemyClassAssetName)) {
			this.CharTextureE.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(dataMgr.GetEnemySkinId().ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, true), true, false);
		} else {
			StartCoroutine(
				Cute.Toolbox.ResourcesManager.LoadAssetAsync(
					EnemyClassAssetName
					, () => {
						Cute.Toolbox.ResourcesManager.BattleListAssetPathList.Add(EnemyClassAssetName);
						this.CharTextureE.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(dataMgr.GetEnemySkinId().ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, true), true, false);
					}
				)
			);
		}

		//　公式ユーザーかどうか
		bool self  = GameMgr.GetIns().IsWatchBattle ? netInfo.GetSelfIsOfficialUser() : PlayerStaticData.IsOfficialUserDisplay;
		// Opponents only get the official mark in network battles; offline it is always off.
		bool other = GameMgr.GetIns().IsNetworkBattle ? netInfo.GetOpponentIsOfficialUser() : false;

		this.UserPanelP.gameObject.GetComponent<BattleMenuUserPanel>().SetActiveOfficialUserIconSprite(self);
		this.UserPanelE.gameObject.GetComponent<BattleMenuUserPanel>().SetActiveOfficialUserIconSprite(other);

		/********************************
		 * StartPosition 
		 *******************************/
		//	初期位置保存
		this.defPosDict["UserPanel"]  = UserPanel.transform.localPosition + (IsQuestBattle ? new Vector3(0, -7, 0) : Vector3.zero);
		// Resting positions are read from the panels' current local positions, so this relies on
		// them being at rest when it runs; in quest battles UserPanel's target sits 7 units lower.
		this.defPosDict["CharPanelP"] = CharPanelP.transform.localPosition;
		this.defPosDict["CharPanelE"] = CharPanelE.transform.localPosition;

		//	退避
		UserPanel.transform.localPosition  = this.defPosDict["UserPanel"]  + new Vector3(0, -50, 0);
		// Parking offsets: UserPanel 50 down, CharPanelP 300 left, CharPanelE 300 right; e.g.
		// CharPanelP resting at (-200,0,0) is parked at (-500,0,0) and tweened back to (-200,0,0).
		CharPanelP.transform.localPosition = this.defPosDict["CharPanelP"] + new Vector3(-300, 0, 0);
		CharPanelE.transform.localPosition = this.defPosDict["CharPanelE"] + new Vector3(300, 0, 0);

		// Hides UserPanel while parked so it cannot be seen before DisplayBattleMenu starts the
		// fade.
		TweenAlpha.Begin(this.UserPanel, 0f, 0f);

		// A uvRect of x 1 and width -1 samples the texture from right to left, mirroring the enemy
		// art horizontally.
		if (dataMgr.GetEnemyBattleSkillReverse() == 0) { // 敵TOPIC: 0=右側,1=左側
			//左右反転
			this.CharTextureE.uvRect = new Rect(1,0,-1,1) ;
		}

		// Runs last so both can override default visibility of the room ID and the vs/reward area.
		_SetupRoomIDObj();
		SetupRankWinnerReward();
	}

	/// <summary>
	/// Hidden by default, shown only for non-replay room-type battles while not in the gathering
	/// room; "{0:00000}" pads the ID to five digits, so 42 shows as "00042".
	/// </summary>
	private void _SetupRoomIDObj() {
		_roomIDRoot.SetActive(false);

		//リプレイ再生ならすぐに終了
		if(GameMgr.GetIns().IsReplayBattle) return;
		//ルームマッチ系でなければすぐに終了
		if(!GameMgr.GetIns().GetDataMgr().IsRoomBattleType()) return;

		//接続中ならコントローラから
		if(RoomBase.IsConnectControllerActive()) {
			//ゲートルーム滞在中以外なら表示する
			if(!RoomBase.ConnectController.IsGathering) {
				_roomIDRoot.SetActive(true);
				_roomIDLabel.text = string.Format("{0:00000}" ,RoomBase.ConnectController.DisplayRoomID);

				if (OCFastCompetitionManager.GetInstance() != null
					&& (OCFastCompetitionManager.GetInstance().IsInOCFastCompetition()
					 || OCFastCompetitionManager.GetInstance().IsWatchBattle)
				) {
					// During OC fast competitions, or when watching one, the label is replaced by
					// the nine-digit fast room ID, e.g. 12345 shows as "000012345".
					_roomIDLabel.text = OCFastCompetitionManager.GetInstance().OCFastRoomId.ToString("000000000");
				}
			}
			//接続待機中はリカバリデータから
		} else
		if (Data.BattleRecoveryInfo != null) {
			//ゲートルーム滞在中以外なら表示する
			if(!Data.BattleRecoveryInfo.IsGatheringRoom) {
				_roomIDRoot.SetActive(true);
				// Without an active connection the display ID is read back from PlayerPrefs, with
				// BattleRecoveryInfo deciding whether the room was a gathering room.
				_roomIDLabel.text = string.Format("{0:00000}" ,PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ROOM_MATCH_DISPLAY_ID));
			}
		}
	}

	/// <summary>
	/// Rank battles only; other battle types return without touching _winnerRewardRoot. A missing
	/// GameMgr._rankWinnerReward is rebuilt from PlayerPrefs and cached on GameMgr, kept inactive,
	/// so later menus reuse it.
	/// </summary>
	private  void SetupRankWinnerReward() {
		if (GameMgr.GetIns().GetDataMgr().m_BattleType != DataMgr.BattleType.RankBattle) {
			return;
		}

		RankWinnerReward rankWinnerReward = GameMgr.GetIns()._rankWinnerReward;

		if (rankWinnerReward == null) {
			int gradeId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.BATTLE_WINNER_REWARD_GRADE);
			string rewardString = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.BATTLE_WINNER_REWARD_STRING);
			// A grade of 0 or an empty reward string means no reward to show, so the reward area
			// is hidden and the vs area is left as it is.
			if (gradeId == 0 || rewardString == "") {
				_winnerRewardRoot.SetActive(false);
				return; 
			} else {
				GameMgr.GetIns()._rankWinnerReward = UIManager.GetInstance().createRankWinnerReward();
				GameMgr.GetIns()._rankWinnerReward.SetInfomation(gradeId, rewardString);
				GameMgr.GetIns()._rankWinnerReward.gameObject.SetActive(false);
				rankWinnerReward = GameMgr.GetIns()._rankWinnerReward;
			}
		}
		if (rankWinnerReward != null) {
			UIManager.GetInstance().AttachAtlas(_winnerRewardRoot, true);

			_winnerRewardNameLabel.text = rankWinnerReward.RewardString;

			_winnerRewardBox.spriteName = rankWinnerReward.GetBoxSpriteName();
			_winnerRewardBox.transform.localPosition = rankWinnerReward.GetBattleMenuBoxPosition();

			// The reward box takes the vs area's place, so the two are never shown together from
			// here.
			_winnerRewardRoot.SetActive(true);
			_vsRoot.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the default row and hides the quest row; the title line with format is used only when
	/// the current format is not Format.Max and the battle type allows a format icon.
	/// </summary>
	private void SetupDefaultButtonMenu(System.Action retireAction, System.Action settingAction, System.Action backAction, System.Action performanceMenuAction = null) {

		_defaultMenuRoot.SetActive(true);
		_questMenuRoot.SetActive(false);

		if (Data.CurrentFormat != Wizard.Format.Max && DataMgr.IsEnableFormatIconBattleType(GameMgr.GetIns().GetDataMgr().m_BattleType)) {
			_titleLine.SetActive(false);
			_titleLineWithFormat.SetActive(true);

			_formatLabel.gameObject.SetActive(true);
			_formatIcon.gameObject.SetActive(true);
			_formatLabel.text = UIUtil.GetFormatName(Data.CurrentFormat);
			_formatIcon.spriteName = UIUtil.GetFormatSmallSpriteName(Data.CurrentFormat);
		}
		else {
			_titleLine.SetActive(true);
			_titleLineWithFormat.SetActive(false);

			_formatLabel.gameObject.SetActive(false);
			_formatIcon.gameObject.SetActive(false);
		}

		// Most actions queue Destroy before invoking; Unity destroys the object at the end of the
		// frame, so the action still runs with the menu present.
		SetButton(_retireButton, _retireButtonLabel, GetRetireButtonText(), () => {
			Destroy(this.gameObject);
			retireAction.Invoke();
		}, Se.TYPE.SYS_BTN_DECIDE);

		SetButton(_settingButton, _settingButtonLabel, Data.SystemText.Get("Common_0209"), () => {
			Destroy(this.gameObject);
			settingAction.Invoke();
		}, Se.TYPE.SYS_BTN_DECIDE);

		// Back invokes its action before queuing Destroy; Close relies on this button, so its
		// ordering also applies to the back sprite and popup close.
		SetButton(_backButton, _backButtonLabel, Data.SystemText.Get("Battle_0406"), () => {
			backAction.Invoke();
			Destroy(this.gameObject);
		}, Se.TYPE.SYS_BTN_CANCEL);

		SetButton(_ntPerformanceButton, _ntPerformanceButtonLabel, Data.SystemText.Get("Nt_Setting_001"), () => {
			Destroy(this.gameObject);
			// Only performanceMenuAction may be null, in which case the button just closes the
			// menu; the other actions are invoked without a null check and must be supplied.
			if (performanceMenuAction != null) {
				performanceMenuAction();
			}

		}, Se.TYPE.SYS_BTN_DECIDE) ;

		// Tapping the back sprite calls Close, which fires the back button's delegates, so it
		// plays the cancel sound and runs backAction like the back button.
		this._backSpriteButton.onClick.Add(new EventDelegate(this.Close));
	}

	/// <summary>
	/// Mirrors the default setup on the quest row, adding the mission button wired to
	/// questMissionAction; no format title is handled here.
	/// </summary>
	private void SetupQuestButtonMenu(System.Action retireAction, System.Action settingAction, System.Action backAction,
		System.Action questMissionAction, System.Action performanceMenuAction = null) {

		_defaultMenuRoot.SetActive(false);
		_questMenuRoot.SetActive(true);

		SetButton(_questRetireButton, _questRetireButtonLabel, GetRetireButtonText(), () => {
			Destroy(this.gameObject);
			retireAction.Invoke();
		}, Se.TYPE.SYS_BTN_DECIDE);

		SetButton(_questSettingButton, _questSettingButtonLabel, Data.SystemText.Get("Common_0209"), () => {
			Destroy(this.gameObject);
			settingAction.Invoke();
		}, Se.TYPE.SYS_BTN_DECIDE);

		SetButton(_questBackButton, _questBackButtonLabel, Data.SystemText.Get("Battle_0406"), () => {
			backAction.Invoke();
			Destroy(this.gameObject);
		}, Se.TYPE.SYS_BTN_CANCEL);

		SetButton(_questMissionButton, _questMissionButtonLabel, Data.SystemText.Get("Quest_0013"), () => {
			Destroy(this.gameObject);
			questMissionAction.Invoke();
		}, Se.TYPE.SYS_BTN_DECIDE);

		SetButton(_questNtPerformanceButton, _questNtPerformanceLabel, Data.SystemText.Get("Nt_Setting_001"), () => {
			Destroy(this.gameObject);
			if (performanceMenuAction != null) {
				performanceMenuAction();
			}

		}, Se.TYPE.SYS_BTN_DECIDE);

		this._backSpriteButton.onClick.Add(new EventDelegate(this.Close));
	}

	/// <summary>
	/// Replay is checked before watch, so a battle flagged as both shows the replay label.
	/// </summary>
	private string GetRetireButtonText() {
		string retireButtonText = Data.SystemText.Get("Common_0051");
		if (GameMgr.GetIns().IsReplayBattle) {
			retireButtonText = Data.SystemText.Get("Common_0149");
		}
		else if (GameMgr.GetIns().IsWatchBattle) {
			retireButtonText = Data.SystemText.Get("Common_0147");
		}

		return retireButtonText;
	}

	/// <summary>
	/// Each call adds another delegate to onClick and nothing removes earlier ones, so wiring a
	/// button twice runs its sound and action twice per click; the sound always plays before the
	/// action.
	/// </summary>
	private void SetButton(UIButton button, UILabel label, string text, System.Action action, Se.TYPE se) {
		label.text = text;
		button.onClick.Add(
			new EventDelegate(() => {
				GameMgr.GetIns().GetSoundMgr().PlaySe(se);
				action();
			})
		);
	}

	/// <summary>
	/// Greys out the settings button on both rows, whichever row is shown.
	/// </summary>
	public void SetSettingButtonDisable() {
		UIManager.SetObjectToGrey(_settingButton.gameObject, true, true);
		UIManager.SetObjectToGrey(_questSettingButton.gameObject, true, true);
	}

	/// <summary>
	/// Closes by running the visible back button's click delegates, so backAction, the cancel sound
	/// and Destroy all happen; if neither root is active it does nothing.
	/// </summary>
	public override void Close() {
		if (_defaultMenuRoot.activeSelf) {
			EventDelegate.Execute(_backButton.onClick);
		} else if(_questMenuRoot.activeSelf) {
			EventDelegate.Execute(_questBackButton.onClick);
		}
	}

	/// <summary>
	/// Exposes the serialized mission dialog prefab to callers; this class only stores it.
	/// </summary>
	public GameObject QuestMissionDialogPrefab {
		get { return _questMissionDialogPrefab; }
	}

	/// <summary>
	/// NtHonour要 画像
	/// Wizard.Data.Master.NtHonourMgr.SetTextureOrMaterial() で設定する記載テクスチャ
	/// </summary>
	[SerializeField]
	UITexture UserPanelP_NtHonourTex;
	/// <summary>
	/// NtHonour要 画像
	/// Wizard.Data.Master.NtHonourMgr.SetTextureOrMaterial() で設定する記載テクスチャ
	/// </summary>
	[SerializeField]
	UITexture UserPanelE_NtHonourTex;
}
