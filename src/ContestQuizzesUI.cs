/*
 * Runs a contest-quiz screen with two modes: a main page that lists current and upcoming items,
 * and a vote page for one chosen item that shows its players and reward cards. On first start it
 * builds a hidden card-detail popup and wires the buttons. It then runs two network tasks in
 * sequence and loads one deduplicated asset group, and only after that shows the main page and
 * reports the scene ready. setTab switches modes and rebuilds the scroll rows; clickGo, called
 * from a current-item row, opens the vote page, which loads reward assets in a coroutine before
 * its rows are built. The manager's update callback forces a rebuild of the visible mode, and
 * onClose and OnDestroy destroy spawned objects and release the loaded asset groups.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using static Cute.Toolbox;
using UnityEngine;
using Wizard;


/// <summary>
/// The serialized fields below are scene references. The private collections hold objects and asset
/// paths that this class spawns or loads and must release itself.
/// </summary>
public class ContestQuizzesUI : UIBase
{
    [SerializeField]
    private UITexture _bgTexture;
    [SerializeField]
    private UITexture _skinImageTexture;
    [SerializeField]
    private UILabel _skinImageLbl;
    [SerializeField]
    private GameObject _scrollViewPanelCurrent;
    [SerializeField]
    private GameObject _contestQuizzesCurrentItem;
    [SerializeField]
    private GameObject _scrollViewPanelNext;
    [SerializeField]
    private GameObject _contestQuizzesNextItem;
    [SerializeField]
    private GameObject _scrollViewPanelVote;
    [SerializeField]
    private GameObject _contestQuizzesVoteItem;
    [SerializeField]
    private UIButton _currentRuleBtn;
    [SerializeField]
    private UITexture _currentTitleTexture;

    [SerializeField]
    private UIButton _voteRuleBtn;

    [SerializeField]
    private UILabel _votePageTitle;

    [SerializeField]
    private UILabel _votePageTime;

    [SerializeField]
    private UITexture _votePageLogo;
    /// <summary>
    /// Created by the first setTab call and reused afterwards, so initUI's final callback, clickGo
    /// and updateCallBack all rely on setTab having run before they touch it.
    /// </summary>
    private TopBar TopBarTemp;

    //	トグルとParentのオブジェクト
    // Leftの次にRightが第二の要素
    public GameObject[] tabList;

    //	各々の要素
    private GameObject[] scrollItemCurrent;
    /// <summary>
    /// Row objects spawned for the upcoming list; like the other two arrays, null means no rows are
    /// currently spawned.
    /// </summary>
    private GameObject[] scrollItemNext;
    private GameObject[] scrollItemVote;


    /// <summary>
    /// Paths loaded as one group in loadResources and released together in releaseResources;
    /// duplicates are removed before loading.
    /// </summary>
    private List<string> assetsList = new List<string>();

	/// <summary>
	/// Texture cache used by GetTexture, keyed by asset path; emptied in releaseResources.
	/// </summary>
	private Dictionary<string, Texture> loadTexsDic = new Dictionary<string, Texture>();


	//	投票判定のタブ
	private enum MainPage_Tab
	{
		Current = 0,
		Next,
		/// <summary>
		/// None makes updateMainPageTabList rebuild both lists instead of one.
		/// </summary>
		None,
	}

	//	メインか投票か
    private enum TabType
	{
		/// <summary>
		/// These values are used as indexes into tabList, tabListTitle and the manager's
		/// TabTypeBgNames, so Main_Page must stay 0 and Vote_Page 1.
		/// </summary>
		Main_Page = 0,
		Vote_Page,
		/// <summary>
		/// The initial value only; because it differs from Main_Page, the first setTab(Main_Page)
		/// always passes the change check.
		/// </summary>
		None,
	}
	//	今はどちらの状態か保存する変数
	private TabType currentTab = TabType.None;

	//	各々のタブのタイトル
	private string[] tabListTitle = new string[]{
			"Nt_ContestQuizzes_001",
			"Nt_ContestQuizzes_002",
			"Nt_ContestQuizzes_003",
		};

	//	クリックされたアイテムの情報
	private ContestQuizzesItemInfo _currentSelectItemInfo;

	//	本日開催中のタブのSPRITE
	[SerializeField]
	private UISprite currentTabSprite;

	//	次回予告のタブのSPRITE
	[SerializeField]
	private UISprite nextTabSprite;

	//	本日開催中のタブのボタン
	[SerializeField]
	private UIButton currentTabButton;

	//	次回予告のタブのボタン
	[SerializeField]
	private UIButton nextTabButton;

	//	本日開催中のタブのページ
	[SerializeField]
	private GameObject _mainPageCurrent;

	//	次回予告のタブのページ
	[SerializeField]
	private GameObject _mainPageNext;

	//	本日開催中のタブのページの　要素が無い時に出すテキスト
	[SerializeField]
	private UILabel _currentEmptyLabel;

	//	次回予告のタブのページの　要素が無い時に出すテキスト
	[SerializeField]
	private UILabel _nextEmptyLabel;


    /// <summary>
    /// Card objects taken from the card manager in SetCardObj; GetCardObj searches them and
    /// OnDestroy destroys them.
    /// </summary>
    private List<UIBase_CardManager.CardObjData> _cardObjList = new List<UIBase_CardManager.CardObjData>();

	[SerializeField]
	private CardDetailUI _cardDetailPrefab = null;

	/// <summary>
	/// Added to every texture and label depth on a reward card, and the frame is set to this value,
	/// while the card texture gets CARD_TEXTURE_DEPTH; for example, a label at depth 2 becomes 25,
	/// and the art at 21 sits under the frame at 23.
	/// </summary>
	private const int CARD_OBJECT_DEPTH = 23;
	private const int CARD_TEXTURE_DEPTH = 21;
    /// <summary>
    /// Size of the BoxCollider added to each reward card so taps reach the card-detail popup.
    /// </summary>
    private readonly Vector3 CARDOBJECT_COLLIDER_SIZE = new Vector3(175f, 230f, 1f);

	private CardDetailUI _cardDetail = null;

    /// <summary>
    /// Reward asset paths loaded so far; LoadResourcesReward skips any path already here, and only
    /// OnDestroy releases them, not onClose.
    /// </summary>
    protected List<string> _loadedResourceList = new List<string>();


    /// <summary>
    /// Initialisation runs before base.onFirstStart, and the manager callback is registered last,
    /// after the UI and listeners exist.
    /// </summary>
    public override void onFirstStart()
    {
			// The background is widened to 1800 only when UIManager reports either of these screen
			// checks; otherwise its width is left as set in the scene.
			if (UIManager.IsIphoneX) {
				this._bgTexture.width = 1800;
			} else {
				if (UIManager.IsBlow1_5Rate ()) {
					this._bgTexture.width = 1800;
				}
			}

        //  フッターメニューを表示にする。
        IsShowFooterMenu = true;

		initUI ();

        initEventListener();

        base.onFirstStart();

		// OnDestroy resets this to null, so the manager stops calling into this screen once it is
		// gone.
		ContestQuizzesManager.GetInstance().updateViewCallBack = updateCallBack;
    }

    /// <summary>
    /// The card-detail popup is instantiated once, parented at the origin and hidden; every reward
    /// card's click later goes to it. The network data and assets must both be ready before any
    /// texture or tab is filled in.
    /// </summary>
    private void initUI()
	{
        _cardDetail =  UnityEngine.Object.Instantiate(_cardDetailPrefab) as CardDetailUI;
        _cardDetail.transform.parent = this.transform;
        _cardDetail.transform.localPosition = Vector3.zero;
        _cardDetail.transform.localScale    = Vector3.one;
        _cardDetail.Initialize(_cardDetail.gameObject.layer, CardMaster.CardMasterId.Default);
        _cardDetail.gameObject.SetActive(false);
        _cardDetail.IsShowFlavorTextButton = true;
        _cardDetail.IsShowVoiceButton      = true;
        _cardDetail.IsShowEvolutionButton  = true;

        requestData(() =>
        {
            loadResources(() =>
            {
                _currentTitleTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(ContestQuizzesManager.GetInstance().titleLogoImageName, Cute.ResourcesManager.AssetLoadPathType.ContestQuizzes));
                _skinImageTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(ContestQuizzesManager.GetInstance().skinImageName, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase));
                _skinImageLbl.text = Wizard.Data.SystemText.Get(ContestQuizzesManager.GetInstance().skinImageDialogText);
                // setTab must come before ShowExchangeCurrency, because on this first call setTab
                // creates TopBarTemp.
                setTab(TabType.Main_Page);
                TopBarTemp.ShowExchangeCurrency(ContestQuizzesManager.GetInstance().currencyType, ContestQuizzesManager.GetInstance().currencyId);
                UIManager.GetInstance().OnReadyViewScene(true, null);
            });
        });
    }

	//	ページの移動はそれぞれのクリックイベント BODY
	private void onClickRule()
	{
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
        dialog.SetSize(DialogBase.Size.L);
        dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_ContestQuizzes_004"));
        dialog.SetText(Wizard.Data.SystemText.Get("Nt_ContestQuizzes_005"));
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
    }

	/// <summary>
	/// Does nothing until clickGo has stored an item; the dialog body is that item's desc string.
	/// </summary>
	private void onClickVoteRule()
	{
		if (_currentSelectItemInfo != null)
		{
	        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
	        DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
	        dialog.SetSize(DialogBase.Size.L);
	        dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_ContestQuizzes_007"));
	        dialog.SetText(_currentSelectItemInfo.desc);
	        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);    
		}
    }

	private void onClickCurrentTab()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
		ChangeView(MainPage_Tab.Current);
	}

	private void onClickNextTab()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
		ChangeView(MainPage_Tab.Next);
	}

	//	各々のページを変更
	private void ChangeView(MainPage_Tab tab)
	{
		currentTabSprite.spriteName = tab == MainPage_Tab.Current ? currentTabButton.pressedSprite :  currentTabButton.disabledSprite;
		currentTabButton.normalSprite = currentTabSprite.spriteName;

		_mainPageCurrent.SetActive(tab == MainPage_Tab.Current);

		nextTabSprite.spriteName = tab == MainPage_Tab.Next ? nextTabButton.pressedSprite :  nextTabButton.disabledSprite;
		nextTabButton.normalSprite = nextTabSprite.spriteName;

		_mainPageNext.SetActive(tab == MainPage_Tab.Next);

        updateMainPageTabList(tab);
	}

	//	データリクエスト
    private void requestData(System.Action callback)
    {
        StartCoroutine(Toolbox.NetworkManager.Connect(new ExchangeInfoTask(), (code) =>
        {
            StartCoroutine(Toolbox.NetworkManager.Connect(new ContestQuizzesInfoTask(), (result) =>
            {
                callback.Call();
            }));
        }));
    }

    /// <summary>
    /// Called once from onFirstStart, so each button gets a single handler.
    /// </summary>
    private void initEventListener()
    {
        _currentRuleBtn.onClick.Add (new EventDelegate(() => { onClickRule(); } ));

		currentTabButton.onClick.Add(new EventDelegate(() => { onClickCurrentTab(); } ));

		nextTabButton.onClick.Add(new EventDelegate(() => { onClickNextTab(); } ));

        _voteRuleBtn.onClick.Add (new EventDelegate(() => { onClickVoteRule(); } ));
    }

    /// <summary>
    /// Waits one frame, then points the back button at MyPage again; clickGo's back handler starts
    /// it on UIManager.
    /// </summary>
    IEnumerator setBack()
    {
        yield return null;
        TopBarTemp.SetBackButtonEvent(gameObject, UIManager.ViewScene.MyPage);
    }

    /// <summary>
    /// Given to each current-item row through setClickGoCallback. The item is stored before setTab
    /// because the vote-page branch of setTab reads it. The back button is then replaced so that it
    /// returns to the main page and later restores the MyPage target.
    /// </summary>
    public void clickGo(ContestQuizzesItemInfo info)
    {
        _currentSelectItemInfo = info;
        setTab(TabType.Vote_Page);
        TopBarTemp.SetBackButtonEvent(null, UIManager.ViewScene.None, new EventDelegate(() =>
        {
			setTab(TabType.Main_Page);
			UIManager.GetInstance().StartCoroutine(setBack());
        }));
    }

    /// <summary>
    /// Destroys the rows of both modes and releases the assetsList group; reward assets and card
    /// objects stay until OnDestroy.
    /// </summary>
    protected override void onClose()
    {
        base.onClose();

        DestoryScrollItem(TabType.Main_Page);
        DestoryScrollItem(TabType.Vote_Page);
        releaseResources();

    }

    /// <summary>
    /// Collects every tab background, the title logo, the voted sign, the vote item resource, the
    /// skin image and the manager's own list, then removes duplicate paths so each asset is
    /// requested once before the group loads asynchronously.
    /// </summary>
    private void loadResources(System.Action callback)
    {
        string path;

        for (int i = 0; i < ContestQuizzesManager.GetInstance().TabTypeBgNames.Length; i++)
        {
            path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(ContestQuizzesManager.GetInstance().TabTypeBgNames[i], Cute.ResourcesManager.AssetLoadPathType.StoryBackground, false);
            assetsList.Add(path);
        }

        path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(ContestQuizzesManager.GetInstance().titleLogoImageName, Cute.ResourcesManager.AssetLoadPathType.ContestQuizzes, false);
        assetsList.Add(path);

        path =       ContestQuizzesManager.GetInstance().getContestQuizzesResPath(ContestQuizzesManager.GetInstance().votedSign);
        assetsList.Add(path);

        path =      ContestQuizzesManager.GetInstance().getVoteItemResPath();
        assetsList.Add(path);

        path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(ContestQuizzesManager.GetInstance().skinImageName, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, false);
        assetsList.Add(path);

        assetsList.AddRange(ContestQuizzesManager.GetInstance().getLoadResList());

        assetsList = assetsList.Distinct().ToList();

        Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(assetsList, () =>
        {
            callback.Call();
        },
                                                       true);
    }

	/// <summary>
	/// UnloadUnusedAssets runs after the group is removed and the cache is cleared, so the textures
	/// are no longer referenced here and can be freed.
	/// </summary>
	private void releaseResources()
	{
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(assetsList);
		assetsList.Clear();
		loadTexsDic.Clear();

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// In low battle quality the texture is loaded on every call and never cached. Otherwise the
	/// first load is cached by path, and a null load is not cached, so a missing path is tried
	/// again on the next call.
	/// </summary>
	public Texture GetTexture(string path)
	{
		if (Cute.Toolbox.QualityManager.IsLowBattleQuality()) return Cute.Toolbox.ResourcesManager.LoadObject(path) as Texture;
		if (!loadTexsDic.ContainsKey(path))
		{
			var obj = Cute.Toolbox.ResourcesManager.LoadObject(path);
			if (obj == null)
				return null;

			loadTexsDic.Add(path, obj as Texture);
		}

		return loadTexsDic[path];
	}




	//	アイテムの参照を解除しないといけないみたい
	private void DestoryScrollItem(TabType tab)
	{
		if(tab == TabType.Main_Page)
		{
			if(scrollItemCurrent != null)
			{
				for(int i = 0; i < scrollItemCurrent.Length; i++)
				{
					if(scrollItemCurrent[i])
						Destroy(scrollItemCurrent[i]);
				}

				scrollItemCurrent = null;
			}

			if(scrollItemNext != null)
			{
				for(int i = 0; i < scrollItemNext.Length; i++)
				{
					if(scrollItemNext[i])
						Destroy(scrollItemNext[i]);
				}

				scrollItemNext = null;
			}
		}
		else if(tab == TabType.Vote_Page)
		{
			if (_scrollViewPanelVote != null && _scrollViewPanelVote.GetComponent<NtCardClipper>() != null)
			{
				_scrollViewPanelVote.GetComponent<NtCardClipper>().Clear();
			}
			if(scrollItemVote != null)
			{
				for(int i = 0; i < scrollItemVote.Length; i++)
				{
					if(scrollItemVote[i])
				        DestroyImmediate(scrollItemVote[i]);
				}

				scrollItemVote = null;
			}
		}
	}

	/// <summary>
	/// Does nothing when the tab is unchanged unless forceUpdate is set, as updateCallBack does.
	/// Otherwise it sets the background, shows only the matching tabList entry, creates or retitles
	/// the top bar, destroys all rows of both modes and rebuilds the chosen one.
	/// </summary>
	private void setTab(TabType tab, bool forceUpdate = false)
	{
		if(currentTab != tab || forceUpdate)
		{
			currentTab = tab;
			// Indexing by currentTab means TabTypeBgNames needs an entry at the index of each
			// TabType used here.
			_bgTexture.mainTexture = GetTexture(Cute.Toolbox.ResourcesManager.GetAssetTypePath(ContestQuizzesManager.GetInstance().TabTypeBgNames[(int)currentTab], Cute.ResourcesManager.AssetLoadPathType.StoryBackground));
	        for(int i = 0; i < tabList.Length; i++)
	        {
				if (i == (int) tab)
				{
					tabList[i].SetActive(true);
				}
		        else
		        {
		            tabList[i].SetActive(false);
		        }
	        }

			if (TopBarTemp == null)
			{
				TopBarTemp = UIManager.GetInstance().CreateTopBar(gameObject, Wizard.Data.SystemText.Get(tabListTitle[(int)currentTab]), UIManager.ViewScene.MyPage);
			}
			else
			{
				TopBarTemp.SetTitleLabel(Wizard.Data.SystemText.Get(tabListTitle[(int)currentTab]));
			}

			DestoryScrollItem(TabType.Main_Page);
			DestoryScrollItem(TabType.Vote_Page);

			if(tab == TabType.Main_Page)
			{
				UIBase_CardManager cardManager = Wizard.ToolboxGame.UIManager.getUIBase_CardManager();
				// Sleeve textures loaded for vote-page reward cards are dropped whenever the main
				// page is shown.
				cardManager.UnloadSleeveTexture();
			}

			switch(tab)
			{
				case TabType.Main_Page:
					updateMainPageTabList();
					UIManager.GetInstance().ShowFooterMenu(true);
					break;

				case TabType.Vote_Page:
					UIManager.GetInstance().ShowFooterMenu(false);

					// Any card-list asset group loaded earlier is released and its path list
					// emptied before this item's rewards are loaded.
					if (Cute.Toolbox.ResourcesManager.CardListAssetPathList != null &&
					    Cute.Toolbox.ResourcesManager.CardListAssetPathList.Count > 0)
					{
						Cute.Toolbox.ResourcesManager.RemoveAssetGroup(Cute.Toolbox.ResourcesManager.CardListAssetPathList);
						Cute.Toolbox.ResourcesManager.CardListAssetPathList.Clear();
					}

					_votePageTitle.text         = _currentSelectItemInfo.title;
					_votePageTime.text          = Wizard.Data.SystemText.Get("Nt_ContestQuizzes_015") + _currentSelectItemInfo.endTimeStr;
					_votePageLogo.mainTexture   = _currentSelectItemInfo.getLogoRes();

					// The loading overlay stays up until the rewards are loaded and the vote rows
					// are built in the callback.
					UIManager.GetInstance().createInSceneCenterLoading(false, false);
					StartCoroutine(LoadResourcesReward(_currentSelectItemInfo.rewardInfoList, () => {
						updateVoteItems();
						UIManager.GetInstance().closeInSceneCenterLoading(true, false);
					}));
					break;
			}
		}
	}

    /// <summary>
    /// Collects image paths for Item, Sleeve and Emblem rewards across every purchase reward; other
    /// types leave the path empty and are skipped. A path is added once and never if already
    /// loaded. After the group loads, the card objects are loaded, and only then does onFinish run.
    /// </summary>
    private IEnumerator LoadResourcesReward(List<PurchaseRewardInfo> purchaseRewardsList, System.Action onFinish)
	{
        List<string> rewardPathList = new List<string>();
        for (int i = 0; i < purchaseRewardsList.Count; ++i)
		{
            PurchaseRewardInfo purchaseRewardInfo = purchaseRewardsList[i];
            for (int j = 0; j < purchaseRewardInfo.RewardInfoList.Count; ++j)
			{
                ShopCommonRewardInfo rewardInfo = purchaseRewardInfo.RewardInfoList[j];
                // 使うリソースのpathを収集する
                string path = string.Empty;
                switch((UserGoods.Type)rewardInfo.Type){
                case UserGoods.Type.Item:
                    string imageName = UserGoods.GetUserGoodsImageName(UserGoods.Type.Item, rewardInfo.UserGoodsId);
                    path = Cute.Toolbox.ResourcesManager.GetAssetTypePath (imageName, Cute.ResourcesManager.AssetLoadPathType.Item, false);
                    break;
                case UserGoods.Type.Sleeve:
                    long sleeveId = Cute.Toolbox.ResourcesManager.GetExistingSleeveId((rewardInfo.UserGoodsId));
                    path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(sleeveId.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture, false);
                    Sleeve sleeve = Wizard.Data.Master.SleeveMgr.Get(sleeveId);
                    // For premium sleeves the card manager appends its extra paths directly to
                    // rewardPathList, so they are loaded in the same group.
                    if (sleeve.IsPremiumSleeve) {
                        UIManager.GetInstance().getUIBase_CardManager().AddPremireSleevePath(ref rewardPathList, sleeve);
                        Cute.Toolbox.ResourcesManager.GetAssetTypePath(sleeveId.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture, false);
                    }
                    break;
                case UserGoods.Type.Emblem:
                    path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(rewardInfo.UserGoodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M, false);
                    break;
                }

                if (path != string.Empty && rewardPathList.Contains(path) == false && _loadedResourceList.Contains(path) == false)
				{
                    rewardPathList.Add(path);
                }
            }
		}

        yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(rewardPathList));

        // すべて読み込まれた時にロード中Listに追加する
        _loadedResourceList.AddRange(rewardPathList);

        yield return StartCoroutine(LoadCardObject(purchaseRewardsList));

		onFinish.Call();
	}

    /// <summary>
    /// Returns unique card ids in first-seen order; for rewards card 100, item, card 100, card 200
    /// the result is [100, 200].
    /// </summary>
    private List<int> GetCardIdList(List<PurchaseRewardInfo> purchaseRewardsList)
	{
		List<int> _cardIdList = new List<int>();
		for(int i=0; i < purchaseRewardsList.Count; i++)
		{
			PurchaseRewardInfo prInfo = purchaseRewardsList[i];
            for (int j = 0; j < prInfo.RewardInfoList.Count; ++j)
			{
                ShopCommonRewardInfo rewardInfo = prInfo.RewardInfoList[j];
				if(rewardInfo.Type == (int)UserGoods.Type.Card && !_cardIdList.Contains((int)rewardInfo.UserGoodsId))
					_cardIdList.Add((int)rewardInfo.UserGoodsId);
			}
        }
		return _cardIdList;
	}

    /// <summary>
    /// Ends at once when there are no card rewards. Otherwise it requests the cards on the MyPage
    /// layer and polls every frame until the manager reports both creation ended and all assets
    /// ready, then prepares the objects.
    /// </summary>
    private IEnumerator LoadCardObject(List<PurchaseRewardInfo> purchaseRewardsList)
	{
        List<int> _cardIdList = GetCardIdList(purchaseRewardsList);
        if (_cardIdList.Count == 0)
        {
            yield break;
        }

        UIBase_CardManager uiCardMgr = UIManager.GetInstance().getUIBase_CardManager();
        int layer = LayerMask.NameToLayer("MyPage");
        UIManager.GetInstance().CardLoadSelect(gameObject, _cardIdList, layer, true, null, false, Wizard.CardMaster.CardMasterId.Default);

		//	準備が完成するまで待機
        while (!uiCardMgr.getCreateEndFlag() || !uiCardMgr.isAssetAllReady)
        {
            yield return null;
        }

        SetCardObj();
    }

	//	カード情報を取得
	//	カードクリックのイベント
	private void SetCardObj()
	{
	    _cardObjList = UIManager.GetInstance().getCardList2DObjs();
        if (_cardObjList == null)
        {
            return;
        }

        for(int i=0; i<_cardObjList.Count;i++)
		{
			GameObject cardObj = _cardObjList[i].CardObj;
			if(null == cardObj)
				continue;
            cardObj.SetActive(false);
            CardListTemplate cardList = cardObj.GetComponent<CardListTemplate>();
			cardList.HideNum();
            cardList._newLabel.gameObject.SetActive(false);
			
			//depth調整
			UITexture[] texList = cardObj.GetComponentsInChildren<UITexture>(true);
			foreach(UITexture tex in texList)
			{
				tex.depth += CARD_OBJECT_DEPTH;
			}
			
			UILabel[] labelList = cardObj.GetComponentsInChildren<UILabel>(true);
			foreach(UILabel label in labelList)
			{
				label.depth += CARD_OBJECT_DEPTH;
			}
			
			cardList._frameSprite.depth = CARD_OBJECT_DEPTH;
			cardList._cardTexture.depth = CARD_TEXTURE_DEPTH;
			
			// カードタップの当たり判定をつける
			BoxCollider bc = cardObj.AddComponent<BoxCollider>();
            bc.size = CARDOBJECT_COLLIDER_SIZE;
			UIEventListener.Get(cardObj).onClick = _cardDetail.OnPushCardDetailOn;
		}
	}
	/// <summary>
	/// Linear search that returns the first card object whose ids equals userGoodsId, or null when
	/// none matches.
	/// </summary>
	private GameObject GetCardObj(long userGoodsId)
	{
		GameObject cardObj=null;
		for(int i=0 ; i<_cardObjList.Count; i++)
		{
			if (_cardObjList[i] != null && userGoodsId == _cardObjList[i].ids)
			{
				cardObj = _cardObjList[i].CardObj;
				break;
			}
		}
		return cardObj;
	}

    /// <summary>
    /// Refreshes the currency display and forces setTab to rebuild the visible mode even though the
    /// tab has not changed.
    /// </summary>
    public void updateCallBack()
    {
        TopBarTemp.UpdateExchangeCurrency();
		setTab(currentTab, true);
    }

    /// <summary>
    /// Builds one row per player. A player gets a card object only when its shopInfo is a Card
    /// reward, looked up among the loaded card objects; otherwise null is passed. The grid, scroll
    /// position and clipper are then refreshed in that order.
    /// </summary>
    public void updateVoteItems()
    {
        if (_currentSelectItemInfo != null)
        {
            scrollItemVote = new GameObject[_currentSelectItemInfo.playerList.Count];
            for (int i = 0; i < _currentSelectItemInfo.playerList.Count; i++)
            {
                GameObject obj = NGUITools.AddChild(_scrollViewPanelVote, _contestQuizzesVoteItem);
                scrollItemVote[i] = obj;
                scrollItemVote[i].SetActive(true);
                ContestQuizzesVoteItem item = obj.GetComponent<ContestQuizzesVoteItem>();
                // カードの情報はそれぞれにはセットされない
                // 描画してから参照を入れ込む
                GameObject cardInfo = null;
                if (_currentSelectItemInfo.playerList[i].shopInfo != null && _currentSelectItemInfo.playerList[i].shopInfo.Type == (int)UserGoods.Type.Card)
                {
                    cardInfo = GetCardObj(_currentSelectItemInfo.playerList[i].shopInfo.UserGoodsId);
                }
                item.setInfo(_currentSelectItemInfo, _currentSelectItemInfo.playerList[i], cardInfo);
            }

            _scrollViewPanelVote.GetComponent<UIGrid>().repositionNow = true;
            _scrollViewPanelVote.GetComponent<UIScrollView>().ResetPosition();
            if (_scrollViewPanelVote.GetComponent<NtCardClipper>() != null)
            {
                _scrollViewPanelVote.GetComponent<NtCardClipper>().ClipImmediately();
            }
        }
    }

    /// <summary>
    /// With None both lists are rebuilt. Only current-item rows get the clickGo callback, and each
    /// list's empty label is shown when its count is zero.
    /// </summary>
    private void updateMainPageTabList(MainPage_Tab tab = MainPage_Tab.None)
    {
		if (tab == MainPage_Tab.Current || tab == MainPage_Tab.None)
		{
            destroyItems(scrollItemCurrent);
            scrollItemCurrent = new GameObject[ContestQuizzesManager.GetInstance().contestQuizzesCurrentItemList.Count];
            for (int i = 0; i < ContestQuizzesManager.GetInstance().contestQuizzesCurrentItemList.Count; i++)
            {
                var go      = NGUITools.AddChild(_scrollViewPanelCurrent, _contestQuizzesCurrentItem);
                scrollItemCurrent[i] = go;
                scrollItemCurrent[i].SetActive(true);
                var item = go.GetComponent<ContestQuizzesCurrentItem>();
                item.setClickGoCallback(clickGo);
                item.setData(ContestQuizzesManager.GetInstance().contestQuizzesCurrentItemList[i]);
            }

            _scrollViewPanelCurrent.GetComponent<UIGrid>().repositionNow = true;
            _scrollViewPanelCurrent.GetComponent<UIScrollView>().ResetPosition();
			_currentEmptyLabel.gameObject.SetActive(ContestQuizzesManager.GetInstance().contestQuizzesCurrentItemList.Count <= 0);
		}

        if (tab == MainPage_Tab.Next || tab == MainPage_Tab.None)
        {
            destroyItems(scrollItemNext);
            scrollItemNext = new GameObject[ContestQuizzesManager.GetInstance().contestQuizzesNextItemList.Count];
            for (int i=0; i < ContestQuizzesManager.GetInstance().contestQuizzesNextItemList.Count; i++)
            {
                var go      = NGUITools.AddChild(_scrollViewPanelNext, _contestQuizzesNextItem);
                scrollItemNext[i] = go;
                scrollItemNext[i].SetActive(true);
                var item = go.GetComponent<ContestQuizzesNextItem>();
                item.setData(ContestQuizzesManager.GetInstance().contestQuizzesNextItemList[i]);
            }

            _scrollViewPanelNext.GetComponent<UIGrid>().repositionNow = true;
            _scrollViewPanelNext.GetComponent<UIScrollView>().ResetPosition();
			_nextEmptyLabel.gameObject.SetActive(ContestQuizzesManager.GetInstance().contestQuizzesNextItemList.Count <= 0);
        }
    }


    /// <summary>
    /// Destroy takes effect at the end of the frame, so each row is detached first to keep it out
    /// of the grid that is repositioned right after.
    /// </summary>
    void destroyItems(GameObject[] scrollItem)
    {
        if (scrollItem != null && scrollItem.Length > 0)
        {
            for (int i = 0; i < scrollItem.Length; i++)
            {
                scrollItem[i].transform.parent = null;
                Destroy(scrollItem[i]);
            }
            scrollItem = null;
        }
    }

	/// <summary>
	/// Unregisters from the manager, destroys the card objects, releases the card-list and reward
	/// asset groups, and unloads sleeve textures.
	/// </summary>
	protected override void OnDestroy ()
	{
		ContestQuizzesManager.GetInstance().updateViewCallBack = null;
		if(_cardObjList != null)
		{
            for (int i = 0; i < _cardObjList.Count; ++i)
            {
                if (_cardObjList[i].CardObj != null)
                    GameObject.Destroy(_cardObjList[i].CardObj.gameObject);
            }
            _cardObjList.Clear();
		}

		if (Cute.Toolbox.ResourcesManager.CardListAssetPathList != null &&
		    Cute.Toolbox.ResourcesManager.CardListAssetPathList.Count > 0)
		{
			Cute.Toolbox.ResourcesManager.RemoveAssetGroup(Cute.Toolbox.ResourcesManager.CardListAssetPathList);
			Cute.Toolbox.ResourcesManager.CardListAssetPathList.Clear();
		}

		if (_loadedResourceList.Count > 0)
		{
			Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadedResourceList);
			_loadedResourceList.Clear();
		}

		UIBase_CardManager cardManager = Wizard.ToolboxGame.UIManager.getUIBase_CardManager();
		cardManager.UnloadSleeveTexture();
    }
}
