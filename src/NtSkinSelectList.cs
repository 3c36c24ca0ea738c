/*
 * Builds and drives a paged, two-tab picker of leader skins for one class, or for friend chat when
 * the static flag is set, and lets the user preview, voice, animate, buy or switch the selected
 * skin. Init records the mode and the starting skin and requests purchase info. In that request's
 * callback, initSkinList fills the "all" and "acquired" dictionaries, loadAllPage preloads their
 * thumbnails, and the tab switch fills curSkinItemList, picks the page and draws. Selection,
 * purchase, filter and change events all redraw through the same initSkinList, initPage and
 * updateUI sequence. Spine previews are cached per skin under AnimateObj, with a size cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Wizard;
using Wizard.UIFriend;

/// <summary>
/// Works only after Init, which sets classID, curSkin and the mode fields that every later method
/// reads. SkinShowType 2 adds two extra list entries and changes what the switch button does.
/// </summary>
public class NtSkinSelectList : MonoBehaviour {
    public GameObject AnimateObj;
    public GameObject BtnCloseAnimate;
    [SerializeField]
    private GameObject _PrefabDialogSelectBuyMeans;
    [SerializeField]
    private Wizard.PurchaseConfirm _PrefabDialogPurchaseConfirm;
    /// <summary>
    /// Keys are skin ids as decimal strings, plus "0" and the random key in mode 2. Dictionary.Add
    /// throws on a repeated key, so a skin id may occur only once across all product series.
    /// </summary>
    private Dictionary<string, NtSkinItem> allSkinItemList = new Dictionary<string, NtSkinItem>();  //所有皮肤
    /// <summary>
    /// Holds the same NtSkinItem instances as allSkinItemList, limited to acquired skins. The
    /// synthetic mode-2 entries always count as acquired.
    /// </summary>
    private Dictionary<string, NtSkinItem> getSkinItemList = new Dictionary<string, NtSkinItem>();  //已获取的皮肤
    /// <summary>
    /// Rebuilt by setTab from one of the two dictionaries. The item at index i sits on page (i /
    /// MAX_ITEM_PAGE) + 1.
    /// </summary>
    private List<NtSkinItem> curSkinItemList = new List<NtSkinItem>();    //当前 tab 下的皮肤
    public System.Action OnChangingSkin;
    public System.Action<Cute.NetworkTask.ResultCode> OnSuccess_ChangeSkin;
    public System.Action<int> OnError_ChangeSkin;

    int classID;
    Wizard.ClassCharacterMasterData curSkin;
    /// <summary>
    /// Null when the selected skin has no sale entry. In that case updateUI shows no price and
    /// onClickBuy only plays a sound.
    /// </summary>
    Wizard.Scripts.Network.Data.TaskData.SkinPurchase.SkinProductInfo curProductInfo;   //当前皮肤对应的购买信息
    int curTab;  //当前 tab  0 表示已获取， 1表示全部
    
    /// <summary>
    /// Items per page. For example, 17 items give pages of 8, 8 and 1.
    /// </summary>
    int MAX_ITEM_PAGE = 8;

    /// <summary>
    /// 1-based and wraps in both directions, so it stays within 1..totalPageNo whenever at least
    /// one page exists.
    /// </summary>
    int curPageNo;    //当前页码
    int totalPageNo;  //总页数
    /// <summary>
    /// gridPage1 holds the previous page, gridPage2 the current one and gridPage3 the next one.
    /// pageParent slides, then snaps back to zero and all three are refilled, so paging looks
    /// endless.
    /// </summary>
    public UIGrid gridPage1;     //三页，用于无限轮播
    public UIGrid gridPage2;
    public UIGrid gridPage3;
    public GameObject pageParent;
    public NtSkinSelectListItem itemPage1;
    public NtSkinSelectListItem itemPage2;
    public NtSkinSelectListItem itemPage3;

    public UILabel CurPage;
    public UISprite btnTab1;
    public UISprite btnTab2;
    public UITexture TexCurSkin;
    public UILabel TxtCurSkinName;
    public UISprite SpriteCurSkinIcon;
    public GameObject ContainerBuy;   //未获取容器
    public GameObject ContainerChange;  //已获取容器
    public UILabel TxtCVName;   //cv
    public UILabel TxtMoney;    //rupy 价格
    public UILabel TxtDiamond; //crystal 价格
    public UILabel TxtFree;  //免费
    public GameObject BtnBuy;
    public GameObject BtnSwitch;
    public GameObject BtnPrePage;
    public GameObject BtnNextPage;
    public GameObject BtnDragPage;
    public GameObject BtnSound;
    public GameObject BtnVedio;

    /// <summary>
    /// True while a page slide tween is running. A click during the slide redraws at once before
    /// starting a new slide.
    /// </summary>
    bool switchingPage;  //页面滑动中
    /// <summary>
    /// Lets one drag gesture turn only a single page; onDragPageEnd clears it.
    /// </summary>
    bool dragingPage;  //拖动中
    /// <summary>
    /// Texture cache keyed by load path. GetTexture uses it only when battle quality is not low.
    /// </summary>
    private Dictionary<string, Texture> loadTexsDic = new Dictionary<string, Texture>();

    /// <summary>
    /// 获取未在mapassetlist中添加的Texture
    /// </summary>
    /// <returns></returns>
    public Texture GetTexture(string path) {
        // In low quality every call loads again and nothing is kept, which trades speed for
        // memory.
        if(Toolbox.QualityManager.IsLowBattleQuality()) {
            return Toolbox.ResourcesManager.LoadObject(path, true) as Texture;
        } else {
            if (!loadTexsDic.ContainsKey(path)) {
                var obj = Toolbox.ResourcesManager.LoadObject(path, true);
                // A failed load is not cached, so a later call for the same path tries again.
                if (obj == null) {
                    return null;
                }
                loadTexsDic.Add(path, obj as Texture);
            }

            return loadTexsDic[path];
        }
    }

    /// <summary>
    /// 友人（feed）の皮膚を扱うかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsShowChatSkin() {
        return isShowFriendChatSkin;
    }

    public int GetChatSkinId() {
        return chatSkinId;
    }

    /// <summary>
    /// 初始化参数
    /// </summary>
    /// <param name="_classId">初始显示的职业ID</param>
    /// <param name="_isShowFriendChatSkin">是否为好友聊天皮肤</param>
    /// <param name="ownTab">true 显示已获取 tab，false 显示全部</param>
    /// <param name="SkinId">各クラスごとのスキンID</param>
    /// <param name="showType">显示类型，参见 SkinShowType</param>
    /// <param name="deckData">当前卡组数据</param>
    public void Init(int _classId, bool _isShowFriendChatSkin = false, bool ownTab = true,int SkinId=0, int showType =0, DeckData deckData = null) {
        // Every state field is set before the network call, because the callback's initSkinList
        // and updateUI read classID, the mode and curSkin.
        _deckData = deckData;
        classID = _classId;
        isShowFriendChatSkin = _isShowFriendChatSkin;
        chatSkinId = SkinId;
        SkinShowType = showType;
        CurSkinID = SkinId;
        CurUseSkinID = SkinId;
        // Friend chat mode starts from chatSkinId, shows the filter button and makes the friend
        // filter panel report back to OnFilterUpdate.
        if (isShowFriendChatSkin) {
            curSkin = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(chatSkinId);
            btnFilter.SetActive(true);
            UIEventListener.Get(btnFilter).onClick = OnFilterClick;
            Wizard.UIFriend.Friend.instance.onFilterOutterUpdate = null;
            Wizard.UIFriend.Friend.instance.onFilterOutterUpdate = OnFilterUpdate;
        } else {
                // Mode 2 is deck configuration. Here SkinId may be 0 for the class default skin,
                // the random key, or a specific skin.
                if (SkinShowType == 2) {
                    
                // skinId==0是初次编辑，需要取本体
                    if (SkinId == 0) {
                        // A SkinId of 0 resolves to the class's default skin through
                        // GetCharaPrmByClassId.
                        curSkin = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(classID, true);

                }
                // skinId是随机智能或者指定皮肤
                else {
                    // For the random key, the shown skin is whichever one
                    // _deckData.GetSkinId(false) returns, so this path needs a non-null deckData.
                    if (SkinId == NtDeckDetailDialog.NT_SKIN_SELECTED_RANDOM_KEY)
                    {
                        //如果是随机智能，根据从deckdata中选择的skinid
                        curSkin = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(_deckData.GetSkinId(false));
                    }
                    else
                    {
                        //指定皮肤
                        curSkin = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(SkinId);
                    }
                    

                }
                // Removing before adding keeps a single subscription when Init runs more than
                // once. The handler rebuilds the list whenever SkinChangeUpdate is dispatched.
                EventDispatcher.RemoveListener(EventName.SkinChangeUpdate, onSkinChangeSuccess);//防止重复监听
                EventDispatcher.AddListener(EventName.SkinChangeUpdate, onSkinChangeSuccess);
            } else {
                // In list mode the SkinId argument is replaced: both ids become the skin the class
                // currently has, so the highlight starts on it.
                curSkin = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(classID, true);
                CurSkinID = curSkin.skin_id;    //确保初始化之后可以直接显示最后一次选择的皮肤
                CurUseSkinID = curSkin.skin_id;
            }
            btnFilter.SetActive(false);
        }


        // The whole list is built inside the completion callback of SkinPurchaseInfoTask, so
        // nothing is drawn until that request returns.
        Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(new SkinPurchaseInfoTask(), (resultCode) => {
            
            // The loading indicator stays up until the thumbnail group finishes loading, and is
            // closed at the end of loadAllPage's callback.
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
            initSkinList();

            loadAllPage(() => {
                // Buttons are wired only after assets are loaded, so paging and tab clicks cannot
                // reach updateUI before thumbnails exist.
                initEventListener();

                // The tab switch runs setTab, initPage and updateUI, which makes it the first full
                // draw.
                if(ownTab)
                    OnSwitchTab(btnTab1.gameObject);
                else
                    OnSwitchTab(btnTab2.gameObject);

                UIManager.GetInstance().closeInSceneCenterLoading();
            });
        },null,null,true,false));
    }

    /// <summary>
    /// The new deck is used only at the next initSkinList, for the random selection list and the
    /// random list entry.
    /// </summary>
    public void setDeckData(DeckData deckData)
    {
        _deckData = deckData;
    }

    /// <summary>
    /// 初始化所有数据
    /// </summary>
    private void initSkinList() {
        // _usableSkinList is null before the first call; it is then rebuilt from master data every
        // time.
        if (_usableSkinList != null)
        {
            _usableSkinList.Clear();
        }

        //随机智能相关的数据
        if (selectRandomSkinIdList != null)
        {
            selectRandomSkinIdList.Clear();
        }
        //随机智能增加加载更改皮肤弹窗资源
        _usableSkinList = Wizard.Data.Master.ClassCharacterList.Where(x =>  x.is_usable && x.IsAcquired && (x.class_id == classID || x.all)).ToList();
        if (SkinShowType == 2 )
        {
            if (_deckData != null)
            {
                //随机智能相关的数据
                selectRandomSkinIdList = new List<int>(_deckData.SelectRandomSkinIdList);

            }
            else
            {
                selectRandomSkinIdList = new List<int>();
            }

            // A 0 in the stored selection stands for the default skin and is swapped for that
            // skin's real id, then sorted. For example, [0, 105] with default 100 becomes [100,
            // 105]. Remove drops only the first 0.
            if (selectRandomSkinIdList.Contains(0))
            {
                selectRandomSkinIdList.Remove(0);
                selectRandomSkinIdList.Add(GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(classID, true).skin_id);
                selectRandomSkinIdList.Sort();
            }
        }
        // Both maps are rebuilt from scratch while curTab is kept, so the visible tab survives
        // refreshes after a purchase or filter change.
        allSkinItemList.Clear();
        getSkinItemList.Clear();
        // 付費スキンリストを取得する
        var skinProductGroupList = new List<Wizard.Scripts.Network.Data.TaskData.SkinPurchase.SkinSeriesPurchaseInfo>(Wizard.Data.SkinPurchaseInfo.seriesList);
        var resourcesMgr = Cute.Toolbox.ResourcesManager;
        var skinThumbnailAssetType = Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail;
        // Mode 2 puts two synthetic entries first. Key "0" shows the default skin. The random key
        // shows the thumbnail of the skin the deck currently resolves to. Both go into both maps.
        if (SkinShowType == 2)
        {
            //在skin展示的选择页面增加skin Id=0的按钮
            var defaultSkin = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(classID, true);
            var defaultSkinIdStr = defaultSkin.skin_id.ToString();
            string defaultSkinAssetPath = resourcesMgr.GetAssetTypePath(defaultSkinIdStr, skinThumbnailAssetType, false);
            string defaultSkinLoadPath = resourcesMgr.GetAssetTypePath(defaultSkinIdStr, skinThumbnailAssetType, true);
            // The key is changed only after the paths are built, so the thumbnail is the real
            // default skin's while the item's id is "0".
            defaultSkinIdStr = "0";//取本体时ID设置为0
            NtSkinItem defaultSkinItem = new NtSkinItem(defaultSkinIdStr, defaultSkinAssetPath, defaultSkinLoadPath, defaultSkin);

            allSkinItemList.Add(defaultSkinIdStr, defaultSkinItem);
            getSkinItemList.Add(defaultSkinIdStr, defaultSkinItem);

            // This line also needs a non-null _deckData. With a null deck, mode 2 initialisation
            // cannot complete.
            var defaultrandomSkin = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(_deckData.GetSkinId(false));
            var RandomSkinIdStr = defaultrandomSkin.skin_id.ToString();
            string RandomSkinAssetPath = resourcesMgr.GetAssetTypePath(RandomSkinIdStr, skinThumbnailAssetType, false);
            string RandomSkinLoadPath = resourcesMgr.GetAssetTypePath(RandomSkinIdStr, skinThumbnailAssetType, true);
            RandomSkinIdStr = NtDeckDetailDialog.NT_SKIN_SELECTED_RANDOM_KEY.ToString();//增加随机智能时ID设置为NtDeckDetailDialog.NT_SKIN_SELECTED_RANDOM_KEY
            NtSkinItem RandomSkinItem = new NtSkinItem(RandomSkinIdStr, RandomSkinAssetPath, RandomSkinLoadPath, defaultrandomSkin);
            allSkinItemList.Add(RandomSkinIdStr, RandomSkinItem);
            getSkinItemList.Add(RandomSkinIdStr, RandomSkinItem);
        }
        // First pass goes over every product in every series, so skins on sale appear whether or
        // not they are owned.
        for (int i = 0; i < skinProductGroupList.Count; i++) {
            var skinGroup = skinProductGroupList[i];
            var productList = skinGroup.productList;
            for (int j = 0; j < productList.Count; j++) {
                var productInfo = productList[j];
                // 商品のskinIdを皮膚mstに問い合わせ
                var charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(productInfo.leader_skin_id);
                string skinIdStr,assetPath,loadPath;
                if (isShowFriendChatSkin) {
                    // Friend chat accepts usable skins of any class, subject only to the filter
                    // below.
                    if (!charaPrm.is_usable) {
                        continue;
                    }

                    // A flag of 1 disables filtering; otherwise the bit (1 << class_id) must be
                    // set, and all-class skins always pass. For example, a flag of 8 keeps
                    // class_id 3 skins plus all-class skins.
                    if (SkinFilterFlag != 1 && !charaPrm.all && (SkinFilterFlag & (1 << charaPrm.class_id)) == 0) {
                        continue;
                    }

                    skinIdStr = charaPrm.skin_id.ToString();
                    assetPath = resourcesMgr.GetAssetTypePath(skinIdStr, skinThumbnailAssetType, false);
                    loadPath = resourcesMgr.GetAssetTypePath(skinIdStr, skinThumbnailAssetType, true);
                    NtSkinItem skinItem = new NtSkinItem(skinIdStr, assetPath, loadPath, charaPrm, productInfo);
                    allSkinItemList.Add(skinIdStr, skinItem);

                    if (charaPrm.IsAcquired) {
                        getSkinItemList.Add(skinIdStr, skinItem);
                    }
                } else {
                    // For class mode, skins usable by every class always pass. Other skins need
                    // is_usable and a class_id equal to classID.
                    if (!charaPrm.all && (!charaPrm.is_usable || charaPrm.class_id != classID)) {
                        continue;
                    }

                    skinIdStr = charaPrm.skin_id.ToString();
                    assetPath = resourcesMgr.GetAssetTypePath(skinIdStr, skinThumbnailAssetType, false);
                    loadPath = resourcesMgr.GetAssetTypePath(skinIdStr, skinThumbnailAssetType, true);
                    NtSkinItem skinItem = new NtSkinItem(skinIdStr, assetPath, loadPath, charaPrm, productInfo);
                    allSkinItemList.Add(skinIdStr, skinItem);

                    if (charaPrm.IsAcquired) {
                        getSkinItemList.Add(skinIdStr, skinItem);
                    }
                }


                // Records the sale entry of the starting skin so updateUI can show its price
                // without a separate search.
                if (productInfo.leader_skin_id == curSkin.skin_id) {
                    this.curProductInfo = productInfo;
                }
            }
        }
        // Second pass adds owned skins that have no product. The ContainsKey check prevents a
        // duplicate Add for skins already added from a product.
        var charaList = Wizard.Data.Master.ClassCharacterList;
        for(int i = 0; i < charaList.Count; i++) {
            var charaPrm = charaList[i];
            var skinIdStr = charaPrm.skin_id.ToString();
            if (isShowFriendChatSkin) {
                if (!charaPrm.is_usable || !charaPrm.IsAcquired || allSkinItemList.ContainsKey(skinIdStr)) {
                    continue;
                }

                if (SkinFilterFlag != 1 && !charaPrm.all && (SkinFilterFlag & (1 << charaPrm.class_id)) == 0) {
                    continue;
                }
            } else {
                // Class mode additionally needs the skin to be acquired here, since this pass adds
                // entries straight into the acquired map.
                if (!charaPrm.is_usable || (!charaPrm.all && charaPrm.class_id != classID) || !charaPrm.IsAcquired || allSkinItemList.ContainsKey(skinIdStr)) {
                    continue;
                }
            }

            // 商品は売られていないものを表示する（デッキや配置で使える皮膚余）
            string assetPath = resourcesMgr.GetAssetTypePath(skinIdStr, skinThumbnailAssetType, false);
            string loadPath = resourcesMgr.GetAssetTypePath(skinIdStr, skinThumbnailAssetType, true);
            NtSkinItem skinItem = new NtSkinItem(skinIdStr, assetPath, loadPath, charaPrm);
            allSkinItemList.Add(skinIdStr, skinItem);
            getSkinItemList.Add(skinIdStr, skinItem);
        }
       
        // Re-derives curSkinItemList from the fresh maps for the tab that was showing.
        setTab(curTab);
    }
    
    /// <summary>
    /// 更新当前皮肤数据
    /// </summary>
    void updateCurSkinInfo() {
        // Finds the item whose numeric id equals CurSkinID and takes its master data; the last
        // match wins. With no match, curSkin stays as it was. int.Parse works because every key is
        // numeric.
        for (int i = 0; i < curSkinItemList.Count; i++) {
            if (CurSkinID == int.Parse(curSkinItemList[i].SkinID)) {
                curSkin = curSkinItemList[i].CharaPrm;
            }
        }
    }
    
    /// <summary>
    /// 皮肤更换成功
    /// </summary>
    void onSkinChangeSuccess() {
        // curSkin is refreshed first so initPage can locate it in the rebuilt list. Drawing comes
        // last. If a preview is running, it is restarted for the current skin.
        updateCurSkinInfo();
        initSkinList();
        initPage();
        updateUI();

        if (IsAnimating) {
            onClickCloseAnimate(null);
            onClickVedio(null);
        }
    }

    /// <summary>
    /// 初始化事件
    /// </summary>
    void initEventListener() {
        // Handlers are assigned with =, not +=, so repeating this replaces them instead of
        // stacking calls.
        UIEventListener.Get(btnTab1.gameObject).onClick = onClickSwitchTab;
        UIEventListener.Get(btnTab2.gameObject).onClick = onClickSwitchTab;

        UIEventListener.Get(BtnPrePage).onClick = onClickPrevPage;
        UIEventListener.Get(BtnNextPage).onClick = onClickNextPage;
        // Drag events on the strip and on list items, which receive the same handlers in updateUI,
        // both go to onDragPage.
        UIEventListener.Get(BtnDragPage).onDrag = onDragPage;
        UIEventListener.Get(BtnDragPage).onDragEnd = onDragPageEnd;

        UIEventListener.Get(BtnSound).onClick = onClickSound;
        UIEventListener.Get(BtnVedio).onClick = onClickAnimate;
        UIEventListener.Get(BtnBuy).onClick = onClickBuy;
        UIEventListener.Get(BtnSwitch).onClick = onClickSwitch;
        UIEventListener.Get(BtnCloseAnimate).onClick = onClickCloseAnimate;
    }

    /// <summary>
    /// 初始化分页数据
    /// </summary>
    void initPage() {
        // Falls back to page 1 when curSkin is not in the current tab.
        curPageNo = 1;
        for (int i = 0; i < curSkinItemList.Count; i++) {
            // もし皮膚が見つかったらすぐにページを計算し、ループを抜け出す
            if (curSkinItemList[i].SkinID.Equals(curSkin.skin_id.ToString())) {
                curPageNo = (i / MAX_ITEM_PAGE) + 1;
                break;
            }
        }

        // Ceiling division: 17 items give 2 + 1 = 3 pages, 16 give 2 + 0 = 2, and an empty list
        // gives 0.
        totalPageNo = curSkinItemList.Count / MAX_ITEM_PAGE + Math.Min(1, curSkinItemList.Count % MAX_ITEM_PAGE);
        // Arrows are hidden for a single page. The page handlers also ignore clicks and drags in
        // that case.
        if (totalPageNo > 1) {
            BtnPrePage.SetActive(true);
            BtnNextPage.SetActive(true);
        }
        else {
            BtnPrePage.SetActive(false);
            BtnNextPage.SetActive(false);
        }
    }
    
    /// <summary>
    /// 加载所有皮肤纹理
    /// </summary>
    void loadAllPage(System.Action callback = null) {
        // Loads every thumbnail plus the two mask assets that onClickVedio uses, as one group.
        // OnDestroy removes the same paths.
        var pathList = new List<string>();
        foreach (string key in allSkinItemList.Keys) {
            pathList.Add(allSkinItemList[key].LoadTexPath);
        }
        pathList.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_friend_live_mask", Cute.ResourcesManager.AssetLoadPathType.ClassCharaTexture));
        pathList.Add(Toolbox.ResourcesManager.GetAssetTypePath("mt_encampment_mask", Cute.ResourcesManager.AssetLoadPathType.ClassCharaMaterial));
        Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(pathList, callback);
    }

    /// <summary>
    /// 重新设置该界面深度
    /// </summary>
    DialogBase m_parent;
    public void ResortDepth(DialogBase parent) {
        m_parent = parent;
        // Uses +=, so each call raises both panels by the parent's depth again.
        gridPage1.GetComponentInParent<UIPanel>().depth += parent.GetPanelDepth();
        BtnCloseAnimate.transform.parent.GetComponent<UIPanel>().depth += parent.GetPanelDepth();
    }

    /// <summary>
    /// 初始化UI
    /// </summary>
    public void updateUI() {
        // Shows e.g. "2/3"; with an empty tab it reads "1/0".
        CurPage.text = curPageNo + "/" + totalPageNo;

        //左侧显示信息
        var skinThumbnailAssetType = Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail;
        // Loads the thumbnail straight from the resource manager rather than through GetTexture.
        TexCurSkin.mainTexture = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(curSkin.skin_id.ToString(), skinThumbnailAssetType, true), true) as Texture;
        TxtCurSkinName.text = curSkin.chara_name;
        // Skins for every class get the SHADOW clan's label setting; others use their own class
        // colour.
        if (curSkin.all) {
            ClassCharaPrm.SetClassLabelSetting(TxtCurSkinName, CardBasePrm.ClanType.SHADOW);
        }
        else {
            ClassCharaPrm.SetClassLabelSetting(TxtCurSkinName, curSkin.ClassColorId);
        }
        SpriteCurSkinIcon.spriteName = ClassCharaPrm.GetIconSpriteName(curSkin.clan);

        // The still thumbnail is hidden while a Spine preview runs in its place.
        if (IsAnimating) {
            TexCurSkin.gameObject.SetActive(false);
        }
        else {
            TexCurSkin.gameObject.SetActive(true);
        }

        // All price labels are hidden first, so only the ones that apply to the current product
        // reappear.
        TxtDiamond.gameObject.SetActive(false);
        TxtMoney.gameObject.SetActive(false);
        TxtFree.gameObject.SetActive(false);

        var skinConfig = Wizard.Data.Master.SkinDataDic;
        var cvTransDic = Wizard.Data.Master.LeaderSkinProductTextDic;
        // The CV name is translated through LeaderSkinProductTextDic when a key exists, else shown
        // raw. An empty result hides the voice button. The video button also depends on the
        // SHOW_LEADER_ANIMATION preference.
        if (skinConfig.ContainsKey(curSkin.skin_id)) {
            var cvName = skinConfig[curSkin.skin_id].cv_name;
            var cvNameTrans = cvTransDic.ContainsKey(cvName) ? cvTransDic[cvName] : cvName;
            TxtCVName.text = cvNameTrans;
            if (string.IsNullOrEmpty(cvNameTrans)) {
                BtnSound.SetActive(false);
            }
            else {
                BtnSound.SetActive(true);
            }
            if (PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION)) {
                BtnVedio.SetActive(true);
            }
            else {
                BtnVedio.SetActive(false);
            }
        }
        else {
            TxtCVName.text = string.Empty;
            BtnSound.SetActive(false);
            BtnVedio.SetActive(false);

        }
        // A free product shows only the free label. Otherwise the crystal and rupy labels each
        // appear when that price has a value, so both can show at once.
        if (curProductInfo != null) {
            var systemText = Wizard.Data.SystemText;
            var saleInfo = curProductInfo.saleInfo;
            if (saleInfo.isFree) {
                TxtFree.gameObject.SetActive(true);
                TxtFree.text = systemText.Get("Shop_0103");
            }
            else {
                if (saleInfo.costCrystal.HasValue) {
                    TxtDiamond.gameObject.SetActive(true);
                    TxtDiamond.text = systemText.Get("Shop_0112", saleInfo.costCrystal.Value.ToString());
                }
                if (saleInfo.costRupy.HasValue) {
                    TxtMoney.gameObject.SetActive(true);
                    TxtMoney.text = systemText.Get("Shop_0113", saleInfo.costRupy.Value.ToString());
                }
            }
        }
        
        //右侧 
        if (curSkin.IsAcquired) {
            ContainerChange.SetActive(true);
            ContainerBuy.SetActive(false);
        }
        else {
            ContainerBuy.SetActive(true);
            ContainerChange.SetActive(false);
        }
        
        // Each grid hides all its children, then reuses the first ones and adds clones of the
        // template until 8 are filled. Leftover children stay hidden.
        int childCount = gridPage1.transform.childCount;
        for (int i = 0; i < childCount; ++i) {
            gridPage1.transform.GetChild(i).gameObject.SetActive(false);
        }
        // Start of the previous page. On page 1 it wraps to the start of the last page. With 17
        // items that is 17 - 1 = 16; with 16 items it is 16 - 8 = 8.
        int idx = (curPageNo - 2) * MAX_ITEM_PAGE;
        if (idx < 0) {
            idx = curSkinItemList.Count - (curSkinItemList.Count % MAX_ITEM_PAGE == 0 ? MAX_ITEM_PAGE : curSkinItemList.Count % MAX_ITEM_PAGE);
        }
        // The idx >= 0 guard matters for an empty tab, where the wrap gives 0 - 8 = -8 and the
        // loop must not run.
        for (int i = 0; i < MAX_ITEM_PAGE && idx < curSkinItemList.Count&& idx >= 0; i++, idx++) {
            NtSkinSelectListItem item;
            if (i < childCount) {
                item = gridPage1.transform.GetChild(i).GetComponent<NtSkinSelectListItem>();
            }
            else {
                item = NGUITools.AddChild(gridPage1.gameObject, itemPage1.gameObject).GetComponent<NtSkinSelectListItem>();
            }
            item.gameObject.SetActive(true);
            item.Init(this);
            // Items call back into ChangeCurSkin when tapped and forward drags, so dragging over
            // an item also turns pages.
            item.UpdateUI(curSkinItemList[idx], CurSkinID, classID, ChangeCurSkin, onDragPage, onDragPageEnd);
        }
        gridPage1.Reposition();

        childCount = gridPage2.transform.childCount;
        for (int i = 0; i < childCount; ++i) {
            gridPage2.transform.GetChild(i).gameObject.SetActive(false);
        }
        // The current page always goes to the middle grid.
        idx = (curPageNo - 1) * MAX_ITEM_PAGE;
        for (int i = 0; i < MAX_ITEM_PAGE && idx < curSkinItemList.Count; i++, idx++) {
            NtSkinSelectListItem item;
            if (i < childCount) {
                item = gridPage2.transform.GetChild(i).GetComponent<NtSkinSelectListItem>();
            }
            else {
                item = NGUITools.AddChild(gridPage2.gameObject, itemPage2.gameObject).GetComponent<NtSkinSelectListItem>();
            }
            item.gameObject.SetActive(true);
            item.Init(this);
            item.UpdateUI(curSkinItemList[idx], CurSkinID, classID, ChangeCurSkin, onDragPage, onDragPageEnd);
        }
        gridPage2.Reposition();

        childCount = gridPage3.transform.childCount;
        for (int i = 0; i < childCount; ++i) {
            gridPage3.transform.GetChild(i).gameObject.SetActive(false);
        }
        // Start of the next page. Past the last page it wraps to 0. With 17 items on page 3, 24 >=
        // 17 gives 0; a single page fills all three grids with the same items.
        idx = curPageNo * MAX_ITEM_PAGE;
        if (idx >= curSkinItemList.Count) {
            idx = 0;
        }
        for (int i = 0; i < MAX_ITEM_PAGE && idx < curSkinItemList.Count; i++, idx++) {
            NtSkinSelectListItem item;
            if (i < childCount) {
                item = gridPage3.transform.GetChild(i).GetComponent<NtSkinSelectListItem>();
            }
            else {
                item = NGUITools.AddChild(gridPage3.gameObject, itemPage3.gameObject).GetComponent<NtSkinSelectListItem>();
            }
            item.gameObject.SetActive(true);
            item.Init(this);
            item.UpdateUI(curSkinItemList[idx], CurSkinID, classID, ChangeCurSkin, onDragPage, onDragPageEnd);
        }
        gridPage3.Reposition();
    }

    /// <summary>
    /// 设置当前 tab 
    /// </summary>
    /// <param name="index">0 表示已获取， 1表示全部</param>
    void setTab(int index) {
        // Copies item references only, so both tabs share the same NtSkinItem objects.
        curTab = index;
        curSkinItemList.Clear();
        if (index == 0) {
            foreach (string key in getSkinItemList.Keys) {
                curSkinItemList.Add(getSkinItemList[key]);
            }
        } else {
            foreach (string key in allSkinItemList.Keys) {
                curSkinItemList.Add(allSkinItemList[key]);
            }
        }
    }

    /// <summary>
    /// 点击切换标签
    /// </summary>
    void onClickSwitchTab(GameObject btn) {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);
        OnSwitchTab(btn);
    }

    /// <summary>
    /// 切换标签的功能
    /// </summary>
    void OnSwitchTab(GameObject btn) {
        // Any button other than btnTab1 selects tab 1, the "all" tab.
        if (btnTab1.gameObject == btn) {
            setTab(0);
            btnTab1.spriteName = "pilltab_02_left_on";
            btnTab2.spriteName = "pilltab_02_right_off";
        }
        else {
            setTab(1);
            btnTab1.spriteName = "pilltab_02_left_off";
            btnTab2.spriteName = "pilltab_02_right_on";
        }

        // The page is recomputed so the view jumps to wherever curSkin sits in the new tab.
        initPage();
        updateUI();
    }

    /// <summary>
    /// 点击上一张
    /// </summary>
    void onClickPrevPage(GameObject btn) {
        // With one page or none, the click does nothing, not even the sound.
        if (totalPageNo <= 1) {
            return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

        // Wraps from page 1 to the last page.
        curPageNo--;
        if (curPageNo <= 0) {
            curPageNo = totalPageNo;
        }
        // If a slide is still running, the grids are refilled now so the next slide starts from
        // the page reached by the previous click.
        if (switchingPage) {
            updateUI();
        }
        switchingPage = true;
        // Starts from zero and slides right by 646 units over 0.3 s. On finish the parent snaps
        // back and updateUI refills all grids, so the middle grid holds the new current page.
        pageParent.transform.localPosition = Vector3.zero;
        TweenPosition.Begin(pageParent, 0.3f, new Vector3(646, 0, 0)).SetOnFinished(()=> {
            switchingPage = false;
            pageParent.transform.localPosition = Vector3.zero;
            updateUI();
        });
    }

    /// <summary>
    /// 点击下一页
    /// </summary>
    void onClickNextPage(GameObject btn) {
        // Same guard as the previous-page handler: fewer than two pages ignore the input.
        if (totalPageNo <= 1) {
            return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

        curPageNo++;
        // Wraps from the last page to page 1.
        if (curPageNo > totalPageNo) {
            curPageNo = 1;
        }
        if (switchingPage) {
            updateUI();
        }
        switchingPage = true;
        pageParent.transform.localPosition = Vector3.zero;
        // Mirror of the previous-page slide, moving left by 649 units.
        TweenPosition.Begin(pageParent, 0.3f, new Vector3(-649, 0, 0)).SetOnFinished(() => {
            switchingPage = false;
            pageParent.transform.localPosition = Vector3.zero;
            updateUI();
        });
    }

    /// <summary>
    /// 滑动换页
    /// </summary>
    void onDragPage(GameObject btn, Vector2 delta) {
        // Only the first drag event of a gesture acts: negative delta.x turns to the next page,
        // anything else to the previous one.
        if (!dragingPage) {
            dragingPage = true;
            if (delta.x < 0) {
                onClickNextPage(null);
            }
            else {
                onClickPrevPage(null);
            }
        }
    }

    void onDragPageEnd(GameObject btn) {
        dragingPage = false;
    }

    void onClickSound(GameObject btn) {
        // Reuses emotionType when one is pending, which onClickVedio sets before calling here so
        // the voice matches the motion. Otherwise it advances the emotion cycle.
        if (emotionType == ClassCharaPrm.EmotionType.NULL) {
            emotionType = GetRandomMotion();
        }
        var assetPathList = Toolbox.ResourcesManager.CardListAssetPathList;
        GameMgr.GetIns().GetSoundMgr().PlayVoice(emotionType, curSkin.skin_id, assetPathList);
    }

    /// <summary>
    /// 点击购买显示
    /// </summary>
    void onClickBuy(GameObject btn) {
        // Without sale info for the current skin, only the sound plays.
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        if (curProductInfo != null) {
            // isPushBtn records that a paid option was chosen. Then the selection dialog's OnClose
            // leaves AnimateObj hidden, and the confirmation popup's OnClose restores it instead.
            var isPushBtn = false;

            var dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Dia_BuySkin_002_Title"));
            dialog.SetReturnMsg(null);
            dialog.SetPanelDepth(500);
            // The preview stays hidden while purchase dialogs are open; each flow's close handler
            // shows it again.
            AnimateObj.SetActive(false);
            var buySelectionObj = Instantiate(_PrefabDialogSelectBuyMeans).GetComponent<ClassSkinSelectBuyMeansDialog>();

            dialog.SetObj(buySelectionObj.gameObject);

            dialog.OnClose = () => {
                if (!isPushBtn) {
                    AnimateObj.SetActive(true);
                }
            };

            System.Action buyCrystalAction = null;
            System.Action buyRupyAction = null;
            System.Action buyTicketAction = null;
            // A free product gets a single OK button that buys directly; the three action slots
            // stay null.
            if (curProductInfo.saleInfo.isFree) {
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                dialog.SetButtonText(Wizard.Data.SystemText.Get("Shop_0082"));
                dialog.onPushButton1 = () => {
                    // The purchase is followed by LeaderSkinInfoTask with its error popups
                    // suppressed, then a full rebuild so the skin moves to the owned state. The
                    // purchase failure callback does nothing.
                    var task = new Wizard.Scripts.Network.Data.TaskData.SkinPurchase.SkinBuySingleTask();
                    task.SetParameter(curProductInfo.product_id, Wizard.ShopCommonUtility.SalesType.free);
                    StartCoroutine(Toolbox.NetworkManager.Connect(task, (resultCode) => {
                        var leaderSkinTask = new Wizard.LeaderSkinInfoTask();
                        leaderSkinTask.SetParameter();
                        leaderSkinTask.SkipCuteTimeOutPopup();
                        leaderSkinTask.SkipCuteHttpStatusErrorPopup();
                        leaderSkinTask.SkipAllCuteResultCodeCheckErrorPopup();
                        StartCoroutine(Toolbox.NetworkManager.Connect(leaderSkinTask, (rsultCode2) => {
                            initSkinList();
                            initPage();
                            updateUI();
                        }, null, null, true, false));
                    }, (resultCode) => {
                    }, null, true, false));
                };
            }
            else {
                // No dialog buttons for paid products; choices come from the selection dialog
                // through the three actions passed at the end.
                dialog.SetButtonLayout(DialogBase.ButtonLayout.NONE);

                // Crystal purchase. IsHaveEnoughCost gets hooks for its top-up dialog: hide the
                // preview, restore it, or close the parent on background touch. The confirmation
                // popup appears only when the balance is enough.
                buyCrystalAction = () => {
                    isPushBtn = true;
                    // 判断费用是否足够
                    var isHaveEnoughCost = ShopCommonUtility.IsHaveEnoughCost(
                        curProductInfo.saleInfo,
                        ShopCommonUtility.SalesType.crystal,
                        () => {
                            // 弹出购入钻石的对话框时
                            AnimateObj.SetActive(false);
                        },
                        () => {
                            // 关闭购入钻石的对话框时
                            if (AnimateObj != null) {
                                AnimateObj.SetActive(true);
                            }
                        },
                        () => {
                            // 背景触摸时
                            m_parent.Close();
                        }
                    );

                    if (isHaveEnoughCost) {
                        AnimateObj.SetActive(false);
                        var buyConfirmPopup = ShopCommonUtility.CreatePurchaseConfirmPopup(
                            curProductInfo.saleInfo,
                            ShopCommonUtility.SalesType.crystal,
                            _PrefabDialogPurchaseConfirm,
                            buyBtnAction: () => {
                                // The confirmed purchase runs the same sequence as the free path:
                                // buy with the chosen currency, refresh owned skins, rebuild,
                                // redraw.
                                var task = new Wizard.Scripts.Network.Data.TaskData.SkinPurchase.SkinBuySingleTask();
                                task.SetParameter(curProductInfo.product_id, ShopCommonUtility.SalesType.crystal);
                                StartCoroutine(Toolbox.NetworkManager.Connect(task, (resultCode) => {
                                    var leaderSkinTask = new Wizard.LeaderSkinInfoTask();
                                    leaderSkinTask.SetParameter();
                                    leaderSkinTask.SkipCuteTimeOutPopup();
                                    leaderSkinTask.SkipCuteHttpStatusErrorPopup();
                                    leaderSkinTask.SkipAllCuteResultCodeCheckErrorPopup();
                                    StartCoroutine(Toolbox.NetworkManager.Connect(leaderSkinTask, (resultCode2) => {
                                        // リストとUIを更新する
                                        initSkinList();
                                        initPage();
                                        updateUI();
                                    }, null, null, true, false));
                                }, (resultCode) => {
                                }, null, true, false));
                            }
                        );
                        // The confirmation popup gets its own title and restores the preview when
                        // it closes.
                        buyConfirmPopup.SetTitleLabel(Wizard.Data.SystemText.Get("Dia_BuySkin_001_Title"));//购入在钻石对话框内容

                        buyConfirmPopup.OnClose = () => {
                            AnimateObj.SetActive(true);
                        };
                    }
                };

                // Rupy purchase, identical to the crystal flow except for the sales type checked
                // and sent.
                buyRupyAction = () => {
                    isPushBtn = true;
                    // 判断费用是否足够
                    var isHaveEnoughCost = ShopCommonUtility.IsHaveEnoughCost(
                        curProductInfo.saleInfo,
                        ShopCommonUtility.SalesType.rupy,
                        () => {
                            // 弹出购入砂糖玉的对话框时
                            AnimateObj.SetActive(false);
                        },
                        () => {
                            // 关闭购入砂糖玉的对话框时
                            if (AnimateObj != null) {
                                AnimateObj.SetActive(true);
                            }
                        },
                        () => {
                            // 背景触摸时
                            m_parent.Close();
                        }
                    );

                    if (isHaveEnoughCost) {
                        AnimateObj.SetActive(false);
                        var buyConfirmPopup = ShopCommonUtility.CreatePurchaseConfirmPopup(
                            curProductInfo.saleInfo,
                            ShopCommonUtility.SalesType.rupy,
                            _PrefabDialogPurchaseConfirm,
                            buyBtnAction: () => {
                                var task = new Wizard.Scripts.Network.Data.TaskData.SkinPurchase.SkinBuySingleTask();
                                task.SetParameter(curProductInfo.product_id, ShopCommonUtility.SalesType.rupy);
                                StartCoroutine(Toolbox.NetworkManager.Connect(task, (resultCode) => {
                                    var leaderSkinTask = new Wizard.LeaderSkinInfoTask();
                                    leaderSkinTask.SetParameter();
                                    leaderSkinTask.SkipCuteTimeOutPopup();
                                    leaderSkinTask.SkipCuteHttpStatusErrorPopup();
                                    leaderSkinTask.SkipAllCuteResultCodeCheckErrorPopup();
                                    StartCoroutine(Toolbox.NetworkManager.Connect(leaderSkinTask, (resultCode2) => {
                                        // リストとUIを更新する
                                        initSkinList();
                                        initPage();
                                        updateUI();
                                    }, null, null, true, false));
                                }, (resultCode) => {
                                }, null, true, false));
                            }
                        );
                        buyConfirmPopup.SetTitleLabel(Wizard.Data.SystemText.Get("Dia_BuySkin_001_Title"));

                        buyConfirmPopup.OnClose = () => {
                            AnimateObj.SetActive(true);
                        };
                    }
                };

                // Ticket purchase skips the balance check and goes straight to confirmation. The
                // request also carries the ticket item id from the sale info.
                buyTicketAction = () => {
                    var buyConfirmPopup = ShopCommonUtility.CreatePurchaseConfirmPopup(
                        curProductInfo.saleInfo,
                        ShopCommonUtility.SalesType.ticket,
                        _PrefabDialogPurchaseConfirm,
                        buyBtnAction: () => {
                            var task = new Wizard.Scripts.Network.Data.TaskData.SkinPurchase.SkinBuySingleTask();
                            task.SetParameter(curProductInfo.product_id, ShopCommonUtility.SalesType.ticket, curProductInfo.saleInfo.costTicketItemId);
                            StartCoroutine(Toolbox.NetworkManager.Connect(task, (resultCode) => {
                                var leaderSkinTask = new Wizard.LeaderSkinInfoTask();
                                leaderSkinTask.SetParameter();
                                leaderSkinTask.SkipCuteTimeOutPopup();
                                leaderSkinTask.SkipCuteHttpStatusErrorPopup();
                                leaderSkinTask.SkipAllCuteResultCodeCheckErrorPopup();
                                StartCoroutine(Toolbox.NetworkManager.Connect(leaderSkinTask, (resultCode2) => {
                                    // 更新列表和UI
                                    initSkinList();
                                    initPage();
                                    updateUI();
                                }, null, null, true, false));
                            }, (resultCode) => {
                            }, null, true, false));
                        }
                    );
                    buyConfirmPopup.SetTitleLabel(Wizard.Data.SystemText.Get("Dia_BuySkin_001_Title"));

                    buyConfirmPopup.OnClose = () => {
                        AnimateObj.SetActive(true);
                    };
                };
            }

            // The selection dialog receives all three actions, which are null for a free product.
            buySelectionObj.Init(curProductInfo, dialog, buyCrystalAction, buyRupyAction, buyTicketAction);
        }
    }

    /// <summary>
    /// 点击更换
    /// </summary>
    void onClickSwitch(GameObject btn) {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        // Friend chat sends the chosen skin with FriendChatSkinTask. OnChangingSkin fires as soon
        // as the request starts, before any reply.
        if (isShowFriendChatSkin) {
            var task = new FriendChatSkinTask();
            task.SetParameter(curSkin.skin_id);
            StartCoroutine(Toolbox.NetworkManager.Connect(task, (resultCode) => {
                onSkinChangeSuccess();
                OnSuccess_ChangeSkin.Call(resultCode);
            }, null, OnError_ChangeSkin, true, false));
            OnChangingSkin.Call();
        } else {
            if (SkinShowType == 2) {
                //编辑界面不会直接请求更新
                curSkin.class_id=classID;//在另外的按钮确定时保存
                OnChangingSkin.Call();
            } else {//切换皮肤
                curSkin.class_id=classID;

                // List mode sends classID and the skin id. Success rebuilds the list and then
                // reports through OnSuccess_ChangeSkin; failures go to OnError_ChangeSkin.
                var task = new Wizard.LeaderSkinUpdateTask();//変更を送信する
                task.SetParameter(classID, curSkin.skin_id);
                StartCoroutine(Toolbox.NetworkManager.Connect(task, (resultCode) => {
                    onSkinChangeSuccess();
                    OnSuccess_ChangeSkin.Call(resultCode);
                }, null, OnError_ChangeSkin, true, false));
                OnChangingSkin.Call();
            }
        }
    }

    /// <summary>
    /// Maps a skin id string to the parent object that holds its mask and Spine character under
    /// AnimateObj.
    /// </summary>
    private Dictionary<string, GameObject> animateObjDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Creation order of the cached previews; the first entry is evicted when the cap is exceeded.
    /// </summary>
    private List<string> animateObjList = new List<string>();
    /// <summary>
    /// Position in the emotion cycle used by GetRandomMotion; reset to 0 when another skin is
    /// selected.
    /// </summary>
    int animateIndex;
    /// <summary>
    /// Cap on cached previews, lowered to 1 in low battle quality.
    /// </summary>
    const int ANIMATE_OBJ_LIMIT = 5;
    ClassCharaPrm.EmotionType emotionType;
    private void onClickAnimate(GameObject btn) {
        // Needs a real button object, so it must only be reached from the click listener.
        UIButton ubtn = btn.GetComponent<UIButton>();
        ubtn.enabled = false;
        // Acts as a toggle. While animating, a click stops the preview and shows the thumbnail.
        // Otherwise it hides any old preview and starts one for the current skin.
        if (IsAnimating) {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_CANCEL);
            animateBG.SetActive(false);
            ubtn.SetState(UIButtonColor.State.Normal, true);
            TexCurSkin.gameObject.SetActive(true);
            onClickCloseAnimate(btn);
        } else {
            animateBG.SetActive(true);
            ubtn.SetState(UIButtonColor.State.Pressed, true);
            TexCurSkin.gameObject.SetActive(false);
            onClickCloseAnimate(btn);
            onClickVedio(btn);
        }
    }

    /// <summary>
    /// 按顺序取下一个该皮肤拥有的动作，一轮结束后回到 GREET
    /// </summary>
    public ClassCharaPrm.EmotionType GetRandomMotion() {
        // Maps animateIndex 0..8 to nine emotions in fixed order, then advances the index. An
        // emotion the skin lacks is skipped by recursing to the next slot. For example, if APOLOGY
        // is missing at index 2, the call returns PRAISE and leaves the index at 4.
        ClassCharaPrm.EmotionType re = ClassCharaPrm.EmotionType.GREET;

        DataMgr cm = GameMgr.GetIns().GetDataMgr();
        Dictionary<ClassCharaPrm.EmotionType, Wizard.Emotion> skinEmotion;
        skinEmotion = cm.GetEmotionDataBySkinId(curSkin.skin_id + "");

        switch (animateIndex) {
            case 0:
                re = ClassCharaPrm.EmotionType.GREET;
                break;
            case 1:
                re = ClassCharaPrm.EmotionType.THANK;
                break;
            case 2:
                re = ClassCharaPrm.EmotionType.APOLOGY;
                break;
            case 3:
                re = ClassCharaPrm.EmotionType.PRAISE;
                break;
            case 4:
                re = ClassCharaPrm.EmotionType.SURPRISE;
                break;
            case 5:
                re = ClassCharaPrm.EmotionType.CONFUSE;
                break;
            case 6:
                re = ClassCharaPrm.EmotionType.WORRY;
                break;
            case 7:
                re = ClassCharaPrm.EmotionType.PROVOCATION;
                break;
            case 8:
                re = ClassCharaPrm.EmotionType.EVOLUTION_1;
                break;
        }
        animateIndex++;
        // After slot 8 the cycle restarts and GREET is returned without checking the skin's
        // emotion table, which bounds the recursion at nine calls.
        if (animateIndex > 8) {
            this.animateIndex = 0;
            return ClassCharaPrm.EmotionType.GREET;
        } else if (skinEmotion.ContainsKey(re)) {
            return re;
        }

        return GetRandomMotion();
    }

    void onClickVedio(GameObject btn) {
        // The motion is chosen and voiced first; its motion_id string is the Animator trigger
        // fired below.
        IsAnimating = true;
        emotionType = GetRandomMotion();
        onClickSound(null);

        Dictionary<ClassCharaPrm.EmotionType, Wizard.Emotion> skinEmotion = GameMgr.GetIns().GetDataMgr().GetEmotionDataBySkinId(curSkin.skin_id+"");
        var motionID = skinEmotion[emotionType].motion_id + "";

        string strSkinID = curSkin.skin_id + "";

        // A cached preview for this skin is just reactivated at normal speed and given the new
        // trigger, with no loading.
        if (animateObjDic.ContainsKey(strSkinID)) {
            GameObject exisitobj = animateObjDic[strSkinID];
            exisitobj.SetActive(true);
            Animator exisitani = exisitobj.GetComponentInChildren<Animator>();
            exisitani.speed = 1;
            exisitani.SetTrigger(motionID);

            // Clearing the pending emotion makes the next voice click pick a fresh one.
            emotionType = ClassCharaPrm.EmotionType.NULL;
            return;
        }

        var loadAssetComplete = new System.Action(() =>
        {
            // Runs after the Spine asset group has loaded; the loading indicator opened below is
            // closed here.
            UIManager.GetInstance().closeInSceneCenterLoading();
            GameObject cardObj = Toolbox.ResourcesManager.LoadObject<GameObject>(Toolbox.ResourcesManager.GetAssetTypePath(curSkin.skin_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaSpine, true), true);
            if (cardObj != null) {
                GameObject fatherObj = new GameObject();
                fatherObj.name = strSkinID;
                fatherObj.transform.parent = AnimateObj.transform;
                fatherObj.transform.localPosition = Vector3.zero;

                // The new preview is registered before eviction, so it is never the one removed.
                // With a cap of 5, creating the sixth preview destroys the first.
                animateObjDic.Add(strSkinID, fatherObj);
                animateObjList.Add(strSkinID);

                // 超过上限时删除最早创建的动画对象
                int idx = ANIMATE_OBJ_LIMIT;
                if (Toolbox.QualityManager.IsLowBattleQuality()) {
                    idx = 1;
                }
                if (animateObjList.Count > idx) {
                    string removeKey = animateObjList[0];
                    GameObject removeObj = animateObjDic[removeKey];
                    animateObjDic.Remove(removeKey);
                    animateObjList.RemoveAt(0);
                    GameObject.Destroy(removeObj);
                }

                //添加蒙版
                SpriteRenderer sprite = NGUITools.AddChild(fatherObj, new GameObject()).AddComponent<SpriteRenderer>();
                sprite.gameObject.SetLayer(AnimateObj.layer);
                sprite.transform.localScale = Vector3.one * 0.154f;
                var spriteAssetTpye = Cute.ResourcesManager.AssetLoadPathType.ClassCharaTexture;
                sprite.sprite = Toolbox.ResourcesManager.LoadObject<Sprite>(Toolbox.ResourcesManager.GetAssetTypePath("nt_friend_live_mask", spriteAssetTpye, true), true);
                var materialAssetTpye = Cute.ResourcesManager.AssetLoadPathType.ClassCharaMaterial;
                var masterMaterial = Toolbox.ResourcesManager.LoadObject<Material>(Toolbox.ResourcesManager.GetAssetTypePath("mt_encampment_mask", materialAssetTpye, true), true);
                // Working on an instance keeps the _Stencil change off the shared material asset.
                var tempMaterial = GameObject.Instantiate(masterMaterial);//此处必须实例化遮罩材质
                tempMaterial.SetInt("_Stencil", 2);
                sprite.material = tempMaterial;
                sprite.sortingOrder = 1;
                sprite.name = "SpineMask";

                // The character is placed next to the mask under the same parent and layer.
                GameObject charaObj = NGUITools.AddChild(fatherObj, cardObj);
                charaObj.SetLayer(AnimateObj.layer);
                Transform character = charaObj.transform;
                Spine.Unity.SkeletonMecanim skeleton = character.GetComponentInChildren<Spine.Unity.SkeletonMecanim>();
                skeleton.gameObject.GetComponent<MeshRenderer>().sortingOrder = 1;
                Animator animator = character.GetComponentInChildren<Animator>();
                animator.speed = 1;

                //此处必须实例化遮罩材质
                var repMaterial = GameObject.Instantiate(skeleton.GetComponent<MeshRenderer>().material);
                repMaterial.SetInt("_Stencil", 2);
                skeleton.GetComponent<MeshRenderer>().material = repMaterial;

                animator.SetTrigger(motionID);
            }
        });


        // Shown while the Spine asset loads; closed by the completion callback.
        UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

        List<string> assetPathList = new List<string>();
        assetPathList.Add(Toolbox.ResourcesManager.GetAssetTypePath(curSkin.skin_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaSpine, false));

        Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(assetPathList, loadAssetComplete);

        // Runs right after the asynchronous load is started; the trigger string was captured
        // earlier, so the callback still fires the chosen motion.
        emotionType = ClassCharaPrm.EmotionType.NULL;
    }

    /// <summary>
    /// Hides every child of AnimateObj without destroying them, so cached previews can be reused by
    /// onClickVedio.
    /// </summary>
    void onClickCloseAnimate(GameObject btn) {
        IsAnimating = false;
        for (int i = 0 ; i < AnimateObj.transform.childCount; i++) {
            AnimateObj.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Offers every usable skin id and marks the current selection. The callback replaces
    /// selectRandomSkinIdList, which is held here until the deck is confirmed.
    /// </summary>
    private void CreateRandomSkinSelectDialog()
    {
        var skinIdList = _usableSkinList.Select(x => x.skin_id).ToList();
        Wizard.SelectRandomSkinDialog.Create(skinIdList, selectRandomSkinIdList, (idList) =>
        {
            // 选择后把选择的皮肤Id存到此处，确认后上传服务器
            selectRandomSkinIdList = idList;
        }).SetDepthAndSortingOrder(600, 1);
    }

    /// <summary>
    /// Called by list items when tapped. The random key also opens the random selection dialog, and
    /// the entry still becomes the current selection.
    /// </summary>
    public void ChangeCurSkin(Wizard.ClassCharacterMasterData skinData,int skinID) {

        if(skinID == NtDeckDetailDialog.NT_SKIN_SELECTED_RANDOM_KEY)
        {
           CreateRandomSkinSelectDialog();
        }
        // A different skin restarts the emotion cycle at GREET.
        if(skinID != CurSkinID) {
            animateIndex = 0;
        }

        curSkin = skinData;
        CurSkinID = skinID;
        // Cleared first, so a skin with no product ends with null sale info and no price.
        curProductInfo = null;

        
        var productFlag = false;
        var skinProductGroupList = new List<Wizard.Scripts.Network.Data.TaskData.SkinPurchase.SkinSeriesPurchaseInfo>(Wizard.Data.SkinPurchaseInfo.seriesList);
        for (int i = 0; i < skinProductGroupList.Count; i++) {
            // productFlag stops the outer loop once the inner loop has found the product, so the
            // first matching sale entry is used.
            if (productFlag)
                break;

            var skinGroup = skinProductGroupList[i];
            var productList = skinGroup.productList;
            for (int j = 0; j < productList.Count; j++) {
                var productInfo = productList[j];

                // 商品のskinIdを皮膚mstに問い合わせ
                var charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(productInfo.leader_skin_id);
                if (skinID == charaPrm.skin_id) {
                    productFlag = true;
                    curProductInfo = productInfo;
                    break;
                }
            }
        }

        // A running preview is restarted for the new skin; otherwise only the switch sound plays.
        if (IsAnimating) {
            onClickCloseAnimate(null);
            onClickVedio(null);
        }
        else
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);

        updateUI();
    }
    
    public void OnDestroy() {
        // Releases what was loaded for every key: thumbnails, the Spine path for each key
        // (synthetic keys included) and the two mask assets.
        var pathList = new List<string>();
        foreach (string key in allSkinItemList.Keys) {
            pathList.Add(allSkinItemList[key].LoadTexPath);
            pathList.Add(Toolbox.ResourcesManager.GetAssetTypePath(key, Cute.ResourcesManager.AssetLoadPathType.ClassCharaSpine));
        }
        pathList.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_friend_live_mask", Cute.ResourcesManager.AssetLoadPathType.ClassCharaTexture));
        pathList.Add(Toolbox.ResourcesManager.GetAssetTypePath("mt_encampment_mask", Cute.ResourcesManager.AssetLoadPathType.ClassCharaMaterial));
        Toolbox.ResourcesManager.RemoveAssetGroup(pathList);

        // The flag is static and outlives this object, so it is reset here.
        isShowFriendChatSkin = false;
        // Only mode 2 subscribed to SkinChangeUpdate in Init.
        if (SkinShowType == 2) {
            EventDispatcher.RemoveListener(EventName.SkinChangeUpdate, onSkinChangeSuccess);
        }
        //释放资源
        Resources.UnloadUnusedAssets();
        GC.Collect();

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_CANCEL);
    }

    /// <summary>
    /// 关闭gameobj
    /// </summary>
    public void Close() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 开启gameobj
    /// </summary>
    public void Open() {
        gameObject.SetActive(true);

        {
            // Pins the widget's top and bottom edges to the UI camera with fixed offsets of 330
            // and 230 and relative 0 each time the view opens.
            UIWidget topWidget = _anchorObj.GetComponent<UIWidget>();
            topWidget.topAnchor.target = UIManager.GetInstance().getCamera().transform;//需要确定锚点为Border，否则可能和设计图不一致
            topWidget.topAnchor.relative = 0;
            topWidget.topAnchor.absolute = 330;

            topWidget.bottomAnchor.target = UIManager.GetInstance().getCamera().transform;
            topWidget.bottomAnchor.relative = 0;
            topWidget.bottomAnchor.absolute = 230;
        }
    }

    void OnFilterClick(GameObject go) {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
        // Opens the friend filter panel above the parent's highest panel depth and passes this
        // list, so the panel can call back. The preview is hidden while the panel is open.
        Wizard.UIFriend.Friend.instance.ShowFilterPanel(NtFriendMailView.FilterType.Skin, UIManager.GetMaxPanelDepth(transform.parent.gameObject), this);
        AnimateObj.SetActive(false);
    }

    public void ShowAnimeObj() {
        AnimateObj.SetActive(true);
    }

    private int SkinFilterFlag = 1; //1 表示不筛选，其他值按位表示职业 (1 << class_id)
    /// <summary>
    /// Stores the new class bits and rebuilds; the filter is applied only in friend chat mode
    /// within initSkinList.
    /// </summary>
    void OnFilterUpdate(int flag) {
        SkinFilterFlag = flag;
        initSkinList();
        initPage();
        updateUI();
    }

    /// <summary>
    /// 友人の友人相談のスキン情報を扱う
    /// </summary>

    public static bool isShowFriendChatSkin = false;
    int chatSkinId = 0; // 好友聊天皮肤ID

    /// <summary>
    /// True while a Spine preview is active. updateUI, ChangeCurSkin and onSkinChangeSuccess read
    /// it to hide the thumbnail or restart the preview.
    /// </summary>
    bool IsAnimating = false;
    public GameObject animateBG;

    [HideInInspector]
    public int SkinShowType = 0; //0：列表里的选择皮肤确认，1：FEED里的选择皮肤确认 2：配置界面的排序选择皮肤

    /// <summary>
    /// Id of the highlighted entry, passed to every list item. In mode 2 it can be 0 or the random
    /// key, unlike curSkin.skin_id.
    /// </summary>
    [HideInInspector]
    public int CurSkinID = 0;

    /// <summary>
    /// Set only by Init in this class, to the same value as CurSkinID.
    /// </summary>
    [HideInInspector]
    public int CurUseSkinID = 0;
    


    [SerializeField]
    GameObject _anchorObj;

    /// <summary>
    /// Built by initSkinList; the source of ids for the random selection dialog.
    /// </summary>
    private List<Wizard.ClassCharacterMasterData> _usableSkinList;

    /// <summary>
    /// Shown only in friend chat mode, where its click opens the filter panel.
    /// </summary>
    [SerializeField]
    private GameObject btnFilter;

    //皮肤抽签列表
    public List<int> selectRandomSkinIdList;

    //自身编成缓存
    private DeckData _deckData = null;
}
