/*
 * Shows the player's card list as a paged grid of 16 cards per page, with a list tab for owned
 * cards and a craft tab that also shows unowned cards in gray. onFirstStart wires the buttons,
 * search field, flick areas and sort dialog once. onOpen creates the detail popup and starts
 * WaitForSetup, which loads the sleeve texture, builds the CachingCardBundle, loads page 0 and
 * only then hooks filter changes to SwitchFilter. Paging, search, tab switches, detail-popup
 * navigation and bulk destruction all share PageIndex, MaxPageIndex, the cached _filteringIdList
 * and the isLoading flag. A page change slides the grid out, loads the new IDs through LoadCards,
 * then slides the grid back in when OnCreateSleeve runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using Wizard;
using Wizard.DeckCardEdit;
using Random = UnityEngine.Random;
using Zenvalor;
using Tutorial;

/// <summary>
/// The UIBase hooks onFirstStart, onOpen, onMove, onClose and assetBundleEnd drive the screen; the
/// rest of the state changes from UI callbacks and coroutines started here.
/// </summary>
public class CardAllListUI : UIBase {

    public const string FORMAT_ICON_ROTATION_M = "icon_rotation_m";
    public const string FORMAT_ICON_UNLIMITED_M = "icon_unlimited_m";

    /// <summary>
    /// スライド方向です。
    /// </summary>
    private enum SlideType {
        /// <summary>
        /// 無し。
        /// </summary>
        NONE,
        /// <summary>
        /// 次へ。
        /// </summary>
        NEXT,
        /// <summary>
        /// 戻る。
        /// </summary>
        PREVIOUS,
    }

    /// <summary>
    /// Width handed to SetTitleLabelWidth on the top bar created in onFirstStart.
    /// </summary>
    private const int TOP_BAR_WIDTH = 294;

    //カード表示エリアのゲームオブジェクト
    [SerializeField]
    CardSelectListUI_Positioning AllCardGrid;

    //次のページへボタン
    [SerializeField]
    UIButton BtnNextPage;

    //前のページへボタン
    [SerializeField]
    UIButton BtnPrevPage;

    //次のページへボタングレーアウト用
    [SerializeField]
    GameObject BtnNextPageGrayout;

    //前のページへボタングレーアウト用
    [SerializeField]
    GameObject BtnPrevPageGrayout;

    //ページテキスト
    [SerializeField]
    UILabel PageLabel;

    //カード枚数テキスト
    [SerializeField]
    UILabel CardCountLabel;

    //コインの数のラベル
    [SerializeField]
    UILabel RedEtherLabel;

    //カードが無い場合のメッセージ
    [SerializeField]
    UILabel NoCardLabel;

    /// <summary>
    /// Stays null until WaitForSetup creates it and is set back to null in onClose, so anything
    /// that reads it before setup ends must tolerate null. Holds the card objects loaded for the
    /// current page.
    /// </summary>
    CachingCardBundle Cards;

    [SerializeField]
    private SelectDestructModeView _prefabSelectDestructDialog;

    //カード詳細ポップアップ
    [SerializeField]
    CardDetailUI CardDetailPrefab;
    /// <summary>
    /// Instantiated once in onOpen and reused on later opens; its callbacks are attached only at
    /// that first creation.
    /// </summary>
    CardDetailUI CardDetail;

    [SerializeField]
    GameObject CardSortingButton;

    [SerializeField]
    GameObject _hideFilter;

    [SerializeField]
    FilterController _prefabFilter;

    /// <summary>
    /// Instantiated in onFirstStart and destroyed in onClose. Between openings of the sort dialog
    /// it is parked under _hideFilter.
    /// </summary>
    FilterController _filter;

    //分解ボタンのラベル
    [SerializeField]
    UILabel[] LabelsSell;
    [SerializeField]
    UILabel[] LabelsValueSell;

    [SerializeField]
    UIButton BtnCardList;
    [SerializeField]
    UIButton BtnCardCraft;

    [SerializeField]
    GameObject BtnSellAll;

    //不要カード一括分解画面
    [SerializeField]
    GameObject SellAll;

    [SerializeField]
    private GameObject _sellSurplusCardResultDialog;

    [SerializeField]
    private UILabel _sellSurplusDialogLabel;

    [SerializeField]
    private UILabel _sellSurpluseItemName;

    [SerializeField]
    private NguiObjs[] _sellSurpluseClassLabel;

    [SerializeField]
    private UILabel _sellSurpluseBeforeCount;

    [SerializeField]
    private UILabel _sellSurpluseAfterCount;

    [SerializeField]
    private UIInputWizard _searchInput;
    [SerializeField]
    private UIButton _searchCancelButton;
    /// <summary>
    /// Last search word accepted by SetSearchKeyword; SearchApply and SetSearchKeyword return early
    /// when the new word equals it.
    /// </summary>
    string _lastFilterWord = string.Empty;

    /// <summary>
    /// Makes the one-time CardDetail.Initialize block in WaitForSetup run only on the first setup.
    /// </summary>
    private bool isFirstLoad = true;

    /// <summary>
    /// True from onOpen until the end of WaitForSetup. While it is set, the IsLoading setter stores
    /// false, so the loading overlay is not shown during initial setup.
    /// </summary>
    private bool isSetup = true;

    /// <summary>
    /// Zero-based index of the last page, (count - 1) / 16. Example: 40 IDs give 39 / 16 = 2, so
    /// pages 0 to 2; 0 IDs give -1 / 16 = 0 under C# truncating division.
    /// </summary>
    private int MaxPageIndex = 1;

    [SerializeField]
    NguiObjs[] SellAllDialogObjs;

    [SerializeField]
    GameObject CardBg;

    [SerializeField]
    UITexture SleeveOriginal = null;

    /// <summary>
    /// Passed to the loading overlay when it opens. PagingContinuity, SwitchFilter and
    /// ChangeDetailCard set it to false, and the paging methods set it back to true.
    /// </summary>
    bool isAbleTapWhenLoading = true;

    /// <summary>
    /// The setter stores value &amp;&amp; !isSetup and then opens or closes the scene-center
    /// loading overlay on every assignment, even when the value is unchanged. Some code reads the
    /// isLoading field directly instead of this property.
    /// </summary>
    private bool IsLoading {
        get {
            return isLoading;
        }
        set {
            isLoading = value && !isSetup;
            if (isLoading) {
                UIManager.GetInstance().createInSceneCenterLoading(true, isAbleTapWhenLoading, true, null);
            } else {
                UIManager.GetInstance().closeInSceneCenterLoading(true, false);
            }
        }
    }
    private bool isLoading = false;

    /// <summary>
    /// Cleared by ClearPreviousPageCardObj. StartDestructAll looks up card IDs in AllCardObjDict to
    /// refresh the count label at index 5.
    /// </summary>
    List<GameObject> AllCardObjList;

    IDictionary<int, NguiObjs> AllCardObjDict;

    /// <summary>
    /// Maps a card ID, as a string, to "surplus,owned" (for example "3,6"). Rebuilt by
    /// updateDestructDict and handed to CardMake.StartDestructAll.
    /// </summary>
    IDictionary<string, string> DestructDict;

    /// <summary>
    /// Target offsets for the grid. It is centered when shown and shifted 1500 units left or right
    /// while sliding between pages.
    /// </summary>
    private static readonly Vector3 GridPosOn = new Vector3(0, 0, 0);
    private static readonly Vector3 GridPosOffRight = new Vector3(1500, 0, 0);
    private static readonly Vector3 GridPosOffLeft = new Vector3(-1500, 0, 0);
    /// <summary>
    /// Starts as PREVIOUS, but onOpen resets it to NONE before any load.
    /// </summary>
    private CardAllListUI.SlideType m_SlideType = CardAllListUI.SlideType.PREVIOUS;

    /// <summary>
    /// Per-rarity surplus totals, rebuilt on every updateDestructDict call.
    /// </summary>
    private CardAllListUI.SurplusList surplusList = new CardAllListUI.SurplusList();

    /// <summary>
    /// Snapshot taken when the bulk-destruct dialog opens. The result summary reads it because
    /// surplusList can be rebuilt by the time destruction ends.
    /// </summary>
    private CardAllListUI.SurplusList surplusListSave = new CardAllListUI.SurplusList();

    /// <summary>
    /// Red ether count recorded in UpdateSellAllDialog and shown as the "before" value in the
    /// result summary.
    /// </summary>
    private int _redCountBeforeSurplusSell;

    private const float CARD_SCALE_FACTOR = 0.6f;
    /// <summary>
    /// Minimum horizontal drag delta that counts as a flick, used by the page flick handlers and by
    /// detail-popup swipes.
    /// </summary>
    public const float FLICK_MARGIN = 70f;	//スライドさせる際の押した幅
    private const float PAGE_MOVE_TIME = 0.5f;

    /// <summary>
    /// Zero-based index of the displayed page, kept within 0..MaxPageIndex by UpdateCardIdList and
    /// by the NextPage and PreviousPage guards.
    /// </summary>
    private int PageIndex = 0;

    /// <summary>
    /// リロード対象カードのカードIDリスト。
    /// </summary>
    private List<int> _filteringIdList = null;

    /// <summary>
    /// リロード対象カードのフィルター条件。
    /// </summary>
    private UIBase_CardManager.FilterParameter _lastFilterParam;

    /// <summary>
    /// カード詳細表示中のカードのカードID。
    /// </summary>
    private int _detailCardId = 0;

    /// <summary>
    /// カード詳細表示中のカードのレイヤー。
    /// </summary>
    private int CardDetailLayer = 0;

    /// <summary>
    /// WaitForSetup preloads 16 * 2 IDs, which is two pages at this size.
    /// </summary>
    private const int CardNumPerPage = 16;

    /// <summary>
    /// WaitForSetup keeps waiting for Global.IS_LOAD_ALLDONE only while this counter is above zero.
    /// </summary>
    private int characterIconLoad = 0;

    private bool buildDone = false;

    /// <summary>
    /// Asset group holding the sleeve texture. Loaded in WaitForSetup and released in onClose.
    /// </summary>
    private List<string> resourcePathList = null;

    /// <summary>
    /// SurplusList arrays are indexed by Rarity - 1, so updateDestructDict expects rarity values
    /// from 1 to 4.
    /// </summary>
    private const int RARITY_COUNT = 4;  // レアリティの種類

    /// <summary>
    /// Number of copies kept when surplus copies are counted; updateDestructDict subtracts it from
    /// the owned count.
    /// </summary>
    private const int SELL_ALL_CARD_LIMIT = 3;

    /// <summary>
    /// True on the craft tab. In that state GetFilteringIDList also includes unowned cards (Own =
    /// 0), and SetCardNum grays out cards with no copies.
    /// </summary>
    private bool IsCraft = false;
    private bool _liquefyAllCard = false;       // カード詳細画面でカードを分解したか？
    private bool _changeCardFavoriteState = false;  // カード詳細画面でお気に入り状態を変更したか？
    /// <summary>
    /// Set by StartWithCraft before the screen opens. onOpen reads it into IsCraft and clears it.
    /// </summary>
    [NonSerialized]
    public bool StartWithCraftTab = false;

    /// <summary>
    /// Whether card comment badges are shown. Loaded from and saved to PlayerPrefs under
    /// CARD_COMMENT_SHOW_CN.
    /// </summary>
    public bool isCardCommentShow { get; set; }

    [SerializeField]
    UILabel m_CardCommentToggleLabel; //ラベル

    [SerializeField]
    UIToggle m_CardCommentToggle; // チェックボタン

    /// <summary>
    /// カード一覧などが現在利用しているフォーマットビヘイビアを実装したものです。カード一覧シーンへの遷移時に外部で Initialize() しておいてください。
    /// </summary>
    private IFormatBehavior _formatBehavior = FormatBehaviorManager.GetDefaultBehaviour(Format.Max);

    /// <summary>
    /// Long-press tracking: the pressed card object, how long it has been held and where the
    /// pointer was when the press began. Set in OnCreateEachCard's onPress handler and consumed in
    /// onMove.
    /// </summary>
    private GameObject m_pressObj = null;

    private float m_pressTime = 0;

    private const float PRESS_TIME_TO_DRAGMODE = 0.5f; // 押し続けているとドラッグモードへ移行するまでの時間

    private const float PRESS_POINT_DIST_TO_DRAGMODE = 5f; // ドラッグモードへ移行するまでの許容するポインタの移動距離

    private Vector2 m_pressPoint = Vector2.zero;

    /// <summary>
    /// Reading returns true if the detail popup liquefied cards or changed a favorite in a way that
    /// needs a list reload. Assigning false clears both flags; assigning true does nothing.
    /// </summary>
    private bool IsReloadCards
    {
        get
        {
            return _liquefyAllCard || _changeCardFavoriteState;
        }
        set
        {
            if(!value)
            {
                _liquefyAllCard = false;
                _changeCardFavoriteState = false;
            }
        }
    }

    /// <summary>
    /// Runs once to build the top bar, wire the handlers and create the filter. Per-open state is
    /// reset in onOpen.
    /// </summary>
    public override void onFirstStart() {

        IsShowFooterMenu = false;
        UIManager.GetInstance().ShowFooterMenu(false);
        base.onFirstStart();

        SystemText text = Data.SystemText;
        var param = new UIManager.ChangeViewSceneParam();
        param.MyPageMenuIndex = 4;
        param.IsCutCardMotion = true;
    	UIManager.GetInstance().CreateTopBar(gameObject, text.Get("Card_0074"), UIManager.ViewScene.MyPage, false, param).SetTitleLabelWidth(TOP_BAR_WIDTH);

        var messages = new []{"Card_0093", "Card_0096", "Card_0097"};
        // Loops only up to the shorter of the label array and the message keys, so a label array
        // of a different length cannot index past either.
        for(int i = 0; i < Mathf.Min(LabelsSell.Length, messages.Length); i++) {
            LabelsSell[i].text = text.Get(messages[i]);
        }

        _sellSurpluseItemName.text = text.Get("Card_0097");

        // Instantiated and hidden here. It is only shown inside the sort dialog.
        _filter = Instantiate(_prefabFilter);
        _filter.Initialize(_formatBehavior);
        _filter.Hide();
        _filter.InitializeFilterForAllCardList();

        // Opens an XL dialog with the filter as its content. On close, the filter is hidden and
        // moved back under _hideFilter instead of staying under the dialog.
        UIEventListener.Get(CardSortingButton).onClick += (GameObject g) => {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

            var dia = UIManager.GetInstance().CreateDialogClose(false);
            dia.SetSize(DialogBase.Size.XL);
            dia.SetTitleLabel(Data.SystemText.Get("Card_0021"));
            dia.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dia.SetObj(_filter.gameObject);
            dia.CloseOnOff(false);
            _filter.Show();

            dia.OnClose = () => {
                _filter.Hide();
                _filter.transform.parent = _hideFilter.transform;
            };
        };

        // Paging fires on press-down (b is true), not on click, so PagingContinuity can keep
        // turning pages while the button stays held.
        UIEventListener.Get(BtnNextPage.gameObject).onPress += (GameObject g, bool b) => {
            if (b) OnNextPage(g);
        };
        UIEventListener.Get(BtnPrevPage.gameObject).onPress += (GameObject g, bool b) => {
            if (b) OnPreviousPage(g);
        };
        // A drag over a page button while no slide is in progress forces the button back to its
        // normal look, so it does not stay drawn as pressed.
        UIEventListener.Get(BtnNextPage.gameObject).onDrag += (g, v) => {
            if (m_SlideType == SlideType.NONE)
            {
                BtnNextPage.state = UIButtonColor.State.Normal;
            }
        };
        UIEventListener.Get(BtnPrevPage.gameObject).onDrag += (g, v) => {
            if (m_SlideType == SlideType.NONE)
            {
                BtnPrevPage.state = UIButtonColor.State.Normal;
            }
        };

        //一時的にMyPageのUIContainerを非表示にする。
        GameMgr.GetIns().GetGameObjMgr().GetUIContainer().SetActive(false);

        // onPress fires on both press and release. GotoCardCraft and GotoCardList return early
        // when that tab is already active, so the second call does nothing.
        UIEventListener.Get(BtnCardCraft.gameObject).onPress += (g, b) => { GotoCardCraft(); };
        UIEventListener.Get(BtnCardList.gameObject).onPress += (g, b) => { GotoCardList(); };

        UIEventListener.Get(BtnSellAll).onClick += (GameObject gameObj) => { OpenSelectDestructMode(); };
        UIEventListener.Get(SellAll).onClick += (GameObject gameObj) => { CloseSellAllDialog(); };

        // Search runs on submit and on deselect. SearchApply ignores an unchanged word, so when
        // both events fire, the filter is applied only once.
        Action onSearchTextInput = () => {
            SearchApply(_searchInput.value);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
        };
        _searchInput.onSubmit.Add(new EventDelegate(() => { onSearchTextInput(); }));
        _searchInput.onDeselect.Add(new EventDelegate(() => { onSearchTextInput(); }));

        // The cancel button clears the search by applying an empty word.
        UIEventListener.Get(_searchCancelButton.gameObject).onClick = (obj) => {
            SearchApply(string.Empty);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
        };
        
        // The card background acts as a flick and scroll surface for paging.
        SetObjectAsFlicker(CardBg);

        // カード掲示OFF時は 非表示
        MonoUtils.SetActive(m_CardCommentToggle, false);
        // Comment counts are fetched only when the flag is on. The toggle stays hidden until
        // sendGetCardCommentNumCoroutine finishes.
        if (OpenFlagMgr.IsEnabled(OpenFlagType.CARD_COMMENT_FLAG))
        {
            isCardCommentShow = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.CARD_COMMENT_SHOW_CN);
            StartCoroutine(sendGetCardCommentNumCoroutine());
        }

        // iPhone X layout: the bottom anchors move up 20 px, the tab buttons shift 100 to the
        // right, the currency group shifts 100 to the left, and the next-page button moves to
        // local zero with the previous-page button 311 to its right.
        if( UIManager.IsIphoneX )
        {
            UIAnchor anchor1 = this.transform.Find( "AnchorBL" ).GetComponent<UIAnchor>();
            anchor1.pixelOffset = new Vector2( 0f, 20f );
            anchor1.enabled = true;
            UIAnchor anchor2 = this.transform.Find( "AnchorBR" ).GetComponent<UIAnchor>();
            anchor2.pixelOffset = new Vector2( 0f, 20f );
            anchor2.enabled = true;

            BtnCardCraft.transform.localPosition
                = new Vector3( BtnCardCraft.transform.localPosition.x + 100f,
                               BtnCardCraft.transform.localPosition.y,
                               BtnCardCraft.transform.localPosition.z
                             );
            BtnCardList.transform.localPosition
                = new Vector3( BtnCardList.transform.localPosition.x + 100f,
                               BtnCardList.transform.localPosition.y,
                               BtnCardList.transform.localPosition.z
                             );


            Transform parent = RedEtherLabel.transform.parent.parent; // ラベル→背景→コインマーク
            parent.localPosition = new Vector3( parent.localPosition.x - 100f,
                                                parent.localPosition.y,
                                                parent.localPosition.z
                                              );


            float fPrevButDecreceX = 311f;

            BtnNextPage.transform.localPosition = Vector3.zero;
            BtnNextPageGrayout.transform.localPosition = Vector3.zero;

            BtnPrevPage.transform.localPosition = Vector3.right * fPrevButDecreceX;
            BtnPrevPageGrayout.transform.localPosition = Vector3.right * fPrevButDecreceX;
        }

        // 友達紹介シェア完了動作用
        Data.ShareTaskCallbackEvent = ( ShareRewardCallback );
    }
    
	public bool isInitialized = false;
	/// <summary>
	/// onClose turns the new-card flag off for every ID in this list.
	/// </summary>
	private List<int> _listNewCardDisplayedIds = new List<int>();   // このページで表示した新着のカードID
	
    /// <summary>
    /// Runs on every opening. It sets isSetup so the loading overlay stays hidden, prepares the
    /// detail popup, then hands the asynchronous card loading to WaitForSetup.
    /// </summary>
    protected override void onOpen() {

        isSetup = true;

        if (CardDetail == null) {
            CardDetail = Instantiate(CardDetailPrefab);
            CardDetail.transform.parent = transform;
            CardDetail.transform.localPosition = Vector3.zero;
            CardDetail.transform.localScale = Vector3.one;
            CardDetail.gameObject.SetActive(false);
            // When the detail popup closes, refreshes the destruct list, currency and counts. If
            // the popup caused a change that needs a reload, clears the flags and reloads the
            // current page with a rebuilt ID list.
            CardDetail.OnClose = () => { updateDestructDict();

                UpdateRedEther();
                UpdateCardNum();
				
                if(IsReloadCards)
                {
                    IsReloadCards = false;
                    LoadCards( PageIndex, null, true );
                }
            };
            CardDetail.OnCardNumChange = ( ) => { UpdateCardNum(); };
            CardDetail.OnDragCard = ( OnDragDetailCard );
			CardDetail.OnConvertedPremiumCard = (OnConvertedPremiumCard);
            // Marks a pending reload after liquefying, but on the craft tab only for foil cards.
            // The flag stays set until OnCreateFirstCard on the list tab or an IsReloadCards =
            // false assignment clears it.
            CardDetail.OnLiquefyAllCard = ( cardParameter ) =>
            {
                if(!_liquefyAllCard)
                {
                    // レイバーに移動制限がかかっているので普通のコレクション(未所持のプレミアムを除く)への移動には再読み込みを必要としない
                    if(!IsCraft || cardParameter.IsFoil)
                    {
                        _liquefyAllCard = true;
                    }
                }
            };
            // On the list tab, creating a first copy cancels a reload that a liquefy had requested
            // earlier.
            CardDetail.OnCreateFirstCard = ( ) =>
            {
                if(_liquefyAllCard && !IsCraft)
                {
                    _liquefyAllCard = false;
                }
            };
            // Favorite changes matter only when the filter is limited by favorite state. The flag
            // toggles, so turning a favorite on and then off again leaves no reload pending.
            CardDetail.OnChangeCardFavoriteState +=  ( ) =>
            {
                var param = new UIBase_CardManager.FilterParameter();
                param = _filter.GetFilterParameter( param );
                if( !param.IsFavoriteState( UIBase_CardManager.FilterParameter.FavoriteBit.ALL ) )
                {
                    if(!_changeCardFavoriteState)
                    {
                        _changeCardFavoriteState = true;
                    }
                    else
                    {
                        _changeCardFavoriteState = false;
                    }
                }
            };
        }

        _searchInput.value = string.Empty;
        _searchCancelButton.gameObject.SetActive(false);

        // The active tab button gets its pressed sprite as its normal look and the other tab gets
        // its disabled sprite.
        if (StartWithCraftTab) {
            BtnCardCraft.normalSprite = BtnCardCraft.pressedSprite;
            BtnCardList.normalSprite = BtnCardList.disabledSprite;
        } else {
            BtnCardList.normalSprite = BtnCardList.pressedSprite;
            BtnCardCraft.normalSprite = BtnCardCraft.disabledSprite;
        }

        // Layer recorded here and later passed to CardDetail.Initialize in WaitForSetup.
        CardDetailLayer = CardDetail.gameObject.layer;

        this.m_SlideType = SlideType.NONE;

        base.onOpen();

        PageIndex = 0;

        // Created on the first opening only and kept across later openings.
        if (AllCardObjList == null) {
            AllCardObjList = new List<GameObject>();
            AllCardObjDict = new Dictionary<int, NguiObjs>();
        }

        updateDestructDict();

        // Takes the requested tab and resets the request, so the next opening defaults to the list
        // tab unless StartWithCraft is called again.
        IsCraft = StartWithCraftTab;

        StartWithCraftTab = false;

        // Starts asynchronously. Cards is still null when onOpen returns.
        StartCoroutine(WaitForSetup());

        UpdateRedEther();

		UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.CardCreate);
    }

    /// <summary>
    /// Starts the inherited assetSetting coroutine. UpdateSellAllDialog starts it as well.
    /// </summary>
    public override void assetBundleEnd() {

        base.assetBundleEnd();

        StartCoroutine(this.assetSetting());
    }
    
    /// <summary>
    /// Runs every frame: keeps the scale at 1, advances the bundle's card creator and checks
    /// whether a held card press should open the detail popup.
    /// </summary>
    public override void onMove() {
        if (transform.localScale.x != 1.0f) {
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        if (Cards != null)
        {
            Cards.UpdateCardCreator();
        }


        // While the left button stays down, a pointer move of 5 or more cancels the press as a
        // drag. Holding still for 0.5 s opens the detail for the pressed card. Releasing the
        // button cancels the press.
        if (m_pressObj)
        {
            // ↑カードがPressされて
            if (Input.GetMouseButton( 0 ))
            { // ↑左クリックを押し続けていて
                m_pressTime += Time.deltaTime;
                float pressPointDist = Vector2.Distance(m_pressPoint, Input.mousePosition);

                if (pressPointDist >= PRESS_POINT_DIST_TO_DRAGMODE) { // PRESS_POINT_DIST_TO_DRAGMODEより多く指が動いたので、ドラッグと判断
                    m_pressObj   = null;
                    m_pressTime = 0;
                } else if (m_pressTime >= PRESS_TIME_TO_DRAGMODE) { // プレス時間がPRESS_TIME_TO_DRAGMODEに達したので、ドラッグと判断
                    CardDetail.OnPushCardDetailOn(m_pressObj);
                    m_pressObj   = null;
                    m_pressTime = 0;
                }
            } else { // ↓左クリックから指を離している
                m_pressObj   = null;
                m_pressTime = 0;
            }
        }

        base.onMove();
    }

    /// <summary>
    /// Unhooks SwitchFilter before resetting and destroying the filter, the reverse of
    /// WaitForSetup, which resets the filter before hooking it.
    /// </summary>
    protected override void onClose() {
        _filter.OnValidate -= SwitchFilter;

        _filter.Reset();
        Destroy(_filter.gameObject);

        // Destroys every card object in the bundle. Cards is null from here until the next
        // WaitForSetup.
        Cards.DestroyAll();
        Cards = null;

        // 気にせず使った方が楽なのでは...
        Cute.Toolbox.ResourcesManager.CardListAssetPathList.Clear();
        // Releases the sleeve texture group that WaitForSetup loaded.
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(resourcePathList);

        // このページで新着表示したカードを未判定に戻す
        for( int i = 0; i < _listNewCardDisplayedIds.Count(); i++ )
        {
            GameMgr.GetIns().GetDataMgr().SetIsNewCard( _listNewCardDisplayedIds[i], false );
        }
        MyPageMenu.SetEnableReloadCard();
        CardCommentNtManager.GetInstance().Clear();

        // 友達紹介シェア完了動作用
        Data.ShareTaskCallbackEvent = null;
        
        base.onClose();
    }

    /// <summary>
    /// The back action first closes an open detail popup and stays on the screen. Otherwise leaving
    /// is refused while a load is running.
    /// </summary>
    public override bool IsGetOutOfScene( Action backupExec ) {
        if (CardDetail.isActiveAndEnabled) {
            CardDetail.CloseDefault( false );
            return false;
        }
        return (IsLoading?false:true);
    }

    /// <summary>
    /// 初期化を待ちます。
    /// </summary>
    IEnumerator WaitForSetup() {

        // Waits only while loading is unfinished and characterIconLoad is positive. With the
        // counter at zero, the loop breaks on the first pass.
        while (!Global.IS_LOAD_ALLDONE) { //外部データ読み込み完了待ち
            if (characterIconLoad > 0) {
                yield return null;
                continue;
            }
            break;
        }

        // Loads the sleeve texture group first, because the bundle created below is given
        // SleeveOriginal.
        resourcePathList = new List<string>();

        resourcePathList.Add(
            Cute.Toolbox.ResourcesManager.GetAssetTypePath(3000011.ToString(), ResourcesManager.AssetLoadPathType.SleeveTexture, false)
        );

        yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(resourcePathList, null, true));
        SleeveOriginal.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>
            (
                Cute.Toolbox.ResourcesManager.GetAssetTypePath(3000011.ToString(), ResourcesManager.AssetLoadPathType.SleeveTexture, true), true, false
            );

        Cards = new CachingCardBundle(new CardCreator(), AllCardGrid.transform, SleeveOriginal, 0.65f, _formatBehavior, true);
        // Every card the bundle creates gets a collider and handlers through OnCreateEachCard.
        Cards.OnCreateCard += OnCreateEachCard;

        // This local isLoading hides the field of the same name. It only marks when the callbacks
        // below have fired.
        bool isLoading = true;

        // Computes MaxPageIndex from a freshly filtered list and sets PageIndex to 0.
        UpdateCardIdList(0);

        // Preloads the first two pages of IDs and hides the resulting objects, then waits for that
        // batch to finish.
        List<int> preLoadingIdList = GetFilteringIDList(false).Take(16 * 2).ToList();
        Cards.Load(preLoadingIdList, false, (List<UIBase_CardManager.CardObjData> created) => {
            // 先読み状態での表示が見えるのは不格好だと思われるので、表示を消しておく
            created.ForEach((entry) => {
                entry.CardObj.SetActive(false);
            });

            isLoading = false;
        });

        while (isLoading)
        {
            yield return null;
        }

        isLoading = true;
        // Loads page 0 for display and waits for the completion callback from OnCreateCard.
        LoadCards(0, () => { isLoading = false; }, false);

        while (isLoading)
        {
            yield return null;
        }

        RepositionAllList(true);

        // One-time detail popup setup: initialization with the recorded layer, which buttons to
        // show, and the arrow refresh callback.
        if (isFirstLoad) {
            isFirstLoad = false;

            CardDetail.Initialize(CardDetailLayer, CardMaster.CardMasterId.Default, null);
            CardDetail.IsShowFlavorTextButton = true;
            CardDetail.IsShowFavoriteButton = true;
            CardDetail.IsShowVoiceButton = true;
            CardDetail.IsShowEvolutionButton = true;
            CardDetail.IsShowCraftButtons = true;
			CardDetail.IsShowPremiumCardConversionButton = true;
            CardDetail.OnDetailCardUpdate = (UpdateCardDetailArrowButton);
        }

        UpdateCardNum();

        UIManager.GetInstance().OnReadyViewScene(true);

        _filter.Reset();
        // Filter changes reach SwitchFilter only from this point on, after the first page is
        // shown.
        _filter.OnValidate += SwitchFilter;

        // From here on, setting IsLoading to true shows the loading overlay.
        isSetup = false;

        NtTutorialMgr.Instance.OpenTutorialByPageId( NtTutorialPageId.DeckGroupViewPage ,this );
    }

    /// <summary>
    /// Gives the grid the bundle's current objects. With isImmediate, the grid snaps into place
    /// instead of animating.
    /// </summary>
    private void RepositionAllList( bool isImmediate = false ) {
        AllCardGrid.Change( Cards.ObjectList.ToArray( ) );
        if ( isImmediate == true ) {
            AllCardGrid.Immediate( );
        }
    }

    /// <summary>
    /// Snaps the grid to the entry side by using speed 1 for one frame, then restores the speed and
    /// animates toward the center. prog only estimates the easing frame by frame: with Speed 0.2,
    /// prog reaches 0.914 after 11 frames, since 0.8^11 &lt; 0.1.
    /// </summary>
    IEnumerator CardAreaMoveIn(Action onFinished) {
        float speed = AllCardGrid.Speed;
        AllCardGrid.Speed = 1f;
        switch(m_SlideType)
        {
            case SlideType.NEXT: AllCardGrid.Offset = GridPosOffRight;break;
            case SlideType.PREVIOUS: AllCardGrid.Offset = GridPosOffLeft;break;
        }
        yield return null;
        AllCardGrid.Speed = speed;
        AllCardGrid.Offset = GridPosOn;

        float prog = 0;
        while ((prog = (prog + (1f - prog) * AllCardGrid.Speed)) < 0.9f) {
            yield return null;
        }

        onFinished.Call();
    }

    /// <summary>
    /// NEXT moves the grid out to the left and PREVIOUS to the right, the reverse of the entry
    /// sides in CardAreaMoveIn. The same frame estimate decides when onFinished runs.
    /// </summary>
    IEnumerator CardAreaMoveOut(Action onFinished) {
        switch(m_SlideType)
        {
            case SlideType.NEXT: AllCardGrid.Offset = GridPosOffLeft;break;
            case SlideType.PREVIOUS: AllCardGrid.Offset = GridPosOffRight;break;

        }
        float prog = 0;
        while ((prog = (prog + (1f - prog) * AllCardGrid.Speed)) < 0.9f) {
            yield return null;
        }

        onFinished.Call();
    }

    private void ClearPreviousPageCardObj()
    {
        if (AllCardObjList != null) {
            AllCardObjList.Clear();
        }
        
        // Unity destroys objects at the end of the frame, so childCount stays the same while this
        // loop runs.
        for (var i = 0; i < AllCardGrid.transform.childCount; i++) {
            Destroy(AllCardGrid.transform.GetChild(i).gameObject);
        }

        if (AllCardObjDict != null)
        {
            AllCardObjDict.Clear();
        }
    }

    /// <summary>
    /// Removes focus from the search field before paging. If a page change started,
    /// PagingContinuity repeats the step while the button is held.
    /// </summary>
    private void OnNextPage(GameObject g)
    {
        if(_searchInput.isSelected)
        {
            _searchInput.RemoveFocus();
        }

        if(NextPage())
        {
            StartCoroutine(PagingContinuity(OnNextPage));
        }
    }

    private void OnPreviousPage(GameObject g)
    {
        if(_searchInput.isSelected)
        {
            _searchInput.RemoveFocus();
        }

        if(PreviousPage())
        {
            StartCoroutine(PagingContinuity(OnPreviousPage));
        }
    }

    /// <summary>
    /// Returns false at the last page or while a load is running. PageIndex increases only after
    /// the slide-out finishes, and then the page load starts. A true result means the slide has
    /// begun.
    /// </summary>
    private bool NextPage(Action onFinish = null) {
        if (PageIndex >= MaxPageIndex) { return false; }

        if (isLoading)
        {
            if (m_SlideType == SlideType.PREVIOUS)
            {
                BtnNextPage.state = UIButtonColor.State.Normal;
            }
            return false;
        }

        isAbleTapWhenLoading = true;

        IsLoading = true;
        m_SlideType = SlideType.NEXT;

        StartCoroutine(CardAreaMoveOut(() => {
			PageIndex++;

            StartPageLoading(onFinish);
        }));

        return true;
    }

    /// <summary>
    /// Mirror of NextPage: refuses at page 0 or while loading, and lowers PageIndex after the
    /// slide-out.
    /// </summary>
    private bool PreviousPage(Action onFinish = null) {
        if (PageIndex <= 0) { return false; }

        if (isLoading)
        {
            if(m_SlideType == SlideType.NEXT)
            {
                BtnPrevPage.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
            }
            return false;
        }

        isAbleTapWhenLoading = true;

        IsLoading = true;
        m_SlideType = SlideType.PREVIOUS;

        StartCoroutine(CardAreaMoveOut(() => {
			PageIndex--;

            StartPageLoading(onFinish);
        }));

        return true;
    }

    /// <summary>
    /// 指を離さず連続ページめくりの直後に移行する
    /// </summary>
    IEnumerator PagingContinuity(Action<GameObject> func)
    {
        while (IsLoading)
        {
            if (Input.GetMouseButton(0) && m_SlideType != SlideType.NONE && (BtnNextPage.state == UIButtonColor.State.Pressed || BtnPrevPage.state == UIButtonColor.State.Pressed)) {
                yield return null;
            } else {
                isAbleTapWhenLoading = false;
                yield break;
            }
        }

        func.Call(null);
    }
    
    /// <summary>
    /// カード詳細ポップアップ中のスクロールで次・前のカード詳細ポップアップに移動します。
    /// </summary>
    /// <param name="dir">スワイプ時のスワイプ方向を取得します。</param>
    private void OnDragDetailCard(Vector2 dir) {
        if (IsLoading) {
            return;
        }
        if (!CardDetail.IsEnableShowDetail) {
            return;
        }

        bool changePrevCard;
        if(dir.x >= FLICK_MARGIN)
        {
            changePrevCard = true;
        }
        else if(dir.x <= FLICK_MARGIN * -1)
        {
            changePrevCard = false;
        }
        else
        {
            return;
        }

        if (IsReloadCards)
        {
            UpdateCardIdList(PageIndex);
        }

        ChangeDetailCard(changePrevCard);

        IsReloadCards = false;
    }

    /// <summary>
    /// When the target card is the boundary card of the adjacent page, turns the page and shows the
    /// card in the completion callback. The detail buttons stay disabled until then. Otherwise it
    /// shows the card directly, reloading the current page first if a reload is pending.
    /// </summary>
    private void ChangeDetailCard(bool changePrevCard) {
        Func<Action, bool> pageFunc = NextPage;
        if (changePrevCard) { pageFunc = PreviousPage; }

        int nextCardId = changePrevCard ? PreviousDetailCardID(_detailCardId) : NextDetailCardID(_detailCardId);

        if (IsChangePage(nextCardId, changePrevCard))
        { // 次 or 前のページに移動する必要がある場合
            if (pageFunc(() => {
                ChangeCard(nextCardId);

                m_SlideType = CardAllListUI.SlideType.NONE;

                CardDetail.SetEnableButtons(true);
                isAbleTapWhenLoading = true;
            })) {
                isAbleTapWhenLoading = false;
                CardDetail.SetEnableButtons(false);
            }
        }
        else
        {
            if (IsReloadCards)
            {
                LoadCards(PageIndex, () => ChangeCard(nextCardId));
            }
            else
            {
                ChangeCard(nextCardId);
            }
            
            GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_SLIDE_BTN );
        }
    }

    /// <summary>
    /// Works only while the detail popup is open and the card is among the loaded objects.
    /// _detailCardId and the arrows are updated only if the new detail opens.
    /// </summary>
    private void ChangeCard(int nextCardId)
    {
        CardObject nextCard = Cards.FindWithCardId(nextCardId);
        if (CardDetail.isActiveAndEnabled && nextCard != null)
        {
            CardDetail.CloseDefault( false );
            if(CardDetail.ShowCardDetail(nextCard.CardObj))
            {
                _detailCardId = nextCard.CardId;
                UpdateCardDetailArrowButton();
            }
        }
    }

    /// <summary>
    /// 次のカードIDを取る。
    /// </summary>
    private int NextDetailCardID(int cardId) {

        if (IsTailDetailCard(cardId))
        {
            return 0;
        }

        List<int> currentPageIdList = _filteringIdList.Skip(PageIndex * CardNumPerPage).Take(CardNumPerPage + 1).ToList();

        if (currentPageIdList.Contains(cardId))
        {
            return currentPageIdList[currentPageIdList.IndexOf(cardId) + 1];
        }
        else
        {
            currentPageIdList.Add(cardId);
            currentPageIdList = UIManager.GetInstance().getUIBase_CardManager().SortIDList(currentPageIdList, CardMaster.CardMasterId.Default);
            
            return currentPageIdList[currentPageIdList.IndexOf(cardId) + 1];
        }
    }

    /// <summary>
    /// 前のカードIDを取る。
    /// </summary>
    private int PreviousDetailCardID(int cardId)
    {
        if (IsHeadDetailCard(cardId))
        {
            return 0;
        }

        // The slice starts one ID before the page so the first card can reach the previous page's
        // last card. Example: PageIndex 2 gives offset 31 and IDs 31 to 47; page 0 starts at 0.
        int offset = (PageIndex == 0)? 0: PageIndex * CardNumPerPage - 1;

        List<int> currentPageIdList = _filteringIdList.Skip(offset).Take(CardNumPerPage + 1).ToList();

        if (currentPageIdList.Contains(cardId))
        {
            return currentPageIdList[currentPageIdList.IndexOf(cardId) - 1];
        }
        else
        {
            currentPageIdList.Add(cardId);
            currentPageIdList = UIManager.GetInstance().getUIBase_CardManager().SortIDList(currentPageIdList, CardMaster.CardMasterId.Default);

            return currentPageIdList[currentPageIdList.IndexOf(cardId) - 1];
        }
    }

    /// <summary>
    /// 選択されたカードIDがリスト先頭かを取得します。
    /// </summary>
    private bool IsHeadDetailCard(int cardId)
    {
        // 対象件数が0ならリスト先頭
        if (_filteringIdList.Count == 0)
        {
            return true;
        }

        List<int> sortList = UIManager.GetInstance().getUIBase_CardManager().SortIDList(new List<int>(){cardId, _filteringIdList[0]}, CardMaster.CardMasterId.Default);
        return cardId == sortList[0];
    }

    /// <summary>
    /// 選択されたカードIDがリスト末尾かを取得します。
    /// </summary>
    private bool IsTailDetailCard(int cardId)
    {
        // 対象件数が0ならリスト末尾
        if (_filteringIdList.Count == 0)
        {
            return true;
        }

        List<int> sortList = UIManager.GetInstance().getUIBase_CardManager().SortIDList(new List<int>(){cardId, _filteringIdList[_filteringIdList.Count - 1]}, CardMaster.CardMasterId.Default);
        return cardId == sortList[1];
    }

    /// <summary>
    /// 次 or 前のカードの描画に次 or 前のページに移動する必要が生じているかを取得します。
    /// </summary>
    private bool IsChangePage(int changeCardId, bool changePrevCard) {
        if ((PageIndex == 0) & changePrevCard) { return false; }
        if ((PageIndex >= MaxPageIndex) && !changePrevCard) { return false; }
        
        if (changePrevCard)
        {
            return changeCardId == _filteringIdList[PageIndex * CardNumPerPage - 1];
        }
        else
        {
            return changeCardId == _filteringIdList[(PageIndex + 1) * CardNumPerPage];
        }
    }
    
    /// <summary>
    /// フィルタを切り替えたあと呼んでください。カードを再抽出し、表示を更新します。
    /// </summary>
    public void SwitchFilter() {
        this.m_SlideType = SlideType.NONE;

        isAbleTapWhenLoading = false;

        updateDestructDict();
        FetchCards( );
    }
    
    /// <summary>
    /// Ignored when the craft tab is already active or a load is running. After switching, it
    /// refilters to include unowned cards and opens the decompose tutorial.
    /// </summary>
    private void GotoCardCraft()
    {
        if (IsCraft || IsLoading) return;

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);

        BtnCardList.normalSprite = BtnCardList.disabledSprite;
        BtnCardCraft.normalSprite = BtnCardCraft.pressedSprite;
        
        this.IsCraft = true;
        
        this.SwitchFilter();

        NtTutorialMgr.Instance.OpenTutorialByPageId( NtTutorialPageId.DeckDecomposePage ,this );
    }

    /// <summary>
    /// Ignored when the list tab is already active or a load is running. Refilters to owned cards
    /// only.
    /// </summary>
    private void GotoCardList()
    {
        if (!IsCraft || IsLoading) return;

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);

        BtnCardCraft.normalSprite = BtnCardCraft.disabledSprite;
        BtnCardList.normalSprite = BtnCardList.pressedSprite;

        this.IsCraft = false;
        
        this.SwitchFilter();
    }

    private void CloseSellAllDialog()
    {
        SellAll.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the destruct list so the view knows whether any surplus exists. The first callback
    /// moves to the card destruct scene and the second opens the bulk-sell dialog.
    /// </summary>
    private void OpenSelectDestructMode()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

        updateDestructDict();

        bool useDestruct = DestructDict.Count > 0;

        var dia = UIManager.GetInstance().CreateDialogClose(false);
        dia.SetSize(DialogBase.Size.S);
        dia.SetTitleLabel(Data.SystemText.Get("Dia_CardList_004_Title"));
        dia.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
        var view = Instantiate(_prefabSelectDestructDialog.gameObject);
        dia.SetObj(view);

        view.GetComponent<SelectDestructModeView>().Init(
            useDestruct,
            () => 
            {
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.CardDestruct);
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                dia.Close();
            },
            () => 
            {
                this.OpenSellAllDialog();
                dia.Close();
            });
    }

    /// <summary>
    /// Fills the SellAll template's labels before instantiating a copy for the dialog, so the copy
    /// carries the current numbers. Cancel and close deactivate the template again.
    /// </summary>
    private void OpenSellAllDialog()
    {
        var text = Data.SystemText;

        var dia = UIManager.GetInstance().CreateDialogClose(false);
        dia.SetSize(DialogBase.Size.M);
        dia.SetTitleLabel(text.Get("Card_0065"));         //不要なカードの処分
        dia.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
        dia.SetButtonText(text.Get("Dia_CardList_001_Button"));

        UpdateSellAllDialog();

        GameObject gameObj = Instantiate(this.SellAll) as GameObject;  //ここにダイアログのオブジェクトコピーするでっせ
        gameObj.SetActive(true);

        dia.SetObj(gameObj);

        // The red button starts the bulk destruction with the current DestructDict.
        dia.onPushButton1 = () => { StartDestructAll(); };
        dia.onPushButton2 = () => { SellAll.SetActive(false); dia.CloseWithoutSelect(); };
        dia.OnClose = () => { SellAll.SetActive(false); };

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
    }

    //分解リストの更新
    private void updateDestructDict()
    {
        if (this.DestructDict == null) {
            this.DestructDict = new Dictionary<string, string>();
        } else {
            this.DestructDict.Clear();
        }
        this.surplusList.Clear();

        var dataIns = GameMgr.GetIns().GetDataMgr();
        IList<int> possessionIdList = dataIns.GetPossessionCardIdList(false);

        var cardMaster = CardMaster.GetInstance(CardMaster.CardMasterId.Default);
        var favorite = GameMgr.GetIns().GetDataMgr().FavoriteCardList;

        foreach (var cardId in possessionIdList) {
            int possessionNum = dataIns.GetPossessionCardNum(cardId, false);
            var param = cardMaster.GetCardParameterFromId(cardId);
            bool isPremim = (param.UseRedEther == 0 && param.GetRedEther == 0);
            if ( !param.IsPreReleaseCard )
            {
                int c = param.Rarity;

                if (possessionNum > 3 && !param.IsFoil && !isPremim && !favorite.Contains(cardId))
                {
                    long a = possessionNum - SELL_ALL_CARD_LIMIT;
                    string dat = a + "," + possessionNum;
                    this.DestructDict.Add(cardId.ToString(), dat);
                    surplusList._cardCount[c - 1] += a;
                    surplusList._redEtherCount[c - 1] += a * param.GetRedEther;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the surplus data, saves the snapshot and the current red ether, then fills the
    /// total, current and after-destruction labels.
    /// </summary>
    private void UpdateSellAllDialog()
    {
        StartCoroutine(this.assetSetting());
        updateDestructDict();

        //分解リストの保存
        surplusListSave.CopyFrom(surplusList);

        _redCountBeforeSurplusSell = PlayerStaticData.UserRedEtherCount;

        var text = Data.SystemText;

        long totalRedEthe = this.SurplusCardSellDialogReallityLabelSet(SellAllDialogObjs, surplusList);

        //合計数の表示
        LabelsValueSell[0].text = text.Get("Card_0079", totalRedEthe.ToString()); //合計Ｅ数
        LabelsValueSell[1].text = PlayerStaticData.UserRedEtherCount.ToString(); //所持Ｅ数
        LabelsValueSell[2].text = text.Get("Card_0094", (PlayerStaticData.UserRedEtherCount + totalRedEthe).ToString()); //分解後の所持Ｅ数
    }

    /// <summary>
    /// 一括分解結果サマリーに表示するデータの取得
    /// </summary>
    private long SurplusCardSellDialogReallityLabelSet(NguiObjs[] objs, CardAllListUI.SurplusList surpluseList)
    {
        var text = Data.SystemText;

        long totalRedEther = 0;

        //レアリティ数ループ
        for (int cnt = 0; cnt < CardAllListUI.RARITY_COUNT; cnt++) {

            //カードレアリティ表示
            objs[cnt].labels[0].text = text.Get("Card_Rarity_000" + (CardAllListUI.RARITY_COUNT - cnt));

            //龍脈分解枚数を表示
            objs[cnt].labels[1].text = text.Get("Card_0047", surpluseList._cardCount[(CardAllListUI.RARITY_COUNT - 1) - cnt].ToString());

            //レッドエーテルを取得
            objs[cnt].labels[2].text = text.Get("Card_0095", surpluseList._redEtherCount[(CardAllListUI.RARITY_COUNT - 1) - cnt].ToString());

            //合計数算出
            totalRedEther += surpluseList._redEtherCount[cnt];
        }

        return totalRedEther;
    }

    /// <summary>
    /// 龍脈分解を実行
    /// </summary>
    private void StartDestructAll()
    {
        var createSleeve = this.gameObject.GetComponent<CardMake>();
        
        createSleeve.OnCardSellId = (int cardId) =>
        {
            if (AllCardObjDict.ContainsKey(cardId))
            {
                AllCardObjDict[cardId].labels[5].text = GameMgr.GetIns().GetDataMgr().GetPossessionCardNum(cardId, false).ToString(); 
            }
        };
        createSleeve.OnClose = () =>
        {
            UpdateRedEther();
            updateDestructDict();
            UpdateCardNum();
        };
        createSleeve.StartDestructAll(this.DestructDict, this.OnDestuctAllFinish);
        SellAll.SetActive(false);
    }

    /// <summary>
    /// 龍脈分解完了後に結果サマリー画面を表示する
    /// </summary>
    private void OnDestuctAllFinish()
    {
        SystemText text = Data.SystemText;

        //エフェクト終了コールバック
        DialogBase dia = UIManager.GetInstance().CreateDialogClose(false);
        dia.SetSize(DialogBase.Size.M);
        dia.SetTitleLabel(text.Get("Card_0152"));           //分解に成功
        dia.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

        this._sellSurplusDialogLabel.text = text.Get("Card_0153");          //分解で得られた龍脈は返却済みです

        //不要分を最後に出来ていたリストを元に表示する
        SurplusCardSellDialogReallityLabelSet(this._sellSurpluseClassLabel, surplusListSave);

        //分解前の所持Ｅ数
        this._sellSurpluseBeforeCount.text = this._redCountBeforeSurplusSell.ToString();
        //分解後の所持Ｅ数
        this._sellSurpluseAfterCount.text = text.Get("Card_0094", PlayerStaticData.UserRedEtherCount.ToString());

        // ダイアログ完成
        GameObject gameObj = Instantiate(this._sellSurplusCardResultDialog) as GameObject;  
        gameObj.SetActive(true);

        dia.SetObj(gameObj);
    }

    /// <summary>
    /// カード所持数の更新
    /// </summary>
    private bool UpdateCardNum()
    {
        bool isChanged = false;
        for (int i = 0; i < Cards.CountKind; i++)
        {
            CardObject c = Cards.FindWithIndex(i);
            bool change = UpdateCardNum(c);
            if(!isChanged & change) { isChanged = true; }
        }
        return isChanged;
    }

    /// <summary>
    /// Saves both counts on the CardObject and updates its template. It reports only whether the
    /// owned count changed.
    /// </summary>
    private bool UpdateCardNum(CardObject card)
    {
        DataMgr dataInstance = GameMgr.GetIns().GetDataMgr();

        int MainCardNum = dataInstance.GetPossessionCardNum(card.CardId, false);
        int SubCardNum = dataInstance.SpotCardData.GetSpotCardNum(card.CardId);
        bool changed = card.MainCardNum != MainCardNum;

        card.MainCardNum = MainCardNum;
        card.SubCardNum = SubCardNum;
        SetCardNum(card.CardObj, MainCardNum, SubCardNum);
        
        return changed;
    }

    /// <summary>
    /// On the craft tab, a card with no copies at all gets the gray shader and its count is hidden.
    /// All other cases use the format's shaders. Does nothing if the object has no
    /// CardListTemplate.
    /// </summary>
    private void SetCardNum(GameObject card, int num, int spotCardNum) {
        CardListTemplate template = card.GetComponent<CardListTemplate>();
        if (template == null) { return; }
        template.SetNum(num, spotCardNum);
        if (IsCraft)
        {
            if ((num + spotCardNum) > 0)
            {
                template.AttachShaders(_formatBehavior.CardMasterId);
                template.ShowNum();
            }
            else
            {
                template.AttachGrayShader();
                template.HideNum();
            }
        }
        else
        {
            template.AttachShaders(_formatBehavior.CardMasterId);
        }
    }

    /// <summary>
    /// A drag delta with x &gt;= 70 goes to the previous page and x &lt;= -70 to the next.
    /// Scrolling with a positive value goes back, and any other value, including 0, goes forward.
    /// The handlers are assigned with =, which replaces earlier ones.
    /// </summary>
    private void SetObjectAsFlicker(GameObject o) {
        UIEventListener.Get(o).onDrag = (GameObject g, Vector2 d) => {
            if(d.x >= FLICK_MARGIN)
            {
                OnPreviousPage(o);
            }
            else if(d.x <= FLICK_MARGIN * -1)
            {
                OnNextPage(o);
            }
        };
        UIEventListener.Get(o).onScroll = (GameObject g, float f) => {
            if (f > 0) {
                OnPreviousPage(o);
            } else {
                OnNextPage(o);
            }
        };
    }
    
    /// <summary>
    /// Call on the screen object before it opens; onOpen consumes the flag.
    /// </summary>
    public static void StartWithCraft(GameObject o) {
        o.GetComponent<CardAllListUI>().StartWithCraftTab = true;
    }

    /// <summary>
    /// ページの読み込みを開始する.
    /// </summary>
    private void StartPageLoading(Action onFinish = null) {
        IsLoading = true;
        
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DECK_CARD_MOVE_OUT);
        GameMgr.GetIns().GetSoundMgr().StopSe(Se.TYPE.SYS_CARDLIST_REVERSE, 0);

        LoadCards(PageIndex, onFinish);
    }

    /// <summary>
    /// レッドエーテル数を更新する.
    /// </summary>
    private void UpdateRedEther() {
        RedEtherLabel.text = PlayerStaticData.UserRedEtherCount.ToString();
    }

    /// <summary>
    /// 一覧に表示するカードを読み込む。
    /// </summary>
    private void LoadCards(int page, Action onFinish = null, bool updateList = false)
    {
        if(updateList)
        {
            UpdateCardIdList(page);
        }

        List<int> PageCardIds = GetLoadCardIdList(PageIndex);

        IsLoading = true;
        Cards.CreateCards(PageCardIds, new List<int>(), true, true, OnCreateSleeve, () => {
            OnCreateCard();
            onFinish.Call();
        }, null, float.MaxValue, false, _filter.GetFilterParameter(new UIBase_CardManager.FilterParameter()).SortNew);

		// ページ内の新着カードを格納する
		for( int i = 0; i < PageCardIds.Count(); i++ )
		{
			int cardId = PageCardIds[i];
			
			if( GameMgr.GetIns().GetDataMgr().IsNewCard(cardId) && !_listNewCardDisplayedIds.Contains( cardId ) )
			{
				_listNewCardDisplayedIds.Add(cardId);
			}
		}
    }

    /// <summary>
    /// 一覧に表示するカードを抽出する。
    /// </summary>
    private void FetchCards(Action onFinish = null)
    {
        UpdateCardIdList(PageIndex);
        PageIndex = FindCurrentPage();
        LoadCards(PageIndex, onFinish);
    }

    /// <summary>
    /// フィルタリングによるカードIDリストの更新。
    /// </summary>
    private void UpdateCardIdList(int page)
    {
        List<int> FilteringIdList = GetFilteringIDList(true);

        // 総ページ数の計算
        MaxPageIndex = (FilteringIdList.Count - 1) / CardNumPerPage;

        // 移動前のページがフィルタ後の範囲外なら最後のページに移動する。PageIndexは最後に決める
        PageIndex = (page <= MaxPageIndex)? page: MaxPageIndex;
    }

    /// <summary>
    /// 現在のフィルタ条件でフィルタした抽出結果のIDリストの取得。
    /// </summary>
    /// <param name="ignoreFilterCache">フィルタ処理をキャッシュから行わないことを要求します。</param>
    private List<int> GetLoadCardIdList(int page, bool ignoreFilterCache = false)
    {
        return GetFilteringIDList(ignoreFilterCache).Skip(page * CardNumPerPage).Take(CardNumPerPage).ToList();
    }

    /// <summary>
    /// カードが現在配置しているページを探す。
    /// </summary>
    private int FindCurrentPage()
    {
        if (Cards == null || Cards.CountKind == 0) { return 0; }

        List<int> FilteringIdList = GetFilteringIDList();

        // filteringされたcount
        int filteringCount = FilteringIdList.Count;

        // 総ページ数の計算
        MaxPageIndex = (FilteringIdList.Count - 1) / CardNumPerPage;

        int currentPageIndex = 0;
        bool isIncluded = false; // cardが表示ページ内に存在するか？
        bool isOverFilter = false; // cardがfilter外か？

        var PageCardIds = new List<int>();
        for (currentPageIndex = 0; ; currentPageIndex++)
        {
            PageCardIds.Clear();
            for (int offset = 0; offset < CardNumPerPage; offset++)
            {
                int cardIndex = currentPageIndex * CardNumPerPage + offset;
                if (cardIndex >= filteringCount)
                {
                    isOverFilter = true;
                    break;
                }

                PageCardIds.Add(FilteringIdList[cardIndex]);

                // 表示するカードが現在のページに存在するかを判断
                for (int idx = 0; idx < Cards.CountKind; idx++)
                {
                    isIncluded |= (Cards.FindWithIndex(idx).CardId == FilteringIdList[cardIndex]);
                }
            }

            if (isIncluded || isOverFilter) { break; }
        }

        if (isIncluded) { return currentPageIndex; }
        return 0;
    }

    /// <summary>
    /// 検索結果をフィルタリングしてカードIDリストに変換する。
    /// </summary>
    /// <param name="ignoreCache">フィルタリング済みのキャッシュが存在していてもフィルタリング処理を行います。</param>
    private List<int> GetFilteringIDList(bool ignoreCache = false){
        var param = new UIBase_CardManager.FilterParameter();
        param.Craftable = 1;
        param.Own = IsCraft ? 0 : 1;
        param.Word = _searchInput.value;
        SetSearchKeyword(param.Word);
        param = _filter.GetFilterParameter(param);

        if (_filteringIdList != null && !ignoreCache && param == _lastFilterParam) {
            return _filteringIdList;
        }

        _lastFilterParam = param;
        _filteringIdList = UIManager.GetInstance().getUIBase_CardManager().SelectAllCardIDInConditionMask(param, _formatBehavior, false, IsCraft).ToList();
        _filteringIdList = UIManager.GetInstance().getUIBase_CardManager().SortIDList(_filteringIdList, _formatBehavior.CardMasterId, _filter.GetFilterParameter(new UIBase_CardManager.FilterParameter()).SortNew);

        return _filteringIdList;
    }

    // カードページ全体の初期化
    private void OnCreateSleeve()
    {
        //ページに関する表記の変更
        PageLabel.text = Data.SystemText.Get("Card_0053", new string[] {(PageIndex + 1).ToString(), (MaxPageIndex + 1).ToString()});
		// インデックスは0ベースなので1足す

        bool isNextPageActivity = PageIndex + 1 <= MaxPageIndex;
        bool isPreviousPageActivity = PageIndex - 1 >= 0;

        // ボタン表示非表示切替
        BtnNextPage.gameObject.SetActive(isNextPageActivity);
        BtnPrevPage.gameObject.SetActive(isPreviousPageActivity);

        // ボタングレーアウト表示非表示切替
        BtnNextPageGrayout.gameObject.SetActive(!isNextPageActivity);
        BtnPrevPageGrayout.gameObject.SetActive(!isPreviousPageActivity);

        // カード全て非表示ならカード0枚の旨を表示..
        NoCardLabel.gameObject.SetActive(Cards.CountKind <= 0);

        RepositionAllList(false);

        if(this.m_SlideType != CardAllListUI.SlideType.NONE)
        {
            StartCoroutine(CardAreaMoveIn(null));
        }
    }

    /// <summary>
    /// Finishes a load. Clearing IsLoading closes the overlay and lets PagingContinuity continue,
    /// and the slide type is reset to NONE in the same step.
    /// </summary>
    private void OnCreateCard()
    {
        UpdateCardNum();

        RepositionAllList(true);

        // ロード終了
        IsLoading = false;
        m_SlideType = SlideType.NONE;

        UpdateCardCommentShow();
    }

    /// <summary>
    /// カードオブジェクトのレイキャストをとれるようにし、タップ処理を登録する
    /// </summary>
    private void OnCreateEachCard(CardObject card)
    {
        BoxCollider col = card.CardObj.GetComponent<BoxCollider>();
        if (col == null) { col = card.CardObj.AddComponent<BoxCollider>(); }
        Vector3 size = card.CardObj.GetComponent<CardListTemplate>()._cardTexture.localSize;
        size.z = 1;
        col.size = size;

        // 端での押し続けスライドを起動させるためのハンドラ仕込みそのまんまよん♡
        SetObjectAsFlicker(card.CardObj);

        UIEventListener.Get(card.CardObj).onClick = (g) =>
        {
            CardDetail.OnPushCardDetailOn(g);
            _detailCardId = card.CardId;
            UpdateCardDetailArrowButton();
        };

        card.ResetMaterial();
        UpdateCardNum(card);

        UIEventListener.Get(card.CardObj).onPress += (g, b) => {
            // ボタンがPressされているとき
            if (b && Input.GetMouseButton(0))
            {
                m_pressObj    = g;
                m_pressPoint  = Input.mousePosition;
                _detailCardId = card.CardId;
            } else { // Pressされていないとき
                m_pressObj = null;
                m_pressTime = 0;
            }
        };
    }

    /// <summary>
    /// Hides the left arrow at the head of the filtered list and the right arrow at the tail.
    /// </summary>
    private void UpdateCardDetailArrowButton()
    {
        if (IsHeadDetailCard(_detailCardId))
        {
            CardDetail.LeftButtonVisible = false;
        }
        else
        {
            CardDetail.LeftButtonVisible = true;
        }

        if (IsTailDetailCard(_detailCardId))
        {
            CardDetail.RightButtonVisible = false;
        }
        else
        {
            CardDetail.RightButtonVisible = true;
        }
    }

    /// <summary>
    /// Ignored while loading (the field) or when the word is unchanged. A rejected word leaves
    /// _lastFilterWord as it was, but the refilter still runs with the cleared input.
    /// </summary>
    private void SearchApply( string word ) {
        if(isLoading || (word == _lastFilterWord))
        {
            return;
        }
        SetSearchKeyword( word );
        SwitchFilter( );
    }

    /// <summary>
    /// Accepts the word only if EnvSDK's ReviewNickname check returns true. On acceptance it
    /// records the word and shows the cancel button for non-empty words. On rejection it clears the
    /// field and shows an inappropriate-word dialog.
    /// </summary>
    private void SetSearchKeyword( string word ) {
        if (word == _lastFilterWord) {
            return;
        }

        if (EnvSDK.instance.ReviewNickname(word, null, 10)) {
            _lastFilterWord = word;
            _searchCancelButton.gameObject.SetActive((word.Length > 0));
            _searchInput.value = word;
        } else {
            _searchInput.value = string.Empty;
            var dia = UIManager.GetInstance().CreateDialogClose(false);
            dia.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dia.SetTitleLabel(Data.SystemText.Get("Nt_ChangeName_001"));    // 不適切なワードを含んでいます。
            dia.SetText(Data.SystemText.Get("Nt_ChangeName_002"));          // 他のワードを入力してください。
            dia.SetTextAlignment(NGUIText.Alignment.Center);
            dia.SetSize(DialogBase.Size.S);
        }
    }

    /// <summary>
    /// プレミアムカードが未所持カード→所持カードに変換されたか？
    /// </summary>
	private void OnConvertedPremiumCard(CardParameter cardData) {
        _detailCardId = cardData.FoilCardId;
        UpdateCardIdList(this.PageIndex);
		if( IsChangePage( _detailCardId, false ) ) {
			this.PageIndex++;
		}
		LoadCards(PageIndex, null);
        IsReloadCards = false;
    }

    /// <summary>
    /// 他クラスからの一括分解画面開
    /// </summary>
    public void OpenDecsruct()
    {
        this.OpenSelectDestructMode();
    }
    /// <summary>
    ///  カードコメント表示チェックボタン切り替え
    /// </summary>
    private void OnChangeCardCommentToggle()
    {
        if(m_CardCommentToggle.value == this.isCardCommentShow)
        {
            return;
        }

        if(m_CardCommentToggle.value == true)
        {
            this.isCardCommentShow = true;
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
        }
        else
        {
            this.isCardCommentShow = false;
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_OFF);
        }

        // 設定を保存
        PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.CARD_COMMENT_SHOW_CN, this.isCardCommentShow);

        UpdateCardCommentShow();
    }

    /// <summary>
    /// カードのコメントUIを全カードに反映
    /// </summary>
    public void UpdateCardCommentShow()
    {
        if (this.Cards != null && this.Cards.CountKind > 0)
        {
            for (int i = 0; i < this.Cards.CountKind; i++)
            {
                CardObject card = this.Cards.FindWithIndex(i);
                this.UpdateCardCommentShow(card);
            }
        }
    }

    /// <summary>
    /// カードのコメントUIを反映
    /// </summary>
    private void UpdateCardCommentShow(CardObject card)
    {
        CardListTemplate template = card.CardObj.GetComponent<CardListTemplate>();
        if (template == null) { return; }

        if (isCardCommentShow)
        {
            template.ShowCardComment();
            template.UpdateCardCommentNum();
        }
        else
        {
            template.HideCardComment();
        }
    }

	/// <summary>
    /// カードコメント獲得コルーチン
    /// </summary>
    private IEnumerator sendGetCardCommentNumCoroutine()
    {
        if (!CardCommentNtManager.GetInstance().isGetingData)
        {

            yield return StartCoroutine(CardCommentNtManager.GetInstance().sendGetCardCommentNumCoroutine());
            // カード掲示ON時は 表示
            MonoUtils.SetActive(m_CardCommentToggle, true);
            // 取得後の更新
            m_CardCommentToggle.Set(isCardCommentShow);
            EventDelegate.Add(m_CardCommentToggle.onChange, OnChangeCardCommentToggle); // Toggle切り替え通知を通知するハンドラー登録
            UpdateCardCommentShow();
        }
    }

    private void ShareRewardCallback()
    {
        RedEtherLabel.text = PlayerStaticData.UserRedEtherCount.ToString();
    }

    /// <summary>
    /// Per-rarity surplus card counts and red ether totals, indexed by Rarity - 1.
    /// </summary>
    private class SurplusList {
        public void Clear() {
            for (int i = 0; i < CardAllListUI.RARITY_COUNT; i++) {
                _cardCount[i] = 0;
                _redEtherCount[i] = 0;
            }
        }

        /// <summary>
        /// Copies values into this object's own arrays, so later changes to src do not affect the
        /// snapshot.
        /// </summary>
        public void CopyFrom(CardAllListUI.SurplusList src) {
            for (int i = 0; i < CardAllListUI.RARITY_COUNT; i++) {
                _cardCount[i] = src._cardCount[i];
                _redEtherCount[i] = src._redEtherCount[i];
            }
            return;
        }
        
        public long[] _cardCount = new long[CardAllListUI.RARITY_COUNT];
        
        public long[] _redEtherCount = new long[CardAllListUI.RARITY_COUNT];
    }
}
