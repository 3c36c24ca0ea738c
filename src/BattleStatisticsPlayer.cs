/*
 * Fills one side's card on the statistics screen from a PlayCardData and moves it in or out. Setup
 * writes the per-type card counts and rarity circles, then picks the name, emblem, flag and rank
 * icon based on whether this side is the player and whether the battle is watched, networked or
 * neither. It ends by computing the on-screen and off-screen positions from IsPlayer. FadeIn,
 * FadeOut and SetStatus only use those positions, so they need Setup to have run. UpdatePlayerRank
 * lets the owning panel replace the rank icon afterwards, but only in rank battles.
 */
using UnityEngine;
using Wizard;
using static Cute.Toolbox;

public class BattleStatisticsPlayer : MonoBehaviour
{
	#region SerializeField

	[SerializeField]
	private UISprite spriteOutterBG;

	[SerializeField]
	private UITexture textureHead;

	[SerializeField]
	private UILabel labelPlayerName;

	[SerializeField]
	private UITexture textureRank;

	[SerializeField]
	private UISprite spriteUpperHand;

	[SerializeField]
	private UILabel labelMyCard;

	[SerializeField]
	private GameObject NormalCard;

	[SerializeField]
	private GameObject SpellCard;

	[SerializeField]
	private GameObject FieldCard;

	[SerializeField]
	private UITexture textureFlag;

	#endregion

	BattleResultUIController.PlayCardData playerData;
	DataMgr dataMgr { get { return GameMgr.GetIns().GetDataMgr(); } }
	NetworkUserInfoData networkUserInfoData { get { return GameMgr.GetIns().GetNetworkUserInfoData(); } }


	/// <summary>
	/// The card sits 340 units from the center on the x axis and is pushed a further 800 units away
	/// when hidden.
	/// </summary>
	const float OriginPosition = 340f;
	const float OffsetPosition = 800f;
	Vector3 DefaultPosition;
	Vector3 FadeOutPosition;

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(BattleResultUIController.PlayCardData data)
	{
		// Stored first, because every Update method below reads it.
		playerData = data;

		// Normal, spell and field cards each fill their own child hierarchy with a total count and
		// four rarity counts.
		SetupStatisticsCard(NormalCard,playerData.NormalCardCnt,playerData.NormalRainbowCnt,playerData.NormalGoldCnt,playerData.NormalSilverCnt,playerData.NormalBrozenCnt);
		SetupStatisticsCard(SpellCard,playerData.SpellCardCnt,playerData.SpellRainbowCnt,playerData.SpellGoldCnt,playerData.SpellSilverCnt,playerData.SpellBrozenCnt);
		SetupStatisticsCard(FieldCard,playerData.FieldCardCnt,playerData.FieldRainbowCnt,playerData.FieldGoldCnt,playerData.FieldSilverCnt,playerData.FieldBrozenCnt);

		MonoUtils.SetActive(spriteUpperHand,playerData.IsUpperHand);

		UpdateName();
		UpdatePlayerHeader(); ;
		UpdateFlag();
		UpdateRank();
		// Runs last in Setup; FadeIn, FadeOut and SetStatus move to the positions it computes.
		UpdatePositionParam();
	}

	public void Setup(BattleResultUIController.PlayCardData data, bool isWin)
	{
		Setup(data);

		// The win or lose frame is applied only to the player's card, after the shared Setup has
		// run.
		if (playerData.IsPlayer)
		{
			spriteOutterBG.spriteName = isWin ? "tongji_frame_win" : "tongji_frame_lose";
		}
	}

	/// <summary>
	/// フェードイン
	/// </summary>
	public void FadeIn()
	{
		// Slides the card to its on-screen local position after a 0.1 second delay, in 0.5
		// seconds.
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", DefaultPosition,
			"time", 0.5f,
			"delay", 0.1f,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo));
	}

	/// <summary>
	/// フェードアウト
	/// </summary>
	public void FadeOut()
	{
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", FadeOutPosition,
			"time", 0.5f,
			"delay", 0.1f,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo));
	}

	/// <summary>
	/// Jumps straight to the shown or hidden position, with no tween.
	/// </summary>
	public void SetStatus(bool isShow)
	{
		if(isShow)
			gameObject.transform.localPosition = DefaultPosition;
		else
			gameObject.transform.localPosition = FadeOutPosition;
	}

	/// <summary>
	/// Rankを更新する
	/// </summary>
	public void UpdatePlayerRank(int rankLev)
	{
		// Outside rank battles the call does nothing and the current icon stays.
		if(GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.RankBattle) {
			// The rank is padded to two digits to build the asset key, so rank 7 becomes "07".
			string rankIconFilePath = ResourcesManager.GetAssetTypePath( rankLev.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_L, true );
			textureRank.mainTexture = ResourcesManager.LoadObject<UnityEngine.Texture>(rankIconFilePath, true, false);
		}
	}

	private void UpdatePositionParam()
	{
		// The opponent is placed at -340 on x and hidden at -1140; the player is placed at +340
		// and hidden at +1140.
		if (!playerData.IsPlayer)
		{
			DefaultPosition = Vector3.left * OriginPosition;
			FadeOutPosition = Vector3.left * (OriginPosition + OffsetPosition);
		}
		else
		{
			DefaultPosition = Vector3.right * OriginPosition;
			FadeOutPosition = Vector3.right * (OriginPosition + OffsetPosition);
		}
	}

	private void UpdateName()
	{
		// For the player, the name comes from network user info when watching and from local
		// static data otherwise.
		if (playerData.IsPlayer)
		{
			if (GameMgr.GetIns().IsWatchBattle)
			{
				labelPlayerName.text = networkUserInfoData.GetSelfName();
			}
			else
			{
				labelPlayerName.text = PlayerStaticData.UserName.ToString();
			}
		}
		else if (GameMgr.GetIns().IsNetworkBattle)
		{
			// An opponent's name in a network battle passes through GetUserNameHidden before it is
			// shown.
			labelPlayerName.text = VideoHostingUtil.GetUserNameHidden(networkUserInfoData.GetOpponentName().ToString());
		}
			
		else
		{
			// Any other opponent shows the enemy character's name from DataMgr.
			labelPlayerName.text = dataMgr.GetEnemyCharaData().chara_name;
		}
	}

	private void UpdateRank()
	{
		// The player's icon comes from the network rank in network battles and from
		// PlayerStaticData otherwise.
		if( playerData.IsPlayer ){
			if (GameMgr.GetIns().IsNetworkBattle) {
				// 自分のランクアイコン
				string rankIconFilePath = ResourcesManager.GetAssetTypePath( networkUserInfoData.GetSelfRank().ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_L, true );
				textureRank.mainTexture = ResourcesManager.LoadObject(rankIconFilePath, true, false) as UnityEngine.Texture;
			} else {
				PlayerStaticData.AttachUserRankTexture( textureRank, PlayerStaticData.RankTexSize.L );
			}
		} else {
			// A non-network opponent gets no rank icon here, so textureRank keeps whatever it
			// already shows.
			if (GameMgr.GetIns().IsNetworkBattle) {
				// 相手のランクアイコン
				string rankIconFilePath = ResourcesManager.GetAssetTypePath( networkUserInfoData.GetOpponentRank().ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_L, true );
				textureRank.mainTexture = ResourcesManager.LoadObject(rankIconFilePath, true, false) as UnityEngine.Texture;
			}
		}
	}

	/// <summary>
	/// The emblem source follows the same branch order as UpdateName: watched player, local player,
	/// network opponent, then a fixed ID for any other opponent.
	/// </summary>
	private void UpdatePlayerHeader()
	{
		if (playerData.IsPlayer)
		{
			if (GameMgr.GetIns().IsWatchBattle)
			{
				EmblemMgr.SetEmblemTextureOrMaterial(textureHead, networkUserInfoData.GetSelfEmblemId(),
					PlayerStaticData.EmblemTexSize.M, null);
			}
			else
			{
				EmblemMgr.SetEmblemTextureOrMaterial(textureHead, PlayerStaticData.UserEmblemID,
					PlayerStaticData.EmblemTexSize.M, null);
			}
		}
		else if (GameMgr.GetIns().IsNetworkBattle)
		{
			EmblemMgr.SetEmblemTextureOrMaterial(textureHead, networkUserInfoData.GetOpponentEmblemId(),
				PlayerStaticData.EmblemTexSize.M, null);
		}
		else
		{
			EmblemMgr.SetEmblemTextureOrMaterial(textureHead, 100000000L,
				PlayerStaticData.EmblemTexSize.M, null);
		}
	}

	/// <summary>
	/// Each branch hides the flag when the country code is empty; otherwise it shows the flag and
	/// loads the medium country texture for that code.
	/// </summary>
	private void UpdateFlag()
	{
		if (playerData.IsPlayer)
		{
			if (GameMgr.GetIns().IsWatchBattle)
			{
				string playerFlagId = networkUserInfoData.GetSelfCountryCode().ToString();
				if(string.IsNullOrEmpty(playerFlagId)) {
					textureFlag.gameObject.SetActive(false);
				} else {
					textureFlag.gameObject.SetActive(true);
					var flagPath = ResourcesManager.GetAssetTypePath(playerFlagId, Cute.ResourcesManager.AssetLoadPathType.Country_M, true);
					UnityEngine.Texture texture = ResourcesManager.LoadObject(flagPath, true, false) as UnityEngine.Texture;
					textureFlag.mainTexture = texture;
				}
			}
			else
			{
				string playerFlagId = Wizard.Data.Load.data._userInfo.country_code;
				if(string.IsNullOrEmpty(playerFlagId)) {
					textureFlag.gameObject.SetActive(false);
				} else {
					textureFlag.gameObject.SetActive(true);
					var flagPath = ResourcesManager.GetAssetTypePath(playerFlagId, Cute.ResourcesManager.AssetLoadPathType.Country_M, true);
					UnityEngine.Texture texture = ResourcesManager.LoadObject(flagPath, true, false) as UnityEngine.Texture;
					textureFlag.mainTexture = texture;
				}
			}
		}
		else if (GameMgr.GetIns().IsWatchBattle || GameMgr.GetIns().IsNetworkBattle)
		{
			// The opponent's flag is shown in both watched and network battles, unlike the
			// opponent's name and emblem, which use network data only in network battles.
			string playerFlagId = networkUserInfoData.GetOpponentCountryCode().ToString();
			if(string.IsNullOrEmpty(playerFlagId)) {
				textureFlag.gameObject.SetActive(false);
			} else {
				textureFlag.gameObject.SetActive(true);
				var flagPath = ResourcesManager.GetAssetTypePath(playerFlagId, Cute.ResourcesManager.AssetLoadPathType.Country_M, true);
				UnityEngine.Texture texture = ResourcesManager.LoadObject(flagPath, true, false) as UnityEngine.Texture;
				textureFlag.mainTexture = texture;
			}
		}
		else
		{
			textureFlag.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Needs children named CardTypeCntLabel and RareCnt, and RareCnt needs Rainbow, Gold, Silver
	/// and Brozen; Transform.Find returns null when one of them is absent. A total of 3 is shown as
	/// "x3".
	/// </summary>
	void SetupStatisticsCard(GameObject go, int total, int rainbow, int gold, int silver, int brozen)
	{
		// 「x」のあとに設定する
		go.transform.Find("CardTypeCntLabel").GetComponent<UILabel>().text = "x" + total.ToString();

		var rareObj = go.transform.Find("RareCnt").gameObject;
		
		var rainbowObj = rareObj.transform.Find("Rainbow").gameObject;
		CheckStatisticsCircleStatus(rainbowObj, rainbow);

		var goldObj = rareObj.transform.Find("Gold").gameObject;
		CheckStatisticsCircleStatus(goldObj, gold);

		var silverObj = rareObj.transform.Find("Silver").gameObject;
		CheckStatisticsCircleStatus(silverObj, silver);

		var brozenObj = rareObj.transform.Find("Brozen").gameObject;
		CheckStatisticsCircleStatus(brozenObj, brozen);
	}

	/// <summary>
	/// Writes the count into the circle's child Label and sets the sprite and label depths from
	/// whether the count is zero.
	/// </summary>
	void CheckStatisticsCircleStatus(GameObject go, int cnt)
	{
		bool isSet = (cnt == 0);

		UISprite spr = go.GetComponent<UISprite>();
		UILabel label = go.transform.Find("Label").GetComponent<UILabel>();
		label.text = cnt.ToString();

		// With a zero count the label and sprite share depth 19. With a non-zero count they are
		// raised to 21 and 22, so in NGUI order the label draws above its sprite.
		if (isSet)
		{
			label.depth = spr.depth = 19;
		}
		else
		{
			label.depth = 22;
			spr.depth = 21;
		}
	}
}
