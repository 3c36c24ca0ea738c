/*
 * Runs the story section select screen. Opening sets the area-select mode, shows the main or
 * limited background and sends a StorySectionTask. Its response either redirects to the section
 * stored in the static SelectSectionId, or loads images and then builds the top bar, footer and
 * paged grids of section buttons. Paths loaded by LoadImages and by the effect helpers go into
 * _loadPathList, which Final releases on close. While the first-time tips flag is set, only the
 * WAZAWAI section stays usable until a section is chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cute;
using Wizard;

namespace Wizard
{
	public class StorySelectPage : UIBase
	{
		// セクションボタンデータなし
		private const int NO_SECTION_ID = -1;
		// プロローグ
		private const int PROLOGUE_SECTION_ID = 0;
		// わざわい編
		private const int WAZAWAI_SECTION_ID = 1;

		/// <summary>
		/// Asset names for the limited-story background texture and its effect, loaded only when
		/// IsLimitedStory is set.
		/// </summary>
		private string _limitedStoryBgTextureName = "bg_limited_story";
		private string _limitedStoryBgEffectName = "cmn_bg_limited_story_1";

		// テーブルの列数
		private const int MAX_NUM_BTN_IN_TABLE = 6;
		// 左右スワイプ判定感度
		private const float DRAG_DEGREE = 70f;
		// ページの遷移アニメーション時間
		private const float MOVE_PAGE_DURATION = 0.2f;
		// 贈り物演出背景の大きさ
		private readonly Vector3 EFFECT_SCALE = new Vector3(320f, 320f, 320f);
		//-----------------------------------
		// Serialized members
		//-----------------------------------

		[SerializeField]
		private GameObject _backGroundObj;
		[SerializeField]
		private UIAnchor _backGroundEffectAnchor;

		[SerializeField]
		private UIGrid _sectionTableParent;
		[SerializeField]
		private UIGrid _originalSectionTable;
		[SerializeField]
		private StorySectionBtn _originalSectionBtn;

		[SerializeField]
		private BoxCollider _flickCollider;
		[SerializeField]
		private BoxCollider _leftButton;
		[SerializeField]
		private BoxCollider _rightButton;

		[SerializeField]
		private UIPageIndicator _indicator;

		[SerializeField]
		private GameObject _mainStoryBgRoot;
		[SerializeField]
		private GameObject _limitedStoryBgRoot;
		[SerializeField]
		private UITexture _limitedStoryBgTexture;
		[SerializeField]
		private GameObject _bgEffectRoot;

		public UITexture BackGroundSprite;

		//=================================
		// Non-serialized members
		//=================================
		
		TopBar _topBar;

		/// <summary>
		/// Static so it outlives this screen: when it holds a section ID, InitOrRedirect jumps
		/// straight to that section and resets it to NO_SECTION_ID.
		/// </summary>
		public static int SelectSectionId = NO_SECTION_ID;

		/// <summary>
		/// Where the grid parent sits on page 1; page offsets are measured from it, so it is saved
		/// only once.
		/// </summary>
		Vector3 _parentFirstPos;
		bool _isParentFirstPosSaved;
		int _currentPage;
		/// <summary>
		/// True while a page tween runs; ChangePage refuses moves until it finishes.
		/// </summary>
		bool _isChangePage;
		/// <summary>
		/// Set while the first-time tips lock is on, so drags don't change page.
		/// </summary>
		bool _isDisableDragPage;

		List<UIGrid> _sectionTableList = new List<UIGrid>();
		List<StorySectionBtn> _sectionBtnList = new List<StorySectionBtn>();
		/// <summary>
		/// Asset paths to release in Final; filled by LoadImages and the effect helpers.
		/// </summary>
		List<string> _loadPathList = new List<string>();

		//まずはここに入れます
		GameObject _firstTipsTapEffect;
		GameObject _limitedStoryBgEffect;

		//=================================
		// Methods
		//=================================

		/// <summary>
		/// 起動後最初に一度だけ呼び出されます
		/// </summary>
		public override void onFirstStart()
		{
			// Puts the background on the FrontUI layer, then points the effect anchor at the
			// camera that renders the anchor's layer.
			GameObjectExtension.SetLayer(_backGroundObj, LayerMask.NameToLayer("FrontUI"), true);
			_backGroundEffectAnchor.uiCamera = NGUITools.FindCameraForLayer(_backGroundEffectAnchor.gameObject.layer);
			if (UIManager.IsIphoneX)
			{
				BackGroundSprite.width = 1800;
			}
			IsShowFooterMenu = true;
			base.onFirstStart();
		}

		protected override void onOpen()
		{
			base.onOpen(); // 親の処理

			AreaSelectUI.AREASELECT_MODE = AreaSelectUI.AreaSelectMode.Story;

			bool isLimited = Data.StorySection.IsLimitedStory;

			var task = new StorySectionTask(isLimited);
			_mainStoryBgRoot.SetActive(!isLimited);
			_limitedStoryBgRoot.SetActive(isLimited);

			task.SetParameter(Data.IsDisplayStoryFirstTips);

			// InitOrRedirect runs from the callback passed to Connect, so nothing on the page is
			// built until the section data has arrived.
			StartCoroutine(
				Toolbox.NetworkManager.Connect(
					task,
					(code) => {
						InitOrRedirect();
					},
					null,
					null,
					true,
					false,
					true,
					true
				)
			);
		}

		protected override void onClose()
		{
			// 終了処理
			Final();
			base.onClose(); // 親の処理
		}

		//---------------------------

		// 各セクションもしくはTOPにリダイレクト
		void InitOrRedirect()
		{
			List<StorySectionData> listStorySecitonData = Data.StorySection.DataList;

			StorySectionData inSectionData = null;

			// 下の階層から来ていたら下の階層にリダイレクト
			if (SelectSectionId != NO_SECTION_ID)
			{
				// Find returns null when no section has that ID, which falls back to the normal
				// Init below.
				inSectionData = listStorySecitonData.Find(
					(StorySectionData data) =>
				{
					return data.Id == SelectSectionId;
				});
				// Cleared right away so the redirect happens only once.
				SelectSectionId = NO_SECTION_ID;
			}

			//リダイレクトの仕様を追加
			if (inSectionData != null)
			{
				// A redirect skips Init entirely and leaves for the section's scene.
				ChangeViewBySectionData(inSectionData, true);
			}
			else
			{
				// 初期化処理
				Init();
			}

			// Called on both paths, with true once the first-time tips flag is cleared.
			UIManager.GetInstance()._Footer.TurnOffStoryBadgeIcon(!Data.IsDisplayStoryFirstTips);
		}

		//---------------------------
		// サブ処理
		void Init()
		{
			InitTopBar();
			InitFooter();
			InitStorySelect();
		}

		void Final()
		{
			//まずはここ
			if (_firstTipsTapEffect != null)
			{
				UnityEngine.Object.Destroy(_firstTipsTapEffect);
			}
			if (_limitedStoryBgEffect != null)
			{
				UnityEngine.Object.Destroy(_limitedStoryBgEffect);
			}
			// Releases every path gathered during this open, then empties the list so the next
			// open starts fresh.
			Toolbox.ResourcesManager.RemoveAssetGroup(_loadPathList);
			_loadPathList.Clear();
		}

		void InitTopBar()
		{
			UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();
			changeViewSceneParam.MyPageMenuIndex = 1;
			changeViewSceneParam.IsCutCardMotion = true;

			_topBar = UIManager.GetInstance().CreateTopBar(
				gameObject,
				Data.SystemText.Get("Story_0059"),
				UIManager.ViewScene.MyPage,
				false,
				changeViewSceneParam
			);

			_topBar.gameObject.layer = LayerMask.NameToLayer("MyPage");
		}

		void InitFooter()
		{
			UIManager manager = UIManager.GetInstance();

			manager.setBackScene(UIManager.ViewScene.MyPage);

			//フッター更新
			manager._Footer.UpdateCurrentIndex(1);
		}

		void InitStorySelect()
		{
			// 初期位置保存
			if (!_isParentFirstPosSaved)
			{
				// Later opens reuse the saved position, since by then paging may have moved the
				// parent.
				_parentFirstPos = _sectionTableParent.transform.localPosition;
				_isParentFirstPosSaved = true;
			}

			// Drags on the flick area, and on each section button (see CreateSectionBtn), go to
			// OnDragPanel.
			UIEventListener.Get(_flickCollider.gameObject).onDrag += OnDragPanel;
			UIEventListener.Get(_rightButton.gameObject).onClick += (_) =>
			{
				NextPage();
			};
			UIEventListener.Get(_leftButton.gameObject).onClick += (_) =>
			{
				PrevPage();
			};

			StartCoroutine(
				LoadImages(() =>
				{
					// Runs once LoadImages has finished every load, including the tips effect when
					// it is needed, so _firstTipsTapEffect exists by the time
					// InitializeFirstTipsStorySelect uses it.
					SetSectionBtn();

					if (Data.IsDisplayStoryFirstTips)
					{
						InitializeFirstTipsStorySelect();
					}
					else
					{
						_indicator.Init(_sectionTableList.Count, 1);
						ChangePage(1);
					}

					// Marks the scene ready and passes OnFinishFadeIn, which shows any pending
					// chapter clear popup.
					UIManager.GetInstance().OnReadyViewScene(true, null, OnFinishFadeIn);
				})
			);
		}

		//初回表示のためのセットアップ
		private void InitializeFirstTipsStorySelect()
		{
			//わざわい編のボタンまでページ送り
			int firstWazawaiIndex = _sectionBtnList.FindIndex(x => x.SectionId == WAZAWAI_SECTION_ID);
			// Pages are 1-based with six buttons each: index 7 gives 7 / 6 + 1 = page 2.
			int firstWazawaiPage = firstWazawaiIndex / MAX_NUM_BTN_IN_TABLE + 1;
			_indicator.Init(_sectionTableList.Count, firstWazawaiPage);
			// Jumps without animation, so no tween is left running and _isChangePage stays false.
			ChangePage(firstWazawaiPage, false);

			//わざわい編以外のボタンと画面をロック
			SetDisableBtnWithoutWazawaiSection(true);

			//わざわい編のボタンにタップエフェクト設置
			_firstTipsTapEffect.transform.parent = _sectionBtnList[firstWazawaiIndex].transform;
			_firstTipsTapEffect.transform.localPosition = Vector3.zero;
			_firstTipsTapEffect.transform.localRotation = MyPageItemSoroPlay.EFFECT_ROTATION;

			//タップエフェクトだけ再生させたい。最後まで表示されていると演出がおかしくなるぽ
			_firstTipsTapEffect.gameObject.SetActive(true);
		}

		//わざわい編以外のボタンを無効にする
		private void SetDisableBtnWithoutWazawaiSection(bool isDisable)
		{
			//ヘッダー戻す
			_topBar.SetBackButtonEnable(!isDisable);

			//フッター全部閉じる
			UIManager.GetInstance()._Footer.SetAllButtonEnableColorChange(!isDisable);

			//わざわい編以外全部無効にしたい（ページリスト自体は残りますが）
			for (int i = 0; i < _sectionBtnList.Count; ++i)
			{
				// Only WAZAWAI buttons keep their state; every other button follows isDisable.
				if (_sectionBtnList[i].SectionId != WAZAWAI_SECTION_ID)
				{
					_sectionBtnList[i].SetDisableBtn(isDisable);
				}
			}

			//ドラッグして他のセクションにページ変更できても困っちゃうのでそれも止める
			UIManager.SetObjectToGrey(_rightButton.gameObject, isDisable);
			UIManager.SetObjectToGrey(_leftButton.gameObject, isDisable);
			_isDisableDragPage = isDisable;
		}

		void OnDragPanel(GameObject obj, Vector2 dir)
		{
			if (_isDisableDragPage)
			{
				return;
			}

			// dir.x is the drag delta: a pull of at least 70 to the right shows the previous page,
			// 70 to the left the next, and smaller drags do nothing.
			if (dir.x >= DRAG_DEGREE)
			{
				PrevPage();
				return;
			}

			if (dir.x <= -DRAG_DEGREE)
			{
				NextPage();
				return;
			}
		}

		void NextPage()
		{
			// The slide sound plays only when the page actually changed.
			if (ChangePage(_currentPage + 1))
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
			}

		}
		void PrevPage()
		{
			if (ChangePage(_currentPage - 1))
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
			}
		}

		/// <summary>
		/// Returns false and leaves state alone while a tween runs or when the page is outside 1 to
		/// the table count.
		/// </summary>
		bool ChangePage(int page, bool isAnimation = true)
		{
			// 移動中の場合には動かさない
			if (_isChangePage)
			{
				return false;
			}
			// 不正なページ数の場合には動かさない
			if (!IsValidPage(page))
			{
				return false;
			}
			// Set before the move starts, so Next and Prev step from the target page; page 3
			// targets 2 * cellWidth left of the saved page-1 position.
			_currentPage = page;

			// テーブル移動
			Vector3 destPos = _parentFirstPos + Vector3.left * _sectionTableParent.cellWidth * (page - 1);

			if (isAnimation)
			{
				TweenPosition tween = TweenPosition.Begin(_sectionTableParent.gameObject, MOVE_PAGE_DURATION, destPos);
				// Locks paging until the tween's finish callback clears the flag.
				_isChangePage = true;
				tween.SetOnFinished(() =>
				{
					_isChangePage = false;
				});
			}
			else
			{
				_sectionTableParent.transform.localPosition = destPos;
				_isChangePage = false;
			}

			// ボタンの有効無効を変える（ループしない）
			_rightButton.gameObject.SetActive(IsValidPage(page + 1));
			// Arrows show only where a neighbouring page exists: page 1 hides the left one and the
			// last page hides the right.
			_leftButton.gameObject.SetActive(IsValidPage(page - 1));

			// インジケータを更新
			_indicator.UpdateIndicator(page);

			return true;
		}

		bool IsValidPage(int page)
		{
			// With no tables every page is invalid; otherwise valid pages run from 1 to the table
			// count.
			bool isExist = _sectionTableList.Count > 0;
			bool isValidZero = page > 0;
			bool isValidMax = page <= _sectionTableList.Count;

			return isExist && isValidZero && isValidMax;
		}

		void ChangeViewBySectionData(StorySectionData inSectionData, bool isRedirect = false)
		{
			//先にタップするとこでるタップエフェクトを即座に止める
			// A redirect runs before LoadImages (or after a close destroyed the effect): this open
			// laid out no guide, so there is none to end.
			if (Data.IsDisplayStoryFirstTips && _firstTipsTapEffect != null)
			{
				_firstTipsTapEffect.gameObject.SetActive(false);
				// the guide is followed: the page, its header and the footer are free again
				SetDisableBtnWithoutWazawaiSection(false);
				Data.IsDisplayStoryFirstTips = false;
			}

			//ストーリーのプロローグ
			if (inSectionData.Id == PROLOGUE_SECTION_ID)
			{
				// チュートリアルボタン
				OnClickTutorialSectionBtn();
				return;
			}

			// それ以外のストーリー
			AreaSelectUI._selectSectionId = inSectionData.Id;
			GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.Story;
			// 次画面(リーダー選択画面もしくは下の階層)へ移行
			UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
			if (isRedirect)
			{
				// WaitTime is 0 on a redirect; a click keeps the param's default wait.
				param.WaitTime = 0.0f;
			}

			if (inSectionData.IsLeaderSelect)
			{
				// Sections needing a leader go to class selection first; others go straight to
				// area select with no character chosen.
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.ClassSelectionPage, param, ClassSelectionPageParam.CreateStorySelect());
			}
			else
			{
				AreaSelectUI._selectCharaId = 0;
				AreaSelectUI.AREASELECT_MODE = AreaSelectUI.AreaSelectMode.Story;
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.AreaSelect, param, null);
			}

		}

		void OnClickTutorialSectionBtn()
		{
			AreaSelectUI.AREASELECT_MODE = AreaSelectUI.AreaSelectMode.TutorialReplay;
			// The prologue is replayed as the tutorial, section 0, through the area select screen.
			AreaSelectUI._selectSectionId = 0;
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.AreaSelect);
		}

		IEnumerator LoadImages(Action callBack)
		{
			bool isLimited = Data.StorySection.IsLimitedStory;
			List<StorySectionData> listStorySecitonData = Data.StorySection.DataList;

			List<string> assetList = new List<string>();
			var resMgr = Toolbox.ResourcesManager;

			for (int i = 0; i < listStorySecitonData.Count; ++i)
			{
				string imageName = listStorySecitonData[i].ImageName;
				// Each section needs an off and an on image, so n sections queue 2n paths, plus
				// two more for a limited story.
				assetList.Add(resMgr.GetAssetTypePath(string.Format("{0}_off", imageName),
													  ResourcesManager.AssetLoadPathType.UiStory));
				assetList.Add(resMgr.GetAssetTypePath(string.Format("{0}_on", imageName),
													  ResourcesManager.AssetLoadPathType.UiStory));
			}

			if (isLimited)
			{
				//Bgテクスチャロード
				assetList.Add(resMgr.GetAssetTypePath(_limitedStoryBgTextureName, ResourcesManager.AssetLoadPathType.UiStory));
				//背景エフェクト
				assetList.Add(resMgr.GetAssetTypePath(_limitedStoryBgEffectName, ResourcesManager.AssetLoadPathType.Effect2D));
			}

			// Waits for the whole group before instantiating anything from it.
			yield return StartCoroutine(resMgr.LoadAssetGroupAsync(assetList));

			_loadPathList.AddRange(assetList);

			if (isLimited)
			{
				var isLoadBGEffect = false;

				// Instantiates a copy of the loaded effect prefab and parents it under the effect
				// root at EFFECT_SCALE.
				var effectObject = GameObject.Instantiate(resMgr.LoadObject<GameObject>(resMgr.GetAssetTypePath(_limitedStoryBgEffectName, ResourcesManager.AssetLoadPathType.Effect2D, true)));
				_limitedStoryBgEffect = effectObject;
				effectObject.transform.SetParent(_bgEffectRoot.transform);
				effectObject.transform.localScale = EFFECT_SCALE;

				_limitedStoryBgTexture.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(_limitedStoryBgTextureName, ResourcesManager.AssetLoadPathType.UiStory, true)) as Texture;

				// SetUIParticleShader returns more paths to release and signals completion by
				// callback; the loop below waits frames until that fires, then the effect is
				// activated.
				_loadPathList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(effectObject, () => { isLoadBGEffect = true; }));

				while (!isLoadBGEffect)
				{
					yield return null;
				}

				//プレハブだけ用意したので最後にSetActive(true)の流れが必要です
				effectObject.SetActive(true);
			}

			if (Data.IsDisplayStoryFirstTips)
			{
				// The tap effect is loaded only while the first-time tips flag is set, and
				// _loadPathList is handed to it as its unload list.
				bool isLoadEffect = false;
				var effectAssetList = new List<string>();
				effectAssetList.Add(Toolbox.ResourcesManager.GetAssetTypePath("cmn_tutorial_tap_1",
													  ResourcesManager.AssetLoadPathType.Effect2D));

				//プレハブ設置+シェーダー設置
				//効果テキストのエフェクトロードが終わってから次のエフェクトロードを呼ばないと事故る
				Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(effectAssetList, () =>
				{
					_loadPathList.AddRange(effectAssetList);
					//ここでタップするとこハイライトをロードしておき、ActiveをOffにして帰す
					_firstTipsTapEffect = EffectUtility.CreateEffect2D(new Effect2dCreateParam()
					{
						Parent = this.gameObject,
						EffectName = "cmn_tutorial_tap_1",
						UnloadAssetList = _loadPathList,
						MaterialSetEndCallback = () => { isLoadEffect = true; }
					});
				});

				// Waits until the effect's materials are set, so the callback below never runs
				// before the effect exists.
				while (!isLoadEffect)
				{
					yield return null;
				}
			}


			callBack.Call();
		}

		void SetSectionBtn()
		{
			List<StorySectionData> listStorySecitonData = Data.StorySection.DataList;

			// リストをリセット
			_sectionBtnList.Clear();
			// The rebuild starts from scratch: old buttons and tables are dropped before new ones
			// are made.
			for (int i = 0; i < _sectionTableList.Count; ++i)
			{
				// taken off the parent at once, so that its Reposition below lays out the new tables alone
				_sectionTableList[i].transform.parent = null;
				UnityEngine.Object.Destroy(_sectionTableList[i].gameObject);
			}
			_sectionTableList.Clear();

			for (int i = 0; i < listStorySecitonData.Count; ++i)
			{
				StorySectionData data = listStorySecitonData[i];

				Action onClick;

				// Spoiler sections ask for confirmation first; both paths end in
				// ChangeViewBySectionData, and each lambda captures its own data from the loop
				// body.
				if (data.IsSpoiler == true)
				{
					onClick = () =>
					{
						CreateSpoilerConfirmationDialog(data);
					};
				}
				else
				{
					onClick = () =>
					{
						ChangeViewBySectionData(data);
					};
				}

				CreateSectionBtn(data, onClick);
			}

			// ボタン位置調整
			_originalSectionBtn.gameObject.SetActive(false);
			// The template button is hidden, then each table and finally the parent lays out its
			// children.
			for (int i = 0; i < _sectionTableList.Count; ++i)
			{
				_sectionTableList[i].Reposition();
			}
			_sectionTableParent.Reposition();
		}

		public void CreateSpoilerConfirmationDialog(StorySectionData inSectionData)
		{
			SystemText systemText = Data.SystemText;

			// Only the first button has an action: it opens the section as a normal click would.
			DialogBase dbase = UIManager.GetInstance().CreateDialogClose(false);
			dbase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dbase.SetTitleLabel(systemText.Get("Common_0021"));                     // 確認
			dbase.SetButtonText(systemText.Get("Common_0004"), null, null, null);   // はい
			// The message is built from the section name and its spoiler text looked up through
			// the master data.
			string confirmText = systemText.Get("Story_0076", new string[] { inSectionData.Name, Data.Master.GetStorySectionTitleText(inSectionData.SpoilerMessage) });
			dbase.SetText(confirmText);                                             // この章にはネタバレを含む%s/%sが含まれていますが進みますか？
			dbase.onPushButton1 = () =>
			{
				ChangeViewBySectionData(inSectionData);
			};
		}

		void CreateSectionBtn(StorySectionData sectionData, Action onClickSectionBtn)
		{
			// 新しくテーブルを作成する
			if (_sectionBtnList.Count % MAX_NUM_BTN_IN_TABLE == 0)
			{
				_sectionTableList.Add(
					NGUITools.AddChild(_sectionTableParent.gameObject, _originalSectionTable.gameObject).GetComponent<UIGrid>()
				);
			}

			// Each button goes into the last table.
			GameObject newBtnObj = NGUITools.AddChild(_sectionTableList[_sectionTableList.Count - 1].gameObject, _originalSectionBtn.gameObject);
			// the original is hidden once the first buttons are made: the later copies are shown
			newBtnObj.SetActive(true);
			StorySectionBtn newBtnScript = newBtnObj.GetComponent<StorySectionBtn>();
			newBtnScript.SetData(sectionData, onClickSectionBtn, Data.StorySection.IsLimitedStory);
			// NEWマーク
			if (Data.IsDisplayStoryFirstTips)
			{
				// No NEW mark appears while first-time tips are shown; otherwise it follows the
				// section's IsNew.
				newBtnScript.DispNewMark(false);
			}
			else
			{
				newBtnScript.DispNewMark(sectionData.IsNew);
			}

			_sectionBtnList.Add(newBtnScript);
			// Buttons forward drags too, so a swipe over a button still changes page.
			UIEventListener.Get(newBtnObj.gameObject).onDrag += OnDragPanel;
		}

		void OnFinishFadeIn()
		{
			// Shows the requested chapter clear popup once: the flag is cleared right after the
			// dialog is created, and closing it calls AreaSelectUI.CheckPreBuildDeckConfirmDialog.
			if (AreaSelectUI._isReqChapterClearPopup)
			{
				SystemText systemText = Data.SystemText;
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				dialog.SetTitleLabel(systemText.Get("Common_0021"));
				dialog.SetButtonText(systemText.Get("Common_0004"));
				dialog.SetText(systemText.Get(AreaSelectUI._chapterClearTextID));
				dialog.OnClose = () =>
				{
					AreaSelectUI.CheckPreBuildDeckConfirmDialog();
				};
				AreaSelectUI._isReqChapterClearPopup = false;
			}
		}
	}

}
