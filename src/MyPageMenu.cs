/*
 * Runs the main menu screen: it builds one page object per footer tab from serialized prefabs,
 * switches between those pages, and drives the startup sequence each time the view opens. onOpen
 * creates the pages and starts Setup, which waits for tutorial effects, card panel textures and
 * background loads before SetupFinish plays the BGM and reports the view ready. Along a second
 * path, OpenNotice leads through OnOpenFreshmanGuide and StartJapenGuide to GetMyPageInfo, which
 * fetches page data, clears unfinished battles or rooms, fills the top bar, then waits for
 * ChangeMenu before notifying every page. The static Instance, IsMyPageRequestEnd and the shared
 * page index constants tie these paths together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;
using Wizard;
using Tutorial;

/// <summary>
/// マイページ
/// </summary>
public partial class MyPageMenu : UIBase
{
    /// <summary>
    /// Delay handed to Stop_Play_BGM when the home BGM starts on the first load, which happens when
    /// no usable custom BGM is set.
    /// </summary>
    private const float TRANSITIONAL_BGM_DELAY_TIME = 0.5f;

    #region インスタンス管理
    /// <summary>
    /// NGUI panel depth for dialogs built by CreateDialogForTutorial; a higher depth draws above
    /// panels with lower depths.
    /// </summary>
    private const int TUTORIAL_DIALOG_DEPTH = 3000;
    /// <summary>
    /// Layer used only by CreateDialogForTutorial; Awake passes the same name as a literal, so both
    /// must change together.
    /// </summary>
    private static readonly string MYPAGE_LAYER_NAME = "MyPage";

    /// <summary>
    /// Assigned in Awake and again in onFirstStart; the static helpers OnMyPageOpen and
    /// SetEnableReloadCard check it for null before using it.
    /// </summary>
    private static MyPageMenu _instance;
    /// <summary>
    /// Collects every asset path this menu loads (tutorial effect files, card panel textures, the
    /// supply card texture) so that UnloadResource can release them as one group.
    /// </summary>
    private List<string> _loadFileList = new List<string>();

    /// <summary>
    /// Per instance, so the BGM choice and the Title view teardown in SetupFinish run only on this
    /// instance's first open.
    /// </summary>
    private bool _isFirstLoad = true;
    /// <summary>
    /// Static, so it outlives instances: the month card dialog in GetMyPageInfo is offered only on
    /// the first pass since the app started.
    /// </summary>
    private static bool isFirstGetMyPageInfo = true;
    #endregion
    #region キャッシュ
    //読み込みが終わったかどうか
    private bool _loadResourceFinish;
    #endregion
    #region インスペクタ参照用
    /// <summary>
    /// Each index is at once a slot in _pagePrefab, _pageInstance and _pageItem and the footer
    /// index passed to UpdateCurrentIndex, so values must stay within 0 to MYPAGE_ITEM_MAX - 1.
    /// </summary>
    public  const int HOME_INDEX    = 0;
    public  const int STORY_INDEX   = 1;
    public  const int BATTLE_INDEX  = 2;
    public  const int ARENA_INDEX   = 3;
    public  const int DECK_INDEX    = 4;
    public  const int SHOP_INDEX    = 5;
    public  const int OTHER_INDEX   = 6;
    // 画面の種類 (開くページのインデックス; ルームは対戦のページから)
    public enum TYPE
    {
        HOME = HOME_INDEX,
        STORY = STORY_INDEX,
        BATTLE = BATTLE_INDEX,
        ARENA = ARENA_INDEX,
        DECK = DECK_INDEX,
        SHOP = SHOP_INDEX,
        OTHER = OTHER_INDEX,
        /// <summary>
        /// ROOM shares its value with BATTLE, so asking for ROOM opens the battle page; because of
        /// the duplicate, turning this value back into a name is ambiguous.
        /// </summary>
        ROOM = BATTLE_INDEX,
    }
    // フッターのページ (インデックスの順)
    public enum PageTab
    {
        Page0 = HOME_INDEX,
        Page1 = STORY_INDEX,
        Page2 = BATTLE_INDEX,
        Page3 = ARENA_INDEX,
        Page4 = DECK_INDEX,
        Page5 = SHOP_INDEX,
        Page6 = OTHER_INDEX,
    }

    /// <summary>
    /// Length of every page array; it must match the seven index constants 0 to 6.
    /// </summary>
    private const int   MYPAGE_ITEM_MAX = 7;

    /// <summary>The pages of the menu, as a view change names them.</summary>
    public enum MENU
    {
        HOME = HOME_INDEX,
        STORY = STORY_INDEX,
        BATTLE = BATTLE_INDEX,
        ARENA = ARENA_INDEX,
        DECK_SELECT = DECK_INDEX,
        SHOP = SHOP_INDEX,
        OTHER = OTHER_INDEX,
    }

    /// <summary>The pages a battle returns to: room matches are on the battle page, conventions on the arena page.</summary>
    public enum MENU_INDEX
    {
        HOME = HOME_INDEX,
        ROOMMATCH = BATTLE_INDEX,
        CONVENTION = ARENA_INDEX,
    }

    /// <summary>
    /// HideNameWindow slides the name window 500 local units left from where it is now;
    /// SetNameBarEnable returns it to _nameWindowDefaultX.
    /// </summary>
    private const float TWEEN_DISTANCE_X_MOVE_NAME_FRAME = 500f;
    private const float TWEEN_DELAY_MOVE_NAME_FRAME = 0.0f;

    /// <summary>
    /// SetBackButtonEnable starts the title and back button 500 units above their resting place and
    /// tweens them down after a 0.1 second delay.
    /// </summary>
    private const float TWEEN_DISTANCE_Y_BACK_BUTTON = 500f;
    private const float TWEEN_DELAY_BACK_BUTTON = 0.1f;

    /// <summary>
    /// Duration shared by every top bar tween in this class.
    /// </summary>
    private const float TWEEN_TIME_TOP_BAR = 0.3f;

    #region マイページアイテムPrefab
    /// <summary>
    /// Filled in Awake from the seven serialized prefab fields, indexed by the page constants.
    /// </summary>
    private GameObject[] _pagePrefab;

    #region マイページアイテム
    //マイページアイテム
    [SerializeField]
    private GameObject _pagePrefabHome;         //ホーム
    [SerializeField]
    private GameObject _pagePrefabSoroPlay;     //ソロプレイ
    [SerializeField]
    private GameObject _pagePrefabBattle;       //バトルプレイ
    [SerializeField]
    private GameObject _pagePrefabArena;        //アリーナ
    [SerializeField]
    private GameObject _pagePrefabCard;         //カード
    [SerializeField]
    private GameObject _pagePrefabShop;         //ショップ
    [SerializeField]
    private GameObject _pagePrefabOther;        //その他

    /// <summary>
    /// Parent of the top bar and all page instances; onOpen and onClose toggle it, and IsVisible
    /// reads its activeInHierarchy.
    /// </summary>
    [SerializeField]
    private GameObject _myPageLayerRoot;
    #endregion
    #endregion
    #endregion
    #region 変数
    /// <summary>
    /// A separate list holding the same elements as the campaign win rewards, cleared and refilled
    /// after each successful my page request in GetMyPageInfo.
    /// </summary>
    private List<Wizard.CampaignRewardInfo> _winnerRewardInfoCopy = new List<Wizard.CampaignRewardInfo>();
    public List<Wizard.CampaignRewardInfo> WinnerRewardInfoCopy
    {
        get { return this._winnerRewardInfoCopy; }
    }

    /// <summary>
    /// Shared home part handed to the home page via SetHomeStatic; it also supplies card load state
    /// and tutorial mode switches.
    /// </summary>
    [SerializeField]
    private MyPageHomeStatic _homeStatic;
    
    #region マイページアイテム
    //マイページアイテム
    private GameObject[]    _pageInstance;
    /// <summary>
    /// Parallel to _pageInstance: entries are null until CreateMyPageItem and again after
    /// DestroyMyPageItem; OpenSetup, LoadResource and GetMyPageInfo iterate it expecting every
    /// entry to be set.
    /// </summary>
    private MyPageItem[]    _pageItem;
    #endregion

    //カレントのインデックス
    private int _currentIndex;
    #region ページ固有変数
    /// <summary>
    /// Typed components looked up from _pageInstance in CreateMyPageItem so that page-specific
    /// calls skip a GetComponent each time.
    /// </summary>
    private MyPageItemBattle _pageItemBattle;
    private MyPageItemHome   _pageItemHome;
    private MyPageItemShop _pageItemShop;
    private MyPageItemArena _pageItemArena;
    private NtMyPageItemCard _pageItemCard;
    private MyPageItemOther _pageItemOther;
    #endregion

    /// <summary>
    /// True when load data reports received invites; OnRequestMyPageLoad and ReceivedInvite rewrite
    /// it, RoomInviteClear clears it.
    /// </summary>
    private bool _isEnableRoomInvite;
    public bool IsEnableRoomInvite { get { return this._isEnableRoomInvite; } }

    /// <summary>
    /// Makes onOpen run its setup once per open; onClose clears it so the next open rebuilds.
    /// </summary>
    private bool _isSetupFinish;
    private Transform _firstGuidEffectParent;
    /// <summary>
    /// While true, the final wait in GetMyPageInfo passes without a ChangeMenu call;
    /// RefreshMyPageInfo sets it for refreshes outside the open sequence.
    /// </summary>
    public bool isRefreshBanner;
    #endregion

    #region アニメーション中か
    /// <summary>
    /// Captured in Awake before any tween moves the window, so SetNameBarEnable always has a fixed
    /// home position to return to.
    /// </summary>
    private float _nameWindowDefaultX;
    #endregion

    #region プロパティ
    /// <summary>
    /// Topbar
    /// </summary>
    public TopBar TopBar { get; set; }
    public MyPageItemOther OtherMenu { get { return this._pageItemOther; } }
    public MyPageItemHome HomeMenu { get { return this._pageItemHome; } }
    public MyPageItemBattle BattleMenu { get { return this._pageItemBattle; } }

    /// <summary>
    /// Setup polls this before finishing the open sequence.
    /// </summary>
    public bool IsCardLoadFinish { get { return this._homeStatic.CardLoadFinish; } }
    /// <summary>
    /// The first guide counts as active for every tutorial step except 100; it blocks the profile
    /// and name window buttons, the month card dialog and the last flag passed to Connect.
    /// </summary>
    public bool IsFirstGuid { get { return !(Data.Load.data._userTutorial.TutorialStep == 100); } }
    public bool IsStoryFirstTips { get; set; }
    public Effect FirstGuidEffect { get; private set; }

    /// <summary>
    /// Static handshake: OnMyPageOpen sets it false and waits; OnRequestMyPageLoad and
    /// OnOpenFreshmanGuide set it true.
    /// </summary>
    public static bool IsMyPageRequestEnd { get; set; }

    public static MyPageMenu Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Indexes _pageItem directly with _currentIndex, so it needs the pages created and a current
    /// index within range.
    /// </summary>
    public bool IsEnableFooterCurrentMenu
    {
        get
        {
            // カレントのアイコンを変えられるかどうか。(トップからストーリーへ画面遷移する時のチュートリアル用)
            return this._pageItem[this._currentIndex].IsEnableFooterCurrentMenu;
        }
    }

    public bool IsVisible{ get { return this._myPageLayerRoot.activeInHierarchy; } }
    public bool IsSetupComplete { get; private set; }
    
    #endregion

    /// <summary>
    /// Set by ChangeMenu and consumed (reset to false) by the final wait in GetMyPageInfo.
    /// </summary>
    private bool _changeMenuCalled;

    #region Awakeメソッド
    /// <summary>
    /// Runs before onOpen, so the prefab table and empty page arrays exist before CreateMyPageItem
    /// fills them; it also builds the top bar once per instance and wires its buttons.
    /// </summary>
    void Awake()
    {
        _instance = this;
        //インスタンスリストの長さをマイページアイテムの長さで初期化
        this._pagePrefab = new GameObject[MYPAGE_ITEM_MAX];

        //インスタンスリストに各ページのインスタンスを設定
        this._pagePrefab[HOME_INDEX]   = this._pagePrefabHome;
        this._pagePrefab[STORY_INDEX]   = this._pagePrefabSoroPlay;
        this._pagePrefab[BATTLE_INDEX]  = this._pagePrefabBattle;
        this._pagePrefab[ARENA_INDEX]   = this._pagePrefabArena;
        this._pagePrefab[DECK_INDEX]    = this._pagePrefabCard;
        this._pagePrefab[SHOP_INDEX]    = this._pagePrefabShop;
        this._pagePrefab[OTHER_INDEX]   = this._pagePrefabOther;

        // Both arrays take the prefab table's length, keeping instance and item slots aligned with
        // the page indices.
        this._pageInstance = new GameObject[this._pagePrefab.Length];
        this._pageItem = new MyPageItem[this._pagePrefab.Length];

        // The top bar is created under this object, given the MyPage layer recursively so it
        // matches the rest of the menu, then moved under the layer root so it hides together with
        // the pages.
        this.TopBar = UIManager.GetInstance().CreateTopBar(this.gameObject, "", UIManager.ViewScene.None);
        UIManager.GetInstance().SetLayerRecursive(this.TopBar.transform, LayerMask.NameToLayer("MyPage"));
        TopBar.BackButtonLabel.text = global::Wizard.Data.SystemText.Get("Common_0137");
        this.TopBar.transform.parent = this._myPageLayerRoot.transform;
        //TopBarのクリスタル購入ボタンのOnClick設定
        this.TopBar.BuyCrystalButton.onClick.Clear();
        this.TopBar.BuyCrystalButton.onClick.Add(new EventDelegate(() => OnClickCrystalBuyButton()));
        //タップされたらプロフィールへ
        UIEventListener.Get(this.TopBar.NameWindowBg).onClick = (g) => { OnClickNameWindow(); };
        // Read here before any tween runs, so it is the untouched resting x.
        this._nameWindowDefaultX = this.TopBar.NameWindowObject.transform.localPosition.x;

        // The personal button opens the profile like the name window does, but it is blocked only
        // by the first guide, not by story tips.
        UIEventListener.Get(this.TopBar.BtnShowPersonal).onClick = (g) =>
        {
            if (this.IsFirstGuid)
            {
                return;
            }
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            var param = new UIManager.ChangeViewSceneParam();
            param.IsUpdateFooterMenuTexture = true;
            // When the profile view takes over, the background magic circle is switched on.
            param.OnChange = () =>
            {
                CommonBackGround.Instance.SetMagicCircle(true);
            };
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Profile, param);
        };
    }
    #endregion
    #region クリスタル購入ボタン(Post, Get)
    /// <summary>
    /// Delegates to UIManager; the true argument is passed through unchanged.
    /// </summary>
    private void OnClickCrystalBuyButton()
    {
        UIManager.GetInstance().CreateCystalBuy(true);
    }
    #endregion
    #region ユーザ名ボタン
    /// <summary>
    /// Ignored while the first guide or story tips run, so the tutorial flow cannot be left via the
    /// profile.
    /// </summary>
    private void OnClickNameWindow()
    {
        if (this.IsFirstGuid || this.IsStoryFirstTips)
        {
            return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        var param = new UIManager.ChangeViewSceneParam();
        param.IsUpdateFooterMenuTexture = true;
        param.OnChange = () =>
        {
            CommonBackGround.Instance.SetMagicCircle(true);
        };
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Profile, param);
    }
    #endregion

    #region Startメソッド
    public override void onFirstStart()
    {
        // Reassigned here as well as in Awake, so Instance points at the most recently started
        // menu.
        _instance = this;
        base.onFirstStart();
    }
    #endregion

    /// <summary>
    /// Pages are built synchronously by OpenSetup before Setup starts, because Setup, LoadResource
    /// and the OpenNotice path all read page items and HomeMenu.
    /// </summary>
    protected override void onOpen()
    {
        base.onOpen();
        this._myPageLayerRoot.SetActive(true);
        if (this._isSetupFinish == false)
        {
            this._isSetupFinish = true;
            // Stays false until FadeOpen, which runs at the end of SetupFinish.
            this.IsSetupComplete = false;
            this.OpenSetup();
            this.StartCoroutine(this.Setup());
            CommonBackGround.Instance.ChangeMyPageBG();
            this.StartCoroutine(this.assetSetting());
        }
    }

    /// <summary>
    /// Closing destroys the pages so the next open rebuilds them, while loaded assets in
    /// _loadFileList stay until OnDestroy.
    /// </summary>
    protected override void onClose()
    {
        base.onClose();
        this._myPageLayerRoot.SetActive(false);
        // マイページアイテム破棄
        this.DestroyMyPageItem();

        this._isSetupFinish = false;
    }

    #region CreateMyPageItemメソッド
    public void OpenSetup()
    {
        // After CreateMyPageItem every slot holds an item, so AttachAtlas can be called on each
        // without a null check.
        this.CreateMyPageItem();
        foreach (var item in this._pageItem)
        {
            item.AttachAtlas();
        }
    }

    /// <summary>
    /// Static coroutine run on view change: it waits for the request flag, reloads the card circle
    /// if CardUpdateFlag was set, then shows the requested page; with no instance the flag is still
    /// cleared and only the footer index moves.
    /// </summary>
    public static System.Collections.IEnumerator OnMyPageOpen(UIManager uiManager, UIManager.ChangeViewSceneParam param)
    {
        // Reset first so a true left over from an earlier request cannot end the wait; only a
        // later set releases it.
        IsMyPageRequestEnd = false;
        while (!IsMyPageRequestEnd)
        {
            yield return null;
        }
        if (Wizard.Data.MyPage.CardUpdateFlag)
        {
            if (Instance != null)
            {
                Instance.ReloadCardCircle();
            }
            Wizard.Data.MyPage.CardUpdateFlag = false;
        }
        if (Instance != null)
        {
            Instance.ChangeMenu(param.MyPageMenuIndex, param.IsCutCardMotion);
        }
        else
        {
            uiManager._Footer.UpdateCurrentIndex(param.MyPageMenuIndex);
        }
    }

    /// <summary>
    /// Instantiates only empty slots, so a second call keeps existing pages; each page sits under
    /// the layer root with a zeroed local transform, is initialized with this menu, and stays
    /// inactive until ChangeMenu shows it.
    /// </summary>
    private void CreateMyPageItem()
    {
        //パーツを生成してリストに追加
        for (int i = 0; i < this._pagePrefab.Length; i++)
        {
            if (this._pageItem[i] == null)
            {
                this._pageInstance[i] = GameObject.Instantiate(this._pagePrefab[i]) as GameObject;
                // Reparenting through transform.parent keeps the world position, so the local
                // position, scale and rotation are reset right after.
                this._pageInstance[i].transform.parent = this._myPageLayerRoot.transform;
                this._pageInstance[i].transform.localPosition = Vector3.zero;
                this._pageInstance[i].transform.localScale = Vector3.one;
                this._pageInstance[i].transform.localRotation = Quaternion.identity;
                this._pageItem[i] = this._pageInstance[i].GetComponent<MyPageItem>();
                this._pageItem[i].Initialize(this);
                this._pageInstance[i].SetActive(false);
            }
        }
        // The typed lookups assume each prefab carries the matching component at its root; a
        // missing one leaves that field null.
        this._pageItemHome = _pageInstance[HOME_INDEX].GetComponent<MyPageItemHome>();
        this._pageItemBattle = this._pageInstance[BATTLE_INDEX].GetComponent<MyPageItemBattle>();
        this._pageItemShop = this._pageInstance[SHOP_INDEX].GetComponent<MyPageItemShop>();
        this._pageItemArena = this._pageInstance[ARENA_INDEX].GetComponent<MyPageItemArena>();
        this._pageItemCard = this._pageInstance[DECK_INDEX].GetComponent<NtMyPageItemCard>();

        this._pageItemHome.SetHomeStatic(this._homeStatic);
        this._pageItemOther = this._pageInstance[OTHER_INDEX].GetComponent<MyPageItemOther>();

        // On a reopen after close the textures are already loaded and are attached directly; on
        // the first open the LoadResource callback assigns them instead.
        if (this._loadResourceFinish)
        {
            this.AttachCardPanelTexture();
        }
    }
    #endregion

    #region DestroyMyPageItemメソッド
    private void DestroyMyPageItem()
    {
        // The guide effect may be parented to a page via SetGuideEffect; moving it out first keeps
        // it from being destroyed along with that page.
        if (this.FirstGuidEffect != null)
        {
            FirstGuidEffect.transform.parent = this._firstGuidEffectParent;
        }

        for (int i = 0; i < this._pageItem.Length; ++i)
        {
            if (this._pageItem[i] != null)
            {
                // OnClose runs before Destroy so each page can tidy up while still alive, and the
                // slot is nulled so CreateMyPageItem rebuilds it.
                this._pageItem[i].OnClose();
                GameObject.Destroy(this._pageItem[i].gameObject);
                this._pageItem[i] = null;
            }
        }

        this._pageItemHome    = null;
        this._pageItemBattle  = null;
        this._pageItemShop    = null;
        this._pageItemArena   = null;
        this._pageItemCard    = null;
    }
    #endregion

    /// <summary>
    /// ゲーム内設定再取得
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator Setup()
    {
        // Order: leave convention mode, show back button and footer, load tutorial effects when
        // needed, load a prefab, clear quest battle data, open notices, start resource loading,
        // then wait on four load flags before SetupFinish.
        Convention.Offline.IsConventionMode = false;

        if (UIManager.GetInstance() != null)
        {
            this.TopBar.SetBackButtonEnable(true);

            if (UIManager.GetInstance()._Footer != null)
            {
                UIManager.GetInstance()._Footer.ShowFooterMenu(true);
            }
        }

        bool finishTutorialResouce = true;
        // When the tutorial is unfinished, the wait holds until the effect data loads; the
        // callback creates FirstGuidEffect at the origin and hides it, and the returned paths join
        // _loadFileList for later unloading.
        if (Data.Load.data._userTutorial.TutorialStep != 100)
        {
            finishTutorialResouce = false;
            this._loadFileList.AddRange(
              GameMgr.GetIns().GetEffectMgr().InitCommonEffect("Json/EffectTutorialData", true, false, false, () =>
              {
                  finishTutorialResouce = true;
                  this.FirstGuidEffect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, Vector3.zero, Quaternion.identity);
                  FirstGuidEffect.gameObject.SetActive(false);
              })
            );
        }
        // With tutorial step 100 the flag starts true and this loop never yields.
        while (!finishTutorialResouce)
        {
            yield return null;
        }

        // プレハブロードのみチュートリアルに影響があるので別に行う
        GameMgr.GetIns().GetPrefabMgr().Load("Prefab/UI/Menu/CardPanelMaintenancePlate");

        // Cleared before any page draws a battle icon, as the comment on RefreshStaticData notes.
        RefreshStaticData();
        // OpenNotice eventually starts GetMyPageInfo, so the my page request runs alongside the
        // load waits below.
        this.OpenNotice();

        // Only the first open of this instance starts the load; later opens go through the
        // reattach branch in CreateMyPageItem.
        if (!this._loadResourceFinish)
        {
            this.LoadResource();
        }
        while (!this._loadResourceFinish)
        {
            yield return null;
        }

        // Card, background LOD and home background loads are polled each frame;
        // OnOpenFreshmanGuide can mark the home background done on its own.
        while (!this.IsCardLoadFinish)
        {
            yield return null;
        }
        while (!CommonBackGround.Instance.IsFinishLod)
        {
            yield return null;
        }
        while (!this.HomeMenu.isBgLoadFinish)
        {
            yield return null;
        }

        // マイページ取得完了待ち
        yield return StartCoroutine(this.SetupFinish());
    }
    private void RefreshStaticData()
    {
        // ノービス・バトルデータをクリアしておく(バトルアイコンの表示でnullを参照しないように)
        GameMgr.GetIns().GetDataMgr().SetQuestBattleData(null);
    }

    #region SetupFinishメソッド
    /// <summary>
    /// Only the first load picks the BGM and tears down the Title view; later opens go straight to
    /// FadeOpen.
    /// </summary>
    private System.Collections.IEnumerator SetupFinish()
    {
        if (this._isFirstLoad)
        {
            this._isFirstLoad = false;
            // 画面遷移のBGM(トップから)
            if (Wizard.Data.MyPage.data != null && Wizard.Data.MyPage.data.IsExistCustomMain && Wizard.Data.MyPage.data.customMainBgmId > 0)
            {
                // For example, with customMainBgmId 5 found in master whose bgm_id differs from
                // the playing track, the current track is unloaded, the new one loaded and played
                // in the load callback; a matching bgm_id plays directly; no match or no custom
                // main falls back to the home BGM after 0.5 seconds.
                var bgmData = Wizard.Data.Master.bgmDatas.Find((d) => d.id == Wizard.Data.MyPage.data.customMainBgmId);
                if (bgmData != null)
                {
                    if (bgmData.bgm_id != Toolbox.AudioManager.bgmName)
                    {
                        GameMgr.GetIns().GetSoundMgr().UnloadBGM(Toolbox.AudioManager.bgmName);
                        GameMgr.GetIns().GetSoundMgr().LoadBGM(bgmData.bgm_id, () =>
                        {
                            GameMgr.GetIns().GetSoundMgr().PlayBGM(bgmData.bgm_id, 0.0f, 0);
                        });
                    }
                    else
                    {
                        GameMgr.GetIns().GetSoundMgr().PlayBGM(bgmData.bgm_id, 0.0f, 0);
                    }
                }
                else
                {
                    GameMgr.GetIns().GetSoundMgr().Stop_Play_BGM(Bgm.BGM_TYPE.HOME, null, TRANSITIONAL_BGM_DELAY_TIME);
                }
            }
            else
            {
                GameMgr.GetIns().GetSoundMgr().Stop_Play_BGM(Bgm.BGM_TYPE.HOME, null, TRANSITIONAL_BGM_DELAY_TIME);
            }
            // The Title view is destroyed only once the current background particle effect reports
            // its setup finished, so the new background is ready when the title leaves.
            ParticleSystem bgEffect = CommonBackGround.Instance.GetBgEffectNow(CommonBackGround.Instance.BGType);
            while (!bgEffect.GetComponent<EffectSetUp>().isFinished)
            {
                yield return null;
            }
            UIManager.GetInstance().DestroyView(UIManager.ViewScene.Title);
            this.FadeOpen();
        }
        else
        {
            this.FadeOpen();
        }
    }
    #endregion
    #region FadeOpenメソッド
    /// <summary>
    /// Both branches of SetupFinish end here, marking setup complete and telling UIManager the view
    /// can show.
    /// </summary>
    private void FadeOpen()
    {
        this.IsSetupComplete = true;
        UIManager.GetInstance().OnReadyViewScene(true);
    }
    #endregion

    #region 破壊処理
    protected override void OnDestroy()
    {
        // Unloads the asset group first, then destroys the pages, then resets the asset bundle
        // settings for the next scene.
        base.OnDestroy();

        this.UnloadResource();
        this.DestroyMyPageItem();

        // マイページからの遷移時アセットグループ解除
        resetAssetBaundleSetting();
    }
    #endregion

    #region 更新処理
    void Update()
    {
    }

    #region バックキー処理
    void BackKeyCheck()
    {
        //バックキー処理はTopBar外で処理するので今は何もしません
    }
    #endregion
    #endregion

    #region Setup
    /// <summary>
    /// Only footer button 1, the story page, stays enabled, and both purchase buttons are disabled.
    /// </summary>
    public void SetFirstTipsDisanable()
    {
        Footer footer = UIManager.GetInstance()._Footer;
        for (int i = 0; i < footer._underButtons.Length; ++i)
        {
            if (i == 1)
            {
                footer.SetButtonEnable(i, true);
            }
            else
            {
                footer.SetButtonEnable(i, false);
            }
        }

        this.TopBar.BuyCrystalButton.isEnabled = false;
        this.TopBar.BuyRupyButton.isEnabled = false;
        
    }

    private System.Collections.IEnumerator OpenFirstTipsAndGuid(FirstTips.TipsType type)
    {
        // Tutorial mode is set before any dialog appears so the footer and purchase buttons are
        // already locked.
        SetTutorialMode();
        this._pageItemHome.SetGiftReceiveTutorialMode();

        // チュートリアル開始の会話
        bool finishTips = false;
        // The opening talk runs only while the saved value is 0; it is set to 1 afterwards, so
        // later runs skip straight to the dialog.
        if (Toolbox.SavedataManager.GetInt("NT_FIRSTTIPS") == 0)
        {
            UIManager.GetInstance().StartFirstTips(type, () => { finishTips = true; });
        }
        else
        {
            finishTips = true;
        }
        while (!finishTips)
        {
            yield return null;
        }
        Toolbox.SavedataManager.SetInt("NT_FIRSTTIPS", 1);

        // The tutorial dialog has a single OK button; when it closes, the guide effect moves to
        // the gift button.
        var dialog = CreateDialogForTutorial();
        dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Dia_Home_001_Title"));
        dialog.SetText(Wizard.Data.SystemText.Get("Tutorial_0010"));
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

        dialog.OnClose = () =>
            {
                this._pageItemHome.SetGuideEffectToGiftButton();
            };

        this.SetGuideToOkOnlyDialog(dialog);

        this._pageItemHome.SetFirstTips();
    }

    /// <summary>
    /// After the delay the guide points at the dialog only if the dialog still exists.
    /// </summary>
    private System.Collections.IEnumerator FirstGuideDelay(DialogBase dialog, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        if (dialog != null)
        {
            SetGuideToOkOnlyDialog(dialog);
        }
        yield break;
    }

    public void SetGuideToOkOnlyDialog(DialogBase dialog)
    {
        // Puts the guide 95 units left of the OK button, turned -90 degrees; += keeps earlier
        // close-start handlers, and on closing the effect moves under this object's parent and
        // hides so it outlives the dialog.
        SetGuideEffect(dialog.Btn1GameObject.transform, new Vector3(-95f, 0, 0), -90f);
        dialog.OnCloseStart += () =>
        {
            FirstGuidEffect.transform.parent = this.transform.parent;
            FirstGuidEffect.gameObject.SetActive(false);
        };
    }
    
    
    /// <summary>
    /// Every footer button loses its colour-change enable, purchase buttons turn off, the home part
    /// enters tutorial mode, and the arena badge and solo play icon are refreshed or hidden.
    /// </summary>
    public void SetTutorialMode()
    {
        Footer footer = UIManager.GetInstance()._Footer;
        for (int i = 0; i < footer._underButtons.Length; ++i)
        {
            footer.SetButtonEnableColorChange(i, false);
        }

        this.TopBar.BuyCrystalButton.isEnabled = false;
        this.TopBar.BuyRupyButton.isEnabled = false;
        this._homeStatic.SetTutorialMode();
        UIManager.GetInstance()._Footer.UpdateArenaBadgeIcon();
        UIManager.GetInstance()._Footer.SoloPlayIconDisp(false);
    }

    /// <summary>
    /// Reverses only the purchase buttons and the home part; footer buttons are restored by
    /// FinishFirstTips.
    /// </summary>
    public void FinishTutorialMode()
    {
        this.TopBar.BuyCrystalButton.isEnabled = true;
        this.TopBar.BuyRupyButton.isEnabled = true;
        this._homeStatic.FinishFirstTips();
    }

    /// <summary>
    /// Static, so it works without an instance: depth 3000, the MyPage layer applied recursively
    /// and to the back view.
    /// </summary>
    public static DialogBase CreateDialogForTutorial()
    {
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
        var layer = LayerMask.NameToLayer(MYPAGE_LAYER_NAME);
        dialog.SetPanelDepth(TUTORIAL_DIALOG_DEPTH);
        dialog.gameObject.SetLayer(layer, true);
        dialog.SetBackViewLayer(layer);
        return dialog;
    }

    public void FinishFirstTips()
    {
        // Does nothing once the tutorial step reaches 100, so it acts only during the first guide.
        if (!this.IsFirstGuid)
        {
            return;
        }
        this.ResetFirstGuide();
        Footer footer = UIManager.GetInstance()._Footer;
        for (int i = 0; i < footer._underButtons.Length; ++i)
        {
            footer.SetButtonEnableColorChange(i, true);
        }

        this.TopBar.BuyCrystalButton.isEnabled = true;
        this.TopBar.BuyRupyButton.isEnabled = true;

        this._pageItemHome.FinishFirstTips();
    }

    public void ResetFirstGuide()
    {
        // Stops the effect and returns it to its stored parent, so a later page destroy cannot
        // take it along.
        if (this.FirstGuidEffect != null)
        {
            FirstGuidEffect.Stop();
            this.FirstGuidEffect.transform.parent = this._firstGuidEffectParent;
        }
    }
    #endregion

    #region Requestメソッド
    /// <summary>
    /// マイページデータ取得（2010）
    /// </summary>
    private System.Collections.IEnumerator GetMyPageInfo()
    {
        // NetworkManagerの生成を待つ
        while (Toolbox.NetworkManager == null && !Global.IS_LOAD_ALLDONE) yield return null;

        // The wait above ends once NetworkManager exists or all loading is done; currency, rank
        // and battle point stay hidden until the new data arrives.
        this.TopBar.NameLabel.text = global::Wizard.PlayerStaticData.UserName;
        this.TopBar.RupyLabel.gameObject.SetActive(false);
        this.TopBar.CrystalLabel.gameObject.SetActive(false);
        this.TopBar.RankTexture.gameObject.SetActive(false);
        this.TopBar.SetActiveBattlePoint(false);

        var uiMgr = UIManager.GetInstance();
        // The centre loading indicator stays up through the request and any battle or room
        // cleanup, closing before the top bar is filled.
        uiMgr.createInSceneCenterLoading(false, false, true);

        // 起動時のログ送信
        if (TaskManager.GetInstance().IsMyPageSend())
        {
            Wizard.LocalLog.SendLastTraceLog();
        }

        // 月初日更新
        yield return StartCoroutine(Wizard.MasterResetMonthTask.MasterReset());

        // Connect calls OnRequestMyPageLoad when done, which releases OnMyPageOpen; the loop after
        // it waits for an OK result code.
        var task = GameMgr.GetIns().GetMyPageTask();
        task.SetParameter();
        yield return StartCoroutine(Toolbox.NetworkManager.Connect(task, this.OnRequestMyPageLoad, null, null, true, false, !this.IsFirstGuid));

        while (!task.isServerResultCodeOK())
        {
            yield return null;
        }

        // Refilled from the response so WinnerRewardInfoCopy matches the latest data.
        this._winnerRewardInfoCopy.Clear();
        foreach (var reward in Wizard.Data.MyPage.data.CampaignBattleWin.RewardList)
        {
            _winnerRewardInfoCopy.Add(reward);
        }

        bool finishDeckInfoTask = false;
        // Waits for the home part's centre card creation callback before the purchase checks.
        this._homeStatic.CenterCardCreateStart(() => { finishDeckInfoTask = true; });
        while (!finishDeckInfoTask)
        {
            yield return null;
        }

        // 課金関連のチェック
        if (MonthCardInfoTask.monthCardInfo == null)
        {
            // Month card info is fetched only when none is cached, and purchase reward data only
            // when absent or when a special product id is set; both reuse OnRequestMyPageLoad as
            // callback.
            var monthTask = new MonthCardInfoTask();
            yield return StartCoroutine(Toolbox.NetworkManager.Connect(monthTask, this.OnRequestMyPageLoad, null, null, true, false, !this.IsFirstGuid));

            while (!task.isServerResultCodeOK())
            {
                yield return null;
            }
        }
        if (PurchaseRewardTask.DetailData == null
        || !string.IsNullOrEmpty(PurchaseRewardTask.DetailData.SpecialProductId))
        {
            var purchaseTask = new PurchaseRewardTask();
            yield return StartCoroutine(Toolbox.NetworkManager.Connect(purchaseTask, this.OnRequestMyPageLoad, null, null, true, false, !this.IsFirstGuid));

            while (!task.isServerResultCodeOK())
            {
                yield return null;
            }
        }

        // 購入可能かどうか
        if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.RECHARGE_FLAG) && !this.IsFirstGuid)
        {
            // The month card dialog opens only with the recharge flag on, outside the first guide,
            // with info present and not received, on the first pass since launch; the last entry
            // date is saved under Month_Card.
            var monthCardInfo = MonthCardInfoTask.monthCardInfo;
            if (monthCardInfo != null && !monthCardInfo.recieved && isFirstGetMyPageInfo)
            {
                Toolbox.SavedataManager.SetString("Month_Card", Data.Load.data._lastEntryDate.ToShortDateString());
                UIManager.GetInstance().CreateShopMonthCard();
            }
        }

        isFirstGetMyPageInfo = false;

        this.TopBar.RupyLabel.gameObject.SetActive(true);
        this.TopBar.CrystalLabel.gameObject.SetActive(true);

        // 放置されたバトルは終わらせておく
        if (Wizard.Data.MyPage.data.IsExistUnfinishedBattle)
        {
            // An unfinished battle waits BattleFinishWaitTime milliseconds of wall clock, e.g.
            // 3000 gives about three seconds of frames, then sends the finish task; a recovery
            // status of 1 also cleans up the room.
            var startTime = System.DateTime.Now;
            while ((System.DateTime.Now - startTime).TotalMilliseconds < Wizard.Data.MyPage.data.BattleFinishWaitTime)
            {
                yield return null;
            }

            var finishTask = new MyPageFinishBattleTask();
            finishTask.SetParameter();
            yield return StartCoroutine(Toolbox.NetworkManager.Connect(finishTask));

            while (!task.isServerResultCodeOK())
            {
                yield return null;
            }

            if (Data.Load.data.RoomRecoveryStatus == 1)
            {
                yield return CleanUpRoom();
            }
        }
        else if (Wizard.Data.MyPage.data.IsExistUnfinishedRoom)
        {
            // With no unfinished battle, an unfinished room alone still goes through CleanUpRoom.
            yield return this.CleanUpRoom();
        }

        uiMgr.closeInSceneCenterLoading(true, false);

        this.TopBar.RankTexture.gameObject.SetActive(true);
        this.TopBar.SetActiveBattlePoint(true);
        
        // One format drives both the rank texture and the points shown below.
        var format = PlayerStaticData.HighRankFormat();

        PlayerStaticData.LoadUserRankTexture(format);

        // The emblem stays hidden while its texture is set and the rank icon possibly loads, then
        // is shown.
        MonoUtils.SetActive(TopBar.EmblemTexture, false);
        Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TopBar.EmblemTexture, PlayerStaticData.UserEmblemID, PlayerStaticData.EmblemTexSize.M);

        // If the rank texture is still empty, the small rank icon is loaded by its two-digit name
        // (rank 7 gives "07") and attached in the callback.
        if (TopBar.RankTexture.mainTexture == null)
        {
            yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetAsync(
                Cute.Toolbox.ResourcesManager.GetAssetTypePath(PlayerStaticData.UserRank(format).ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S),
                () =>
                {
                    PlayerStaticData.AttachUserRankTexture(TopBar.RankTexture, PlayerStaticData.RankTexSize.S);
                }));
        }
        MonoUtils.SetActive(TopBar.EmblemTexture, true);

        // Master rank shows the highest master points over all formats; otherwise the high battle
        // points of the chosen format.
        if (PlayerStaticData.IsMasterRank(format))
        {
            this.TopBar.SetBattlePoint(PlayerStaticData.UserMasterPointHighAllFormat(), PlayerStaticData.IsMasterRank(format));
        }
        else
        {
            this.TopBar.SetBattlePoint(PlayerStaticData.UserBattlePointHighFormat(), PlayerStaticData.IsMasterRank(format));
        }

        // Pages are told about new data only after ChangeMenu has run or a refresh was asked for;
        // clearing the flag makes the next pass wait again.
        while (!this._changeMenuCalled && !this.isRefreshBanner)
        {
            yield return null;
        }
        this._changeMenuCalled = false;

        foreach (var item in this._pageItem)
        {
            item.OnMyPageInfoReceive();
        }

        // 購入ボタン表示制御
        if (!Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.RECHARGE_FLAG))
        {
            // Crystal purchase button visibility follows the recharge flag on every pass.
            MonoUtils.SetActive(this.TopBar.BuyCrystalButton, false);
        } else {
            MonoUtils.SetActive(this.TopBar.BuyCrystalButton, true);
        }
    }

    private IEnumerator CleanUpRoom()
    {

        // Only a success result rebuilds the room connection; any other code leaves the method
        // with nothing done.
        var roomParamTask = new OpenRoomBattleGetRecoveryParamTask();

        yield return StartCoroutine(Toolbox.NetworkManager.Connect(roomParamTask));

        switch (roomParamTask.GetResultCode())
        {
            case (int)WizardConstant.ResultCode.RESULT_SUCCESS:
                //Hostか否か
                Wizard.RoomMatch.RoomConnectController.PositionMode posMode = roomParamTask.IsOwner ?
                                                                       Wizard.RoomMatch.RoomConnectController.PositionMode.Host :
                                                                       Wizard.RoomMatch.RoomConnectController.PositionMode.Guest;
                var bp = roomParamTask.BattleParameterInstance;

                //roomid
                string roomId = roomParamTask.RoomID;

                Wizard.RoomMatch.RoomConnectController.InitializeParameter param =
                    new Wizard.RoomMatch.RoomConnectController.InitializeParameter(posMode, bp, roomId);
                Wizard.RoomMatch.RoomConnectController connectController = new Wizard.RoomMatch.RoomConnectController(param);

                connectController.InitPlayerController();

                // The node server URL must be set before ConnectRecoveryRoom runs, then the room
                // is exited as host or guest and convention mode is cleared.
                Cute.CustomPreference.SetNodeServerURL(roomParamTask.NodeURL);
                //コネクションスタート
                yield return UIManager.GetInstance().StartCoroutine(connectController.ConnectRecoveryRoom(roomParamTask));
                yield return StartCoroutine(Wizard.Title.RoomRecovery.RoomExitCoroutineNt(roomParamTask.IsOwner, connectController, roomParamTask));
                Convention.Offline.IsConventionMode = false;
                break;
        }
    }
    #endregion

    #region リスポンス受け取り
    #region OnRequestMyPageLoad
    /// <summary>
    /// マイページロード済
    /// </summary>
    private void OnRequestMyPageLoad(NetworkTask.ResultCode error)
    {
        // マイページシーン中でのみ表示
        if (Data.Load.data._receiveInviteCount > 0)
        {
            // Completion callback of every my page Connect: it sets the invite flag from the
            // receive count, forces the footer invite icon on when oc_inivite_data_count is
            // positive, refreshes currencies and releases OnMyPageOpen.
            this._isEnableRoomInvite = true;
        }
        else
        {
            this._isEnableRoomInvite = false;
        }

        if (OCFastCompetitionManager.GetInstance().oc_inivite_data_count > 0)
        {
            UIManager.GetInstance()._Footer.InviteIconDisp(true);
        }
        else
        {
            UIManager.GetInstance()._Footer.InviteIconDisp(this._isEnableRoomInvite);
        }

        UpdateCrystalCount();
        UpdateRupyCount();

        IsMyPageRequestEnd = true;
    }
    #endregion
    #endregion
    #region リソース
    #region LoadResourceメソッド
    /// <summary>
    /// Gathers each page's card panels that have a file path and a texture, loads them as one
    /// group, and assigns textures in the callback that also sets _loadResourceFinish.
    /// </summary>
    private void LoadResource()
    {
        var uiManager = UIManager.GetInstance();
        var resourceManager = Cute.Toolbox.ResourcesManager;

        var fileList = new List<string>();

        var cardPanelList = new List<MyPageCardPanel>();
        foreach (var item in this._pageItem)
        {
            foreach (var card in item.CardPanelList)
            {
                if (!string.IsNullOrEmpty(card.FilePath) && card.Texture != null)
                {
                    string path = card.GetResourcePath();
                    
                    // ランクバナーのみ、ダウンロードファイルから変換
                    if (Instance != null && Instance.BattleMenu != null && card == Instance.BattleMenu._rankMatchCardPanel)
                    {
                        // Only the rank match panel swaps to the image name from
                        // NtActivityManager, and only when that name is set.
                        var ntMatter = NtActivityManager.GetInstance().MypageRankBattleImg;
                        if (!string.IsNullOrEmpty(ntMatter))
                        {
                            path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(ntMatter, ResourcesManager.AssetLoadPathType.CardMenu);
                        }
                    }
                    
                    
                    this._loadFileList.Add(path);
                    fileList.Add(path);
                    cardPanelList.Add(card);
                    // One view change lock per panel; the callback releases one per panel, so the
                    // count balances once the group load completes.
                    uiManager.Force_Increment_LockCountChangeView();
                }
            }
        }

        // The supply card texture joins the group without a panel or lock, so it is loaded but not
        // assigned here.
        var supplyCardPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(ShopSupplyCardPanel.SPECIAL_SUPPLY_CARD_PANEL_TEXTURE_NT, Cute.ResourcesManager.AssetLoadPathType.UiDownLoad);
        this._loadFileList.Add(supplyCardPath);
        fileList.Add(supplyCardPath);

        resourceManager.StartCoroutine_LoadAssetGroupSync(fileList, () =>
        {
            this._loadResourceFinish = true;
            for (int i = 0, n = cardPanelList.Count; i < n; ++i)
            {
                var card = cardPanelList[i];
                card.Texture.mainTexture = resourceManager.LoadObject(card.GetResourcePath(true), true, false) as Texture;
                uiManager.Force_Decrement_LockCountChangeView();
            }
        });
    }

    /// <summary>
    /// Same filter as LoadResource, but each panel attaches from already loaded assets through its
    /// own method.
    /// </summary>
    private void AttachCardPanelTexture()
    {
        foreach (var item in this._pageItem)
        {
            foreach (var card in item.CardPanelList)
            {
                if (!string.IsNullOrEmpty(card.FilePath) && card.Texture != null)
                {
                    card.AttachCardPanelTexture();
                }
            }
        }
    }
    #endregion
    #region UnloadResourceメソッド
    private void UnloadResource()
    {
        // Clearing after removal keeps a second call from removing the same paths again.
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(this._loadFileList);
        this._loadFileList.Clear();
    }
    #endregion
    #endregion

    #region カード
    public void ReloadCardCircle()
    {
        // Reload is handed to the home part, which owns the card circle.
        this._homeStatic.ReloadCardCircle();
    }

    public static void SetEnableReloadCard()
    {
        // With no instance the flag is left untouched; OnMyPageOpen reads and clears it on the
        // next open.
        if (Instance == null)
        {
            return;
        }
        Wizard.Data.MyPage.CardUpdateFlag = true;
    }

    public int GetDetailCardCount()
    {
        // Count comes from the home part.
        return _homeStatic.GetDetailCardCount();
    }
    #endregion

    #region トップバー操作
    private void HideNameWindow()
    {
        // The target is relative to the current x, so two calls in a row move the window 1000
        // units left.
        iTween.MoveTo(this.TopBar.NameWindowObject, iTween.Hash(
            "x", this.TopBar.NameWindowObject.transform.localPosition.x - TWEEN_DISTANCE_X_MOVE_NAME_FRAME,
            "time", TWEEN_TIME_TOP_BAR,
            "delay", TWEEN_DELAY_MOVE_NAME_FRAME,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutExpo
        ));
    }

    public void RemoveTween(GameObject obj)
    {
        // Destroying the iTween component stops its running tween, so a new tween on the object
        // starts clean.
        iTween itween = obj.GetComponent<iTween>();
        if (itween != null)
        {
            GameObject.Destroy(itween);
        }
    }
    /// <summary>
    /// 戻るボタンのみを表示する
    /// </summary>
    public void SetBackButtonEnable()
    {
        // Hides the name bar, shows the back button, stops old tweens and restores positions
        // before the title and button drop in.
        this.HideNameWindow();

        this.TopBar.SetBackButtonActive(true);

        this.RemoveTween(this.TopBar.TitleObject.gameObject);
        this.RemoveTween(this.TopBar.BackButton.gameObject);

        // Positions are restored before MoveFrom so the 500 unit offset counts from the resting
        // place, not from a half-finished tween.
        this.TopBar.RestorePosition();
        iTween.MoveFrom(this.TopBar.TitleObject, iTween.Hash(
            "y", this.TopBar.TitleObject.transform.localPosition.y + TWEEN_DISTANCE_Y_BACK_BUTTON,
            "time", TWEEN_TIME_TOP_BAR,
            "delay", TWEEN_DELAY_BACK_BUTTON,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutExpo
        ));
        iTween.MoveFrom(this.TopBar.BackButton.gameObject, iTween.Hash(
            "y", this.TopBar.BackButton.transform.localPosition.y + TWEEN_DISTANCE_Y_BACK_BUTTON,
            "time", TWEEN_TIME_TOP_BAR,
            "delay", TWEEN_DELAY_BACK_BUTTON,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutExpo
        ));
    }

    /// <summary>
    /// 戻るボタンを表示しない
    /// </summary>
    public void SetNameBarEnable()
    {
        // Returns to the x captured in Awake with no delay, whatever earlier HideNameWindow calls
        // did.
        iTween.MoveTo(this.TopBar.NameWindowObject, iTween.Hash(
            "x", this._nameWindowDefaultX,
            "time", TWEEN_TIME_TOP_BAR,
            "delay", 0,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutExpo
        ));
        this.TopBar.SetBackButtonActive(false);
        this.TopBar.ChangeNameWindowMode();
    }
    #endregion
    #region メニュー制御
    /// <summary>
    /// メニュー切替
    /// </summary>
    /// <param name="index"></param>
    public void ChangeMenu(int index, bool isCutCardMotion = false)
    {
        // Order: footer index, tutorials cleared, name bar, back handler reset, hide the old page,
        // show the new one; an index out of range hides the old page, shows nothing, yet is still
        // stored in _currentIndex.
        UIManager.GetInstance()._Footer.UpdateCurrentIndex(index);

        //ネームバー
        Tutorial.NtTutorialMgr.Instance.ClearLastTutorials();

        this.SetNameBarEnable();

        SetDefaultBackButtonHandler();

        if (this._currentIndex >= 0 && this._currentIndex < this._pageItem.Length)
        {
            this._pageItem[this._currentIndex].Hide();
        }

        //インデックス更新
        this._currentIndex = index;

        if (index >= 0 && index < this._pageItem.Length)
        {
            this._pageItem[index].Show(isCutCardMotion);
        }

        // The magic circle is on for every page but home, e.g. index 0 gives
        // SetMagicCircle(false).
        bool enableMagicCircle = index == MyPageMenu.HOME_INDEX;
        CommonBackGround.Instance.SetMagicCircle(!enableMagicCircle);

        Convention.Offline.IsConventionMode = false;

        // Lets the final wait in GetMyPageInfo go on.
        this._changeMenuCalled = true;
    }

    public void SetDefaultBackButtonHandler()
    {
        // The default back action re-shows the current page without card motion and restores the
        // name bar.
        this.TopBar.SetBackButtonEvent(null, UIManager.ViewScene.None, new EventDelegate(() =>
        {
            this._pageItem[this._currentIndex].Show(false);
            this.SetNameBarEnable();
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);
        }));
    }
    #endregion
    #region プレイページ
    //プレイ各種Page遷移メソッド

    #region バトルページ
    public void GoToRoomMatch()
    {
        // Back button shown first so the top bar is in its sub-page state before the battle page
        // switches.
        this.SetBackButtonEnable();
        this._pageItemBattle.GoToRoomMatch();
    }
    #endregion

    #region アリーナページ
    public void GoToArenaNewModeMenu()
    {
        // Arena page calls like these need the pages created; _pageItemArena is null before
        // CreateMyPageItem.
        this._pageItemArena.GoToNewModeMenu();
    }
    /// <summary>
    /// コロシアム
    /// </summary>
    /// <param name="isColosseumTask">タブ選択しない場合True</param>
    public void GoToColosseum(bool isColosseumTask = true)
    {
        this._pageItemArena.GoToColosseum(isColosseumTask);
    }
    /// <summary>
    /// コンベンション一覧表示
    /// </summary>
    public void GoToConventionListMenu()
    {
        this._pageItemArena.GoToConventionListMenu();
    }
    /// <summary>
    /// コンベンション戦開始選択画面表示
    /// </summary>
    /// <param name="conventionInfo"></param>
    public void GoToConventionActionMenu(ConventionInfo conventionInfo)
    {
        this._pageItemArena.GoToConventionActionMenu(conventionInfo);
    }

    /// <summary>
    /// 今すぐやろう戦アクションメニュー表示
    /// </summary>
    public void GoToGatheringActionMenu()
    {
        this._pageItemArena.GoToGatheringMenu();
    }
    #endregion

    #region ショップページ
    public void GoToShopSupply()
    {
        this._pageItemShop.GoToShopSupply();
    }
    public void GoToShopCard()
    {
        this._pageItemShop.GoToShopCard();
    }

    public void UpdateMonthCardTab()
    {
        // Null-checked because it may run while the pages are destroyed.
        if (this._pageItemShop != null)
        {
            this._pageItemShop.UpdateMonthCardTab();
        }
    }
    #endregion

    #region デッキページ
    public void GoToCardDeck()
    {
        this._pageItemCard.GoToCardDeck();
    }

    #endregion
    #endregion

    private static UIManager.ChangeViewSceneParam CreateMyPageChangeParam(int index, bool isCutCard)
    {
        // Parameter for switching to the my page view at a given page with a footer texture
        // update.
        return new UIManager.ChangeViewSceneParam { MyPageMenuIndex = index, IsCutCardMotion = isCutCard, IsUpdateFooterMenuTexture = true };
    }

    public static void ChangeSceneAndBuyCard(System.Action onChange)
    {
        // Once the view change finishes, the static Instance opens the card shop and onChange
        // runs, so an instance must exist by then.
        var param = CreateMyPageChangeParam(SHOP_INDEX, true);
        param.OnFinishChangeView = () =>
        {
            Instance.GoToShopCard();
            onChange.Call();
        };
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
    }

    public static void ChangeSceneAndBuySupply(System.Action onChange)
    {
        // Unlike ChangeSceneAndBuyCard, the footer index moves before the view change starts.
        UIManager.GetInstance()._Footer.UpdateCurrentIndex(SHOP_INDEX);
        var param = CreateMyPageChangeParam(SHOP_INDEX, true);
        param.OnFinishChangeView = () =>
        {
            Instance.GoToShopSupply();
            onChange.Call();
        };
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
    }

    /// <summary>
    /// バナー表示
    /// </summary>
    public void ShowBanner()
    {
        // Home calls here are skipped while the pages are destroyed.
        if (this._pageItemHome != null)
        {
            this._pageItemHome.ShowBanner();
        }
    }

    /// <summary>
    /// バナー非表示
    /// </summary>
    public void HideBanner()
    {
        if (this._pageItemHome != null)
        {
            this._pageItemHome.HideBanner();
        }
    }

    public void RoomInviteClear()
    {
        this._isEnableRoomInvite = false;
    }

    public void OnReadGift()
    {
        if (this._pageItemHome != null)
        {
            this._pageItemHome.OnReadGift();
        }
    }

    #region UIメソッド
    public void UpdateCrystalCount()
    {
        UIManager.GetInstance().UpDateCrystalNum();
    }

    public void UpdateRupyCount()
    {
        UIManager.GetInstance().UpDateRupyNum();
    }

    public void UpdateMissionCount()
    {
        if (this._pageItemHome != null)
        {
            this._pageItemHome.UpdateMissionNumber();
        }
    }

    [SerializeField]
    private MyPageMaintenanceNotification _maintenanceNotificationPrefab;
    private MyPageMaintenanceNotification _maintenanceNotification;

    public void ShowNotification(List<NotificatonAnimation.Param> notifications)
    {
        // An empty list does nothing; otherwise any shown notification is destroyed and replaced
        // by a new one.
        if (notifications.Count == 0)
        {
            return;
        }

        if (this._maintenanceNotification != null)
        {
            Destroy(this._maintenanceNotification.gameObject);
            this._maintenanceNotification = null;

        }

        this._maintenanceNotification = NGUITools.AddChild(this.gameObject, this._maintenanceNotificationPrefab.gameObject).GetComponent<MyPageMaintenanceNotification>();
        // The SystemUI layer is set on the root object only, not on its children.
        this._maintenanceNotification.gameObject.layer = LayerMask.NameToLayer("SystemUI");
        StartCoroutine(this._maintenanceNotification.Show(notifications));
    }
    #endregion

    #region アプリケーションメソッド
    /// <summary>
    /// アプリケーションがフォーカスされた際呼ばれる
    /// </summary>
    /// <param name="focusStatus">フォーカスされたかどうか</param>
    protected void OnApplicationFocus(bool focusStatus)
    {
        // Refreshes only when no crystal dialog runs, my page is the current scene, focus was
        // gained, the network is idle with no timeout or error, and page data exists.
        if (!UIManager.GetInstance().IsCrystalDialogExe &&
            UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.MyPage)
        {
            if (focusStatus && !Toolbox.NetworkManager.isConnect && !Toolbox.NetworkManager.isTimeOut && !Toolbox.NetworkManager.isError
                && Data.MyPage != null && Data.MyPage.data != null)
            {
                var task = new Wizard.MyPageRefreshTask();
                task.SetParameter();
                // The callback ignores the result code and always refreshes the invite icon and
                // gathering badges.
                StartCoroutine(Toolbox.NetworkManager.Connect(task, (code) =>
                {
                    this.RefreshInviteIcon();
                    this.RefreshGatheringNotification();
                }));
            }
        }
    }

    private void RefreshInviteIcon()
    {
        // Missing load data counts as no invite.
        bool isInvite = false;
        if (Data.Load.data != null && Data.Load.data._receiveInviteCount > 0)
        {
            isInvite = true;
        }
        this.ReceivedInvite(isInvite);
    }
    private void RefreshGatheringNotification()
    {
        // Footer badge is refreshed always; the arena badge only while the arena page exists.
        UIManager.GetInstance()._Footer.UpdateArenaBadgeIcon();
        if (this._pageItemArena != null)
        {
            this._pageItemArena.ShowGatheringBadge();
        }
    }
    #endregion

    #region 相互
    public void ReceivedInvite(bool isInvite)
    {
        // The footer icon follows the room invite first, then a positive oc_inivite_data_count
        // forces it on.
        this._isEnableRoomInvite = isInvite;
        UIManager.GetInstance()._Footer.InviteIconDisp(isInvite);
        if (OCFastCompetitionManager.GetInstance().oc_inivite_data_count > 0)
        {
            UIManager.GetInstance()._Footer.InviteIconDisp(true);
        }
    }
    #endregion 

    /// <summary>
    /// 今すぐやろう戦のプッシュ通知の種類の設定
    /// </summary>
    /// <param name="isNotification"></param>
    public void SetGatheringPush(bool isNotification)
    {
        // Without page data only the footer icon is refreshed.
        if (Data.MyPage.data != null)
        {
            Data.MyPage.data.GatheringMyPageInfo.IsMatchingNotification = isNotification;
        }
        //フッターアイコン更新
        UIManager.GetInstance()._Footer.UpdateArenaBadgeIcon();
    }

    #region チュートリアルガイド
    public void SetGuideEffect(Transform parent, Vector3 localPosition, float rotation)
    {
        // Does nothing while the effect is not yet created.
        if (this.FirstGuidEffect == null)
        {
            return;
        }
        this.FirstGuidEffect.gameObject.SetActive(true);
        this.FirstGuidEffect.transform.parent = parent;
        this.FirstGuidEffect.transform.localPosition = localPosition;
        this.FirstGuidEffect.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, rotation);
        // The effect takes its parent's layer recursively so it draws with whatever it is attached
        // to.
        this.FirstGuidEffect.gameObject.SetLayer(parent.gameObject.layer, true);
    }
    #endregion

    public void OpenNotice()
    {

        //毎日初回のログイン時、お知らせを開く設定になっている時、インフォメーションそのものにURLが設定されている場合
        if (PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_ENTRY_DATE) != Data.Load.data._lastEntryDate.ToShortDateString())
        {
            // The first run on a new last entry date turns the notice back on and saves the date,
            // so the notice opens at most once per entry date.
            Cute.CustomPreference.SetShowAnnWhenStartGame(true);
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_ENTRY_DATE, Data.Load.data._lastEntryDate.ToShortDateString());
            // Saved at once so the date survives an abrupt exit.
            PlayerPrefs.Save();
        }

        // With a notice URL the web view opens and the main page tutorial waits in its callback;
        // the show flag is cleared so it does not reopen.
        if (Cute.CustomPreference.GetShowAnnWhenStartGame() && !string.IsNullOrEmpty(Cute.CustomPreference.GetInformationUrl()))
        {
            UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(
                Cute.CustomPreference.GetInformationUrl(),
                Data.SystemText.Get("Common_0036"),
				// チュートリアル（ゲヴェシュトゥルム相殺の書）開始
                null, 
                    () => { NtTutorialMgr.Instance.OpenTutorialByPageId(NtTutorialPageId.MainPage, this); }
				);
            Cute.CustomPreference.SetShowAnnWhenStartGame(false);
			OnOpenFreshmanGuide();

        }
        else
        {
            // チュートリアル（ゲヴェシュトゥルム相殺の書）開始
            NtTutorialMgr.Instance.OpenTutorialByPageId(NtTutorialPageId.MainPage, this);
			OnOpenFreshmanGuide();
        }
    }

    private void OnOpenFreshmanGuide()
    {
        //勧誘成功ガイドを表示してるかどうか
        if (NtFreshmanDialog.IsHasOpenNtFreshmanDialog())
        {
            // When the dialog has already been shown, the guide and page request start right away.
            StartJapenGuide();
            return;
        }

        // Marks the home background loaded and the request ended, which releases the waits in
        // Setup and OnMyPageOpen before the dialog shows.
        this.HomeMenu.isBgLoadFinish = true;
        IsMyPageRequestEnd = true;
        UIManager.GetInstance().ShowNtFreshmanDialog(() =>
        {
            StartJapenGuide();
        });
    }

    private void StartJapenGuide()
    {

        // The first guide path runs only while the tutorial step is at or below the FAILED value;
        // it disables the footer except story, then starts tips and the page request together once
        // effects load.
        if (this.IsFirstGuid &&
            Data.Load.data._userTutorial.tutorial_step <= (int)Wizard.Data.LoadUserTutorial.TutorialStepNt.FAILED)
        {
            this.SetFirstTipsDisanable();
            GameMgr.GetIns().GetEffectMgr().InitCommonEffect(
                              "Json/EffectTutorialData", true, false, false,
                              () => {
                                  StartCoroutine(this.OpenFirstTipsAndGuid(FirstTips.TipsType.MyPage));
                                  StartCoroutine(this.GetMyPageInfo());
                              });
        }
        else
        {
            // Outside the first guide, only the page request starts.
            this.StartCoroutine(this.GetMyPageInfo());
        }
    }
    

    #region Match
    public void GotoFreeMactch()
    {
        // Back button goes first so the top bar shows its sub-page state before the match page
        // opens.
        SetBackButtonEnable();
        BattleMenu.GotoFreeMactch();
    }

    public void GotoRankMactch()
    {
        SetBackButtonEnable();
        BattleMenu.GotoRankMactch();
    }
    #endregion

    public void RefreshMyPageInfo()
    {
        // An active object reruns the full request coroutine with the refresh flag set; an
        // inactive one cannot start coroutines, so only the request runs on NetworkManager with
        // the same callback.
        if (this.isActiveAndEnabled)
        {
            this.isRefreshBanner = true;
            StartCoroutine(GetMyPageInfo());
        }
        else
        {
            var task = GameMgr.GetIns().GetMyPageTask();
            task.SetParameter();
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(task, OnRequestMyPageLoad, null, null, true, false, !this.IsFirstGuid));
        }
    }
}
