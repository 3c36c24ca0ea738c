/*
 * Builds the versus screen shown at battle start. It fills two user panels, player and opponent,
 * with degree, emblem, honour, country, rank, name, point and official-mark data. It then returns
 * a timed sequence of tween steps that introduces both sides, shuffles two cards and reveals the
 * turn texts. SetUp is the entry point: in a live online match it first waits until both sides'
 * start info exists and the opponent's assets are loaded. Initialize then fills the panels,
 * records each animated widget's resting position in DefaultPosDict and sets IsReady. Outside
 * recovery, CreateStartVfx must come after that, because its steps read those recorded positions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using Wizard;
using Wizard.Battle.View.Vfx;



/// <summary>
/// バトル開始時の演出系をまとめたクラス
/// </summary>
public class BattleStartControl : MonoBehaviour
{
	#region シリアライズ済みフィールド

	[SerializeField]
	private UIPanel MainPanel;
	[SerializeField]
	private UISprite BgBlack;
	[SerializeField]
	private UITexture CharP;
	[SerializeField]
	private UITexture CharE;
	[SerializeField]
	private ClassInfoParts ClassInfoP;
	[SerializeField]
	private ClassInfoParts ClassInfoE;
	[SerializeField]
	private UILabel ClassNameP;
	[SerializeField]
	private UILabel ClassNameE;
	[SerializeField]
	private UILabel CharaNameP;
	[SerializeField]
	private UILabel CharaNameE;
	/// <summary>
	/// Used by slot index in this class: textures[0] takes the degree image, textures[1] the
	/// emblem, textures[2] the country image and textures[3] the rank icon. labels[0] holds the
	/// name and labels[1] the point value, and a BattleStartUserPanel component on the same object
	/// shows the official mark.
	/// </summary>
	[SerializeField]
	private NguiObjs UserPanelP;	// 下から順に「pw,エンブレム」
	/// <summary>
	/// Opponent-side counterpart of UserPanelP, indexed the same way; its country, rank and point
	/// slots get real data only in network battles.
	/// </summary>
	[SerializeField]
	private NguiObjs UserPanelE;	// 下から順に「pw,エンブレム」
	/// <summary>
	/// The three VS sprites are only faded and scaled by the sequence, and VsArcane is also given
	/// one full turn when it appears.
	/// </summary>
	[SerializeField]
	private UISprite VsArcane;
	[SerializeField]
	private UISprite VsLine;
	[SerializeField]
	private UISprite VsTitle;
	/// <summary>
	/// CardP and CardE are the two shuffled cards; their spriteName switches between
	/// CardFrontSpriteName and CardBackSpriteName while they are squashed to 0.01 width.
	/// </summary>
	[SerializeField]
	private UISprite CardP;
	[SerializeField]
	private UISprite CardE;
	[SerializeField]
	private UILabel CardLabelP;
	[SerializeField]
	private UILabel CardLabelE;
	/// <summary>
	/// Filled in the reveal step with one of two system texts, picked by BattleManagerBase IsFirst.
	/// </summary>
	[SerializeField]
	private UILabel TurnLabel;

	/// <summary>
	/// 称号表示用のUITexture
	/// </summary>
	[SerializeField]
	private UITexture UserPanelP_NtHonourTex;
	/// <summary>
	/// 称号表示用のUITexture
	/// </summary>
	[SerializeField]
	private UITexture UserPanelE_NtHonourTex;

	#endregion

	/// <summary>
	/// False until Initialize has run; in a live online battle that happens only after
	/// CheckAbleToInitialize stops waiting, so callers can poll this before CreateStartVfx.
	/// </summary>
	public bool IsReady { get; private set; }

	/// <summary>
	/// Resting localPosition of eleven widgets keyed by field name, captured in
	/// InitBattleStartControl; the sequence both restores widgets to these and computes slide
	/// offsets from them, so its non-recovery path needs this filled first.
	/// </summary>
	private IDictionary<string, Vector3> DefaultPosDict = new Dictionary<string, Vector3>();

	/// <summary>
	/// カードスプライト表面スプライト名
	/// </summary>
	private string CardFrontSpriteName = "battle_card_marigan_00";

	/// <summary>
	/// カードスプライト裏面スプライト名
	/// </summary>
	private string CardBackSpriteName = "battle_card_marigan_03";

	/// <summary>
	/// セットアップ
	/// </summary>
	public void SetUp(SBattleLoad battleLoad)
	{
		// Only a live online match (network, and not recovery, watch or replay) has to wait;
		// recovery, watch and replay battles go straight to Initialize like offline ones. Example:
		// a watched network battle has isWatchBattle true, so the condition fails and Initialize
		// runs within this call.
		bool isOnlineBattle = GameMgr.GetIns().IsNetworkBattle;
		bool isRecoveryBattle = BattleManagerBase.GetIns().IsRecovery;
		bool isWatchBattle = GameMgr.GetIns().IsWatchBattle;
		bool isReplayBattle = GameMgr.GetIns().IsReplayBattle;
		if (isOnlineBattle && (!isRecoveryBattle && !isWatchBattle && !isReplayBattle))
		{
			// The coroutine runs on this MonoBehaviour, so Unity stops it if this object is
			// disabled or destroyed before both infos arrive, and IsReady then stays false.
			StartCoroutine(CheckAbleToInitialize(battleLoad));
			return;
		}
		Initialize();
	}

	/// <summary>
	/// 初期化可能状態かチェックする
	/// </summary>
	/// <param name="battleLoad">バトルの読み込みクラス</param>
	/// <returns>Coroutine</returns>
	private IEnumerator CheckAbleToInitialize(SBattleLoad battleLoad) {
		// Polls once per frame until both the self and the opponent battle-start info are
		// non-null; there is no timeout, so it keeps waiting while either stays null.
		while (GameMgr.GetIns().GetNetworkUserInfoData().SelfBattleStartInfo == null || 
		GameMgr.GetIns().GetNetworkUserInfoData().OppoBattleStartInfo == null) {
			yield return null;
		}
		// Initialize is deferred to the completion callback, so panel setup reads opponent data
		// only after LoadOpponentAssets reports done.
		battleLoad.LoadOpponentAssets(() => {
			Initialize();
		});
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	private void Initialize() {
 		// Keeps the whole panel invisible while widgets are filled; the first step of
 		// CreateStartVfx sets it to 1 only after every widget has been reset.
 		MainPanel.alpha = 0;
		InitBattleStartControl();
		// Set last, so it becomes true only once DefaultPosDict has been filled.
		IsReady = true;
	}

	/// <summary>
	/// バトル開始時演出初期化
	/// </summary>
	private void InitBattleStartControl()
	{
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		NetworkUserInfoData networkUserInfoData = GameMgr.GetIns().GetNetworkUserInfoData();

		// Stays null outside puzzle battles; every later read of it sits behind an isPuzzleBattle
		// check.
		PuzzleQuestData currentPuzzleQuestData = null;
		bool isPuzzleBattle = BattleManagerBase.GetIns().IsPuzzleMgr;
		if (isPuzzleBattle) {
			// First throws InvalidOperationException if no master entry matches the current
			// PuzzleQuestId, which stops initialization before IsReady is set.
			currentPuzzleQuestData = Wizard.Data.Master.PuzzleQuestDataList.First(data => { return data.Id == GameMgr.GetIns().GetDataMgr().PuzzleQuestId; });
		}

		// プレイヤー設定
		if (GameMgr.GetIns().IsWatchBattle) {
			// Player degree source: a watched battle uses the watched player's id from network
			// info, a puzzle battle its quest's PlayerDegreeId, and any other battle the local
			// user's own degree.
			Wizard.Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(UserPanelP.textures [0], networkUserInfoData.GetSelfDegreeId(), PlayerStaticData.DegreeTexSize.M, null);
		} else if (isPuzzleBattle) {
			// パズルバトルの場合はパズル用の設定を利用
			Wizard.Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(UserPanelP.textures [0], currentPuzzleQuestData.PlayerDegreeId, PlayerStaticData.DegreeTexSize.M, null);
		} else {
			Wizard.Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(UserPanelP.textures [0], PlayerStaticData.UserDegreeID, PlayerStaticData.DegreeTexSize.M, null);
		}

		// エネミー設定
		int degreeId;
		// Opponent degree id: network battles use the opponent's, quests the puzzle or quest data,
		// and every other type falls back to PracticeDifficultyDegreeId.
		if (GameMgr.GetIns().IsNetworkBattle) {
			degreeId = networkUserInfoData.GetOpponentDegreeId();
		} else if (dataMgr.m_BattleType == DataMgr.BattleType.Quest) {
			if (isPuzzleBattle) {
				degreeId = currentPuzzleQuestData.EnemyDegreeId;
			} else {
                degreeId = dataMgr.QuestBattleData.DegreeId;
			}
		} else {
			degreeId = dataMgr.PracticeDifficultyDegreeId;
		}
		// && binds tighter than ||, so this reads network OR (practice AND id != -1) OR quest.
		// Example: a practice battle with PracticeDifficultyDegreeId -1 skips the call, and so
		// does any type outside these three, leaving UserPanelE.textures[0] as it was.
		if (GameMgr.GetIns().IsNetworkBattle || dataMgr.m_BattleType == DataMgr.BattleType.Practice && dataMgr.PracticeDifficultyDegreeId != -1 || dataMgr.m_BattleType == DataMgr.BattleType.Quest) {
			Wizard.Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(UserPanelE.textures [0], degreeId, PlayerStaticData.DegreeTexSize.M, null);
		}

		// プレイヤー設定
		if (GameMgr.GetIns().IsWatchBattle) {
			// Player emblem follows the same three-way choice as the player degree above.
			Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(UserPanelP.textures [1], networkUserInfoData.GetSelfEmblemId(), PlayerStaticData.EmblemTexSize.M, null);
		} else if (isPuzzleBattle) {
			// パズルバトルの場合はパズル用の設定を利用
			Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(UserPanelP.textures [1], currentPuzzleQuestData.PlayerEmblemId, PlayerStaticData.EmblemTexSize.M, null);
		} else {
			Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(UserPanelP.textures [1], PlayerStaticData.UserEmblemID, PlayerStaticData.EmblemTexSize.M, null);
		}

		// エネミー設定
		if (GameMgr.GetIns().IsNetworkBattle) {
			// Opponent emblem: network and quest battles take real ids, the same way as the
			// opponent degree.
			Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(UserPanelE.textures [1], networkUserInfoData.GetOpponentEmblemId(), PlayerStaticData.EmblemTexSize.M, null);
		} else if (dataMgr.m_BattleType == DataMgr.BattleType.Quest) {
			int emblemId;
			if (isPuzzleBattle) {
				emblemId = currentPuzzleQuestData.EnemyEmblemId;
			} else {
				emblemId = dataMgr.QuestBattleData.EmblemId;
			}
			Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(UserPanelE.textures [1], emblemId, PlayerStaticData.EmblemTexSize.M, null);
		} else {
			// Outside network and quest battles the opponent emblem is a fixed id rather than data
			// from any source.
			Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(UserPanelE.textures [1], 100000000L, PlayerStaticData.EmblemTexSize.M, null);
		}


		// 称号テクスチャを適用する
		// そのバトルに参加している2人のプレイヤーの称号IDを取得する。
        int honourId_user = 100000;
        // Both ids start at 100000; the opponent keeps it in battles that are neither network nor
        // quest, while the player's is always overwritten by one of the two branches below.
        int honourId_opponent = 100000;
		// 自分が参加しているバトルでなければ相手が選択している称号を取得する
        if (GameMgr.GetIns().IsWatchBattle)
        {
            // A watcher sees the watched player's honour from network info instead of their own
            // NtHonourMgr.UserNtHonourId.
            honourId_user = networkUserInfoData.GetSelfNtHonourId();
        }
        else{
            honourId_user = NtHonourMgr.UserNtHonourId;
        }

		// 称号を適用
        if (GameMgr.GetIns().IsNetworkBattle)
        {
            honourId_opponent = networkUserInfoData.GetOpponentNtHonourId();
        }
        // ネットワークバトルでない場合は、バトル情報から称号情報を取得する。
        else if (dataMgr.m_BattleType == DataMgr.BattleType.Quest)
        {
            // 万が一、称号情報が取得できなかった場合はデフォルトを表示する。
            if(dataMgr.QuestBattleData != null){
                // A null QuestBattleData falls back to the starting value instead of being
                // dereferenced.
                honourId_opponent = dataMgr.QuestBattleData.NtHonourId;
            }else{
                honourId_opponent = 100000;
            }
        }

        // The honour textures are applied before setHonourAndNamePos, which receives each honour
        // id, its texture and the panel's name label, labels[0]; the name text itself is set
        // further down.
        Wizard.Data.Master.NtHonourMgr.SetTextureOrMaterial(UserPanelP_NtHonourTex, honourId_user, null);
        Wizard.Data.Master.NtHonourMgr.SetTextureOrMaterial(UserPanelE_NtHonourTex, honourId_opponent, null);

        // 称号設定以外の値をセット
        NtHonourMgr.setHonourAndNamePos(honourId_user, UserPanelP_NtHonourTex, UserPanelP.labels[0], -1);
        NtHonourMgr.setHonourAndNamePos(honourId_opponent, UserPanelE_NtHonourTex, UserPanelE.labels[0], -1);
        
		// 国情報表示
		if (GameMgr.GetIns().IsWatchBattle) {
			// Appending "" turns a null result into an empty string, so IsNullOrEmpty hides the
			// country image instead of building a load path from null.
			string countryCode = networkUserInfoData.GetSelfCountryCode() + "";
			if (string.IsNullOrEmpty(countryCode)) {
				UserPanelP.textures[2].gameObject.SetActive(false);
			} else {
				UserPanelP.textures[2].gameObject.SetActive(true);
				UserPanelP.textures[2].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(countryCode, Cute.ResourcesManager.AssetLoadPathType.Country_M)) as Texture;
			}
		} else {
			// Outside watch battles the player's country comes from the locally loaded user info,
			// and an empty code hides the image the same way.
			string countryCode = Data.Load.data._userInfo.country_code;
			if (string.IsNullOrEmpty(countryCode)) {
				UserPanelP.textures[2].gameObject.SetActive(false);
			} else {
				UserPanelP.textures[2].gameObject.SetActive(true);
				UserPanelP.textures[2].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(countryCode, Cute.ResourcesManager.AssetLoadPathType.Country_M)) as Texture;
			}
		}
		// The opponent's country image appears only in network battles; every other type hides it.
		if (GameMgr.GetIns().IsNetworkBattle) {
			string countryCode = networkUserInfoData.GetOpponentCountryCode() + "";
			if (string.IsNullOrEmpty(countryCode)) {
				UserPanelE.textures[2].gameObject.SetActive(false);
			} else {
				UserPanelE.textures[2].gameObject.SetActive(true);
				UserPanelE.textures[2].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(countryCode, Cute.ResourcesManager.AssetLoadPathType.Country_M)) as Texture;
			}
		} else {
			UserPanelE.textures[2].gameObject.SetActive(false);
		}

		// ランク表示
		if (GameMgr.GetIns().IsWatchBattle) {
			// Rank icons load from a path built from the rank as two digits, e.g. rank 7 becomes
			// "07". Watching uses the watched player's rank, the high-rank display goes through
			// PlayerStaticData's load and attach helpers, and otherwise the user's rank for the
			// current format is used.
			UserPanelP.textures[3].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(networkUserInfoData.GetSelfRank().ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S)) as Texture;
		} else if (dataMgr.IsDipslayHighRankFormat()) {
			PlayerStaticData.LoadUserRankTexture(PlayerStaticData.HighRankFormat());
			PlayerStaticData.AttachUserRankTexture(UserPanelP.textures[3], PlayerStaticData.RankTexSize.S);
		} else {
			UserPanelP.textures[3].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(PlayerStaticData.UserRankCurrentFormat().ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S)) as Texture;
		}
		// The opponent rank icon is set only in network battles; otherwise UserPanelE.textures[3]
		// is left as it was.
		if (GameMgr.GetIns().IsNetworkBattle) {
			UserPanelE.textures[3].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(networkUserInfoData.GetOpponentRank().ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S)) as Texture;
		}

		// 名前表示
		if (GameMgr.GetIns().IsWatchBattle) {
			UserPanelP.labels[0].text = networkUserInfoData.GetSelfName();
		} else {
			UserPanelP.labels[0].text = PlayerStaticData.UserName + "";
		}

		if (GameMgr.GetIns().IsNetworkBattle) {
			// In network battles the opponent's name goes through
			// VideoHostingUtil.GetUserNameHidden before display; offline the enemy character's
			// chara_name is shown.
			UserPanelE.labels[0].text = VideoHostingUtil.GetUserNameHidden(networkUserInfoData.GetOpponentName() + "");
		} else {
			UserPanelE.labels[0].text = dataMgr.GetEnemyCharaData().chara_name;
		}

		// Format for the point lookup below: the current format, unless the high-rank display
		// applies, matching the rank icon choice above.
		Format format = Data.CurrentFormat;
		if (dataMgr.IsDipslayHighRankFormat()) {
			format = PlayerStaticData.HighRankFormat();
		}

		// ポイント表示
		bool isRankBattle = (dataMgr.m_BattleType == DataMgr.BattleType.RankBattle);
		UILabel leftPointLabel = UserPanelP.labels[1];
		UILabel rightPointLabel = UserPanelE.labels[1];
		// Both point labels are hidden outside rank battles, and their text is then left
		// untouched.
		leftPointLabel.gameObject.SetActive(isRankBattle);
		rightPointLabel.gameObject.SetActive(isRankBattle);
		if (isRankBattle) {
			// フォーマットに合わせたポイント表示
			if (PlayerStaticData.IsMasterRank(format)) {
				leftPointLabel.text = PlayerStaticData.UserMasterPoint(format) + "";
			} else {
				leftPointLabel.text = PlayerStaticData.UserBattlePoint(format) + "";
			}

			if (GameMgr.GetIns().IsNetworkBattle) {
				if (networkUserInfoData.GetOpponentIsMasterRank()) {
					rightPointLabel.text = networkUserInfoData.GetOpponentMasterPoint() + "";
				} else {
					rightPointLabel.text = networkUserInfoData.GetOpponentBattlePoint() + "";
				}
			} else {
				// Without network data the opponent point label shows a literal 0.
				rightPointLabel.text = "0";
			}
		}

		// 公式マークの表示
		bool isOfficialUser = GameMgr.GetIns().IsWatchBattle ? networkUserInfoData.GetSelfIsOfficialUser() : PlayerStaticData.IsOfficialUserDisplay;
		bool isOpponentOfficialUser = GameMgr.GetIns().IsNetworkBattle ? networkUserInfoData.GetOpponentIsOfficialUser() : false;
		UserPanelP.gameObject.GetComponent<BattleStartUserPanel>().SetActiveOfficialUserIconSprite(isOfficialUser);
		UserPanelE.gameObject.GetComponent<BattleStartUserPanel>().SetActiveOfficialUserIconSprite(isOpponentOfficialUser);

		// オブジェクト位置初期ポジションの記録
		this.DefaultPosDict["UserPanelP"] 	= this.UserPanelP.transform.localPosition;	// プレイヤー用のパネル
		// Captured after all data is set but before any animation; each call overwrites the same
		// eleven keys, so every sequence tweens relative to these positions.
		this.DefaultPosDict["UserPanelE"] 	= this.UserPanelE.transform.localPosition;	// 相手用のパネル
		this.DefaultPosDict["CharP"] 		= this.CharP.transform.localPosition;
		this.DefaultPosDict["CharE"] 		= this.CharE.transform.localPosition;
		this.DefaultPosDict["ClassNameP"] 	= this.ClassNameP.transform.localPosition;
		this.DefaultPosDict["ClassNameE"] 	= this.ClassNameE.transform.localPosition;
		this.DefaultPosDict["CharaNameP"] 	= this.CharaNameP.transform.localPosition;
		this.DefaultPosDict["CharaNameE"] 	= this.CharaNameE.transform.localPosition;
		this.DefaultPosDict["CardP"] 		= this.CardP.transform.localPosition;
		this.DefaultPosDict["CardE"] 		= this.CardE.transform.localPosition;
		this.DefaultPosDict["TurnLabel"] 	= this.TurnLabel.transform.localPosition;

		// On IphoneX layouts four anchors under this object are pushed 75 pixels inward: the
		// left-side ones by +75 on x, the right-side ones by -75.
		if (UIManager.IsIphoneX)
		{
			float offset_x = 75.0f;

			// 画面基準位置アンカー左下
			UIAnchor anchorBL = this.transform.Find("AnchorBL").GetComponent<UIAnchor>();
			if (anchorBL != null)
			{
				// The anchor is enabled right after its pixelOffset is written, so it positions
				// with the new offset.
				anchorBL.pixelOffset = new Vector2(offset_x, 0);
				anchorBL.enabled = true;
			}

			// 画面基準位置アンカー右下
			UIAnchor anchorBR = this.transform.Find("AnchorBR").GetComponent<UIAnchor>();
			if (anchorBR != null)
			{
				anchorBR.pixelOffset = new Vector2(- offset_x, 0);
				anchorBR.enabled = true;
			}

			// 画面基準位置アンカー左上　ちゃんと設定されてないので追加(14/10/22)
			UIAnchor anchorTL = this.transform.Find("AnchorTL").GetComponent<UIAnchor>();
			if (anchorTL != null)
			{
				anchorTL.pixelOffset = new Vector2(offset_x, 0);
				anchorTL.enabled = true;
			}

			// 画面基準位置アンカー右上　ちゃんと設定されてないので追加(14/10/22)
			UIAnchor anchorR = this.transform.Find("AnchorR").GetComponent<UIAnchor>();
			if (anchorR != null)
			{
				anchorR.pixelOffset = new Vector2(- offset_x, 0);
				anchorR.enabled = true;
			}
		}
	}

	/// <summary>
	/// スタート時の演出の構成要素を作成する
	/// </summary>
	public VfxBase CreateStartVfx(float waitTime)
	{
		// リカバリー時はセットアップだけして消す
		if (BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
		{
			// In a recovery or a watched-battle recovery the intro is skipped: the returned effect
			// only deactivates this object, and DefaultPosDict is never read.
			return InstantVfx.Create(() =>
				{
					this.gameObject.SetActive(false);
				});
		}

		// Activated before the sequence runs so its widgets and tweens can play; the last step
		// deactivates it again.
		this.gameObject.SetActive(true);

		// Steps run in array order, with InstantVfx starting tweens and WaitVfx spacing them; the
		// WaitVfx durations add up to 3.58 seconds plus waitTime, and a tween started in one step
		// can still run during later ones.
		return SequentialVfxPlayer.Create(new VfxBase[]
			{

			// 最初の演出
			InstantVfx.Create(() =>
				{
					// キャラクタのmainTextureをセット
					Texture characterTexture;
					{
						// Character textures load from a path built from each skin id as two
						// digits; the material is cleared on both widgets alongside the new
						// mainTexture.
						int playerSkinId = GameMgr.GetIns().GetDataMgr().GetPlayerSkinId();
						characterTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(playerSkinId.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase)) as Texture;
						//プレイヤーの表面テクスチャのセット
                        this.CharP.mainTexture = characterTexture;
                        this.CharP.material = null;
					}
					{
						//エネミーのmainTextureをセット
						characterTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(GameMgr.GetIns().GetDataMgr().GetEnemySkinId().ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase)) as Texture;
                        //エネミーの表面テクスチャ―
						this.CharE.mainTexture = characterTexture;
                        this.CharE.material = null;
					}
					// Both class panels are built from DataMgr chara data and class id plus the
					// chaos id held in network info.
					NetworkUserInfoData networkUserInfoData = GameMgr.GetIns().GetNetworkUserInfoData();
					//クラス情報の初期化
					this.ClassInfoP.InitByCharaPrm(GameMgr.GetIns().GetDataMgr().GetPlayerCharaData(), networkUserInfoData.GetSelfChaosId(), GameMgr.GetIns().GetDataMgr().GetPlayerClassId());
					this.ClassInfoE.InitByCharaPrm(GameMgr.GetIns().GetDataMgr().GetEnemyCharaData(), networkUserInfoData.GetOpponentChaosId(), GameMgr.GetIns().GetDataMgr().GetEnemyClassId());

					// リポジション
					this.UserPanelP.transform.localPosition = this.DefaultPosDict["UserPanelP"];
					this.UserPanelE.transform.localPosition = this.DefaultPosDict["UserPanelE"];
					this.CharP.transform.localPosition      = this.DefaultPosDict["CharP"];
					this.CharE.transform.localPosition      = this.DefaultPosDict["CharE"];
					this.ClassNameP.transform.localPosition = this.DefaultPosDict["ClassNameP"];
					this.ClassNameE.transform.localPosition = this.DefaultPosDict["ClassNameE"];
					this.CharaNameP.transform.localPosition = this.DefaultPosDict["CharaNameP"];
					this.CharaNameE.transform.localPosition = this.DefaultPosDict["CharaNameE"];
					this.CardP.transform.localPosition      = this.DefaultPosDict["CardP"]      + Vector3.down * 1000;
					this.CardE.transform.localPosition      = this.DefaultPosDict["CardE"]      + Vector3.down * 1000;
					this.TurnLabel.transform.localPosition  = this.DefaultPosDict["TurnLabel"];

					// リセッティング
					this.BgBlack.alpha    = 0;
					this.CharP.alpha      = 0;
					this.CharE.alpha      = 0;
					this.ClassNameP.alpha = 0;
					this.ClassNameE.alpha = 0;
					this.CharaNameP.alpha = 0;
					this.CharaNameE.alpha = 0;
					this.VsArcane.alpha   = 0;
					this.VsLine.alpha     = 0;
					this.VsTitle.alpha    = 0;
					this.CardP.color      = UnityEngine.Color.white;
					this.CardE.color      = UnityEngine.Color.white;
					this.TurnLabel.alpha  = 0;

					// Zero-duration tweens hide the user panels at once; they are later faded in
					// through TweenAlpha as well.
					TweenAlpha.Begin(this.UserPanelP.gameObject, 0, 0);
					TweenAlpha.Begin(this.UserPanelE.gameObject, 0, 0);

					// The exit step leaves VsArcane scaled to 5, so its scale is reset here; its
					// rotation is reset when it reappears.
					this.VsArcane.transform.localScale = UnityEngine.Vector3.one;

					// The cards start with the same pair of texts the reveal step uses when
					// IsFirst is true.
					this.CardLabelP.text = Data.SystemText.Get("Battle_0430");
					this.CardLabelE.text = Data.SystemText.Get("Battle_0431");

					this.MainPanel.alpha = 1;
				}),

			// VSタイトルの出現
			InstantVfx.Create(() =>
				{
					// The title fades in over 0.3 seconds while shrinking from 10 times its size
					// to normal.
					TweenAlpha.Begin(this.VsTitle.gameObject, 0.3f, 1);
					this.VsTitle.transform.localScale = UnityEngine.Vector3.one * 10;
					iTween.ScaleTo(this.VsTitle.gameObject, iTween.Hash("scale", UnityEngine.Vector3.one, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInCubic));
				}),

			// 背景＋VS
			WaitVfx.Create(0.3f),
			InstantVfx.Create(() =>
				{
					// After a 0.3 second wait the background goes to half alpha, the VS line
					// widens from 0.1 x-scale, and the arcane grows from 0.1 scale while turning
					// 360 degrees over 2 seconds, outlasting the 0.3 second fades.
					TweenAlpha.Begin(this.BgBlack.gameObject, 0.3f, 0.5f);
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.BATTLE_START_VS);
					GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_START_VS_1, UnityEngine.Vector3.zero);

					TweenAlpha.Begin(this.VsLine.gameObject, 0.3f, 1);
					this.VsLine.transform.localScale = new UnityEngine.Vector3(0.1f, 1, 1);
					iTween.ScaleTo(this.VsLine.gameObject, iTween.Hash("scale", UnityEngine.Vector3.one, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));

					TweenAlpha.Begin(this.VsArcane.gameObject, 0.3f, 1);
					this.VsArcane.transform.localRotation = UnityEngine.Quaternion.identity;
					this.VsArcane.transform.localScale = UnityEngine.Vector3.one * 0.1f;
					iTween.ScaleTo(this.VsArcane.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
					iTween.RotateAdd(this.VsArcane.gameObject, iTween.Hash("z", 360f, "time", 2f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));

					TweenAlpha.Begin(this.CharP.gameObject, 0.3f, 1);
					TweenAlpha.Begin(this.CharE.gameObject, 0.3f, 1);
					// Characters start 500 units off their resting spot, CharP to the right and
					// CharE to the left, and ease back in over 0.5 seconds.
					this.CharP.transform.localPosition = this.DefaultPosDict["CharP"] + UnityEngine.Vector3.right * 500;
					this.CharE.transform.localPosition = this.DefaultPosDict["CharE"] + UnityEngine.Vector3.left * 500;

					const int CHAR_E_SKILL_REVERSE_FLAG = (0);
					// When the enemy reverse value equals 0, CharE's uvRect is set to the full
					// 0..1 rectangle; any other value leaves the uvRect as it is.
					if (GameMgr.GetIns().GetDataMgr().GetEnemyBattleSkillReverse() == CHAR_E_SKILL_REVERSE_FLAG) {
						this.CharE.uvRect = new Rect(0, 0, 1, 1);
					}

					iTween.MoveTo(this.CharP.gameObject, iTween.Hash("position", this.DefaultPosDict["CharP"], "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
					iTween.MoveTo(this.CharE.gameObject, iTween.Hash("position", this.DefaultPosDict["CharE"], "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));

					// Class and chara names follow 0.1 seconds later, sliding in 200 units from
					// the same sides as their characters.
					TweenAlpha.Begin(this.ClassNameP.gameObject, 0.3f, 1).delay = 0.1f;
					TweenAlpha.Begin(this.ClassNameE.gameObject, 0.3f, 1).delay = 0.1f;
					this.ClassNameP.transform.localPosition = this.DefaultPosDict["ClassNameP"] + UnityEngine.Vector3.right * 200;
					this.ClassNameE.transform.localPosition = this.DefaultPosDict["ClassNameE"] + UnityEngine.Vector3.left * 200;
					iTween.MoveTo(this.ClassNameP.gameObject, iTween.Hash("position", this.DefaultPosDict["ClassNameP"], "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
					iTween.MoveTo(this.ClassNameE.gameObject, iTween.Hash("position", this.DefaultPosDict["ClassNameE"], "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));

					TweenAlpha.Begin(this.CharaNameP.gameObject, 0.3f, 1).delay = 0.1f;
					TweenAlpha.Begin(this.CharaNameE.gameObject, 0.3f, 1).delay = 0.1f;
					this.CharaNameP.transform.localPosition = this.DefaultPosDict["CharaNameP"] + UnityEngine.Vector3.right * 200;
					this.CharaNameE.transform.localPosition = this.DefaultPosDict["CharaNameE"] + UnityEngine.Vector3.left * 200;
					iTween.MoveTo(this.CharaNameP.gameObject, iTween.Hash("position", this.DefaultPosDict["CharaNameP"], "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
					iTween.MoveTo(this.CharaNameE.gameObject, iTween.Hash("position", this.DefaultPosDict["CharaNameE"], "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));

					// User panels come in 500 units out from the opposite sides: UserPanelP from
					// the left, UserPanelE from the right.
					TweenAlpha.Begin(this.UserPanelP.gameObject, 0.3f, 1);
					TweenAlpha.Begin(this.UserPanelE.gameObject, 0.3f, 1);
					this.UserPanelP.transform.localPosition = this.DefaultPosDict["UserPanelP"] + UnityEngine.Vector3.left * 500;
					this.UserPanelE.transform.localPosition = this.DefaultPosDict["UserPanelE"] + UnityEngine.Vector3.right * 500;
					iTween.MoveTo(this.UserPanelP.gameObject, iTween.Hash("position", this.DefaultPosDict["UserPanelP"], "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
					iTween.MoveTo(this.UserPanelE.gameObject, iTween.Hash("position", this.DefaultPosDict["UserPanelE"], "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
				}),
			WaitVfx.Create(waitTime),
			// 引っ込める
			InstantVfx.Create(() =>
				{
					// Exit step: the background deepens to 0.9 alpha, the VS title and arcane fade
					// while scaling up to 2 and 5 times, and names and panels fade while sliding
					// 200 units off their resting x. The characters and the VS line stay until the
					// final fade.
					TweenAlpha.Begin(this.BgBlack.gameObject, 0.3f, 0.9f);

					TweenAlpha.Begin(this.VsTitle.gameObject, 0.3f, 0);
					iTween.ScaleTo(this.VsTitle.gameObject, iTween.Hash("scale", UnityEngine.Vector3.one * 2, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
					TweenAlpha.Begin(this.VsArcane.gameObject, 0.3f, 0);
					iTween.ScaleTo(this.VsArcane.gameObject, iTween.Hash("scale", UnityEngine.Vector3.one * 5, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));

					TweenAlpha.Begin(this.ClassNameP.gameObject, 0.3f, 0);
					// Names leave on the side opposite to where they came in; ClassNameP entered
					// from the right of its resting x and exits to the left.
					iTween.MoveTo(this.ClassNameP.gameObject, iTween.Hash("x", this.DefaultPosDict["ClassNameP"].x - 200, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
					TweenAlpha.Begin(this.ClassNameE.gameObject, 0.3f, 0);
					iTween.MoveTo(this.ClassNameE.gameObject, iTween.Hash("x", this.DefaultPosDict["ClassNameE"].x + 200, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));

					TweenAlpha.Begin(this.CharaNameP.gameObject, 0.3f, 0);
					iTween.MoveTo(this.CharaNameP.gameObject, iTween.Hash("x", this.DefaultPosDict["CharaNameP"].x - 200, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
					TweenAlpha.Begin(this.CharaNameE.gameObject, 0.3f, 0);
					iTween.MoveTo(this.CharaNameE.gameObject, iTween.Hash("x", this.DefaultPosDict["CharaNameE"].x + 200, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));

					TweenAlpha.Begin(this.UserPanelP.gameObject, 0.3f, 0);
					// User panels move only on x, over 0.3 seconds rather than the names' 0.5, and
					// leave on the side opposite their entry.
					iTween.MoveTo(this.UserPanelP.gameObject, iTween.Hash("x", this.DefaultPosDict["UserPanelP"].x + 200, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
					TweenAlpha.Begin(this.UserPanelE.gameObject, 0.3f, 0);
					iTween.MoveTo(this.UserPanelE.gameObject, iTween.Hash("x", this.DefaultPosDict["UserPanelE"].x - 200, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
				}),


			// カードの登場
			InstantVfx.Create(() =>
				{
					// Runs with no wait after the exit step: both cards show the front sprite and
					// rise from 1000 units below to their resting spots in 0.4 seconds, CardE 0.05
					// seconds later.
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.DRAW);

					this.CardP.spriteName = CardFrontSpriteName;
					this.CardE.spriteName = CardFrontSpriteName;

					iTween.MoveTo(this.CardP.gameObject, iTween.Hash("position", this.DefaultPosDict["CardP"], "time", 0.4f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
					iTween.MoveTo(this.CardE.gameObject, iTween.Hash("position", this.DefaultPosDict["CardE"], "time", 0.4f, "delay", 0.05f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
				}),

			// カードを残して引っ込める
			WaitVfx.Create(0.5f),

			// 中央に集めてシャッフルする「シュコシュコ」
			InstantVfx.Create(() =>
				{
					// Both cards head to the centre over 0.3 seconds while being squashed to 0.01
					// wide and 1.2 tall within the first 0.1 seconds.
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_MOVE_SINGLE_1);
					iTween.MoveTo(this.CardP.gameObject, iTween.Hash("position", UnityEngine.Vector3.zero, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInOutCubic));
					iTween.MoveTo(this.CardE.gameObject, iTween.Hash("position", UnityEngine.Vector3.zero, "time", 0.3f, "delay", 0.05f, "islocal", true, "easetype", iTween.EaseType.easeInOutCubic));

					// スケールでちょっと縮ます
					iTween.ScaleTo(this.CardP.gameObject, iTween.Hash("scale", new UnityEngine.Vector3(0.01f, 1.2f, 1), "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
					iTween.ScaleTo(this.CardE.gameObject, iTween.Hash("scale", new UnityEngine.Vector3(0.01f, 1.2f, 1), "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
				}),
			WaitVfx.Create(0.1f),
			// ランダム位置で回転はみっつ
			InstantVfx.Create(() =>
				{
					// At 0.01 width the labels are cleared and both cards switch to the back
					// sprite. Depth 2 against 0 draws CardE over CardP for the first pass.
					this.CardP.depth = 0;
					this.CardE.depth = 2;
					this.CardLabelP.text = "";
					this.CardLabelE.text = "";

					// 裏面に変更（回転が変になるのを防止すべく、移動後）
					this.CardP.spriteName = CardBackSpriteName;
					this.CardE.spriteName = CardBackSpriteName;

					iTween.ScaleTo(this.CardP.gameObject, iTween.Hash("scale", UnityEngine.Vector3.one, "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
					iTween.ScaleTo(this.CardE.gameObject, iTween.Hash("scale", UnityEngine.Vector3.one, "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
				}),
			WaitVfx.Create(0.2f),
			InstantVfx.Create(() =>
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_MOVE_SINGLE_2);
					// rot is random in [-15, 15]. p1 is GetPositionByAngle(rot) scaled by 400, p2
					// the result for rot + 180 scaled by 100, and both path ends are Vector3.zero.
					// CardE gets p1 and p2 negated, so its path is the point mirror of CardP's.
					var rot = UnityEngine.Random.value * 30 - 15;

					var p1 = MotionUtils.GetPositionByAngle(rot) * 400;
					var p2 = MotionUtils.GetPositionByAngle(rot + 180) * 100;
					var path = MotionUtils.GetBezierCubic(UnityEngine.Vector3.zero, p1, p2, UnityEngine.Vector3.zero, 20);
					iTween.MoveTo(this.CardP.gameObject, iTween.Hash("path", path, "movetopath", false, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.linear));

					path = MotionUtils.GetBezierCubic(UnityEngine.Vector3.zero, p1 * -1, p2 * -1, UnityEngine.Vector3.zero, 20);
					iTween.MoveTo(this.CardE.gameObject, iTween.Hash("path", path, "movetopath", false, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.linear));
				}),
			WaitVfx.Create(0.1f),
			InstantVfx.Create(() =>
				{
					// Depths swap halfway through the 0.2 second pass, so the card on top changes
					// while the two are apart.
					this.CardP.depth = 2;
					this.CardE.depth = 0;
				}),
			WaitVfx.Create(0.1f),
			InstantVfx.Create(() =>
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_MOVE_SINGLE_2);
					// Second pass: adding 180 puts rot in [165, 195]; magnitudes drop to 320 and
					// 80 and the pass takes 0.16 seconds.
					var rot = UnityEngine.Random.value * 30 - 15 + 180;

					var p1 = MotionUtils.GetPositionByAngle(rot) * 320;
					var p2 = MotionUtils.GetPositionByAngle(rot + 180) * 80;
					var path = MotionUtils.GetBezierCubic(UnityEngine.Vector3.zero, p1, p2, UnityEngine.Vector3.zero, 20);
					iTween.MoveTo(this.CardP.gameObject, iTween.Hash("path", path, "movetopath", false, "time", 0.16f, "islocal", true, "easetype", iTween.EaseType.linear));

					path = MotionUtils.GetBezierCubic(UnityEngine.Vector3.zero, p1 * -1, p2 * -1, UnityEngine.Vector3.zero, 20);
					iTween.MoveTo(this.CardE.gameObject, iTween.Hash("path", path, "movetopath", false, "time", 0.16f, "islocal", true, "easetype", iTween.EaseType.linear));
				}),
			WaitVfx.Create(0.08f),
			InstantVfx.Create(() =>
				{
					// Swapped back halfway through the 0.16 second pass.
					this.CardP.depth = 0;
					this.CardE.depth = 2;
				}),
			WaitVfx.Create(0.08f),
			InstantVfx.Create(() =>
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_MOVE_SINGLE_2);
					// Third pass reuses the first pass's angle range with the 320/80 magnitudes in
					// 0.12 seconds, so each pass runs faster than the one before.
					var rot = UnityEngine.Random.value * 30 - 15;

					var p1 = MotionUtils.GetPositionByAngle(rot) * 320;
					var p2 = MotionUtils.GetPositionByAngle(rot + 180) * 80;
					var path = MotionUtils.GetBezierCubic(UnityEngine.Vector3.zero, p1, p2, UnityEngine.Vector3.zero, 20);
					iTween.MoveTo(this.CardP.gameObject, iTween.Hash("path", path, "movetopath", false, "time", 0.12f, "islocal", true, "easetype", iTween.EaseType.linear));

					path = MotionUtils.GetBezierCubic(UnityEngine.Vector3.zero, p1 * -1, p2 * -1, UnityEngine.Vector3.zero, 20);
					iTween.MoveTo(this.CardE.gameObject, iTween.Hash("path", path, "movetopath", false, "time", 0.12f, "islocal", true, "easetype", iTween.EaseType.linear));
				}),
			WaitVfx.Create(0.06f),
			InstantVfx.Create(() =>
				{
					// Last swap, halfway through the 0.12 second pass, leaves CardP on top at
					// depth 2.
					this.CardP.depth = 2;
					this.CardE.depth = 0;
				}),
			WaitVfx.Create(0.06f),
			InstantVfx.Create(() =>
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_MOVE_SINGLE_1);
					// The cards settle in opposite corners, CardP at (240, -160) and CardE at
					// (-240, 160), not at their recorded resting positions.
					iTween.MoveTo(this.CardP.gameObject, iTween.Hash("position", new UnityEngine.Vector3(240, -160, 0), "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
					iTween.MoveTo(this.CardE.gameObject, iTween.Hash("position", new UnityEngine.Vector3(-240, 160, 0), "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
				}),
			WaitVfx.Create(0.3f),

			// スケールでちょっと縮ます
			InstantVfx.Create(() =>
				{
					// Squashed to 0.01 width again over 0.1 seconds before the front sprite
					// returns in the next step.
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_MOVE_SINGLE_3);
					iTween.ScaleTo(this.CardP.gameObject, iTween.Hash("scale", new UnityEngine.Vector3(0.01f, 1.2f, 1), "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
					iTween.ScaleTo(this.CardE.gameObject, iTween.Hash("scale", new UnityEngine.Vector3(0.01f, 1.2f, 1), "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
				}),
			WaitVfx.Create(0.1f),
			// 表面に変更（回転が変になるのを防止すべく、移動後）
			InstantVfx.Create(() =>
				{
					// The card effect starts at CardP's world position, because transform.position
					// is world space, unlike the local positions used elsewhere.
					GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_START_CARD_1, this.CardP.transform.position);
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.DRAW_CARD_OPEN);

					this.CardP.spriteName = CardFrontSpriteName;

					// 相手表面に変更（回転が変になるのを防止すべく、移動後）
					this.CardE.spriteName = CardFrontSpriteName;

					// 後攻の場合
					if (!BattleManagerBase.GetIns().IsFirst)
					{
						// When IsFirst is false the two card texts are swapped compared with the
						// setup step, and TurnLabel gets the other of its two texts.
						this.CardLabelP.text = Data.SystemText.Get("Battle_0431");
						this.CardLabelE.text = Data.SystemText.Get("Battle_0430");
						this.TurnLabel.text = Data.SystemText.Get("Battle_0433");
					}
					// 先攻の場合
					else
					{
						this.CardLabelP.text = Data.SystemText.Get("Battle_0430");
						this.CardLabelE.text = Data.SystemText.Get("Battle_0431");
						this.TurnLabel.text = Data.SystemText.Get("Battle_0432");
					}

					// TurnLabel fades in while sliding 50 units leftward onto its resting
					// position.
					TweenAlpha.Begin(this.TurnLabel.gameObject, 0.3f, 1);
					this.TurnLabel.transform.localPosition = this.DefaultPosDict["TurnLabel"] + UnityEngine.Vector3.right * 50;
					iTween.MoveTo(this.TurnLabel.gameObject, iTween.Hash("position", this.DefaultPosDict["TurnLabel"], "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));

					// CardE and its label are tinted gray over 0.1 seconds, leaving the player's
					// card in full colour.
					TweenColor.Begin(this.CardE.gameObject, 0.1f, UnityEngine.Color.gray);
					TweenColor.Begin(this.CardLabelE.gameObject, 0.1f, UnityEngine.Color.gray);

					// Both cards widen back to scale 1 with the front sprite showing.
					iTween.ScaleTo(this.CardP.gameObject, iTween.Hash("scale", UnityEngine.Vector3.one, "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
					iTween.ScaleTo(this.CardE.gameObject, iTween.Hash("scale", UnityEngine.Vector3.one, "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
				}),
			WaitVfx.Create(1.5f),
			InstantVfx.Create(() =>
				{
					// After 1.5 seconds on the result the widgets still visible fade out in 0.1
					// seconds; the title, arcane, names and panels already faded in the exit step.
					TweenAlpha.Begin(this.BgBlack.gameObject, 0.1f, 0);
					TweenAlpha.Begin(this.CardP.gameObject, 0.1f, 0);
					TweenAlpha.Begin(this.CardE.gameObject, 0.1f, 0);
					TweenAlpha.Begin(this.CharP.gameObject, 0.1f, 0);
					TweenAlpha.Begin(this.CharE.gameObject, 0.1f, 0);
					TweenAlpha.Begin(this.VsLine.gameObject, 0.1f, 0);
					TweenAlpha.Begin(this.TurnLabel.gameObject, 0.1f, 0);
				}),
			WaitVfx.Create(0.1f),
			InstantVfx.Create(() =>
				{
					// This deactivation ends the intro; a later CreateStartVfx call reactivates
					// the object, and its first step resets every widget again.
					this.gameObject.SetActive(false);
				}),
			});
	}

}
