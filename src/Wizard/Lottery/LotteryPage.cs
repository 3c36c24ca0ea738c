/*
 * Runs the lottery screen. A static call stores the lottery number and changes scene; onOpen then
 * requests lottery info, and Init lays out the grid by reward count, waits for LoadResources to
 * load textures and the current-box effect, and only then builds boxes, banner, background and
 * mission boxes. Tapping an unclaimed box sends a receive request, loads its item textures, plays
 * the opening animation, updates the box and shows a result dialog. Every loaded path goes into
 * _loadedResourceList and is released on close; _isPlayBoxOpenEffect ignores taps from animation
 * start until the dialog's close fades the panel out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard.Lottery
{
	/// <summary>
	/// 福引 画面.
	/// </summary>
	public class LotteryPage : UIBase
	{
		/// <summary>
		/// 宝箱の個数ごとのレイアウト設定.
		/// </summary>
		public struct LayoutData
		{
			/// <summary>
			/// 背景の位置.
			/// </summary>
			public Vector3 BackGroundPosition { get; private set; }

			/// <summary>
			/// 背景の幅.
			/// </summary>
			public int BackGroundWidth { get; private set; }

			/// <summary>
			/// グリッド配置位置.
			/// </summary>
			public Vector3 GridPosition { get; private set; }

			/// <summary>
			/// グリッド間隔.
			/// </summary>
			public Vector2 GridInterval { get; private set; }

			/// <summary>
			/// カテゴリラベルを使用しているか.
			/// </summary>
			public bool EnableCategoryLabel { get; private set; }

			/// <summary>
			/// デフォルトの宝箱を使用しているか.
			/// </summary>
			public bool UseDefaultTreasureBox { get; private set; }

			/// <summary>
			/// 今日エフェクトを使用しているか.
			/// </summary>
			public bool UseDefaultTodayEffect { get; private set; }

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			public LayoutData(
				Vector3 backgroundPosition,
				int backGroundWidth,
				Vector3 gridPosition,
				Vector2 gridInterval,
				bool enableCategoryLabel,
				bool useDefaultTreasureBox,
				bool useDefaultTodayEffect)
			{
				// Each of the seven properties is assigned here, and the private setters keep a
				// layout fixed after construction.
				BackGroundPosition = backgroundPosition;
				BackGroundWidth = backGroundWidth;
				GridPosition = gridPosition;
				GridInterval = gridInterval;
				EnableCategoryLabel = enableCategoryLabel;
				UseDefaultTreasureBox = useDefaultTreasureBox;
				UseDefaultTodayEffect = useDefaultTodayEffect;
			}
		}

		//テクスチャ上部.
		[SerializeField]
		private UITexture _textureTopImage;
		[SerializeField]
		private UILabel _labelCampaignPeriod;
		[SerializeField]
		private UITexture _backGround;
		[SerializeField]
		private GameObject _originalTreasureBox;
		/// <summary>
		/// This template is cloned instead of _originalTreasureBox when the layout for the reward
		/// count has UseDefaultTreasureBox false, which is the 12-box entry.
		/// </summary>
		[SerializeField]
		private GameObject _originalTreasureBox2;
		[SerializeField]
		private UIGrid _gridTreasureBox;
		[SerializeField]
		private LotterySpecialRewardDialog _prefabSpecialRewardDialog;
		/// <summary>
		/// This box is placed in the scene and reused for the double-chance reward. Init hides it
		/// when the lottery has no double-chance reward.
		/// </summary>
		[SerializeField]
		private LotteryTreasureBox _doubleChanceTreasureBox;
		[SerializeField]
		private UITexture _textureWChanceTitle;
		[SerializeField]
		private UISprite _treasureBoxBackGround;
		[SerializeField]
		private GameObject _missionListRoot;
		[SerializeField]
		private GameObject _missionListParent;
		/// <summary>
		/// This template is cloned once per mission reward and hidden after the loop.
		/// </summary>
		[SerializeField]
		private GameObject _missionListTreasureBoxOriginal;
		/// <summary>
		/// The button gets a click handler only when mission rewards exist. Otherwise it is hidden,
		/// and the reward site button is moved to local y 0.
		/// </summary>
		[SerializeField]
		private UIButton _missionFactorButton;
		[SerializeField]
		private GameObject _missionDialogPrefab;
		[SerializeField]
		private GameObject _rewardSiteButton;
		/// <summary>
		/// Shown or hidden from the layout's EnableCategoryLabel. Counts with no layout entry leave
		/// it as set in the scene.
		/// </summary>
		[SerializeField]
		private GameObject _categoryLabel;

		/// <summary>
		/// 幕を開けるエフェクトオブジェクト.
		/// </summary>
		private GameObject _boxOpenEffectObj;

		/// <summary>
		/// 中のエフェクトオブジェクト.
		/// </summary>
		private GameObject _treasureEffectObj;

		/// <summary>
		/// 現在地のエフェクト.
		/// </summary>
		private GameObject _effectCurrentBox;

		/// <summary>
		/// ミッション以外のミッション報酬用のエフェクト位置。.
		/// </summary>
		private readonly Vector3[] MISSION_TREASURE_BOX_POSITION = new Vector3[]
		{
			new Vector3(-88, 46, 0),
			new Vector3( 90, 46, 0),
			new Vector3(-88,-73, 0),
			new Vector3( 90,-73, 0),
		};

		/// <summary>
		/// ミッション以外のミッション報酬用のカテゴリ名.
		/// </summary>
		private readonly string[] MISSION_TREASURE_BOX_CATEGORY_TEXT = new string[]
		{
			"Story_0052", // 新規ボーナス.
			"Mission_0079", // 配布場所報酬ミッション.
			"MyPage_0009", // アマキスボーナス.
			"MyPage_0011", // あんしん引継ぎボーナス.
		};

		/// <summary>
		/// 宝箱１個の時の矩形テクスチャの高さ、上段の位置.
		/// </summary>
		private Dictionary<int, LayoutData> LAYOUT_SETTING = new Dictionary<int, LayoutData>()
		{
			{
				10,
				new LayoutData(
					new Vector3(-361,	-50,	0),
					623,
					new Vector3( 0,		-14,	0),
					new Vector2( 125,	118),
					true,		// カテゴリラベルを使用.
					true,		// デフォルトの宝箱を使用.
					false)		// 今日のエフェクトは小さな宝箱デフォルト.
			},
			{
				12,
				new LayoutData(
					new Vector3(-184,	-50,	0),
					912,
					new Vector3( 0,		  0,	0),
					new Vector2( 147,	121),
					false,		// カテゴリラベルを使用しない、超過したテキストの場合はTW.
					false,
					true)		// 今日のエフェクトは大きい宝箱.
			},
		};

		/// <summary>
		/// 開催中の福引データ番号.
		/// </summary>
		private static int _lotteryNo;

		/// <summary>
		/// ロードしたリソースを記録.
		/// </summary>
		private List<string> _loadedResourceList = new List<string>();

		/// <summary>
		/// １行辺りのグリッド数.
		/// </summary>
		private Dictionary<int, int> GRID_PER_LINE = new Dictionary<int, int>()
		{
			{  8, 4 },
			{ 10, 5 },
			{ 12, 6 },
		};

		/// <summary>
		/// 情報サイトURL.
		/// </summary>
		private string _infoSiteUrl = string.Empty;

		/// <summary>
		/// 福引 TOP画像.
		/// </summary>
		public const string TEXTURE_NAME_RECEIVED_LOTTERY_BOX = "thumbnail_lottery";

		/// <summary>
		/// 空のアイテム画像.
		/// </summary>
		public const string TEXTURE_NAME_BLANK = "thumbnail_blank";

		/// <summary>
		/// ダブルチャンス_TOPの画像.
		/// </summary>
		private const string TEXTURE_NAME_W_CHANCE_TITLE = "lottery_w_chance";

		/// <summary>
		/// 今日エフェクトデフォルト.
		/// </summary>
		private const string TODAY_EFFECT_DEFAULT = "cmn_login_icon_3";

		/// <summary>
		/// 今日エフェクト小さなサイズ.
		/// </summary>
		private const string TODAY_EFFECT_SMALL = "cmn_campaign_icon_1";

		/// <summary>
		/// 獲得した箱のタイプ.
		/// </summary>
		private enum BoxType
		{
			/// <summary>
			/// A grid box. It is claimed with LotteryReceiveTask using its mission id.
			/// </summary>
			NORMAL,
			/// <summary>
			/// Claimed with LotteryReceiveDoubleChanceTask, which also takes the stored lottery
			/// number.
			/// </summary>
			DOUBLE_CHANCE,
			/// <summary>
			/// A mission box. It is claimed the same way as NORMAL.
			/// </summary>
			MISSION,
		}

		/// <summary>
		/// 2択のボックスが開いた時に表示するメッセージ箱の演出中か.
		/// </summary>
		private bool _isPlayBoxOpenEffect;

		/// <summary>
		/// The number is kept in a static field because onOpen of the page shown by this scene
		/// change reads it to request the lottery info.
		/// </summary>
		public static void ChangeSceneLotteryPage(int no)
		{
			_lotteryNo = no;
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.LotteryPage);
		}

		public override void onFirstStart()
		{
			// フッター表示
			this.IsShowFooterMenu = true;

			base.onFirstStart();
		}

		/// <summary>
		/// Infomation site Button.
		/// </summary>
		public void OnClickInfoSiteBtn()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// _infoSiteUrl stays empty until Init stores the server's InfoUrl.
			UIManager.ShowDialogUrl(SystemText.Get("Mission_0049"), this._infoSiteUrl);
		}

		protected override void onOpen()
		{
			base.onOpen();

			// ヘッダー
			string headerText = SystemText.Get("Mission_0048");
			UIManager.GetInstance().CreateTopBar(this.gameObject, headerText, UIManager.ViewScene.MyPage)
				.gameObject.layer = LayerMask.NameToLayer("MyPage");

			// Everything on the page is built in Init. Init runs from the connect callback with
			// the task result, and the response code argument is not used.
			LotteryInfoTask task = new LotteryInfoTask();
			task.SetParameter(_lotteryNo);
			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(
				task,
				(code) => { Init(task.Result); }
			));
		}

		protected override void onClose()
		{
			base.onClose();

			// Releases every asset path recorded while the page was open, including the effects
			// loaded for each box opening.
			UnloadResources();
		}

		/// <summary>
		/// 福引データをもとにレイアウトを初期化
		/// </summary>
		/// <param name="lotteryData"></param>
		private void Init(LotteryInfoTask.LotteryInfoData lotteryData)
		{
			//テキストを設定
			string startTimeStr = ConvertTime.ToLocal(lotteryData.StartTime, lotteryData.EndTime,
				ConvertTime.FORMAT.TIME_DATE_LONG);
			string deliveryDateStr = ConvertTime.ToLocal(lotteryData.CloseTime, ConvertTime.FORMAT.TIME_DATE_LONG);
			// The first argument is the formatted start-to-end range and the second is the close
			// time.
			_labelCampaignPeriod.text = SystemText.Get("Mission_0057", new[] { startTimeStr, deliveryDateStr });

			if (lotteryData.MissionRewardList != null && lotteryData.MissionRewardList.Count > 0)
			{
				// The handler captures this call's lotteryData, so the mission dialog shows the
				// same data the page was built from.
				this._missionFactorButton.onClick.Add(new EventDelegate(() =>
				{
					this.OnClickMissionFactorButton(lotteryData);
				}));
			}
			else
			{
				this._missionFactorButton.gameObject.SetActive(false);

				// ボタン位置調整.
				var pos = _rewardSiteButton.transform.localPosition;
				// With the mission button hidden, only the local y of the reward site button
				// changes; x and z are kept.
				pos.y = 0;
				_rewardSiteButton.transform.localPosition = pos;
			}

			_infoSiteUrl = lotteryData.InfoUrl;

			// 宝箱個数に応じて一行のデフォトを入れ替え.
			int perLine;
			// For example, 10 rewards give 5 per line, so two rows. Counts missing from the table,
			// such as 9, keep the grid's serialized maxPerLine.
			if (GRID_PER_LINE.TryGetValue(lotteryData.LotteryRewardList.Count, out perLine))
			{
				_gridTreasureBox.maxPerLine = perLine;
			}

			// しきい値データから取得できた場合は囲み矩形の見た目を設定.
			bool useDefaultTreasureBox = true;
			LayoutData layoutData;
			// Only 10 and 12 have entries. Other counts keep the scene's background, grid position
			// and spacing, and use the default box template.
			if (LAYOUT_SETTING.TryGetValue(lotteryData.LotteryRewardList.Count, out layoutData))
			{
				_treasureBoxBackGround.width = layoutData.BackGroundWidth;
				_treasureBoxBackGround.transform.localPosition = layoutData.BackGroundPosition;
				_gridTreasureBox.transform.localPosition = layoutData.GridPosition;
				_gridTreasureBox.cellWidth = layoutData.GridInterval.x;
				_gridTreasureBox.cellHeight = layoutData.GridInterval.y;
				_categoryLabel.SetActive(layoutData.EnableCategoryLabel);
				useDefaultTreasureBox = layoutData.UseDefaultTreasureBox;
			}

			// The grid and visuals are created only in this callback. The box item textures must
			// be loaded first, and _effectCurrentBox must already exist, because
			// CreateTreasureBoxGrid moves it onto the current box.
			StartCoroutine(LoadResources(lotteryData, () =>
			{
				CreateTreasureBoxGrid(lotteryData.LotteryRewardList, useDefaultTreasureBox);

				// ダブルチャンスの宝箱
				if (lotteryData.DoubleChanceReward != null)
				{
					CreateDoubleChanceTreasureBox(lotteryData.DoubleChanceReward);
					var assetPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(TEXTURE_NAME_W_CHANCE_TITLE, ResourcesManager.AssetLoadPathType.Lottery, true);
					// The path is requested with the final argument true only here, after
					// LoadResources loaded the same name with false.
					_textureWChanceTitle.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(assetPath) as Texture;;
				}
				else
				{
					// With no double-chance reward, the scene box stays hidden and
					// _textureWChanceTitle gets no texture.
					_doubleChanceTreasureBox.gameObject.SetActive(false);
				}

				var topImage = Cute.Toolbox.ResourcesManager.GetAssetTypePath(lotteryData.BannerFileName,
					ResourcesManager.AssetLoadPathType.Lottery, true);
				this._textureTopImage.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(topImage) as Texture;

				var backGround = Cute.Toolbox.ResourcesManager.GetAssetTypePath(lotteryData.BackGroundFileName,
					ResourcesManager.AssetLoadPathType.Background, true);
				this._backGround.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(backGround) as Texture;

				// ミッション宝箱.
				InitializeMissionList(lotteryData);

				// The scene is reported ready only after every part of the page is built.
				UIManager.GetInstance().OnReadyViewScene(true);
			}));
			return;
		}

		/// <summary>
		/// ミッション報酬宝箱.
		/// </summary>
		/// <param name="lotteryData"></param>
		private void InitializeMissionList(LotteryInfoTask.LotteryInfoData lotteryData)
		{
			// ミッション報酬.
			if (lotteryData.MissionRewardList == null || lotteryData.MissionRewardList.Count == 0)
			{
				// ミッション報酬が無ければ非表示.
				_missionListRoot.SetActive(false);
				// Leaving early also skips hiding the template, which is inactive anyway once the
				// root is hidden.
				return;
			}

			for (int i = 0; i < lotteryData.MissionRewardList.Count; i++)
			{
				var reward = lotteryData.MissionRewardList[i];

				// The i-th reward uses the i-th entry of the fixed four-entry category and
				// position tables, so their order defines each slot.
				string categoryText = SystemText.Get(MISSION_TREASURE_BOX_CATEGORY_TEXT[i]);

				var go = NGUITools.AddChild(_missionListParent.gameObject, _missionListTreasureBoxOriginal);
				go.transform.localPosition = MISSION_TREASURE_BOX_POSITION[i];
				var box = go.GetComponent<LotteryMissionTreasureBox>();
				// box is declared inside the loop, so each click lambda captures its own instance.
				box.Initialize(reward, categoryText, () => OnClickTreasureBox(box, BoxType.MISSION));
			}

			// The template is hidden only after cloning, so every clone is created from the
			// template in its current state.
			_missionListTreasureBoxOriginal.SetActive(false);
		}

		/// <summary>
		/// データに応じてリソースのロードを行う。取得済みなら照合しているフローを削除して不必要な処理を待たせない.
		/// </summary>
		/// <param name="lotteryInfoData"></param>
		/// <param name="callBack"></param>
		/// <returns></returns>
		private IEnumerator LoadResources(LotteryInfoTask.LotteryInfoData lotteryInfoData, System.Action callBack)
		{
			// Builds one list of asset paths, loads them as a group and records them. It then
			// instantiates the current-box effect and calls callBack only after the effect's
			// shader setup reports back.
			ResourcesManager resMgr = Cute.Toolbox.ResourcesManager;

			List<string> assetList = new List<string>();

			// 報酬を受けとっていない分.
			for (int i = 0; i < lotteryInfoData.LotteryRewardList.Count; i++)
			{
				// Only the first item texture of each reward is preloaded here.
				// OnSuccessLotteryReceive loads the rest of a reward's textures when it is
				// received.
				if (lotteryInfoData.LotteryRewardList[i].NormalGotRewardList.Count > 0)
				{
					var data = lotteryInfoData.LotteryRewardList[i].NormalGotRewardList[0];

					string assetPath = resMgr.GetAssetTypePath(data.TextureName, ResourcesManager.AssetLoadPathType.Item, false);
					// Paths already queued or recorded are skipped, so the same path is not added
					// twice to the load group or to _loadedResourceList.
					if (!assetList.Contains(assetPath) && !_loadedResourceList.Contains(assetPath))
					{
						assetList.Add(assetPath);
					}
				}
			}

			// 候補データ.
			if (lotteryInfoData.DoubleChanceReward != null)
			{
				// Only the first item of the double-chance reward is preloaded, the same rule as
				// the grid boxes.
				var rewardList = lotteryInfoData.DoubleChanceReward.RewardData.NormalGotRewardList;
				if (rewardList.Count > 0)
				{
					string assetPath = resMgr.GetAssetTypePath(rewardList[0].TextureName, ResourcesManager.AssetLoadPathType.Item, false);
					if (!assetList.Contains(assetPath) && !_loadedResourceList.Contains(assetPath))
					{
						assetList.Add(assetPath);
					}
				}

				// 候補データのタイトル画像.
				assetList.Add(resMgr.GetAssetTypePath(TEXTURE_NAME_W_CHANCE_TITLE, ResourcesManager.AssetLoadPathType.Lottery, false));
			}

			// ミッション報酬.
			if (lotteryInfoData.LotteryMissionList != null)
			{
				// Mission item paths are added without the duplicate check used above.
				foreach (LotteryMissionData missionData in lotteryInfoData.LotteryMissionList)
				{
					string imageName = UserGoods.GetUserGoodsImageName(missionData.UserGoodsType, missionData.ItemId, false);
					string assetPath = resMgr.GetAssetTypePath(imageName, ResourcesManager.AssetLoadPathType.Item, false);
					assetList.Add(assetPath);
				}
			}

			// アセットをリストに入れる Topバナー画像.
			assetList.Add(resMgr.GetAssetTypePath(lotteryInfoData.BannerFileName, ResourcesManager.AssetLoadPathType.Lottery, false));

			// 受取済み宝箱テクスチャ.
			assetList.Add(resMgr.GetAssetTypePath(TEXTURE_NAME_RECEIVED_LOTTERY_BOX, ResourcesManager.AssetLoadPathType.Lottery, false));

			// 空のテクスチャ.
			assetList.Add(resMgr.GetAssetTypePath(TEXTURE_NAME_BLANK, ResourcesManager.AssetLoadPathType.Lottery, false));

			// 背景テクスチャ.
			assetList.Add(resMgr.GetAssetTypePath(lotteryInfoData.BackGroundFileName, ResourcesManager.AssetLoadPathType.Background, false));

			// 現在地エフェクト.
			string effectPath = TODAY_EFFECT_DEFAULT;
			LayoutData layoutData;
			// For 10 boxes, UseDefaultTodayEffect is false, so the small effect is used. 12 boxes
			// and any count without a layout entry use the default effect.
			if (LAYOUT_SETTING.TryGetValue(lotteryInfoData.LotteryRewardList.Count, out layoutData) && !layoutData.UseDefaultTodayEffect)
			{
				effectPath = TODAY_EFFECT_SMALL;
			}
			assetList.Add(resMgr.GetAssetTypePath(effectPath, ResourcesManager.AssetLoadPathType.Effect2D, false));

			// アセットのロード実行.
			if(assetList.Count > 0)
			{
				// The paths are recorded only after the group finishes loading, so UnloadResources
				// later releases them.
				yield return StartCoroutine(resMgr.LoadAssetGroupAsync(assetList));
				_loadedResourceList.AddRange(assetList);
			}

			// 現在地エフェクトを生成.
			_effectCurrentBox = MonoBehaviour.Instantiate(resMgr.LoadObject(resMgr.GetAssetTypePath(effectPath, ResourcesManager.AssetLoadPathType.Effect2D, true))) as GameObject;
			// The shader setup returns more paths, which are recorded for unloading. Its callback
			// hides the effect and only then runs callBack, so the page is built after this point;
			// PlayCurrentRewardEffect later shows the effect again on the current box.
			_loadedResourceList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(
				_effectCurrentBox,
				() =>
				{
					_effectCurrentBox.gameObject.SetActive(false);
					callBack.Call();
				},
				false));
		}

		/// <summary>
		/// リソースのアンロード.
		/// </summary>
		private void UnloadResources()
		{
			if (_loadedResourceList != null)
			{
				ResourcesManager resMgr = Cute.Toolbox.ResourcesManager;
				// The list is cleared after removal, so a second call releases nothing more.
				resMgr.RemoveAssetGroup(_loadedResourceList);
				_loadedResourceList.Clear();
			}
		}

		/// <summary>
		/// データから宝箱UIを作成.
		/// </summary>
		/// <param name="rewardDataList"></param>
		/// <param name="useDefaultTeasureBox"></param>
		private void CreateTreasureBoxGrid(List<LotteryRewardData> rewardDataList, bool useDefaultTeasureBox)
		{
			// Counts without a layout entry pass true and use _originalTreasureBox.
			var boxOriginal = useDefaultTeasureBox ? _originalTreasureBox : _originalTreasureBox2;
			// 生成
			for (int i = 0; i < rewardDataList.Count; i++)
			{
				var rewardData = rewardDataList[i];
				var go = NGUITools.AddChild(_gridTreasureBox.gameObject, boxOriginal);
				var treasureBox = go.GetComponent<LotteryTreasureBox>();

				//箱の上のTextに表示する文言
				string statusText = SystemText.Get("Mission_0056", new[] { (i + 1).ToString() });
				// The status text gets a 1-based index: the third box (i = 2) is given "3".
				// treasureBox is declared in the loop, so each lambda keeps its own box.
				treasureBox.SetData(rewardData, statusText, () => OnClickTreasureBox(treasureBox, BoxType.NORMAL));

				// Each call moves the single _effectCurrentBox. If several rewards were marked
				// current, it would end up on the last one.
				if (rewardData.IsCurrent)
				{
					PlayCurrentRewardEffect(treasureBox.gameObject);
				}
			}

			// Both templates are hidden whichever one was cloned.
			_originalTreasureBox.gameObject.SetActive(false);
			_originalTreasureBox2.gameObject.SetActive(false);

			// 中央揃えに配置する.
			_gridTreasureBox.repositionNow = true;
		}

		/// <summary>
		/// 2択に当たる宝箱の生成.
		/// </summary>
		/// <param name="doubleChanceData"></param>
		private void CreateDoubleChanceTreasureBox(DoubleChanceData doubleChanceData)
		{
			//箱の上のTextに表示する文言
			string statusText = SystemText.Get("Mission_0058", new[] { doubleChanceData.RequireNum.ToString() });
			// RequireNum is passed as the status text argument. The box is already in the scene,
			// so nothing is cloned.
			_doubleChanceTreasureBox.SetData(doubleChanceData.RewardData, statusText, () => OnClickTreasureBox(_doubleChanceTreasureBox, BoxType.DOUBLE_CHANCE));
		}

		/// <summary>
		/// 現在位置へのエフェクト.
		/// </summary>
		/// <param name="boxObj"></param>
		private void PlayCurrentRewardEffect(GameObject boxObj)
		{
			// The effect becomes a child of the box at its centre, so it follows the grid's later
			// repositioning.
			_effectCurrentBox.transform.parent = boxObj.transform;
			_effectCurrentBox.transform.localPosition = Vector3.zero;
			_effectCurrentBox.gameObject.SetActive(true);
		}

		/// <summary>
		/// 宝箱の各種クリック処理.
		/// </summary>
		/// <param name="treasureBox"></param>
		/// <param name="boxType"></param>
		private void OnClickTreasureBox(LotteryTreasureBox treasureBox, BoxType boxType)
		{
			// 演出中は効果なし.
			if (_isPlayBoxOpenEffect)
				return;

			// The data comes from the box's current data, which UpdateData replaces after a
			// successful receive.
			LotteryRewardData data = treasureBox.LotteryRewardData;

			// 未受取り状態.
			if (data.state == LotteryRewardData.eLotteryRewardState.NotReceived)
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_LOTTERY_BOX_TOUCH);
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

				switch (boxType)
				{
					case BoxType.NORMAL:
					case BoxType.MISSION:
						LotteryReceiveTask task = new LotteryReceiveTask();
						// NORMAL and MISSION share LotteryReceiveTask with only the mission id.
						// The double-chance task also needs the lottery number.
						task.SetParameter(data.MissionId);
						StartCoroutine(Cute.Toolbox.NetworkManager.Connect(
							task,
							(code) => { OnSuccessLotteryReceive(treasureBox, task.Result); }
						));
						break;

					case BoxType.DOUBLE_CHANCE:
						LotteryReceiveDoubleChanceTask doubleChanceTask = new LotteryReceiveDoubleChanceTask();
						doubleChanceTask.SetParameter(_lotteryNo, data.MissionId);
						StartCoroutine(Cute.Toolbox.NetworkManager.Connect(
							doubleChanceTask,
							code => { OnSuccessLotteryReceive(treasureBox, doubleChanceTask.Result); }
						));
						break;
				}
				return;
			}

			// 受取済みの特別報酬.
			if (data.state == LotteryRewardData.eLotteryRewardState.Received && data.IsSpecial)
			{
				// Tapping a received special reward reopens its dialog. Other states, such as
				// NotAchieved or a received normal reward, do nothing.
				ShowReceivedDialog(data);
			}
		}

		/// <summary>
		/// 福引 報酬データの受け取りに成功したとき.
		/// </summary>
		/// <param name="treasureBox">対象の宝箱.</param>
		/// <param name="receiveRewardData">福引報酬データ.</param>
		private void OnSuccessLotteryReceive(LotteryTreasureBox treasureBox, LotteryRewardData receiveRewardData)
		{
			ResourcesManager resMgr = Cute.Toolbox.ResourcesManager;
			List<string> assetList = new List<string>();

			// アセットをリスト
			List<LotteryRewardData.NormalGotRewardData> normalGotList = receiveRewardData.NormalGotRewardList;
			// Every item texture of the received reward is queued here, unlike LoadResources,
			// which preloads only the first one per box.
			for (int i = 0; i < normalGotList.Count; i++)
			{
				string assetPath = resMgr.GetAssetTypePath(normalGotList[i].TextureName, ResourcesManager.AssetLoadPathType.Item, false);
				if (!assetList.Contains(assetPath) && !_loadedResourceList.Contains(assetPath))
				{
					assetList.Add(assetPath);
				}
			}

			// The steps are chained: load, record the paths, run the opening animation, then
			// update goods counts, refresh the box and show the dialog. The dialog therefore opens
			// inside the animation's endAction, while touch is still blocked.
			StartCoroutine(resMgr.LoadAssetGroupAsync(assetList, () =>
			{
				_loadedResourceList.AddRange(assetList);

				StartCoroutine(RunOpenBoxEffect(receiveRewardData.DialogMessage, () =>
				{
					// 持ち物個数の更新
					receiveRewardData.UpdateHaveUserGoodsByNormalRwardList();

					// UpdateData runs after the animation, so the box shows its old state while
					// the panel covers the screen.
					treasureBox.UpdateData(receiveRewardData);

					ShowReceivedDialog(receiveRewardData);
				}));
			}, true));
		}

		/// <summary>
		/// 受け取った報酬のダイアログを表示.
		/// </summary>
		/// <param name="lotteryRewardData"></param>
		private void ShowReceivedDialog(LotteryRewardData lotteryRewardData)
		{
			// 特別演出ON.
			if (lotteryRewardData.IsSpecial)
			{
				// Special rewards use LotterySpecialRewardDialog with the full reward data and
				// return before the generic item list below.
				DialogBase resultDialog = UIManager.GetInstance().CreateDialogClose(false);
				resultDialog.SetSize(DialogBase.Size.M);
				resultDialog.SetTitleLabel(lotteryRewardData.DialogMessage);
				resultDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				resultDialog.OnClose = HideBoxEffect;// BOX演出が途中でも有ればダイアログを閉じたら消す
				GameObject obj = MonoBehaviour.Instantiate(this._prefabSpecialRewardDialog.gameObject) as GameObject;
				resultDialog.SetObj(obj);
				obj.GetComponent<LotterySpecialRewardDialog>().Init(lotteryRewardData);
				return;
			}

			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(lotteryRewardData.DialogMessage);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			// Only the normal dialog is moved to the Loading layer; the special dialog keeps its
			// default layer.
			dialog.SetLayer("Loading");
			dialog.OnClose = HideBoxEffect;// BOX演出が途中でも有ればダイアログを閉じたら消す

			GameObject rewardObj = MonoBehaviour.Instantiate(UIManager.GetInstance().GetRewardDialogPrefab().gameObject) as GameObject;
			dialog.SetObj(rewardObj);

			RewardBase script = rewardObj.GetComponent<RewardBase>();
			for (int i = 0; i < lotteryRewardData.NormalGotRewardList.Count; i++)
			{
				var data = lotteryRewardData.NormalGotRewardList[i];
				// One entry is added per received item, and EndCreate is called once after all of
				// them.
				script.AddReward(data.RewardType, data.RewardId, data.RewardGotNum);
			}
			script.EndCreate();
			// IsSpecial is always false here, because special rewards returned earlier.
			script.SetTitleLabel(lotteryRewardData.IsSpecial, SystemText.Get("Mission_0055"));
		}

		/// <summary>
		/// 箱を開けゲットしたアイテム購入を演出する.
		/// </summary>
		/// <param name="message"> メッセージ </param>
		/// <param name="endAction">演出終了時の処理.</param>
		/// <returns></returns>
		private IEnumerator RunOpenBoxEffect(string message, System.Action endAction)
		{
			// The flag is set first, so taps are ignored for the whole animation. Only
			// RunHideBoxEffect clears it, and HideBoxEffect starts that when the result dialog
			// closes.
			_isPlayBoxOpenEffect = true;

			// タッチを制限
			UIManager.GetInstance().OpenNotTouch();

			// プラットフォームからの戻るボタンを 無効にする.
			GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;

			// The panel prefab comes from Resources.Load rather than ResourcesManager, so it is
			// not added to _loadedResourceList.
			_boxOpenEffectObj = NGUITools.AddChild(gameObject, Resources.Load("UI/layoutParts/RankWinnerRewardResultPanel") as GameObject);

			// オブジェクト取得
			NguiObjs nguiObjs = _boxOpenEffectObj.GetComponent<NguiObjs>();
			// This relies on the order in the prefab's NguiObjs: sprites 0, 1 and 2 are the
			// background, window and box, and labels 0 is the message.
			UISprite bg = nguiObjs.sprites[0];
			UISprite window = nguiObjs.sprites[1];
			UISprite box = nguiObjs.sprites[2];
			UIManager.GetInstance().AttachAtlas(box.gameObject, true);

			UILabel label = nguiObjs.labels[0];
			label.text = message;

			UIPanel panel = _boxOpenEffectObj.GetComponent<UIPanel>();
			// The panel stays transparent while the effect loads. It is set to 1 only after the
			// child alphas are zeroed, so nothing appears before the fade-in.
			panel.alpha = 0;

			box.spriteName = "box_2pick_05_close";

			string loadEffectName = "cmn_arena_treasure_6";
			// エフェクトのロード
			{
				List<string> loadList = new List<string>();
				loadList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(loadEffectName, ResourcesManager.AssetLoadPathType.Effect2D, false));
				yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(loadList));
				// The effect path is recorded so UnloadResources releases it on close. It is added
				// again for every opening.
				_loadedResourceList.AddRange(loadList);
				// The instance is activated only after the box is swapped out, further down.
				_treasureEffectObj = MonoBehaviour.Instantiate(Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(loadEffectName, ResourcesManager.AssetLoadPathType.Effect2D, true))) as GameObject;

				// 親を設定
				_treasureEffectObj.transform.parent = _boxOpenEffectObj.transform;

				// シェーダー設定
				_loadedResourceList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(_treasureEffectObj));
			}

			// レイヤー設定
			_boxOpenEffectObj.SetLayer(LayerMask.NameToLayer("MyPage"));

			// 透明度の設定を行う
			bg.alpha = 0;
			box.alpha = 0;
			label.alpha = 0;
			panel.alpha = 1;

			// フェードインエフェクトの設定（フェードイン時間）
			TweenAlpha.Begin(bg.gameObject, 0.5f, 0.65f);
			TweenAlpha.Begin(label.gameObject, 0.5f, 1);
			TweenAlpha.Begin(box.gameObject, 0.5f, 1);

			// 初期位置の設定
			label.transform.localPosition = new Vector3(100, 0, 0);
			window.transform.localScale = new Vector3(1, 0.01f, 1);
			box.transform.localPosition = new Vector3(180, 0, 0);

			// アニメーション処理
			iTween.MoveTo(label.gameObject, iTween.Hash("x", 20f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
			iTween.ScaleTo(window.gameObject, iTween.Hash("y", 1f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutExpo));
			iTween.MoveTo(box.gameObject, iTween.Hash("y", 20f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
			// Timeline: 0.5 s fade and slide in, 0.8 s wait, then the label fades while the box
			// slides to x 0 over 0.7 s with sound. After a 1 s wait the box is swapped for the
			// effect, then 1.2 s more, which is 3.0 s in total before endAction.
			yield return new WaitForSeconds(0.8f);

			TweenAlpha.Begin(label.gameObject, 0.5f, 0);
			iTween.MoveTo(box.gameObject, iTween.Hash("x", 0f, "time", 0.7f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_2PICK_BOX_OPEN);

			yield return new WaitForSeconds(1f);
			_treasureEffectObj.transform.localPosition = box.transform.localPosition;
			// 320 × 1.75 gives a scale of 560 on each axis.
			_treasureEffectObj.transform.localScale = Vector3.one * 320f * 1.75f;
			_treasureEffectObj.SetActive(true);
			box.gameObject.SetActive(false);

			yield return new WaitForSeconds(1.2f);

			// endAction opens the result dialog before touch is restored. The panel stays until
			// that dialog closes and HideBoxEffect removes it.
			endAction.Call();

			// タッチ制限を解除
			UIManager.GetInstance().offNotTouch();
			// The back key is turned on again together with the touch block release, at the end of
			// the animation.
			GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
		}

		/// <summary>
		/// 箱演出削除
		/// </summary>
		private void HideBoxEffect()
		{
			// When no animation is running there is nothing to hide. This is the case when a
			// received special box is tapped again and its dialog closes.
			if (_isPlayBoxOpenEffect)
			{
				StartCoroutine(RunHideBoxEffect());
			}
		}

		/// <summary>
		/// 箱演出削除
		/// </summary>
		/// <returns></returns>
		private IEnumerator RunHideBoxEffect()
		{
			// オブジェクト取得
			NguiObjs nguiObjs = _boxOpenEffectObj.GetComponent<NguiObjs>();
			UISprite bg = nguiObjs.sprites[0];
			UISprite window = nguiObjs.sprites[1];

			// The background and window fade out over 0.3 s, and the treasure effect is hidden at
			// once.
			TweenAlpha.Begin(bg.gameObject, 0.3f, 0);
			TweenAlpha.Begin(window.gameObject, 0.3f, 0);
			_treasureEffectObj.SetActive(false);

			yield return new WaitForSeconds(0.3f);

			_boxOpenEffectObj.SetActive(false);
			// The panel is destroyed after the fade. _treasureEffectObj was made its child, so it
			// is destroyed with it.
			Destroy(_boxOpenEffectObj);

			// The flag is cleared last, so boxes stay untappable until the panel is gone.
			_isPlayBoxOpenEffect = false;
		}

		/// <summary>
		/// ミッション説明ボタンPush.
		/// </summary>
		private void OnClickMissionFactorButton(LotteryInfoTask.LotteryInfoData lotteryData)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			// The dialog gets the lotteryData captured when Init added this handler.
			LotteryMissionDialog.Create(_missionDialogPrefab, lotteryData);
		}
	}
}
