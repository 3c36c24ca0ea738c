/*
 * Runs a profile screen with nine pages. Page 0 shows the player's ID, name, emblem, degree,
 * honour and two rank gauges. Pages 1 to 8 each show one class's level, experience and art, and a
 * side panel of per-class win rows and tabs tracks whichever page is selected. initUI, called from
 * Start, needs _mainScript, which only Create sets; it builds the grids, the selection lists and
 * the asset loads, then updateUI redraws and runs again on every page change and after the assets
 * load. Name, emblem, degree, honour and country-code edits each open a dialog, send a network
 * task and apply the new value in that task's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cute;
using Wizard;
using Zenvalor;

namespace Wizard.UI.Profile
{
    using Ranking = Wizard.UI.Ranking.RankingUI;

    /// <summary>
    /// curIndex selects the visible page: 0 is the main page and 1 to 8 are class ids, so every
    /// navigation handler below only rewrites curIndex and calls updateUI.
    /// </summary>
    public class NtProfileUI : MonoBehaviour
    {
        public GameObject BtnRank;
        public GameObject MainPageObj;
        /// <summary>
        /// Receives the player's emblem texture in updateMainPage and again in
        /// OnSuccess_ChangeEmblem.
        /// </summary>
        public UITexture TexHead;
        /// <summary>
        /// Its sprite name is built from the stored country code plus "_s", and it is hidden
        /// whenever that code is null or empty.
        /// </summary>
        public UISprite SpSex;
        public UILabel TxtUserID;
        public UILabel TxtUserName;
        /// <summary>
        /// Receives the player's degree texture in updateMainPage and again in
        /// OnSuccess_ChangeDegree.
        /// </summary>
        public UITexture TexDegree;
        public GameObject BtnShare;
        public GameObject BtnEditName;
        public GameObject BtnEditDegree;
        public GameObject BtnChangeHead;
        public GameObject BtnChangeSex;
        public GameObject BtnViewRank;
        public GameObject BtnMasterMenu;

        /// <summary>
        /// First rank gauge group; updateMainPage fills it from Format.Unlimited data.
        /// </summary>
        public GameObject RankProgressParent1;
        public UITexture TexCurRank1;
        public UILabel TxtCurRankPoint1;
        public UILabel TxtCurRankTxt1;
        public UILabel TxtNeedRankPoint1;
        public UILabel TxtNextRankTxt1;
        public UIProgressBar ProgressRank1;

        /// <summary>
        /// Second rank gauge group; updateMainPage fills it from Format.Rotation data.
        /// </summary>
        public GameObject RankProgressParent2;
        public UITexture TexCurRank2;
        public UILabel TxtCurRankTxt2;
        public UILabel TxtCurRankPoint2;
        public UILabel TxtNeedRankPoint2;
        public UILabel TxtNextRankTxt2;
        public UIProgressBar ProgressRank2;

        /// <summary>
        /// updateMainPage sets this group inactive on every refresh, for both formats.
        /// </summary>
        public GameObject RankMaster1;
        public UITexture TexCurMaster1;
        public UILabel TxtMasterPoint1;

        public GameObject RankMaster2;
        public UITexture TexCurMaster2;
        public UILabel TxtMasterPoint2;

        public UILabel TxtNextExp;
        public GameObject BtnCopyID;

        /// <summary>
        /// Shown only while curIndex is not 0; on iPhone X initUI also adjusts the anchor of its
        /// child named "buttom".
        /// </summary>
        public GameObject ClassPageObj;
        public UITexture TexClass;
        public GameObject BtnTip;
        public GameObject BtnCombination;
        public GameObject BtnChangeSkin;
        public GameObject BtnAnimate;

        public UITexture TexClassRank;
        public UILabel TxtClassRank;
        public UILabel TxtClass;
        public UILabel TxtClassName;
        public UIProgressBar ExpClassProgressBar;
        public UILabel TxtNeedExp;
        public UILabel TxtWinNum;
        public UILabel TxtMaxWinNum;

        /// <summary>
        /// Holds eight ClassWinNumItem rows, one per class; initUI never reuses the child at index
        /// 0, which stays hidden.
        /// </summary>
        public UIGrid GridClass;
        public GameObject ItemClass;
        /// <summary>
        /// Holds eight class tabs built in initUI; the all-classes tab is ItemTabAll, kept outside
        /// this list.
        /// </summary>
        public UIGrid GridTab;
        public GameObject ItemTab;
        /// <summary>
        /// Selecting this tab sets curIndex to 0, the main page.
        /// </summary>
        public GameObject ItemTabAll;

        public GameObject BtnLeft;
        public GameObject BtnRight;

        /// <summary>
        /// Prefab templates only; CreateEmblemSelection and CreateDegreeSelection clone them under
        /// this object and use the clones from then on.
        /// </summary>
        public FilteringImageSelection _partsEmblemSelection;
        public FilteringImageSelection _partsDegreeSelection;

        /// <summary>
        /// Runtime clones that the edit dialogs show; the honour one is instantiated from a
        /// resources prefab rather than from a serialized template.
        /// </summary>
        FilteringImageSelection _degreeSelection;
        FilteringImageSelection _emblemSelection;
        FilteringNtHonourSelection _ntHonourSelection;
        /// <summary>
        /// Range 0 to 8; the previous and next buttons wrap at both ends.
        /// </summary>
        private int curIndex = 0;
        /// <summary>
        /// List position i holds the row for class id i + 1, and updateRightPage relies on that
        /// mapping.
        /// </summary>
        List<GameObject> itemProgressList = new List<GameObject>();
        /// <summary>
        /// List position i holds the tab for class id i + 1; onSwitchTab turns a tab's position
        /// back into curIndex.
        /// </summary>
        List<GameObject> itemTabList = new List<GameObject>();


        /// <summary>
        /// Set by the Init*SelectList methods; until then UpdateEmblem and UpdateDegree return at
        /// once, because the selection has not been initialized.
        /// </summary>
        bool _isInitEmblem;
        bool _isInitDegree;
        /// <summary>
        /// Each flag is true while an update request for that item is in flight, and tells the
        /// dialog's OnClose not to reset the selection that the success callback still has to read.
        /// </summary>
        bool _isChangingDegree;
        bool _isChangingEmblem;
        bool _isChangingNtHonour;

        public UITexture ntHonourTex;
        public GameObject BtnEditHonour;
        public GameObject ntHonourObj;
        public GameObject BtnChangeHeadNew;

        /// <summary>
        /// Rank list image that onClickViewRank shows inside a dialog; it stays hidden the rest of
        /// the time.
        /// </summary>
        public UITexture _texRankList;

        public Wizard.UI.Profile.MasterMenu _masterMenu = null;

        public NtSkinSelectList _skinSelectOriginal;

        public NtChooseSex sexChooseObj;

        public GameObject AnimateObj;
        public GameObject BtnCloseAnimate;


        /// <summary>
        /// Owning profile screen, set by Create; initUI locks and unlocks it around asset loads and
        /// adds every loaded path to its load list.
        /// </summary>
        private ProfileUI _mainScript;

        private TopBar myTopbar;
        /// <summary>
        /// Non-null only while the name-edit view is open; the back button checks it to decide
        /// between closing that view and leaving the screen.
        /// </summary>
        private CreateNameDynamicView newCreateNameView;

        /// <summary>
        /// Must run before Start, because initUI reads _mainScript. Also resets the init flags and
        /// builds the top bar on the owner's object.
        /// </summary>
        public void Create(ProfileUI profile)
        {
            _mainScript = profile;
            _isInitEmblem = false;
            _isInitDegree = false;
            // The same param object is captured by the back button so that leaving returns to the
            // same menu slot of MyPage.
            var param = new UIManager.ChangeViewSceneParam();
            param.MyPageMenuIndex = 6;
            var topbar = UIManager.GetInstance().CreateTopBar(profile.gameObject, Wizard.Data.SystemText.Get("OtherTop_0001"), UIManager.ViewScene.MyPage, true, param).gameObject;
            topbar.layer = LayerMask.NameToLayer("MyPage");
            myTopbar = topbar.GetComponent<TopBar>();


            // The back button has two roles: while the name editor is open it only closes it and
            // restores the footer and top-right area, otherwise it leaves for MyPage.
            EventDelegate.Set(myTopbar.BackButton.onClick,() =>
                {
                    if (newCreateNameView != null) {
                        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
                        newCreateNameView.CloseView();
                        newCreateNameView = null;
                        UIManager.GetInstance()._Footer._footerMenuObj.SetActive(true);
                        if (myTopbar != null) {
                            myTopbar.isShowTopRight(true);
                        }
                    } else {
                        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
                    }
                });
        }

        // Use this for initialization
        void Start()
        {
            // initUI must come first, since initEventListener wires the tab objects it creates;
            // updateUI then draws from whatever assets are already loaded.
            initUI();
            initEventListener();
            updateUI();
        }

        public void OnDestroy()
        {
            // Releases the skins collected by onClickAnimate and unloads the degree, emblem and
            // honour resources that this screen's lists and textures loaded.
            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(skinList);
            Wizard.Data.Master.DegreeMgr.UnloadDegreeResources();
            Wizard.Data.Master.EmblemMgr.UnloadEmblemResources();
            Wizard.Data.Master.NtHonourMgr.UnloadResources();
        }

        void initUI()
        {
            UIManager.GetInstance().AttachAtlas(gameObject);
            
            // The grid itself is the parent for any extra rows created below.
            var itemClone = GridClass.gameObject;
            var childCount = GridClass.transform.childCount;
            // Hides every existing child first, so any child the next loop does not claim,
            // including index 0, stays hidden.
            for (int i = 0; i < childCount; i++)
            {
                GridClass.transform.GetChild(i).gameObject.SetActive(false);
            }
            itemProgressList.Clear();
            // Claims existing children at indices 1 up to childCount - 1 and clones ItemClass for
            // the rest. With three children, children 1 and 2 become classes 1 and 2 and classes 3
            // to 8 are new clones; childCount was read before cloning, so new children never shift
            // the reused range.
            for (int i = 1; i < 9; i++)
            {
                GameObject item;
                if (i < childCount)
                {
                    item = GridClass.transform.GetChild(i).gameObject;
                }else
                {
                    item = NGUITools.AddChild(itemClone, ItemClass);
                }
                // Each row must carry a ClassWinNumItem, since its methods are called without a
                // null check.
                ClassWinNumItem winNum = item.GetComponent<ClassWinNumItem>();
                winNum.gameObject.SetActive(true);
                winNum.name = "Class_" + i + "(Clone)";
                winNum.SetSprite("profile_time_use_" + i.ToString("00"));
                winNum.SetSpriteBar("gauge_rank_use_time_" + i.ToString("00"));
                itemProgressList.Add(item);
            }
            // Reposition runs after all rows are active, so the grid lays out exactly the eight
            // class rows.
            GridClass.Reposition();

            childCount = GridTab.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GridTab.transform.GetChild(i).gameObject.SetActive(false);
            }
            itemTabList.Clear();
            // Same reuse rule as the class grid: child 0 stays hidden and missing tabs are cloned
            // from ItemTab.
            for (int i = 1; i < 9; i++)
            {
                GameObject item;
                if (i < childCount)
                {
                    item = GridTab.transform.GetChild(i).gameObject;
                }
                else
                {
                    item = NGUITools.AddChild(GridTab.gameObject, ItemTab);
                }
                item.SetActive(true);
                item.name = i.ToString();
                itemTabList.Add(item);
                // Tab ids are single digits, so the name comes out as "class_tab_03_off" for class
                // 3; updateRightPage swaps the suffix to "_on" for the selected tab.
                item.GetComponent<UISprite>().spriteName = "class_tab_0" + i + "_off";
            }
            GridTab.Reposition();

            // Create is given the owner before Init is called further down.
            _masterMenu.Create(_mainScript);

            ResourcesManager resMgr = Cute.Toolbox.ResourcesManager;

            {
                // Every Lock on _mainScript here is paired with an Unlock in the matching load
                // callback, so the owner stays locked until both loads have finished.
                var emblemAssetPath = resMgr.GetAssetTypePath("list_rank", ResourcesManager.AssetLoadPathType.UiOtherTexture);

                _mainScript.Lock();
                _mainScript.AddToLoadList(emblemAssetPath);

                resMgr.StartCoroutine_LoadAssetGroupAsync(emblemAssetPath, () =>
                    {
                        _texRankList.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath("list_rank", ResourcesManager.AssetLoadPathType.UiOtherTexture, true), true, false) as Texture;
                        _mainScript.Unlock();
                    }, true);
                // The rank list stays hidden until onClickViewRank shows it in a dialog.
                _texRankList.gameObject.SetActive(false);
            }

            // Each selection object must exist before its Init*SelectList fills it, which is why
            // the three Create calls come first.
            CreateEmblemSelection();
            CreateDegreeSelection();
            CreateNtHonourSelection();
            InitEmblemSelectList();
            InitDegreeSelectList();
            initNtHonourSelection();
            NtHonourMgr.setOpenflagVisible(ntHonourObj);


            // With the honour flag on, the new head button replaces the old one; initEventListener
            // wires both to the same handler.
            if (OpenFlagMgr.IsEnabled(OpenFlagType.HONOUR_FLAG))
            {
                BtnChangeHead.SetActive(false);
                BtnChangeHeadNew.SetActive(true);
            }
            else
            {
                BtnChangeHead.SetActive(true);
                BtnChangeHeadNew.SetActive(false);
            }

            // The master menu button is clickable only when the master rank uses the current
            // format; otherwise it is shown disabled and its click handler is cleared.
            if (PlayerStaticData.IsMasterRankCurrentFormat())
            {
                BtnMasterMenu.GetComponent<UIButton>().enabled = true;
                BtnMasterMenu.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);

                UIEventListener.Get(BtnMasterMenu).onClick = this.onClickMasterMenu;
            }
            else
            {
                BtnMasterMenu.GetComponent<UIButton>().enabled = false;
                BtnMasterMenu.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);

                UIEventListener.Get(BtnMasterMenu).onClick = null;
            }

            _masterMenu.Init();


            // Collects the level icons of classes 1 to 8 so that updateClassPage can load them
            // with LoadObject without waiting.
            List<string> resPathList = new List<string>();
            for (int i = 1; i < 9; i++)
            {
                GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(i);
                resPathList.Add(resMgr.GetAssetTypePath(i.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaIconLevel));
            }

            // A rank icon is requested only for a rank above 0, named with two digits, so rank 7
            // becomes "07"; updateMainPage loads these same names for its gauges.
            int classRank = PlayerStaticData.UserRank(Format.Unlimited);
            if (classRank > 0)
            {
                string classRankId = classRank.ToString("00");
                resPathList.Add(resMgr.GetAssetTypePath(classRankId, ResourcesManager.AssetLoadPathType.RankIcon_L));
            }

            int masterRank = PlayerStaticData.UserRank(Format.Rotation);
            if (masterRank > 0)
            {
                string masterRankId = masterRank.ToString("00");
                resPathList.Add(resMgr.GetAssetTypePath(masterRankId, ResourcesManager.AssetLoadPathType.RankIcon_L));
            }

            // Second lock on the owner, released only when the class and rank icons have finished
            // loading.
            _mainScript.Lock();
            _mainScript.AddToLoadList(resPathList);

            // The completion callback calls updateUI again so that icons missing at the first draw
            // in Start appear once they are loaded.
            var tmp = UIManager.GetInstance();
            tmp.createInSceneCenterLoading();
            resMgr.StartCoroutine_LoadAssetGroupAsync(resPathList, () =>
            {
                tmp.closeInSceneCenterLoading();
                updateUI();
                _mainScript.Unlock();
            }, true);

            // The sex/country button is shown only when the feature flag is enabled.
            if (!OpenFlagMgr.IsEnabled(OpenFlagType.FEATURE_FLAG))
            {
                BtnChangeSex.SetActive(false);
            }
            else
            {
                BtnChangeSex.SetActive(true);
            }

            // The class tip and card combination links are shown or hidden together under one
            // flag.
            if (!OpenFlagMgr.IsEnabled(OpenFlagType.DECK_RECOMMEND_RAIDERS_FLAG))
            {
                BtnTip.SetActive(false);
                BtnCombination.SetActive(false);
            }
            else
            {
                BtnTip.SetActive(true);
                BtnCombination.SetActive(true);
            }

            // On iPhone X the bottom button bar is re-anchored, and the two link buttons get a new
            // x position while keeping their y.
            if (UIManager.IsIphoneX)
            {
                Transform buttonParent = ClassPageObj.transform.Find("buttom");
                if (buttonParent != null)
                {
                    UIAnchor parentAnchor = buttonParent.GetComponent<UIAnchor>();
                    parentAnchor.pixelOffset = new Vector2(162, 22);
                    parentAnchor.enabled = true;
                }
                BtnTip.transform.localPosition = new Vector3(135, BtnTip.transform.localPosition.y);
                BtnCombination.transform.localPosition = new Vector3(135, BtnCombination.transform.localPosition.y);
            }
        }

        /// <summary>
        /// Clones the emblem template under this object and keeps it inactive until a dialog shows
        /// it.
        /// </summary>
        private void CreateEmblemSelection()
        {
            this._emblemSelection = NGUITools.AddChild(this.gameObject, this._partsEmblemSelection.gameObject).GetComponent<FilteringImageSelection>();
            this._emblemSelection.gameObject.SetActive(false);
        }

        /// <summary>
        /// Adds one emblem to an already built list; it does nothing before InitEmblemSelectList
        /// has run or when the emblem is not acquired, which matches the filter used at init.
        /// </summary>
        public void UpdateEmblem(long uid)
        {
            if (!this._isInitEmblem)
            {
                return;
            }

            var resMgr = Cute.Toolbox.ResourcesManager;

            var emblem = Wizard.Data.Master.EmblemMgr.Get(uid);

            if (!emblem.IsAcquired)
            {
                return;
            }

            var id = emblem._id;
            var key = id.ToString();
            // The arguments match the per-item call in InitEmblemSelectList, so an emblem added
            // later looks the same as one added at init.
            this._emblemSelection.AddItem(key,
                                    emblem._categoryId,
                                    true,
                                    resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Emblem_M),
                                    resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Emblem_M, true),
                                    false,
                                    emblem._name,
                                    null,
                                    () => emblem.IsNew,
                                    () => Wizard.Data.Master.EmblemMgr.UnsetNew(emblem._id),
                                    false,
                                    Wizard.Data.Master.EmblemMgr.IsPremium(emblem._id));

        }

        /// <summary>
        /// Public entry that redraws the class page; updateClassPage itself does nothing while
        /// curIndex is 0.
        /// </summary>
        public void UpdateClassPage()
        {
            updateClassPage();
        }

        /// <summary>
        /// Adds one degree to an already built list, using the same rules as InitDegreeSelectList:
        /// unacquired special degrees are skipped, and other unacquired ones appear as locked
        /// entries.
        /// </summary>
        public void UpdateDegree(int uid)
        {
            if (!this._isInitDegree)
            {
                return;
            }

            var resMgr = Cute.Toolbox.ResourcesManager;

            var degree = Wizard.Data.Master.DegreeMgr.Get(uid);
            
            var isAcquired = degree.IsAcquired;

            // A special degree is listed only once acquired; a normal one is listed either way.
            if (degree._isSpecial && !isAcquired)
            {
                return;
            }

            var key = degree._id.ToString();
            // The closures read degree.IsNew when the list asks, so the badge reflects the flag at
            // display time, and calling the action clears it through DegreeMgr.
            Func<bool> newFlagPredicate = () => degree.IsNew;
            Action newFlagAction = () => Wizard.Data.Master.DegreeMgr.UnsetNew(degree._id);
            if (isAcquired)
            {
                this._degreeSelection.AddItem(key,
                                        degree._categoryId,
                                        true,
                                        resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Degree_S),
                                        resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Degree_S, true),
                                        false,
                                        degree._name,
                                        null,
                                        newFlagPredicate,
                                        newFlagAction,
                                        true,
                                        Wizard.Data.Master.DegreeMgr.IsPremium(degree._id));
            }
            else // 未取得特殊爵位は、特別な表示
            {
                // Locked entry: no texture paths, the locked flag set and one caption line from
                // system text, so it can be seen but not shown as acquired art.
                this._degreeSelection.AddItem(key,
                                        degree._categoryId,
                                        false,
                                        null,
                                        null, 
                                        true,
                                        degree._name,
                                        new string[] { Wizard.Data.SystemText.Get("Profile_0030") },
                                        newFlagPredicate,
                                        newFlagAction,
                                        true,
                                        Wizard.Data.Master.DegreeMgr.IsPremium(degree._id));
            }

        }

        /// <summary>
        /// Builds the emblem list from acquired emblems only, grouped into series by category, and
        /// preselects the emblem the player currently uses.
        /// </summary>
        private void InitEmblemSelectList()
        {
            this._isInitEmblem = true;
            var resMgr = Cute.Toolbox.ResourcesManager;

            var acquiredEmblemList = Wizard.Data.Master.EmblemMgr.GetList().Where(emblem => emblem.IsAcquired).ToList();

            var categoryList = Wizard.Data.Master.EmblemCategoryIdDic.Values.OrderBy(category => category.Id).ToList();
            // The list is sized from the acquired count and the category count before any series
            // or item is added.
            this._emblemSelection.Initialize(acquiredEmblemList.Count(), categoryList.Count());

            // Series are added in ascending category id because the list was sorted with OrderBy
            // just above.
            for (int i = 0, imax = categoryList.Count; i < imax; i++)
            {
                var category = categoryList[i];
                this._emblemSelection.AddSeries(category.Id, category.Name);
            }

            for (int i = 0, imax = acquiredEmblemList.Count; i < imax; i++)
            {
                var emblem = acquiredEmblemList[i];
                var key = emblem._id.ToString();
                this._emblemSelection.AddItem(key,
                                        emblem._categoryId,
                                        true,
                                        resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Emblem_M),
                                        resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Emblem_M, true),
                                        false,
                                        emblem._name,
                                        null,
                                        () => emblem.IsNew,
                                        () => Wizard.Data.Master.EmblemMgr.UnsetNew(emblem._id),
                                        false,
                                        Wizard.Data.Master.EmblemMgr.IsPremium(emblem._id));
            }

            // Preselects the current emblem by its id string, the same key used for each item.
            this._emblemSelection.SelectItemWithKey(PlayerStaticData.UserEmblemID.ToString());
        }

        private void CreateDegreeSelection()
        {
            // Clones the degree template and keeps it inactive until onClickEditDegree shows it.
            this._degreeSelection = NGUITools.AddChild(this.gameObject, this._partsDegreeSelection.gameObject).GetComponent<FilteringImageSelection>();
            this._degreeSelection.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds the degree list from every degree and groups it by category. It skips unacquired
        /// special degrees and those not enabled in the current language, and it adds unacquired
        /// normal degrees as locked entries.
        /// </summary>
        private void InitDegreeSelectList()
        {
            this._isInitDegree = true;
            var resMgr = Cute.Toolbox.ResourcesManager;

            var degreeAllItemList = Wizard.Data.Master.DegreeMgr.GetList();

            var degreeCategoryList = Wizard.Data.Master.DegreeCategoryIdDic.Values.OrderBy(category => category.Id).ToList();

            // Capacity is taken from the full degree list, before the skips below remove any
            // entries.
            this._degreeSelection.Initialize(degreeAllItemList.Count(), degreeCategoryList.Count());

            for (int i = 0, imax = degreeCategoryList.Count; i < imax; i++)
            {
                var category = degreeCategoryList[i];
                this._degreeSelection.AddSeries(category.Id, category.Name);
            }

            for (int i = 0, imax = degreeAllItemList.Count; i < imax; i++)
            {
                var degree = degreeAllItemList[i];
                var isAcquired = degree.IsAcquired;
                if (degree._isSpecial && !isAcquired)
                {
                    continue;
                }

                // Degrees disabled for the current language are never listed, acquired or not.
                if (!degree.IsEnableInCurrentLanguage)
                {
                    continue;
                }

                var key = degree._id.ToString();
                Func<bool> newFlagPredicate = () => degree.IsNew;
                Action newFlagAction = () => Wizard.Data.Master.DegreeMgr.UnsetNew(degree._id);
                if (isAcquired)
                {
                    this._degreeSelection.AddItem(key,
                                            degree._categoryId,
                                            true,
                                            resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Degree_S),
                                            resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Degree_S, true),
                                            false,
                                            degree._name,
                                            null,
                                            newFlagPredicate,
                                            newFlagAction,
                                            true,
                                            Wizard.Data.Master.DegreeMgr.IsPremium(degree._id));
                }
                else // 未取得特殊爵位は、特別な表示
                {
                    this._degreeSelection.AddItem(key,
                                            degree._categoryId,
                                            false,
                                            null,
                                            null,
                                            true,
                                            degree._name, 
                                            new string[] { Wizard.Data.SystemText.Get("Profile_0030") }, 
                                            newFlagPredicate,
                                            newFlagAction,
                                            true,
                                            Wizard.Data.Master.DegreeMgr.IsPremium(degree._id));
                }
            }

            // Preselects the degree in use, so a dialog opened later starts on it.
            this._degreeSelection.SelectItemWithKey(PlayerStaticData.UserDegreeID.ToString());
        }




        /// <summary>
        /// Relies on initUI having filled itemTabList; all eight class tabs and the all tab share
        /// onSwitchTab, which tells them apart by reference.
        /// </summary>
        void initEventListener()
        {
            UIEventListener.Get(BtnRank).onClick = this.OnClickRankingBtn;
            UIEventListener.Get(BtnLeft).onClick = onClickPre;
            UIEventListener.Get(BtnRight).onClick = onClickNext;
            for (int i = 0; i < itemTabList.Count; i++)
            {
                UIEventListener.Get(itemTabList[i]).onClick = onSwitchTab;
            }
            UIEventListener.Get(ItemTabAll).onClick = onSwitchTab;

            UIEventListener.Get(BtnShare).onClick = onClickShare;
            UIEventListener.Get(BtnEditName).onClick = onClickEditName;
            UIEventListener.Get(BtnEditDegree).onClick = onClickEditDegree;
            UIEventListener.Get(BtnChangeHead).onClick = onClickChangeHead;
            // Only one of the two head buttons is active, as chosen in initUI, but both open the
            // same emblem dialog.
            UIEventListener.Get(BtnChangeHeadNew).onClick = onClickChangeHead;
            UIEventListener.Get(BtnEditHonour).onClick = onClickChangeNtHonour;
            UIEventListener.Get(BtnChangeSex).onClick = onClickChangeSex;
            UIEventListener.Get(BtnViewRank).onClick = onClickViewRank;
            UIEventListener.Get(BtnTip).onClick = onClickClassTip;
            UIEventListener.Get(BtnCombination).onClick = onClickCardSet;
            UIEventListener.Get(BtnChangeSkin).onClick = onClickChangeSkin;
            UIEventListener.Get(BtnAnimate).onClick = onClickAnimate;
            UIEventListener.Get(BtnCloseAnimate).onClick = onClickCloseAnimate;

            // The share button is shown only when sharing is open.
            if (NgShareMgr.IsOpenShare())
            {
                BtnShare.SetActive(true);
            }
            else
            {
                BtnShare.SetActive(false);
            }

            // The copy button copies the raw viewer id, not the grouped text shown in TxtUserID.
            UIEventListener.Get(BtnCopyID).onClick = onClickCopyID;
        }

        /// <summary>
        /// Wraps below 0 back to 8: from the main page, previous goes to class 8.
        /// </summary>
        void onClickPre(GameObject btn)
        {
            curIndex--;
            if (curIndex < 0)
            {
                curIndex = 8;
            }
            updateUI();
        }

        /// <summary>
        /// Wraps past 8 back to 0: from class 8, next returns to the main page.
        /// </summary>
        void onClickNext(GameObject btn)
        {
            curIndex++;
            if (curIndex >= 9)
            {
                curIndex = 0;
            }
            updateUI();
        }

        /// <summary>
        /// The all tab selects page 0, and a class tab at list position i selects page i + 1; any
        /// other object leaves curIndex unchanged but still redraws.
        /// </summary>
        void onSwitchTab(GameObject btn)
        {
            var sound = GameMgr.GetIns().GetSoundMgr();
            sound.PlaySe(Se.TYPE.SYS_SWITCH_MENU);
            if (btn == ItemTabAll)
            {
                curIndex = 0;
            }else
            {
                for (int i = 0; i < itemTabList.Count; i++)
                {
                    if (itemTabList[i] == btn)
                    {
                        curIndex = i + 1;
                        break;
                    }
                }
            }
            updateUI();
        }

        /// <summary>
        /// Opens the share dialog with a friend-type QR code whose URL parameter is the viewer id.
        /// </summary>
        void onClickShare(GameObject btn)
        {
            var sound = GameMgr.GetIns().GetSoundMgr();
            sound.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            var shareParams = new NgShareParams();
            shareParams.mQrType = QRCodeMgr.QRType.Friend;
            shareParams.ShareConfigId = NgShareConfigTextId.Profile;
            shareParams.qrCodeUrlParams = new object[]{Cute.Certification.ViewerId};
            NgShareDialogMgr.getInstance().ShowShareDialog(shareParams);
        }

        /// <summary>
        /// Opens the name editor over this screen and hides the footer and top-right area; its
        /// close callback and the rename callback both restore them.
        /// </summary>
        void onClickEditName(GameObject btn)
        {
            var sound = GameMgr.GetIns().GetSoundMgr();
            sound.PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            UIManager.GetInstance()._Footer._footerMenuObj.SetActive(false);
            if (myTopbar != null) {
                myTopbar.isShowTopRight(false);
            }
            // The view is created fresh on each click and stored in newCreateNameView, which the
            // back button and the rename callback clear again.
            newCreateNameView = UnityEngine.Object.Instantiate(Cute.Toolbox.ResourcesManager.LoadObject<GameObject>("UI/CreateNameView", false)).GetComponent<CreateNameDynamicView>();
            newCreateNameView.Regist(this.gameObject,()=> {
                UIManager.GetInstance()._Footer._footerMenuObj.SetActive(true);
                if (myTopbar != null) {
                    myTopbar.isShowTopRight(true);
                }
            });
            
            // Placed beside this screen under the same parent, at unit scale and the local origin.
            newCreateNameView.transform.parent = base.transform.parent;
            newCreateNameView.transform.localScale = Vector3.one;
            newCreateNameView.transform.localPosition = Vector3.zero;
            // On confirm, the name read from the view is sent with NameUpdateTask; the stored name
            // changes and the screen redraws only in the network callback.
            newCreateNameView.OnCreateSuccessCallback = () => 
            {
                // プロフィール画面から「名前激変、変更」画面に遷移したときの処理
                var name = newCreateNameView.GetUserName();
                var task = new NameUpdateTask();
                task.SetParameter(name);
                StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, a => 
                {
                    newCreateNameView.CloseView();
                    newCreateNameView = null;

                    UIManager.GetInstance()._Footer._footerMenuObj.SetActive(true);
                    if (myTopbar != null) {
                        myTopbar.isShowTopRight(true);
                    }
                    Wizard.PlayerStaticData.UserName = name;
                    updateUI();
                }));
            };

            // The view is moved, with its children, onto the MyPage layer that the top bar also
            // uses.
            newCreateNameView.gameObject.SetLayer(LayerMask.NameToLayer("MyPage"), true);

            newCreateNameView.txtBtnCreate.text = Wizard.Data.SystemText.Get("Nt_Profile_0044");
            newCreateNameView.txtBtnCreate.GetComponent<StaticTextForUILabel>().enabled = false;
            // Prefills the editor with the current name.
            newCreateNameView.DefaultName = PlayerStaticData.UserName;
        }

        /// <summary>
        /// Opens the degree dialog over the shared selection object; the first button sends an
        /// update only when a key is selected and differs from the degree in use.
        /// </summary>
        void onClickEditDegree(GameObject btn)
        {
            // 決定ボタンが押されたときの処理
            var sound = GameMgr.GetIns().GetSoundMgr();
            sound.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // Cleared on each open, so a value left from an earlier dialog cannot stop OnClose
            // from resetting the selection.
            this._isChangingDegree = false;
            var dialog = DialogBase.CreateFilteringImageSelectionDialog(this._degreeSelection, "Profile_0006", DialogBase.Size.XL, false);
            dialog.onPushButton1 += () =>
            {
                string key = _degreeSelection.GetSelectedItemKey();
                if (!string.IsNullOrEmpty(key))
                {
                    if (PlayerStaticData.UserDegreeID.ToString() != key)
                    {
                        var task = new DegreeUpdateTask();
                        task.SetParameter(int.Parse(key));
                        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, this.OnSuccess_ChangeDegree, null, this.OnError_ChangeDegree));
                        // Set right after the request starts, so the OnClose that follows leaves
                        // the selection alone and OnSuccess_ChangeDegree can read the chosen key.
                        this._isChangingDegree = true;
                    }
                }
            };

            // With no request in flight, closing puts the selection back on the degree in use,
            // throwing away an unsent choice.
            dialog.OnClose += () =>
            {
                if (!this._isChangingDegree)
                {
                    this.OnCloseDegreeSelectList();
                }
            };
        }

        /// <summary>
        /// Reads the chosen key from the selection, which is still set because OnClose skipped its
        /// reset; it then stores the id, redraws TexDegree and re-syncs the list.
        /// </summary>
        void OnSuccess_ChangeDegree(NetworkTask.ResultCode code)
        {
            this._isChangingDegree = false;
            PlayerStaticData.UserDegreeID = int.Parse(this._degreeSelection.GetSelectedItemKey());
            Wizard.Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(TexDegree, Wizard.PlayerStaticData.UserDegreeID, PlayerStaticData.DegreeTexSize.S);
            this.OnCloseDegreeSelectList();
        }

        /// <summary>
        /// Makes the list's selection match the stored degree id; the close, success and error
        /// paths all end here.
        /// </summary>
        void OnCloseDegreeSelectList()
        {
            _degreeSelection.SelectItemWithKey(PlayerStaticData.UserDegreeID.ToString());
        }

        /// <summary>
        /// On failure the stored id is left as it was and the list is pointed back at it.
        /// </summary>
        void OnError_ChangeDegree(int code)
        {
            this._isChangingDegree = false;
            this.OnCloseDegreeSelectList();
        }

        /// <summary>
        /// Sends NtGlowEmblemListTask first and opens the emblem dialog only in its callback. The
        /// dialog has no buttons, so the change is triggered by the selection's own change button.
        /// </summary>
        void onClickChangeHead(GameObject btn)
        {
            // 決定ボタンが押されたときの処理
            var sound = GameMgr.GetIns().GetSoundMgr();
            sound.PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // Cleared on each click, as with the degree flag, before the dialog exists.
            this._isChangingEmblem = false;

            NtGlowEmblemListTask emblemTask = new NtGlowEmblemListTask();

            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(emblemTask, (r) =>
            {
                var dialog = DialogBase.CreateFilteringImageSelectionDialog(this._emblemSelection, "Profile_0004", DialogBase.Size.XL);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.NONE);
                // The handler is assigned, not added, so each new dialog replaces the
                // change-button handler of the one before; it sends an update only for a selected
                // key that differs from the current emblem id.
                UIEventListener.Get(this._emblemSelection.changeBtn).onClick = (GameObject go) =>
                {

                    string key = _emblemSelection.GetSelectedItemKey();
                    if (!string.IsNullOrEmpty(key))
                    {
                        if (PlayerStaticData.UserEmblemID.ToString() != key)
                        {
                            var task = new EmblemUpdateTask();
                            task.SetParameter(long.Parse(key));
                            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, this.OnSuccess_ChangeEmblem, null, this.OnError_ChangeEmblem));
                            this._isChangingEmblem = true;
                        }
                    }
                };


                // Resets the selection on close only when no update request is in flight.
                dialog.OnClose += () =>
                {
                    if (!this._isChangingEmblem)
                    {
                        this.OnCloseEmblemSelectList();
                    }
                };
            }));

        }

        /// <summary>
        /// Loads the current honour texture in the background and applies it when loaded, then
        /// builds the honour list from acquired items with no series and preselects the honour in
        /// use.
        /// </summary>
        private void initNtHonourSelection()
        {
            var resMgr = Cute.Toolbox.ResourcesManager;
            string emblemAssetPath = resMgr.GetAssetTypePath(NtHonourMgr.UserNtHonourId.ToString(), ResourcesManager.AssetLoadPathType.HonourTexture);
            resMgr.StartCoroutine_LoadAssetGroupAsync(emblemAssetPath, () =>
            {
                Wizard.Data.Master.NtHonourMgr.SetTextureOrMaterial(this.ntHonourTex, NtHonourMgr.UserNtHonourId);
            }, true);

            var allItemList = Wizard.Data.Master.NtHonourMgr.GetList().Where(item => item.IsAcquired).ToList();
            // Zero series are declared, and each item is added with category 0.
            this._ntHonourSelection.Initialize(allItemList.Count(), 0);

            for (int i = 0, imax = allItemList.Count; i < imax; i++)
            {
                var emblem = allItemList[i];
                var key = emblem._id.ToString();
                this._ntHonourSelection.AddItem(key,
                    0,
                    true,
                    resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.HonourTexture),
                    resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.HonourTexture, true),
                    false,
                                        emblem._name,
                    null,
                    () => false,
                    () => Wizard.Data.Master.EmblemMgr.UnsetNew(emblem._id));
            }

            // Preselects the current honour by its id string.
            this._ntHonourSelection.SelectItemWithKey(NtHonourMgr.UserNtHonourId.ToString());
        }

        private void CreateNtHonourSelection()
        {
            // The honour list comes from a prefab loaded by resource path, not from a serialized
            // template like the other two lists.
            GameObject go = NGUITools.AddChild(this.gameObject, Cute.Toolbox.ResourcesManager.LoadObject<GameObject>("UI/FilteringNtHonourSelection"));
            this._ntHonourSelection = go.GetComponent<FilteringNtHonourSelection>();
            this._ntHonourSelection.gameObject.SetActive(false);
        }

        /// <summary>
        /// Same flow as the degree dialog: update only on a changed non-empty key, set the flag,
        /// and reset on close only when nothing is pending.
        /// </summary>
        void onClickChangeNtHonour(GameObject btn)
        {

            var dialog = DialogBase.CreateFilteringNtHonourSelectionDialog(_ntHonourSelection, "Nt_Honour_004", DialogBase.Size.M);
            this._isChangingNtHonour = false;
            dialog.onPushButton1 += () =>
            {
                string key = _ntHonourSelection.GetSelectedItemKey();
                if (!string.IsNullOrEmpty(key))
                {
                    if (NtHonourMgr.UserNtHonourId.ToString() != key)
                    {
                        var task = new NtHonourUpdateTask();
                        task.SetParameter(int.Parse(key));
                        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, this.OnSuccess_ChangeNtHonour, null, this.OnError_ChangeNtHonour));
                        this._isChangingNtHonour = true;
                    }
                }
            };

            dialog.OnClose += () =>
            {
                if (!_isChangingNtHonour)
                {
                    _ntHonourSelection.SelectItemWithKey(NtHonourMgr.UserNtHonourId.ToString());
                }
            };
        }

        /// <summary>
        /// Stores the chosen honour id, applies its texture to ntHonourTex and re-syncs the list to
        /// it.
        /// </summary>
        void OnSuccess_ChangeNtHonour(NetworkTask.ResultCode code)
        {
            this._isChangingNtHonour = false;
            NtHonourMgr.UserNtHonourId = int.Parse(this._ntHonourSelection.GetSelectedItemKey());
            Wizard.Data.Master.NtHonourMgr.SetTextureOrMaterial(this.ntHonourTex, NtHonourMgr.UserNtHonourId);
            this._ntHonourSelection.SelectItemWithKey(NtHonourMgr.UserNtHonourId.ToString());
        }

        /// <summary>
        /// On failure the stored honour id stays unchanged and the list is pointed back at it.
        /// </summary>
        void OnError_ChangeNtHonour(int code)
        {
            this._isChangingNtHonour = false;
            this._ntHonourSelection.SelectItemWithKey(NtHonourMgr.UserNtHonourId.ToString());
        }

        /// <summary>
        /// Stores the chosen emblem id from the selection, redraws TexHead at the medium size and
        /// re-syncs the list.
        /// </summary>
        void OnSuccess_ChangeEmblem(NetworkTask.ResultCode code)
        {
            this._isChangingEmblem = false;
            PlayerStaticData.UserEmblemID = long.Parse(this._emblemSelection.GetSelectedItemKey());
            Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TexHead, Wizard.PlayerStaticData.UserEmblemID, PlayerStaticData.EmblemTexSize.M);
            this.OnCloseEmblemSelectList();
        }

        /// <summary>
        /// On failure the stored emblem id stays unchanged and the list is reset to it.
        /// </summary>
        void OnError_ChangeEmblem(int code)
        {
            this._isChangingEmblem = false;
            this.OnCloseEmblemSelectList();
        }

        void OnCloseEmblemSelectList()
        {
            _emblemSelection.SelectItemWithKey(PlayerStaticData.UserEmblemID.ToString());
        }
        /// <summary>
        /// Opens rankings on the rotation rank-match view and passes which class to start on.
        /// </summary>
        void OnClickRankingBtn(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            Ranking._startRankingType = Ranking.RANKING_TYPE.RANK_MATCH_CLASS_ROTATION;
            // Converts the page index to a zero-based class: page 3 gives 2, and the main page,
            // index 0, is clamped to 0, the same as class 1.
            Ranking.CLASS_TYPE_ONSTART = curIndex - 1 >= 0 ? curIndex - 1 : 0;
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Ranking);
        }

        /// <summary>
        /// Shows an NtChooseSex chooser in a close dialog, starting from the stored country code;
        /// the decision button sends the change only when the chosen code differs.
        /// </summary>
        void onClickChangeSex(GameObject btn)
        {
            var systemText = Wizard.Data.SystemText;
            var sexChoose = GameObject.Instantiate(sexChooseObj);
            sexChoose.Init(Wizard.Data.Load.data._userInfo.country_code);


            var dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(systemText.Get("Nt_Profile_0030"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            dialog.SetObj(sexChoose.gameObject);
            dialog.SetButtonDelegate(() =>
            {
                // The comparison uses the chooser's current value against the cached user info, so
                // confirming the same value sends nothing.
                if(!sexChoose.curIndex.Equals(Wizard.Data.Load.data._userInfo.country_code))
                {
                    var task = new CountryCodeSetTask();
                    task.SetParameter(sexChoose.curIndex);
                    // The success callback writes the new code into the cached user info and
                    // redraws SpSex, hiding it when the code is empty, as updateMainPage does.
                    StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (a) =>
                    {
                        Wizard.Data.Load.data._userInfo.country_code = sexChoose.curIndex;
                        SpSex.spriteName = sexChoose.curIndex + "_s";
                        if (string.IsNullOrEmpty(sexChoose.curIndex))
                        {
                            SpSex.gameObject.SetActive(false);
                        }
                        else
                        {
                            SpSex.gameObject.SetActive(true);
                        }
                    }));
                    updateUI();
                }
            });
            dialog.SetPanelDepth(15);
        }

        /// <summary>
        /// Shows the hidden rank list texture inside a dialog and saves its transform first, so
        /// closing can restore its place and hide it again.
        /// </summary>
        void onClickViewRank(GameObject btn)
        {
            var sound = GameMgr.GetIns().GetSoundMgr();
            sound.PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            var rankListTexObj = this._texRankList.gameObject;
            var rankListTexTrans = this._texRankList.transform;
            var rankListTexPos = rankListTexTrans.localPosition;

            // Records the transform before the dialog takes the object, so OnClose can restore it
            // exactly for the next opening.
            var backup = new TransformBackup();
            backup.Save(rankListTexTrans);

            var systemText = Wizard.Data.SystemText;

            var dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(systemText.Get("Profile_0012"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            // Assigned, not added, so this dialog runs only this close handler.
            dialog.OnClose = () =>
            {
                backup.Restore(rankListTexTrans);
                rankListTexObj.SetActive(false);
            };

            dialog.SetObj(rankListTexObj, rankListTexPos);

            rankListTexObj.SetActive(true);
        }

        /// <summary>
        /// Opens the master menu coroutine only after the owner reports its info has arrived;
        /// otherwise it shows a message dialog instead.
        /// </summary>
        void onClickMasterMenu(GameObject btn)
        {
            var sound = GameMgr.GetIns().GetSoundMgr();
            sound.PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            if (_mainScript.IsGotMasterMenuInfo)
            {
                sound.PlaySe(Se.TYPE.SYS_DIALOG_OPEN);
                StartCoroutine(_masterMenu.Open());
            }
            else
            {
                var systemText = Wizard.Data.SystemText;

                UIManager.GetInstance().CreateConfirmationDialog(systemText.Get("Profile_0024"), "");
            }
        }

        /// <summary>
        /// Opens a web view at a URL taken from system text; the card combination button below does
        /// the same with another key.
        /// </summary>
        void onClickClassTip(GameObject btn)
        {
            UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(Wizard.Data.SystemText.Get("Nt_Url_018"), "");
        }

        void onClickCardSet(GameObject btn)
        {
            UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(Wizard.Data.SystemText.Get("Nt_Url_019"), "");
        }

        /// <summary>
        /// Opens the skin selector for the class on screen and redraws the class page when it
        /// reports back.
        /// </summary>
        void onClickChangeSkin(GameObject btn)
        {
            var sound = GameMgr.GetIns().GetSoundMgr();
            sound.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            UIManager.GetInstance().CreateSkinSelect(this._skinSelectOriginal, curIndex, (NetworkTask.ResultCode a) =>
            {
                updateClassPage();
            });
        }

        /// <summary>
        /// Hides the close button, sets the container's scale back to the tween's end value and
        /// destroys the mask, skin and message that onClickAnimate added.
        /// </summary>
        void onClickCloseAnimate(GameObject btn)
        {
            btn.SetActive(false);
            AnimateObj.transform.localScale = Vector3.one * 500f;
            NGUITools.DestroyChildren(AnimateObj.transform);
        }

        /// <summary>
        /// Asset paths requested by onClickAnimate. They build up across clicks without repeats,
        /// and OnDestroy releases them as one group.
        /// </summary>
        List<string> skinList = new List<string>();

        /// <summary>
        /// Copies the raw viewer id to the clipboard and confirms with a message dialog.
        /// </summary>
        void onClickCopyID(GameObject btn)
        {
            var sound = GameMgr.GetIns().GetSoundMgr();
            sound.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            NativePluginWrapper.SetStringToClipboard(PlayerStaticData.UserViewerID.ToString());
            UIManager.GetInstance().CreateConfirmationDialog(Wizard.Data.SystemText.Get("Profile_0015"), "");
        }

        /// <summary>
        /// Plays the current class's skin animation in AnimateObj. It loads the skin, mask texture
        /// and mask material, builds a stencil mask in front of the Spine skeleton, fires the
        /// skin's motion trigger, shows its line if one exists, then scales the container in.
        /// </summary>
        void onClickAnimate(GameObject btn)
        {
            var charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(curIndex);
            var spineId = charaPrm.skin_id.ToString();
            string spinePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(spineId, ResourcesManager.AssetLoadPathType.ClassCharaSpine);
            string mask = Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_encampment_mask_out", ResourcesManager.AssetLoadPathType.ClassCharaTexture);
            string maskMat = Cute.Toolbox.ResourcesManager.GetAssetTypePath("mt_encampment_mask", ResourcesManager.AssetLoadPathType.ClassCharaMaterial);
            List<string> resPathList = new List<string>();
            // Each path is added to skinList only the first time, so repeated clicks do not list
            // an asset twice.
            if (!skinList.Contains(spinePath))
            {
                resPathList.Add(spinePath);
                skinList.Add(spinePath);
            }
            if (!skinList.Contains(mask))
            {
                resPathList.Add(mask);
                skinList.Add(mask);
            }
            if (!skinList.Contains(maskMat))
            {
                resPathList.Add(maskMat);
                skinList.Add(maskMat);
            }
            var tmp = UIManager.GetInstance();
            tmp.createInSceneCenterLoading();
            // Loads the whole accumulated skinList, not only this click's paths, and builds the
            // scene in the completion callback.
            Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(skinList, () =>
            {
                tmp.closeInSceneCenterLoading();
                var skinPrefab = Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(charaPrm.skin_id.ToString(), ResourcesManager.AssetLoadPathType.ClassCharaSpine, true));
                // If the skin prefab is missing, nothing is built and the close button stays
                // hidden.
                if (skinPrefab != null)
                {
                    BtnCloseAnimate.SetActive(true);
                    // The mask is a new child with a SpriteRenderer on AnimateObj's layer, at
                    // double scale and with the same sorting order as the skeleton mesh.
                    SpriteRenderer maskSr = NGUITools.AddChild(AnimateObj, new GameObject()).AddComponent<SpriteRenderer>();
                    maskSr.gameObject.SetLayer(AnimateObj.layer, true);
                    maskSr.transform.localScale = Vector3.one * 2f;
                    maskSr.sprite = Cute.Toolbox.ResourcesManager.LoadObject<Sprite>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_encampment_mask_out", ResourcesManager.AssetLoadPathType.ClassCharaTexture, true));
                    // Mask and skeleton each get an instantiated material with the same _Stencil
                    // value, so the shared material assets are not changed.
                    Material msk = GameObject.Instantiate(Cute.Toolbox.ResourcesManager.LoadObject<Material>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("mt_encampment_mask", ResourcesManager.AssetLoadPathType.ClassCharaMaterial, true)));
                    msk.SetInt("_Stencil", 2);
                    maskSr.material = msk;
                    maskSr.sortingOrder = 1;
                    maskSr.name = "SpineMask";
                    GameObject skin = NGUITools.AddChild(AnimateObj, skinPrefab);
                    skin.SetLayer(AnimateObj.layer, true);
                    Transform tr = skin.transform;
                    Spine.Unity.SkeletonMecanim spine = tr.GetComponentInChildren<Spine.Unity.SkeletonMecanim>();
                    spine.gameObject.GetComponent<MeshRenderer>().sortingOrder = 1;
                    Animator ator = tr.GetComponentInChildren<Animator>();
                    // Speed is forced to 1 before the trigger so the motion plays at normal rate.
                    ator.speed = 1f;
                    Material material = GameObject.Instantiate(spine.GetComponent<MeshRenderer>().material);
                    material.SetInt("_Stencil", 2);
                    spine.GetComponent<MeshRenderer>().material = material;
                    // The skin data is looked up by the class's skin id with the indexer, so the
                    // dictionary must contain that id.
                    Wizard.ZenvalorSkinData nsd = Wizard.Data.Master.SkinDataDic[charaPrm.skin_id];
                    ator.SetTrigger(nsd.motion_type);
                    var dic = Wizard.Data.Master.EmoteWordDic;
                    // The line is shown only when the skin's line key exists in the emote word
                    // dictionary.
                    if (dic.ContainsKey(nsd.line_text))
                    {
                        string say = dic[nsd.line_text];
                        // Loads the message prefab by path, then adds an instance at a fixed
                        // offset and scale with its panel drawn above the skin.
                        GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/EmotionMessage");
                        GameObject go = NGUITools.AddChild(AnimateObj, GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/EmotionMessage"));
                        go.SetLayer(AnimateObj.layer, true);
                        go.transform.localPosition = new Vector3(0f, -0.5f, 0f);
                        go.transform.localScale = new Vector3(0.004f, 0.004f, 0.004f);
                        UIPanel panel = go.GetComponent<UIPanel>();
                        panel.sortingOrder = 1;
                        panel.depth = 50;
                        go.transform.Find("Scale/MessageLabel").GetComponent<UILabel>().text = say;
                    }

                    // Starts at unit scale and tweens over one second to 500, the same scale
                    // onClickCloseAnimate sets back.
                    AnimateObj.transform.localScale = Vector3.one;
                    iTween.ScaleTo(AnimateObj, iTween.Hash("scale", Vector3.one * 500f, "time", 1, "easetype", iTween.EaseType.easeOutExpo));

                }
            }, true);
        }

        /// <summary>
        /// Shows the main page for index 0 and the class page otherwise, and then always refreshes
        /// the side panel, which depends on the index for both.
        /// </summary>
        void updateUI()
        {
            if (curIndex == 0)
            {
                MainPageObj.SetActive(true);
                ClassPageObj.SetActive(false);
                updateMainPage();
            }
            else
            {
                MainPageObj.SetActive(false);
                ClassPageObj.SetActive(true);
                updateClassPage();
            }
            updateRightPage();
        }

        /// <summary>
        /// Fills the main page from PlayerStaticData and the cached user info: grouped ID, name,
        /// country sprite, degree, emblem and honour textures, then one rank gauge for Unlimited
        /// and one for Rotation.
        /// </summary>
        void updateMainPage()
        {
            // Groups the viewer id by thousands and turns commas into spaces: where the culture's
            // group separator is a comma, 123456789 becomes "123 456 789" before being passed to
            // GetUserIDHidden.
            var userID = string.Format("{0:#,0}", PlayerStaticData.UserViewerID).Replace(",", " ");
            TxtUserID.text = VideoHostingUtil.GetUserIDHidden(userID);
            TxtUserName.text = Wizard.PlayerStaticData.UserName;
            SpSex.spriteName = Wizard.Data.Load.data._userInfo.country_code + "_s";
            if (string.IsNullOrEmpty(Wizard.Data.Load.data._userInfo.country_code))
            {
                SpSex.gameObject.SetActive(false);
            }
            else
            {
                SpSex.gameObject.SetActive(true);
            }
            Wizard.Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(TexDegree, Wizard.PlayerStaticData.UserDegreeID, PlayerStaticData.DegreeTexSize.S);
            Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TexHead, Wizard.PlayerStaticData.UserEmblemID, PlayerStaticData.EmblemTexSize.M);

            Wizard.Data.Master.NtHonourMgr.SetTextureOrMaterial(this.ntHonourTex, NtHonourMgr.UserNtHonourId);

            // The two gauge blocks below are identical apart from the format and the widgets they
            // write.
            Format format = Format.Unlimited;
            int rank = PlayerStaticData.UserRank(format);
            string rankTexPath = rank.ToString("00");
            int nextRankExp = PlayerStaticData.UserNextRankExp(format);
            RankProgressParent1.SetActive(true);
            RankMaster1.SetActive(false);

            // The icon name is the rank with two digits, the same name that initUI requested when
            // the rank was above 0.
            TexCurRank1.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(rankTexPath, ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false) as Texture;
            // At master rank the label shows master points with the master caption; otherwise it
            // shows battle points with the normal caption.
            if (PlayerStaticData.IsMasterRank(format))
            {
                TxtCurRankPoint1.text = PlayerStaticData.UserMasterPoint(format).ToString();

                TxtCurRankTxt1.text = Wizard.Data.SystemText.Get("Nt_Profile_0043");
            }
            else
            {
                TxtCurRankPoint1.text = PlayerStaticData.UserBattlePoint(format).ToString();

                TxtCurRankTxt1.text = Wizard.Data.SystemText.Get("Nt_Profile_0040");
            }

            // At max rank the bar is full, the next-rank caption is hidden and the needed points
            // are blank.
            if (PlayerStaticData.IsMaxRank(format))
            {
                ProgressRank1.value = 1;
                TxtNextRankTxt1.gameObject.SetActive(false);
                TxtNeedRankPoint1.text = "";
            }
            else
            {
                TxtNextRankTxt1.gameObject.SetActive(true);
                int eachRankPoint = PlayerStaticData.UserBattlePointEachRank(format);
                // The bar is points earned in this rank over earned plus still needed: 300 earned
                // with 200 needed gives 300 / 500 = 0.6.
                ProgressRank1.value = (float)eachRankPoint / (float)(eachRankPoint + nextRankExp);
                TxtNeedRankPoint1.text = nextRankExp.ToString();
            }

            Format format2 = Format.Rotation;
            int rank2 = PlayerStaticData.UserRank(format2);
            string rankTexPath2 = rank2.ToString("00");
            int nextRankExp2 = PlayerStaticData.UserNextRankExp(format2);
            RankProgressParent2.SetActive(true);
            RankMaster2.SetActive(false);

            TexCurRank2.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(rankTexPath2, ResourcesManager.AssetLoadPathType.RankIcon_L, true), true, false) as Texture;
            if (PlayerStaticData.IsMasterRank(format2))
            {
                TxtCurRankPoint2.text = PlayerStaticData.UserMasterPoint(format2).ToString();

                TxtCurRankTxt2.text = Wizard.Data.SystemText.Get("Nt_Profile_0043");
            }
            else
            {
                TxtCurRankPoint2.text = PlayerStaticData.UserBattlePoint(format2).ToString();

                TxtCurRankTxt2.text = Wizard.Data.SystemText.Get("Nt_Profile_0040");
            }

            if (PlayerStaticData.IsMaxRank(format2))
            {
                ProgressRank2.value = 1f;
                TxtNextRankTxt2.gameObject.SetActive(false);
                TxtNeedRankPoint2.text = "";
            }
            else
            {
                TxtNextRankTxt2.gameObject.SetActive(true);
                int eachRankPoint = PlayerStaticData.UserBattlePointEachRank(format2);
                ProgressRank2.value = (float)eachRankPoint / (float)(eachRankPoint + nextRankExp2);
                TxtNeedRankPoint2.text = nextRankExp2.ToString();
            }
        }

        /// <summary>
        /// Does nothing on page 0. Otherwise it loads the class art in the background and fills the
        /// level, experience, class name and character name right away.
        /// </summary>
        void updateClassPage()
        {
            if (curIndex != 0)
            {
                var resMgr = Cute.Toolbox.ResourcesManager;
                // charaPrm is captured here, so the base texture uses this call's class even when
                // the load finishes later.
                var charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(curIndex);

                List<string> resPathList = new List<string>();
                resPathList.Add(resMgr.GetAssetTypePath(charaPrm.skin_id.ToString(), ResourcesManager.AssetLoadPathType.ClassCharaBase));
                // The path is added to the owner's load list, but the owner is not locked for this
                // load.
                _mainScript.AddToLoadList(resPathList);
                resMgr.StartCoroutine_LoadAssetGroupAsync(resPathList, () =>
                {
                    // curIndex is read when the load finishes, so the level icon follows whatever
                    // page is selected by then.
                    TexClassRank.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(curIndex.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaIconLevel, true), true, false) as Texture;
                    TexClass.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(charaPrm.skin_id.ToString(), ResourcesManager.AssetLoadPathType.ClassCharaBase, true), true, false) as Texture;
                }, true);

                // Level, progress ratio and experience still needed all come from one call for the
                // current class.
                var exp = CharacterExps.GetClassCharacterExps(curIndex);
                TxtClassRank.text = exp.ClassLv.ToString();
                ExpClassProgressBar.value = exp.ExpRatioInCurrentLv;
                TxtNeedExp.text = exp.ExpRequiredInLvUp.ToString();

                var colorType = charaPrm.ClassColorId;
                var showClassName = !charaPrm.hide_class_name;
                // The class label is blanked when the character hides its class name; both labels
                // then get the class color setting.
                TxtClass.text = showClassName ? GameMgr.GetIns().GetDataMgr().GetClanNameByKey(curIndex) : string.Empty;
                ClassCharaPrm.SetClassLabelSetting(TxtClass, colorType);
                TxtClassName.text = charaPrm.chara_name;
                ClassCharaPrm.SetClassLabelSetting(TxtClassName, colorType);
            }
        }

        /// <summary>
        /// Redraws the side panel: the win count and best streak for the selected page, each class
        /// row's win count and bar scaled against the highest count, a color that highlights the
        /// selected class, and the on/off state of every tab.
        /// </summary>
        void updateRightPage()
        {
            var prmDic = GameMgr.GetIns().GetDataMgr().GetClassPrmDictionary();
            // max starts at 1, so the bar divisions below never divide by zero and all bars are 0
            // when no class has any wins.
            int max = 1;
            int total = 0;
            for (int i = 0; i < itemProgressList.Count; i++)
            {
                // Classes are looked up as i + 1, matching the row order built in initUI.
                int classCharaWin = prmDic[i + 1].GetClassCharaWin();
                total += classCharaWin;
                max = Mathf.Max(max, classCharaWin);

            }
            // The main page shows total wins over all eight classes and the larger of the first
            // two entries' max_successive_win_number; a class page shows that class's own wins and
            // streak.
            if (curIndex == 0)
            {
                TxtWinNum.text = total.ToString();
                TxtMaxWinNum.text = Mathf.Max(Wizard.Data.Load.data._userRank[0].max_successive_win_number, Wizard.Data.Load.data._userRank[1].max_successive_win_number).ToString();
            }
            else
            {
                TxtWinNum.text = prmDic[curIndex].GetClassCharaWin().ToString();
                TxtMaxWinNum.text = prmDic[curIndex].GetContinueWinNumber().ToString();
            }
            for (int i = 0; i < itemProgressList.Count; i++)
            {
                int classId = i + 1;
                ClassWinNumItem progress = itemProgressList[i].GetComponent<ClassWinNumItem>();
                progress.SetSprite("profile_time_use_" + classId.ToString("00"));
                progress.SetSpriteBar("gauge_rank_use_time_" + classId.ToString("00"));
                int classCharaWin = prmDic[i + 1].GetClassCharaWin();
                progress.SetWinNumLabel(classCharaWin);
                // Bars are relative to the top class: with 10, 40 and 0 wins, max is 40 and the
                // bars are 0.25, 1 and 0.
                progress.SetWinNumBar((float)classCharaWin / max);
                // On the main page every row is white; on a class page only the selected class
                // stays white and the rest turn gray.
                if (curIndex == 0)
                {
                    progress.SetSpriteColor(Color.white);
                }
                else
                {
                    if (curIndex == classId)
                    {
                        progress.SetSpriteColor(Color.white);
                    }
                    else
                    {
                        progress.SetSpriteColor(Color.gray);
                    }
                }
            }


            // The all tab is on only for page 0.
            UISprite uIAll = ItemTabAll.GetComponent<UISprite>();
            if (curIndex == 0)
            {
                uIAll.spriteName = "class_tab_00_on";
            }
            else
            {
                uIAll.spriteName = "class_tab_00_off";
            }

            // Tab i is on only when i + 1 equals curIndex, so exactly one tab, this one or the all
            // tab, is on at a time.
            for (int i = 0; i < itemTabList.Count; i++)
            {
                UISprite ui = itemTabList[i].GetComponent<UISprite>();
                if (i + 1 == curIndex)
                {
                    ui.spriteName = "class_tab_0" + (i + 1) + "_on";
                }
                else
                {
                    ui.spriteName = "class_tab_0" + (i + 1) + "_off";
                }
            }
        }
    }
}
