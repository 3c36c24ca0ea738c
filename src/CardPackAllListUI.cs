/*
 * Shows every card in the current gacha pack as a paged grid of 16 cards, with search, a filter
 * dialog, slide animations between pages and a card detail view. On opening, WaitForSetup loads
 * the sleeve and banner assets, builds a CachingCardBundle, fills page 0 and only then attaches
 * the filter's OnValidate to SwitchFilter. Later search, filter, flick, scroll and button input
 * all end in LoadCards, which narrows the pack's card IDs and asks the bundle to rebuild one page.
 * The bundle's callbacks (OnCreateSleeve, OnCreateCard, OnCreateEachCard) update the page label,
 * owned counts and per-card input, and clear IsLoading, which gates further paging and leaving the
 * scene.
 */
using static Cute.Toolbox;
using static Cute.EventExtension;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.DeckCardEdit;

public class CardPackAllListUI : UIBase
{
	[SerializeField] CardSelectListUI_Positioning AllCardGrid;
	[SerializeField] UIButton BtnNextPage;	//ページ送り
	[SerializeField] UIButton BtnPrevPage;	//ページ戻し
	[SerializeField] GameObject BtnNextPageGrayout;
	[SerializeField] GameObject BtnPrevPageGrayout;
	[SerializeField] UILabel PageLabel;
	[SerializeField] UILabel CardCountLabel;
	[SerializeField] UILabel NoCardLabel;
	private CachingCardBundle Cards;
	[SerializeField] CardDetailUI CardDetailPrefab;
	private CardDetailUI CardDetail;

	[SerializeField] GameObject CardSortingButton;	//絞り込みボタン
	[SerializeField] GameObject _hideFilter;
	[SerializeField] FilterController _prefabFilter;
	private Wizard.IFormatBehavior _formatBehavior = FormatBehaviorManager.GetDefaultBehaviour(Format.Max);
	private FilterController _filter;
	bool isDisplaySpotCard = true;

	[SerializeField] UIInput _searchInput;
	[SerializeField] UIButton _searchCancelButton;
	private string _lastFilterWord = string.Empty;

	[SerializeField] GameObject CardBg;
	[SerializeField] UITexture SleeveOriginal;  //袖の本体（コピー元）。

	[SerializeField] UILabel	CardPackDescription;

	private List<GameObject> AllCardObjList;
	private IDictionary<int, NguiObjs> AllCardObjDict;
	private List<int> _filteringIdList;

	UIBase_CardManager.FilterParameter _lastFilterParam;

	/// <summary>
	/// Zero-based page shown now; LoadCards clamps it to MaxPageIndex.
	/// </summary>
	private int PageIndex; // current page( 0〜 )
	/// <summary>
	/// Recomputed from the filtered ID count on each LoadCards and FindCurrentPage.
	/// </summary>
	private int MaxPageIndex = 1; // max page( 0〜 max page )

	private const int CardNumPerPage = 16;  // 1ページに表示するカード枚数。

	private bool isFirstLoad = true;
	private bool isLoading;
	/// <summary>
	/// Drives the centred loading overlay: setting true opens it and anything else closes it. The
	/// assignment stores value &amp;&amp; !isSetup, so during setup the flag stays false and the
	/// overlay is closed instead of opened.
	/// </summary>
	private bool IsLoading
	{
		get
		{
			return isLoading;
		}
		set
		{
			if (isLoading = value && !isSetup)
			{
				// ローディング開始
				(UIManager.GetInstance()).createInSceneCenterLoading(true, isAbleTapWhenLoading, true, null);
			}
			else
			{
				// ローディング終了
				(UIManager.GetInstance()).closeInSceneCenterLoading(true);
			}
		}
	}
	/// <summary>
	/// Passed to the loading overlay; continuous paging and page loads from the detail view clear
	/// it, and starting a page change sets it again.
	/// </summary>
	private bool isAbleTapWhenLoading = true;
	/// <summary>
	/// Set when continuous paging stops; drag handlers and OnCreateCard read it to reset button
	/// state and the slide direction.
	/// </summary>
	private bool _isSlideEnd;

	private bool isSetup = true;

	private static readonly Vector3 GridPosOn = new Vector3(0f, 0f, 0f);
	private static readonly Vector3 GridPosOffRight = new Vector3(1350, 0f, 0f);
	private static readonly Vector3 GridPosOffLeft = new Vector3(-1350, 0f, 0f);

	private const float CARD_SCALE_FACTOR = 0.6f;
	private const float FLICK_MARGIN = 70;

	private const float PAGE_MOVE_TIME = 0.5f;
	enum SlideType
	{
		NONE = 0,
		LEFT,
		RIGHT,
	}
	/// <summary>
	/// Direction of the page slide: LEFT for the next page and RIGHT for the previous one, while
	/// NONE skips the slide-in animation for filter or search reloads.
	/// </summary>
	private SlideType m_SlideType = SlideType.RIGHT;

	private int characterIconLoad = 0;

	private bool buildDone;
	private List<string> resourcePathList;
	private const int RARITY_COUNT = 4;
	private const int SELL_ALL_CARD_LIMIT = 3;
	/// <summary>
	/// Index within Cards of the card last tapped or pressed, used to step the detail view to
	/// neighbouring cards.
	/// </summary>
	private int _detailCardIndex;
	private System.Action OnOpenView;

	public override void onFirstStart()
	{
		// The footer is hidden for this view; DisposeCardPackAllList shows it again on the way
		// back.
		IsShowFooterMenu = false;
		UIManager.GetInstance().ShowFooterMenu(false);
		base.onFirstStart();

		Wizard.SystemText sysText = Wizard.Data.SystemText;
		UIManager.GetInstance().CreateTopBar(this.gameObject, sysText.Get("Nt_Shop_027"), UIManager.ViewScene.None, false);

		CreateFilterNt();

		// Paging fires on press-down, not on click, so PagingContinuity can keep paging while the
		// button stays held.
		UIEventListener.Get(BtnNextPage.gameObject).onPress += (g, b) =>
		{
			if (b)
			{
				OnNextPage(g);
			}
		};
		UIEventListener.Get(BtnPrevPage.gameObject).onPress += (g, b) =>
		{
			if (b)
			{
				OnPreviousPage(g);
			}
		};
		// Dragging off a held page button after continuous paging has stopped returns it to its
		// normal look.
		UIEventListener.Get(BtnNextPage.gameObject).onDrag += (g, v) =>
		{
			if (_isSlideEnd)
			{
				BtnNextPage.state = UIButtonColor.State.Normal;
			}
		};
		UIEventListener.Get(BtnPrevPage.gameObject).onDrag += (g, v) =>
		{
			if (_isSlideEnd)
			{
				BtnPrevPage.state = UIButtonColor.State.Normal;
			}
		};

		GameMgr.GetIns().GetGameObjMgr().GetUIContainer().SetActive(false);

		// searchの確定
		_searchInput.onSubmit.Add(new EventDelegate(() =>
		{
			SearchApply(_searchInput.value);

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
		}));
		// searchのクリア
		UIEventListener.Get(_searchCancelButton.gameObject).onClick = (obj) =>
		{
			SearchApply("");

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
		};

		// 袖をフリッカーする
		SetObjectAsFlicker(CardBg);

		// pack説明文ウィンドウを開く
		UIEventListener.Get(CardPackDescription.gameObject).onClick = (obj) => { GachaUI.GetInstance().OnClickPackDescription(obj); };


		// On iPhone X layouts the bottom anchors are raised by 30 or 22 pixels and the page
		// buttons reset to their anchor origin.
		if (UIManager.IsIphoneX)
		{
			Transform anchor = null;
			UIAnchor uiAnc = null;

			anchor = this.transform.Find("AnchorB");
			uiAnc = anchor.GetComponent<UIAnchor>();
			if (uiAnc != null)
			{
				uiAnc.pixelOffset = new Vector2(0f, 30);
				uiAnc.enabled = true;
			}
			anchor = this.transform.Find("AnchorBL");
			uiAnc = anchor.GetComponent<UIAnchor>();
			if (uiAnc != null)
			{
				uiAnc.pixelOffset = new Vector2(0f, 22f);
				uiAnc.enabled = true;
			}
			anchor = this.transform.Find("AnchorBR");
			uiAnc = anchor.GetComponent<UIAnchor>();
			if (uiAnc != null)
			{
				uiAnc.pixelOffset = new Vector2(0f, 22f);
				uiAnc.enabled = true;
			}
			BtnNextPage.transform.localPosition = Vector3.zero;
			BtnNextPageGrayout.transform.localPosition = Vector3.zero;
			BtnPrevPage.transform.localPosition = Vector3.zero;
			BtnPrevPageGrayout.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// On the first call isFirstLoad is still true and only the object is activated; later calls
	/// reopen the view and rebuild the filter so it reflects the current pack.
	/// </summary>
	public void ShowCardPackList()
	{
		this.gameObject.SetActive(true);
		isDisplaySpotCard = false;
		if (!isFirstLoad)
		{
			Open();
			if (_filter != null)
			{
				CreateFilterNt(true);
			}
		}
	}


	/// <summary>
	/// Builds a filter for the current pack's card IDs and parks it hidden under _hideFilter. With
	/// isDestroyOld the sorting button's click handler is set to null first, so the += below leaves
	/// exactly one handler instead of stacking another.
	/// </summary>
	public void CreateFilterNt(bool isDestroyOld = false)
	{
		if (isDestroyOld)
		{
			if (_filter != null)
			{
				UIEventListener.Get(CardSortingButton).onClick = null;
				DestroyImmediate(_filter.gameObject);
				_filter = null;
			}
			UIManager.GetInstance().getUIBase_CardManager().ClearKeyWordCache();
		}
		_filter = Instantiate(_prefabFilter);
		_filter.Initialize(_formatBehavior);
		_filter.transform.parent = _hideFilter.transform;
		_filter.Hide();
		_filter.InitializeFilterForGachaUI(GachaUI.GetInstance().GetCurrentPackCardIds());

		// Each press lends the filter object to a fresh XL dialog; closing the dialog hides it and
		// parents it back under _hideFilter so the next dialog can reuse it.
		UIEventListener.Get(CardSortingButton).onClick += (g) =>
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.XL);
			dialog.SetTitleLabel(Data.SystemText.Get("Card_0021"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			dialog.SetObj(_filter.gameObject);
			dialog.CloseOnOff(false);

			_filter.Show();
			_filter.SetPackButtonsToGray(true);

			dialog.OnClose = () =>
			{
				_filter.Hide();
				_filter.transform.parent = _hideFilter.transform;
			};
		};
	}

	/// <summary>
	/// Resets search, page and slide state for a fresh open; NONE here means the first page appears
	/// without a slide-in animation.
	/// </summary>
	protected override void onOpen()
	{
		isSetup = true;

		_isDispose = false;

		CardPackDescription.text = GachaUI.GetInstance().GetCurrentPackDescription();

		UIManager.GetInstance().ShowFooterMenu(false);

		// 検索を初期データに戻す
		_searchInput.value = "";
		_searchCancelButton.gameObject.SetActive(false);

		// base.onOpen comes after the search reset and before the list setup.
		m_SlideType = SlideType.NONE;

		base.onOpen();


		// ページを0に
		PageIndex = 0;

		// ========================================
		if (AllCardObjList == null)
		{
			AllCardObjList = new List<GameObject>();
			AllCardObjDict = new Dictionary<int, NguiObjs>();
		}
		StartCoroutine(WaitForSetup());
	}

	public override void assetBundleEnd()
	{
		base.assetBundleEnd();
		StartCoroutine(assetSetting());
	}

	// 毎フレーム
	public override void onMove()
	{
		// Forces the view back to unit scale every frame.
		if (base.transform.localScale.x != 1.0f)
		{
			base.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}

		// Lets the bundle's card creator advance its work each frame.
		if (Cards != null)
		{
			Cards.UpdateCardCreator();
		}

		// Long-press detection: holding the pointer for 0.5 s within 5 pixels of the press point
		// opens the card detail, while moving 5 pixels or more or releasing cancels it.
		if (m_pressObj)
		{
			if (Input.GetMouseButton(0))
			{
				m_pressTime += Time.deltaTime;

				Vector2 dir = m_pressPoint - (Vector2)Input.mousePosition; dir.Normalize();
				float y = Mathf.Abs(dir.y);
				float distance = Vector2.Distance(m_pressPoint, Input.mousePosition);
				if (distance >= PRESS_POINT_DIST_TO_DRAGMODE)
				{
					m_pressObj = null;
					m_pressTime = 0f;
				}
				else if (m_pressTime >= PRESS_TIME_TO_DRAGMODE)
				{
					CardDetail.OnPushCardDetailOn(m_pressObj);
					m_pressObj = null;
					m_pressTime = 0f;
				}
			}
			else
			{
				m_pressObj = null;
				m_pressTime = 0f;
			}
		}

		base.onMove();
	}

	/// <summary>
	/// Undoes what WaitForSetup set up: the filter subscription, the filter object, the card bundle
	/// and the loaded asset group.
	/// </summary>
	protected override void onClose()
	{
		_filter.OnValidate -= SwitchFilter;
		_filter.Reset();
		Object.Destroy(_filter.gameObject);

		Cards.DestroyAll();
		Cards = null;

		ResourcesManager.RemoveAssetGroup(resourcePathList);

		MyPageMenu.SetEnableReloadCard();
		base.onClose();
	}

	/// <summary>
	/// The back action first closes an open card detail and is refused while a page is loading;
	/// only then may the view be left.
	/// </summary>
	public override bool IsGetOutOfScene(System.Action backupExec)
	{
		if (CardDetail.isActiveAndEnabled)
		{
			CardDetail.CloseDefault();
			return false;
		}
		if (IsLoading)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 読み込み待機
	/// </summary>
	private IEnumerator WaitForSetup()
	{
		// 起動終了待ち
		while (!Global.IS_LOAD_ALLDONE && characterIconLoad > 0)
		{
			yield return null;
		}

		// The asset group holds the sleeve texture and every banner of the current pack, and is
		// released as one group in onClose or DisposeCardPackAllList.
		resourcePathList = new List<string>();
		resourcePathList.Add(ResourcesManager.GetAssetTypePath(3000011.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture));
		List<PackBannerData> data = GachaUI.GetInstance().GetCurrentPackBannerDataList();
		for (int i = 0; i < data.Count; ++i)
		{
			resourcePathList.Add(ResourcesManager.GetAssetTypePath(data[i].BannerFileName, Cute.ResourcesManager.AssetLoadPathType.ShopCardPack));
		}
		// アイコンの読み込み
		yield return StartCoroutine(ResourcesManager.LoadAssetGroupAsync(resourcePathList));
		SleeveOriginal.mainTexture = ResourcesManager.LoadObject<Texture>(ResourcesManager.GetAssetTypePath(3000011.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture, true));

		// 指定のカード群を生成するための袖つきのカード
		Cards = new CachingCardBundle(new CardCreator(), AllCardGrid.transform, SleeveOriginal, 0.65f, _formatBehavior, isDisplaySpotCard);
		Cards.OnCreateCard += OnCreateEachCard;

		// 基本的には、最初にフィルター初期値でカードリストを作成して裏に表示させておく
		// （遷移の表示で読み込みの処理が見えないので）
		bool isLoading = true;
		// Up to two pages (32 IDs) are created with the default filter and hidden right away,
		// before page 0 is loaded for display.
		var firstIdList = GetFilteringIDList(false).Take(CardNumPerPage * 2).ToList();
		Cards.Load(firstIdList, false, (created) =>
		{
			created.ForEach(entry => entry.CardObj.SetActive(false));
			isLoading = false;
		});
		while (isLoading)
		{
			yield return null;
		}

		// PackIDからカードリストを作成する
		isLoading = true;
		// LoadCards also sets MaxPageIndex and clamps PageIndex.
		LoadCards(0, () => { isLoading = false; });
		while (isLoading)
		{
			yield return null;
		}

		RepositionAllList(true);

		if (isFirstLoad)
		{
			isFirstLoad = false;
		}

		// カード枚数表示の更新
		UpdateCardNum();

		// シーン移動演出の終了指示
		UIManager.GetInstance().OnReadyViewScene(true, null, null);

		// The filter starts from all formats, with format, favorite and foil buttons greyed; spot
		// buttons are greyed only when spot cards are hidden.
		_filter.Reset();
		_filter.FormatState = Format.All;
		_filter.SetButtonsToGray(FilterController.eFILTER_TYPE.FORMAT, true);
		_filter.SetButtonsToGray(FilterController.eFILTER_TYPE.FAVORITE, true);
		_filter.SetButtonsToGray(FilterController.eFILTER_TYPE.FOIL, true);
		_filter.SetButtonsToGray(FilterController.eFILTER_TYPE.SPOT, !isDisplaySpotCard);
		_filter.OnValidate += SwitchFilter;

		// From here on IsLoading really shows the loading overlay.
		isSetup = false;
	}

	/// <summary>
	/// CardSelectListUI_PositioningからAllCardObjListを生成してAllCardGridを基の位置にする
	/// </summary>
	void RepositionAllList(bool isImmediate = false)
	{
		AllCardGrid.Change(Cards.ObjectList.ToArray());
		if (isImmediate)
		{
			AllCardGrid.Immediate();
		}
	}

	/// <summary>
	/// カードリストをウィンドウ画面に移動する
	/// </summary>
	IEnumerator CardAreaMoveIn(System.Action onFinished)
	{
		// お尻引っ張る
		var tail = AllCardGrid.Speed;
		AllCardGrid.Speed = 1f;
		// カードリストを移動時スタート位置にセット
		switch (m_SlideType)
		{
			// LEFT (next page) enters from the right at x=1350, RIGHT (previous page) from the
			// left at x=-1350.
			case SlideType.LEFT: AllCardGrid.Offset = GridPosOffRight; break;
			case SlideType.RIGHT: AllCardGrid.Offset = GridPosOffLeft; break;
		}
		yield return null;
		AllCardGrid.Speed = tail;
		AllCardGrid.Offset = GridPosOn;

		float prog = 0f;
		// Waits until the eased progress passes 0.9; with Speed 0.5 it goes 0.5, 0.75, 0.875,
		// 0.9375, so four frames.
		while ((prog += (1f - prog) * AllCardGrid.Speed) < 0.9f)
			yield return null;

		onFinished.Call();
	}

	/// <summary>
	/// カードリストをウィンドウ画面外に移動する
	/// </summary>
	IEnumerator CardAreaMoveOut(System.Action onFinished)
	{
		switch (m_SlideType)
		{
			case SlideType.LEFT: AllCardGrid.Offset = GridPosOffLeft; break;
			case SlideType.RIGHT: AllCardGrid.Offset = GridPosOffRight; break;
		}

		float prog = 0f;
		while ((prog += (1f - prog) * AllCardGrid.Speed) < 0.9f)
			yield return null;

		onFinished.Call();
	}

	/// <summary>
	/// 前ページのカードオブジェクトを削除し、リストからも削除する
	/// </summary>
	void ClearPreviousPageCardObj()
	{
		// AllCardObjの処理
		if (AllCardObjList != null)
		{
			AllCardObjList.Clear();
		}

		// AllCardObj
		for (int i = 0; i < AllCardGrid.transform.childCount; ++i)
		{
			Destroy(AllCardGrid.transform.GetChild(i).gameObject);
		}

		// AllCardObjectList
		if (AllCardObjDict != null)
		{
			AllCardObjDict.Clear();
		}
	}


	// =============================================================
	// ボタンを押し続けた時のページ送り部分
	void OnNextPage(GameObject g)
	{
		if (_searchInput.value != _lastFilterWord)
		{
			SearchApply(_searchInput.value);
		}
		_isSlideEnd = false;
		if (NextPage())
		{
			StartCoroutine(PagingContinuity(OnNextPage));
		}
	}
	void OnPreviousPage(GameObject g)
	{
		if (_searchInput.value != _lastFilterWord)
		{
			SearchApply(_searchInput.value);
		}
		_isSlideEnd = false;
		if (PreviousPage())
		{
			StartCoroutine(PagingContinuity(OnPreviousPage));
		}
	}

	/// <summary>
	/// Nextページへ
	/// </summary>
	bool NextPage(System.Action onFinish = null)
	{
		if (PageIndex >= MaxPageIndex)
		{
			return false;
		}
		if (isLoading)
		{
			if (m_SlideType == SlideType.RIGHT)
			{
				_isSlideEnd = true;
				BtnNextPage.state = UIButtonColor.State.Normal;
			}
			return false;
		}
		isAbleTapWhenLoading = true;

		IsLoading = true;
		m_SlideType = SlideType.LEFT;
		StartCoroutine(CardAreaMoveOut(() =>
		{
			// カードを入れ替え
			PageIndex++;

			StartPageLoading(onFinish);
		}));
		return true;
	}

	/// <summary>
	/// Previousページへ
	/// </summary>
	bool PreviousPage(System.Action onFinish = null)
	{
		if (PageIndex <= 0)
		{
			return false;
		}
		if (isLoading)
		{
			if (m_SlideType == SlideType.LEFT)
			{
				_isSlideEnd = true;
				BtnPrevPage.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
			}
			return false;
		}
		isAbleTapWhenLoading = true;

		IsLoading = true;
		m_SlideType = SlideType.RIGHT;
		StartCoroutine(CardAreaMoveOut(() =>
		{
			// カードを入れ替え
			PageIndex--;

			StartPageLoading(onFinish);

		}));
		return true;
	}

	/// <summary>
	/// Waits for the current page load; if the pointer is released, paging is marked ended or
	/// neither page button is pressed, it stops paging, otherwise it calls func again for the next
	/// page.
	/// </summary>
	private IEnumerator PagingContinuity(System.Action<GameObject> func)
	{
		while (IsLoading)
		{
			if(!Input.GetMouseButton(0)
			|| _isSlideEnd
			|| BtnNextPage.state != UIButtonColor.State.Pressed && BtnPrevPage.state != UIButtonColor.State.Pressed)
			{
				_isSlideEnd = true;
				isAbleTapWhenLoading = false;
				yield break;
			}
			yield return null;
		}
		func.Call(null);
	}

	/// <summary>
	/// Steps the card detail to the neighbouring card when it is flicked 70 pixels or more. The
	/// delegates start out set for a flick right (previous card) and are swapped for a flick left
	/// (next card), so one change routine serves both directions.
	/// </summary>
	private void OnDragDetailCard(Vector2 dir)
	{
		if (!this.gameObject.activeSelf)
		{
			return;
		}

		if (IsLoading)
		{
			return;
		}

		System.Func<int, bool> condition = (int idx) => idx <= 0;
		System.Func<System.Action, bool> load = (System.Action onComplete) => PreviousPage(onComplete);
		System.Func<int> nextIdxAfterLoad = () => Cards.CountKind - 1;
		System.Func<int, int> nextIdxWithoutLoad = (int idx) => idx - 1;
		System.Func<int, int> modifyCardIdxFunc = (int idx) => idx;

		// If a favorite change marked the list for reload, the current page is reloaded, except
		// when stepping back from index 0 on a later page, where the previous page is loaded
		// instead.
		System.Action<bool> change = (isPrevCard) =>
		{
			bool isLoad = _isReloadCards;
			if (_isReloadCards)
			{
				_isReloadCards = false;
				if (_detailCardIndex == 0 && isPrevCard && PageIndex > 0)
				{
					isLoad = false;
				}
				else
				{
					LoadCards(PageIndex);
				}
				_detailCardIndex = modifyCardIdxFunc(_detailCardIndex);
			}
			// At the page edge a page change is started; its callback opens the first or last card
			// of the new page, and the detail buttons stay disabled until then.
			if (!isLoad && condition(_detailCardIndex))
			{
				{
					if (load(() =>
					{
						_detailCardIndex = nextIdxAfterLoad();

						var nextCard = Cards.FindWithIndex(_detailCardIndex);
						if (CardDetail.isActiveAndEnabled)
						{
							CardDetail.CloseDefault();
							CardDetail.OnPushCardDetailOn(nextCard.CardObj);
						}
						CardDetail.SetEnableButtons(true);
						isAbleTapWhenLoading = true;
					}))
					{
						isAbleTapWhenLoading = false;
						CardDetail.SetEnableButtons(false);
					}
				}
			}
			else
			{
				// Inside the page the index just moves by one; if no card exists at the new index
				// the detail stays as it is.
				_detailCardIndex = nextIdxWithoutLoad(_detailCardIndex);
				var nextCard = Cards.FindWithIndex(_detailCardIndex);
				if (nextCard != null)
				{
					CardDetail.CloseDefault();
					CardDetail.OnPushCardDetailOn(nextCard.CardObj);
				}
			}
		};

		if (dir.x >= FLICK_MARGIN)
		{
			change(true);
		}
		else if (dir.x <= -FLICK_MARGIN)
		{
			// Next-card setup: edge is the last card, the index after a load is 0, and after a
			// reload the index is first moved back by one.
			condition = (int idx) => idx >= (Cards.CountKind - 1);
			load = (System.Action onComplete) => NextPage(onComplete);
			nextIdxAfterLoad = () => 0;
			nextIdxWithoutLoad = (int idx) => idx + 1;
			modifyCardIdxFunc = (int idx) => idx - 1;

			change(false);
		}
	}

	/// <summary>
	/// Filter or search change: reloads without a slide, staying on the page that still contains
	/// one of the cards shown now (FindCurrentPage).
	/// </summary>
	public void SwitchFilter()
	{
		m_SlideType = SlideType.NONE;
		isAbleTapWhenLoading = false;
		FetchCards();
	}

	/// <summary>
	/// カードオブジェクトの所持数の更新
	/// </summary>
	bool UpdateCardNum()
	{
		bool isChanged = false;
		for (int i = 0; i < Cards.CountKind; ++i)
		{
			var card = Cards.FindWithIndex(i);
			var ret = UpdateCardNum(card);
			if (!isChanged && ret)
			{
				isChanged = true;
			}
		}
		return isChanged;
	}

	/// <summary>
	/// カードオブジェクトの所持数の更新
	/// </summary>
	bool UpdateCardNum(CardObject card)
	{
		var dataMgr = GameMgr.GetIns().GetDataMgr();
		var possessionNum = dataMgr.GetPossessionCardNum(card.CardId);
		var spotCardNum = dataMgr.SpotCardData.GetSpotCardNum(card.CardId);
		// The change check compares only the owned count, not the spot count.
		var ret = !(card.MainCardNum == possessionNum);
		card.MainCardNum = possessionNum;
		card.SubCardNum = spotCardNum;

		SetCardNum(card.CardObj, possessionNum, spotCardNum);
		return ret;
	}

	/// <summary>
	/// カード描画物に所持枚数を描き込む。
	/// </summary>
	void SetCardNum(GameObject card, int num, int spotCardNum)
	{
		var cardComp = card.GetComponent<Wizard.CardListTemplate>();
		if(cardComp == null)
		{
			return;
		}
		cardComp.SetNum(num, spotCardNum);
		// Spot copies count towards the coloured look only when spot cards are displayed; a card
		// with 0 copies in total gets the gray shader and no number.
		spotCardNum = isDisplaySpotCard ? spotCardNum : 0;
		if ((num + spotCardNum) > 0)
		{
			cardComp.AttachShaders(_formatBehavior.CardMasterId);
			cardComp.ShowNum();
		}
		else
		{
			cardComp.AttachGrayShader();
			cardComp.HideNum();
		}
	}

	// 前後矢印など、カードオブジェクト以外を２つのボタンで操作するための汎用関数
	void SetObjectAsFlicker(GameObject o)
	{
		UIEventListener.Get(o).onDrag = (g, d) =>
		{
			if (d.x >= FLICK_MARGIN)
			{
				OnPreviousPage(o);
			}
			else if (d.x <= -FLICK_MARGIN)
			{
				OnNextPage(o);
			}
		};
		UIEventListener.Get(o).onScroll = (g, f) =>
		{
			// スクロールアップ(上向き)
			if (f > 0)
			{
				OnPreviousPage(o);
			}
			// スクロールダウン(下向き)
			else
			{
				OnNextPage(o);
			}
		};
	}


	private void StartPageLoading(System.Action onFinish = null)
	{
		// Plays the slide sounds and loads PageIndex, which the slide-out callback has already
		// moved.
		IsLoading = true;
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DECK_CARD_MOVE_OUT);
		GameMgr.GetIns().GetSoundMgr().StopSe(Se.TYPE.SYS_CARDLIST_REVERSE, 0f);
		LoadCards(PageIndex, onFinish);
	}

	/// <summary>
	/// ページ番号で表示カードを切り替える。
	/// </summary>
	private void LoadCards(int page, System.Action onFinish = null, bool ignoreFilterCache = false)
	{
		var idList = GetFilteringIDList(ignoreFilterCache);
		// Integer division gives the last page index, for example 33 IDs give 32 / 16 = 2 (pages 0
		// to 2), and 0 IDs give -1 / 16 = 0 in C#.
		MaxPageIndex = (idList.Count - 1) / CardNumPerPage;
		IsLoading = true;
		// PageIndex is clamped to MaxPageIndex, and the slice below uses the clamped index,
		// so a page past the end shows the last page.
		PageIndex = page <= MaxPageIndex ? page : MaxPageIndex;
		var IDs = idList.Skip(PageIndex * CardNumPerPage).Take(CardNumPerPage).ToList();
		// The sleeve callback fires first (page label, slide-in), the finish callback after all
		// cards exist; new-first sorting follows the filter's SortNew.
		Cards.CreateCards(IDs, new List<int>(), true, true, OnCreateSleeve, () =>
		{
			OnCreateCard();
			onFinish.Call();
		}, null, float.MaxValue, IsDisplayForever: false, isNewSort: _filter.GetFilterParameter(new UIBase_CardManager.FilterParameter()).SortNew);
	}

	private void FetchCards(System.Action onFinish = null)
	{
		LoadCards(FindCurrentPage(), onFinish);
	}

	/// <summary>
	/// Scans the filtered IDs page by page and returns the first page holding any card currently
	/// loaded in Cards. Returns 0 when nothing is loaded or none of them survive the filter; for
	/// example, if a loaded card now sits at filtered index 20, page 1 is returned.
	/// </summary>
	private int FindCurrentPage()
	{
		if (Cards == null || Cards.CountKind == 0)
		{
			return 0;
		}

		var idList = GetFilteringIDList();
		var idCount = idList.Count;
		MaxPageIndex = (idList.Count - 1) / CardNumPerPage;
		var page = 0;
		var isFind = false;
		var isEnd = false;
		var cache = new List<int>();
		for (page = 0; true; page++)
		{
			cache.Clear();
			for (int i = 0; i < CardNumPerPage; i++)
			{
				var idx = (page * CardNumPerPage + i);
				if (idx >= idCount)
				{
					isEnd = true;
					break;
				}
				cache.Add(idList[idx]);
				for (int j = 0; j < Cards.CountKind; j++)
				{
					isFind = isFind || Cards.FindWithIndex(j).CardId == idList[idx];
				}
			}
			if (isFind || isEnd)
			{
				break;
			}
		}
		if (isFind)
		{
			return page;
		}
		return 0;
	}

	/// <summary>
	/// Builds a FilterParameter with Craftable and Own set to 0 and the search box text, merges the
	/// filter dialog's choices, and narrows the current pack's card IDs. Passing the word through
	/// SetSearchKeyword can clear the box and show the rejection dialog.
	/// </summary>
	private List<int> GetFilteringIDList(bool ignoreCache = false)
	{
		UIBase_CardManager.FilterParameter param = new UIBase_CardManager.FilterParameter();
		param.Craftable = 0;
		param.Own = 0;
		param.Word = _searchInput.value;

		SetSearchKeyword(param.Word);

		param = _filter.GetFilterParameter(param);
		_lastFilterParam = param;

		_filteringIdList = UIManager.GetInstance().getUIBase_CardManager().SelectCardIDInConditionMask(GachaUI.GetInstance().GetCurrentPackCardIds(), param, _formatBehavior).ToList();

		return _filteringIdList;
	}

	// =============================================================
	// Cards系コールバック

	// 袖をカードにかぶせた時＝先にカードリストの背景が出来たとき
	private void OnCreateSleeve()
	{
		// Page numbers are shown one-based, e.g. PageIndex 0 with MaxPageIndex 2 shows 1 and 3.
		PageLabel.text = Data.SystemText.Get("Card_0053", new string[] { (this.PageIndex + 1).ToString(), (this.MaxPageIndex + 1).ToString() });
		// Each page button is swapped for its greyed twin when there is no page in that direction.
		bool isActiveNext = this.PageIndex + 1 <= this.MaxPageIndex;
		bool isActivePrev = this.PageIndex - 1 >= 0;
		BtnNextPage.gameObject.SetActive(isActiveNext);
		BtnPrevPage.gameObject.SetActive(isActivePrev);
		BtnNextPageGrayout.gameObject.SetActive(!isActiveNext);
		BtnPrevPageGrayout.gameObject.SetActive(!isActivePrev);

		NoCardLabel.gameObject.SetActive(Cards.CountKind <= 0);

		RepositionAllList();
		if (m_SlideType != SlideType.NONE)
		{
			StartCoroutine(CardAreaMoveIn(null));
		}
	}

	/// <summary>
	/// Runs after all cards of a page exist: refreshes counts, snaps the grid and ends loading,
	/// which also lets PagingContinuity move on.
	/// </summary>
	private void OnCreateCard()
	{
		UpdateCardNum();
		RepositionAllList(true);
		IsLoading = false;

		if (_isSlideEnd)
		{
			m_SlideType = SlideType.NONE;
		}
	}

	// 個別カードのコールバック
	private void OnCreateEachCard(CardObject card)
	{
		// 当たり判定は手動付加
		var col = card.CardObj.AddComponent<BoxCollider>();
		var cardTexture = card.CardObj.GetComponent<CardListTemplate>()._cardTexture;
		var size = (Vector3)cardTexture.localSize;
		size.z = 1f;
		col.size = size;

		// カードフリッカー（プレハブデフォのはBoxColliderが空なのでダメ）
		SetObjectAsFlicker(card.CardObj);

		// カードをタップしたときのカード詳細へ
		UIEventListener.Get(card.CardObj).onClick = g =>
		{
			CardDetail.OnPushCardDetailOn(g);
			_detailCardIndex = Cards.IndexOf(card);
		};

		card.ResetMaterial();
		UpdateCardNum(card);

		// 長押しでカード詳細を開くための押下状態の記録
		UIEventListener.Get(card.CardObj).onPress += (g, b) =>
		{
			if (b && Input.GetMouseButton(0))
			{
				m_pressObj = g;
				m_pressPoint = Input.mousePosition;
				_detailCardIndex = Cards.IndexOf(card);
			}
			else
			{
				m_pressObj = null;
				m_pressTime = 0f;
			}
		};
	}



	// =============================================================
	// 検索

	/// <summary>
	/// 検索条件入力
	/// </summary>
	/// <param name="word">検索文言</param>
	private void SearchApply(string word)
	{
		if (isLoading || word == _lastFilterWord)
		{
			return;
		}

		SetSearchKeyword(word);

		SwitchFilter();
	}

	/// <summary>
	/// 入力された検索文字列をセットする
	/// </summary>
	private void SetSearchKeyword(string word)
	{
		if (word == _lastFilterWord)
		{
			return;
		}

		if (EnvSDK.instance.ReviewNickname(word))
		{
			_searchInput.RemoveFocus();
			_searchCancelButton.gameObject.SetActive(word.Length > 0);
			_searchInput.value = word;
			_lastFilterWord = word;
		}
		else
		{
			_searchInput.value = string.Empty;

			// 入力された検索文字列をNGワードだったための警告ダイアログを表示する
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			dialog.SetTitleLabel(Data.SystemText.Get("Nt_ChangeName_001"));
			dialog.SetText(Data.SystemText.Get("Nt_ChangeName_002"), false);
			dialog.SetTextAlignment(NGUIText.Alignment.Center);
			dialog.SetSize(DialogBase.Size.S);
		}
	}

	/// <summary>
	/// Set when a card's favorite state changes while the filter is limited by favorites; the next
	/// detail flick reloads the page so the list matches the filter.
	/// </summary>
	private bool _isReloadCards;

	/// <summary>
	/// Links the detail view to this list: flicks in the detail step through these cards and
	/// favorite changes may mark the page for reload.
	/// </summary>
	public void SetCardDetail(CardDetailUI detail)
	{
		CardDetail = detail;
		CardDetail.OnDragCard = OnDragDetailCard;
		CardDetail.OnChangeCardFavoriteState += () =>
		{
			if (!this.gameObject.activeSelf)
			{
				return;
			}
			if (!_isReloadCards)
			{
				var param = new UIBase_CardManager.FilterParameter();
				param = _filter.GetFilterParameter(param);
				if (!param.IsFavoriteState(UIBase_CardManager.FilterParameter.FavoriteBit.ALL))
				{
					_isReloadCards = true;
				}
			}
		};
	}

	/// <summary>
	/// Starts a fade and tears the list down after it, returning to the gacha view.
	/// </summary>
	public override void PushTurnButton() {
		UIManager.GetInstance().CreatFadeClose(null);
		StartCoroutine(DisposeCardPackAllList());
	}

	/// <summary>
	/// Waits WAIT_FADEOUT_FOR_DISPOSE seconds for the fade, then releases the filter link, assets
	/// and cards as onClose does, deactivates this view and opens the gacha view with its footer.
	/// </summary>
	private IEnumerator DisposeCardPackAllList() {
		_isDispose = true;
		yield return new WaitForSeconds(WAIT_FADEOUT_FOR_DISPOSE);
		_filter.OnValidate -= SwitchFilter;
		_filter.Reset();
		ResourcesManager.RemoveAssetGroup(resourcePathList);
		resourcePathList.Clear();
		Cards.DestroyAll();
		Cards = null;
		this.gameObject.SetActive (false);
		UIManager mgr = UIManager.GetInstance();
		mgr.ShowFooterMenu (true);
		mgr.GetUIBase(UIManager.ViewScene.Gacha).Open ();
		MyPageMenu.SetEnableReloadCard();
	}

	private bool _isDispose;
	private const float WAIT_FADEOUT_FOR_DISPOSE = 1;
	
	/// <summary>
	/// Card object under a possible long press, or null when none is being tracked.
	/// </summary>
	GameObject  m_pressObj = null;

	float       m_pressTime = 0f;

	/// <summary>
	/// Seconds of holding and pixels of movement that decide between opening the card detail and
	/// cancelling the press.
	/// </summary>
	const float PRESS_TIME_TO_DRAGMODE = 0.5f;
	
	const float PRESS_POINT_DIST_TO_DRAGMODE = 5f;

	Vector2     m_pressPoint = Vector2.zero;
}
