/*
 * Runs the ranking screen. On first start it reads the last-viewed ranking type from player prefs,
 * builds one RankingInfo per RANKING_TYPE, the side menu and both list components, and on each
 * open it fetches the period list before showing the first ranking. ChangeRanking is the single
 * entry for every switch of type, class or period, and each call increments _rankingChangeTimes so
 * coroutines and load callbacks started for an earlier switch drop their results. Ranking data
 * comes from the network or from a small time-limited cache keyed by type, class and period; it is
 * written into reused list rows whose emblem, degree, country and rank-icon textures load in
 * batches through _loadQueue. DisplayRanking closes the loading spinner and runs the caller's
 * finish callback, and onClose saves the shown type and releases every loaded asset.
 */
using Cute;
using DG.Tweening;
using Zenvalor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Scripts.Network.Data.TableData.Ranking;
using Wizard.Scripts.Network.Data.TaskData.Ranking;

namespace Wizard.UI.Ranking
{
    /// <summary>
    /// Screen controller; its display state fields are overwritten by each ChangeRanking call and
    /// read later by the coroutines and load callbacks that call starts, which is why those
    /// callbacks check the switch counter before touching the rows.
    /// </summary>
    public class RankingUI : UIBase
    {
        // The managers of the master tables, by the names the screen uses
        private static DegreeMgr DegreeMgr { get { return Data.Master.DegreeMgr; } }
        private static EmblemMgr EmblemMgr { get { return Data.Master.EmblemMgr; } }
        /// <summary>
        /// onClose and every full switch in ChangeRanking call the unload methods of these three
        /// managers.
        /// </summary>
        private static NtHonourMgr NtHonourMgr { get { return Data.Master.NtHonourMgr; } }

        /// <summary> ランキングタイプ </summary>
        public enum RANKING_TYPE
        {
            /// <summary>
            /// MIN aliases the first real type so loops and the fallback in onFirstStart start from
            /// it. MAX is a count, not a ranking: loops stop before it, and it is stored in
            /// _dispRankingType to mean nothing is shown, so the next ChangeRanking sees a type
            /// change.
            /// </summary>
            MIN = 0,
            /// <summary> マスターランク </summary>
            MASTER_ROTATION = MIN,
            /// <summary> マスターランク(アンリミ) </summary>
            MASTER_UNLIMITED,
            /// <summary> ランクマッチ-ローテーション </summary>
            RANK_MATCH_CLASS_ROTATION,
            /// <summary> ランクマッチ-アンリミテッド </summary>
            RANK_MATCH_CLASS_UNLIMITED,
            /// <summary>
            /// The order of this enum is the order of the menu items and of the _infoDic entries
            /// built in CreateInfo and CreateMenu.
            /// </summary>
            TWOPICK,
            SEALED,
            MAX
        }

        /// <summary> ローディングコンポーネント </summary>
        readonly LoadQueue _loadQueue = new LoadQueue();

        /// <summary>Avatar texture dictionary, KEY = "[Type][ID]", VALUE = Texture</summary>
        Dictionary<string, Texture> _loadTexDic = new Dictionary<string, Texture>();
        /// <summary> UnloadResources </summary>
        readonly List<string> _unloadList = new List<string>();

        /// <summary> RankingInfoデータ(TYPE、ランキング情報) </summary>
        readonly Dictionary<RANKING_TYPE, RankingInfo> _infoDic = new Dictionary<RANKING_TYPE, RankingInfo>();

        /// <summary> ランキングデータキャッシュ </summary>
        readonly List<RankingDataCache> _rankingDataCacheList = new List<RankingDataCache>();
        /// <summary>
        /// One cached ranking response with the local time it was stored. Entries are never changed
        /// after construction; AddRankingDataCache replaces an entry by removing it and adding a
        /// new one.
        /// </summary>
        private class RankingDataCache
        {
            /// <summary> キャッシュキー </summary>
            public string Key { get; private set; }
            /// <summary> 更新日時 </summary>
            public DateTime UpdateDateTime { get; private set; }
            /// <summary> データ </summary>
            public Wizard.Scripts.Network.Data.TaskData.Ranking.Ranking Data { get; private set; }

            public RankingDataCache(string key, DateTime updateDateTime, Wizard.Scripts.Network.Data.TaskData.Ranking.Ranking data)
            {
                Key = key;
                UpdateDateTime = updateDateTime;
                Data = data;
            }
        }


        /// <summary>
        /// Side menu listing every ranking type; a click on an item calls ChangeRanking through the
        /// delegate built in CreateMenu.
        /// </summary>
        [SerializeField]
        private Menu _menu;
        /// <summary>
        /// List used when the shown info's DisplayFormat is Normal.
        /// </summary>
        [SerializeField]
        private NormalRanking _normalRankingCompo;

        /// <summary>
        /// List used for every other display format; its class tab changes call ChangeRanking with
        /// the new class index.
        /// </summary>
        [SerializeField]
        private ClassRanking _classRankingCompo;

        /// <summary>
        /// Read from player prefs in onFirstStart; it decides the first ranking shown and the
        /// menu's initial selection. CLASS_TYPE_ONSTART is the class index used by the first
        /// display and by menu clicks, and is reset to 0 once the first display finishes.
        /// </summary>
        public static RANKING_TYPE _startRankingType;
        public static int CLASS_TYPE_ONSTART = 0;

        /// <summary>
        /// These three buttons get their click handlers in InitBtns.
        /// </summary>
        [SerializeField]
        private UIButton mBtnMyRangking;
        [SerializeField]
        private UIButton mBtnSeasonAward;
        [SerializeField]
        private UIButton mBtnShare;

        /// <summary> 現在のランキングタイプ </summary>
        RANKING_TYPE _dispRankingType;

        /// <summary> 現状のクラスタイプ </summary>
        int _dispClassType;

        /// <summary> ランキング情報 </summary>
        Wizard.Scripts.Network.Data.TableData.Ranking.RankingPeriod _dispPeriod = null;

        /// <summary> 現在のランキング情報 </summary>
        RankingInfo _dispRankingInfo = null;


        /// <summary> 使用中のランキングコンポーネント </summary>
        BaseRanking _useRankingCompo = null;

        /// <summary> 表示を許可する。 </summary>
        private bool _isReady = false;
        /// <summary>
        /// Set on close and cleared on open; ChangeRanking_SetRankingData ignores a reply that
        /// arrives while it is set.
        /// </summary>
        private bool _isDestoyedSelf = false;

        /// <summary> UI表示制御 : 切り替える度にカウントアップする </summary>
        int _rankingChangeTimes = 0;

        /// <summary> ランキングデータキャッシュの有効数 </summary>
        const int CACHE_MAX_NUM = 20;
        /// <summary> ランキングのクラス表示最大数 </summary>
        const int RANKING_ITEM_MAX_NUM = 121;
        /// <summary> 最初に最初にデータ読込を行う数 </summary>
        const int LOAD_ITEM_MIN_NUM = 6;
        /// <summary> １回のデータ読込み最大数 </summary>
        const int LOAD_ITEM_NUM = 5;
        /// <summary>
        /// ランキングデータの更新可能間隔(分)
        /// </summary>
        const float UPDATE_INTERVAL_MINUTES = 5.0f;

        /// <summary>
        /// Applied only after a ranking has been shown once (_isReady). Since ChangeRanking stops
        /// all coroutines, a switch made within this second cancels the pending fetch, so quick tab
        /// changes issue one request instead of several.
        /// </summary>
        const float CONNECT_WAIT_SECONDS = 1.0f;

        /// <summary>
        /// Period id meaning the first period of the list; ChangeRanking replaces it with
        /// periodList[0].id when the list is not empty.
        /// </summary>
        const int RESET_PERIOD_ID = -1;

        /// <summary>
        /// Number of rows filled from the last response, which is also the index of the row right
        /// after them; CheckIsHasMyOwnRanking puts the player's own entry there and
        /// OnClickMyRanking scrolls to it. mMyRankingIndex is the row holding the player, or -1
        /// when the player is not among the filled rows.
        /// </summary>
        private int mMyRankTotalItemNum = 0;
        private int mMyRankingIndex = -1;

        /// <summary> 画面表示終了後のcallback </summary>
        Action _onFinishRankingChange = null;

        /// <summary> プレートのスプライト名称リスト </summary>
        private static readonly string[] PLATE_SPRITE_NAME_TABLE = {
            "",
            "ranking_plate_01",
            "ranking_plate_02",
            "ranking_plate_03",
            "ranking_plate_common"
        };
        /// <summary> ランキングのグラデーションカラー(TOP) </summary>
        private static readonly Color[] RANK_LABEL_GRADIENT_TOP_TABLE = {
            new Color(),
            new Color(1f, 0.95686275f, 0.59607846f),
            new Color(0.65882355f, 0.80784315f, 0.92156863f),
            new Color(0.8784314f, 0.7882353f, 0.70980394f),
            new Color(1.00f, 1.00f, 1.00f),
        };
        /// <summary> ランキングのグラデーションカラー(BOTTOM) </summary>
        private static readonly Color[] RANK_LABEL_GRADIENT_BOTTOM_TABLE = {
            new Color(),
            new Color(0.77254903f, 0.54509807f, 0f),
            new Color(0.19215687f, 0.49411765f, 0.6039216f),
            new Color(0.52156866f, 0.33333334f, 0.25490198f),
            new Color(0.23529412f, 0.41568628f, 0.54509807f),
        };

        /// <summary>
        /// 現在選ばれているランキングをセーブする処理 - 外部で実行されるためstaticにする
        /// </summary>
        public static void SaveStartRankingType(RANKING_TYPE rankingType)
        {
            // Stored as the enum's int value; onFirstStart maps any stored value at or above MAX
            // back to MIN.
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.RANKING_START_TYPE, (int)rankingType);
        }

        /// <summary>
        /// 共通背景をつく
        /// </summary>
        public override bool IsUseCommonBackground()
        {
            return true;
        }

        /// <summary>
        /// One-time setup. The info objects are built before the menu because CreateMenu reads
        /// _infoDic, and the start type is restored before CreateMenu so the menu opens on it.
        /// </summary>
        public override void onFirstStart()
        {
            InitBtns();
            IsShowFooterMenu = true;

            // A stored value at or above MAX falls back to MIN; for example a stored 6 becomes 0,
            // MASTER_ROTATION.
            int typeNum = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.RANKING_START_TYPE);
            if (typeNum >= (int)RANKING_TYPE.MAX)
            {
                typeNum = (int)RANKING_TYPE.MIN;
            }
            _startRankingType = (RANKING_TYPE)typeNum;

            CreateInfo();
            CreateMenu();
            CreateNormalRanking();
            CreateClassRanking();

            UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam() { MyPageMenuIndex = 6 };
            var topBarObj = UIManager.GetInstance().CreateTopBar(gameObject, Data.SystemText.Get("OtherTop_0002"), UIManager.ViewScene.MyPage, true, param);
            // The top bar is moved onto the MyPage layer, the layer used by the screen's own
            // camera.
            topBarObj.gameObject.layer = LayerMask.NameToLayer("MyPage");

            base.onFirstStart();
        }

        protected override void onOpen()
        {
            base.onOpen();
            // Clearing the closed flag before the init coroutine lets replies for the new session
            // be applied.
            _isDestoyedSelf = false;
            StartCoroutine(InitCoroutine());
        }

        /// <summary> 初期化処理コルーチン </summary>
        IEnumerator InitCoroutine()
        {
            //　初期化前に必ず期間リストを取得する
            RankingPeriodListTask task = new RankingPeriodListTask();
            // The coroutine polls once per frame and starts the first display only after the
            // period list request reports success.
            StartCoroutine(Toolbox.NetworkManager.Connect(task, null, null, null, true));
            while (!task.IsResultSuccess)
            {
                yield return null;
            }

            // Resetting the shown state makes the first ChangeRanking see a type, class and period
            // change, so it picks a list component, resets it and releases any assets held in the
            // texture map.
            _dispRankingType = RANKING_TYPE.MAX;
            _dispClassType = -1;
            _dispPeriod = null;
            // -1 is RESET_PERIOD_ID, selecting the current period. The callback runs from
            // DisplayRanking: it clears the start class index and tells UIManager the scene is
            // ready.
            ChangeRanking(_startRankingType, CLASS_TYPE_ONSTART, -1, () =>
                {
                    CLASS_TYPE_ONSTART = 0;
                    UIManager.GetInstance().OnReadyViewScene();
                });

            // ClassRankingのTabが遅く選択されている場合、タイミング調整
            _classRankingCompo.getTabList().SelectTabByIndexNoClick(CLASS_TYPE_ONSTART, true);
        }

        /// <summary>
        /// Incrementing the switch counter makes any pending fetch or texture callback from the
        /// last switch discard its result; the queue is then cleared and every path recorded in
        /// _unloadList is released along with the managers' resources.
        /// </summary>
        protected override void onClose()
        {
            _isDestoyedSelf = true;

            // The shown type is saved so the next opening starts on it; if nothing was shown it is
            // MAX, which onFirstStart maps to MIN.
            SaveStartRankingType(_dispRankingType);

            _rankingChangeTimes ++;

            _loadQueue.Clear();
            Toolbox.ResourcesManager.RemoveAssetGroup(_unloadList);
            DegreeMgr.UnloadDegreeResources();
            EmblemMgr.UnloadEmblemResources();
            NtHonourMgr.UnloadResources();
            UIManager.GetInstance().closeInSceneCenterLoading();
            base.onClose();
        }


        /// <summary> ランキング情報を作成する </summary>
        void CreateInfo()
        {
            // Creates one info per type from MIN up to MAX; master and rank-match types differ
            // only in their Format. CreateMenu and ChangeRanking index _infoDic by type, so every
            // value below MAX needs a case here.
            for (int i = 0; i < (int)RANKING_TYPE.MAX; i++)
            {
                RANKING_TYPE rankingType = (RANKING_TYPE)i;
                RankingInfo info = null;
                switch (rankingType)
                {
                    case RANKING_TYPE.MASTER_ROTATION:
                        {
                            info = new RankingMasterInfo(Format.Rotation);
                            break;
                        }
                    case RANKING_TYPE.MASTER_UNLIMITED:
                        {
                            info = new RankingMasterInfo(Format.Unlimited);
                            break;
                        }
                    case RANKING_TYPE.RANK_MATCH_CLASS_ROTATION:
                        {
                            info = new RankingRankMatchClassInfo(Format.Rotation);
                            break;
                        }
                    case RANKING_TYPE.RANK_MATCH_CLASS_UNLIMITED:
                        {
                            info = new RankingRankMatchClassInfo(Format.Unlimited);
                            break;
                        }
                    case RANKING_TYPE.TWOPICK:
                        {
                            info = new RankingTwoPickInfo();
                            break;
                        }
                    case RANKING_TYPE.SEALED:
                        {
                            info = new RankingSealedInfo();
                            break;
                        }
                }

                // Dictionary.Add throws on a duplicate key, so CreateInfo runs once, from
                // onFirstStart.
                _infoDic.Add(rankingType, info);
            }
        }

        /// <summary>
        /// Builds one menu entry per type, in enum order, from the info's format and menu text id.
        /// </summary>
        void CreateMenu()
        {
            List<RankingMenuItemInitParam> initParamList = new List<RankingMenuItemInitParam>();
            for (int i = 0; i < (int)RANKING_TYPE.MAX; i++)
            {
                RANKING_TYPE rankingType = (RANKING_TYPE)i;
                RankingInfo info = _infoDic[rankingType];
                initParamList.Add(new RankingMenuItemInitParam() { RankingType = rankingType, Format = info.Format, TextId = info.MenuTextId });
            }

            Action<RANKING_TYPE> itemClickDelegate = (RANKING_TYPE rankingType) =>
            {
                // Setting the shown type to MAX makes ChangeRanking treat every click, even on the
                // type already shown, as a type change, which resets the list component and
                // releases textures; the period restarts at the current one.
                _dispRankingType = RANKING_TYPE.MAX;
                ChangeRanking(rankingType, CLASS_TYPE_ONSTART, -1);
            };

            _menu.Create(initParamList, itemClickDelegate, _startRankingType);
        }

        void CreateNormalRanking()
        {
            // Both components are created with RANKING_ITEM_MAX_NUM (121) rows;
            // ChangeRanking_SetRankingData fills at most as many rows as the component's item
            // array holds.
            _normalRankingCompo.Create(RANKING_ITEM_MAX_NUM);
            _normalRankingCompo.SetActive(true);
        }

        void CreateClassRanking()
        {
            _classRankingCompo.Create(RANKING_ITEM_MAX_NUM, (g, classType) =>
            {
                // A class tab change keeps the shown type and goes back to the current period.
                ChangeRanking(_dispRankingType, classType, -1);
            });
            _classRankingCompo.SetActive(true);
        }

        /// <summary> ランキング表示を切り換える </summary>
        /// <param name="rankingType">切り替えるタイプ</param>
        /// <param name="classType">切り替えるクラスタイプ</param>
        /// <param name="periodId">切り替える期間ID</param>
        /// <param name="onFinish">切り替え完了コールバック</param>
        void ChangeRanking(RANKING_TYPE rankingType, int classType, int periodId, Action onFinish = null)
        {
            // Each call gets a new generation number; the fetch coroutine and the texture batch
            // callbacks capture it and stop or skip their work if a newer call has changed it.
            // StopAllCoroutines also cancels the previous fetch and its wait.
            _rankingChangeTimes++;

            StopAllCoroutines();
            UIManager.GetInstance().createInSceneCenterLoading(false);

            //　現在表示するランキング情報を取得
            _dispRankingInfo = _infoDic[rankingType];

            List<RankingPeriod> periodList = _dispRankingInfo.PeriodList;

            // Index 0 is treated as the current period, so with period ids [12, 11] a -1 becomes
            // 12. With an empty list the id stays -1 and _dispPeriod becomes null.
            if (periodId == RESET_PERIOD_ID && periodList.Count > 0)
            {
                periodId = periodList[0].id;
            }

            bool isChangeRankingType = _dispRankingType != rankingType;
            bool isChangeClassType = _dispClassType != classType;
            // True on the first call after open, because _dispPeriod starts as null.
            bool isChangePeriod = _dispPeriod == null || _dispPeriod.id != periodId;  // 初回も含めて

            // 更新データ更新
            _dispRankingType = rankingType;
            _dispClassType = classType;
            // Find returns null when no period has that id, and the header and aggregate term then
            // fall back to empty strings.
            _dispPeriod = periodList.Find((p) => p.id == periodId);
            _onFinishRankingChange = onFinish;

            if (isChangeRankingType)
            {
                // 使用ランキングコンポーネント切り替え
                BaseRanking old = _useRankingCompo;
                // Normal format uses the normal list and every other format the class list; only
                // the chosen one stays active. Reset runs on it whenever the type changed, even if
                // the component is the same as before.
                _useRankingCompo = _dispRankingInfo.DisplayFormat == RankingInfo.eDisplayFormat.Normal ? (BaseRanking)_normalRankingCompo : (BaseRanking)_classRankingCompo;
                if (_useRankingCompo != old)
                {
                    _useRankingCompo.SetActive(true);
                    if (_useRankingCompo != _normalRankingCompo)
                    {
                        _normalRankingCompo.SetActive(false);
                    }
                    if (_useRankingCompo != _classRankingCompo)
                    {
                        _classRankingCompo.SetActive(false);
                    }
                }

                _useRankingCompo.Reset();
            }


            // ローディング処理
            _useRankingCompo.StartPreparing();

            // ヘッダーテキスト                
            string header = _dispPeriod != null ? SystemText.Get(_dispRankingInfo.GetHeaderTextId(_dispPeriod._detailType)) : String.Empty;

            _useRankingCompo.SetTitle(header);

            // 集計期間
            string term = _dispPeriod != null ? ConvertTime.ToLocal(_dispPeriod.beginTime, _dispPeriod.endTime, ConvertTime.FORMAT.TIME_DATE_LONG) : String.Empty;
            _useRankingCompo.SetAggregateTerm(term);
            // シーズン切り替えボタン設定
            _useRankingCompo.SetSeasonSelectBtn(periodList.Count >= 2, OnClickSeasonSelectBtn);

            // Pending loads from the previous switch are dropped in both branches below.
            _loadQueue.Clear();
            if (isChangeRankingType || isChangeClassType || isChangePeriod) // 切り替わる場合は全部破棄する
            {
                // Any change of type, class or period releases all loaded texture assets and
                // empties the texture map, so the next fill loads everything again.
                Toolbox.ResourcesManager.RemoveAssetGroup(_unloadList);
                _unloadList.Clear();
                _loadTexDic.Clear();
                DegreeMgr.UnloadDegreeResources();
                EmblemMgr.UnloadEmblemResources();
                NtHonourMgr.UnloadResources();
            }
            else
            {
                // 破棄してはいけないモノを除外する
                _loadTexDic = _loadTexDic.
                    Where(data =>
                    {
                        // On a refresh of the same ranking, entries still null were queued but not
                        // finished before the queue was cleared; removing them lets AttachTexture
                        // queue them again, while finished textures are kept and reused without a
                        // new load.
                        return data.Value != null;
                    }).
                    ToDictionary(
                    data => data.Key, data => data.Value);
            }


            // With no period there is nothing to fetch: all rows are hidden and the display
            // finishes at once.
            if (periodList.Count <= 0)
            {
                foreach (var item in _useRankingCompo._items)
                {
                    GameObject itemObj = item.gameObject;
                    if (itemObj.activeSelf) itemObj.SetActive(false);
                }
                // 表示登録
                DisplayRanking();
                return;
            }
            StartCoroutine(ChangeRanking_GetRankingDataCoroutine(_rankingChangeTimes));
        }

        /// <summary>
        /// checkTimes is the generation number of the ChangeRanking call that started this
        /// coroutine.
        /// </summary>
        IEnumerator ChangeRanking_GetRankingDataCoroutine(int checkTimes)
        {
            if (_isReady)
            {
                // ネットワークが重いみたいだったりすると、タブを切り替えたときに重くなってしまう。
                // 実装待ち状態の場合に、少しだけ待ってから動作させるようにする。
                yield return new WaitForSeconds(CONNECT_WAIT_SECONDS);
            }
            // Waits while the queue reports it is clearing, so new loads are not queued while old
            // ones are still being dropped.
            while (_loadQueue.IsClearing)
            {
                yield return null;
            }

            // A newer switch during the waits above makes this one stop without fetching.
            if (checkTimes != _rankingChangeTimes)
            {
                yield break;
            }
            // The key joins type name, class index and period id with no separator; for example
            // MASTER_ROTATION, class 0 and period 12 give MASTER_ROTATION012.
            string cacheKey = _dispRankingType.ToString() + _dispClassType.ToString() + _dispPeriod.id.ToString();
            // データ取得
            if (IsUpdatableRankingData(cacheKey))
            {
                // The class index is passed plus one, so class tab 0 is sent as 1.
                BaseTask task = _dispRankingInfo.GetRankingDataTask(_dispPeriod.id, _dispClassType + 1);
                StartCoroutine(Toolbox.NetworkManager.Connect(task, (code) =>
                {
                    // On success the reply is read from the info's RankingData, stored in the
                    // cache with the current time, then applied to the rows.
                    var data = _dispRankingInfo.RankingData;

                    AddRankingDataCache(cacheKey, data);
                    ChangeRanking_SetRankingData(data, checkTimes);
                }, null));
            }
            else
            {
                // A cached entry younger than UPDATE_INTERVAL_MINUTES is reused without a request.
                ChangeRanking_SetRankingData(GetRankingDataCache(cacheKey), checkTimes);
            }

            // Runs right after the request is started, without waiting for its reply.
            ShowSeasonAwardBtn(_dispRankingType);
        }

        /// <summary>
        /// Fills rows and queues their texture loads in batches. The first batch holds up to
        /// LOAD_ITEM_MIN_NUM rows and its completion calls DisplayRanking; the rows after it go in
        /// batches of LOAD_ITEM_NUM, with the last row closing the final batch.
        /// </summary>
        void ChangeRanking_SetRankingData(Wizard.Scripts.Network.Data.TaskData.Ranking.Ranking data, int checkTimes)
        {
            // Replies that arrive after close, or for a switch that has been superseded, change
            // nothing.
            if (_isDestoyedSelf)
                return;

            if (checkTimes != _rankingChangeTimes)
            {
                return;
            }

            // useItemNum stays 0 when the data is null or a past period has no history, which
            // hides every row and finishes the display at once.
            int useItemNum = 0;
            if (data != null)
            {
                List<Wizard.Scripts.Network.Data.TableData.Ranking.RankingUser> rankingDataList = data.rankingUserList;
                // 0番目は現在の賞期、それ以前は、ヒストリーが存在する場合のみ表示。
                if (_dispPeriod == _dispRankingInfo.PeriodList[0] || _dispPeriod.hasHistory)
                {
                    string scoreUnit = SystemText.Get(_dispRankingInfo.GetUnitTextId(_dispPeriod._detailType));

                    // The row count is the smaller of the component's rows and the returned users.
                    useItemNum = Mathf.Min(_useRankingCompo._items.Length, rankingDataList.Count);

                    const int fastLoadThreshold = LOAD_ITEM_MIN_NUM;
                    // Size of the first batch: 6 rows, or all rows if fewer are used.
                    int fastLoadMinNum = Mathf.Min(fastLoadThreshold, useItemNum);
                    int loadCount = 0;
                    List<string> tempLoadPathList = new List<string>();
                    string loadPath = null;
                    LoadQueue.Callback tempOnEndLoad = null;
                    mMyRankingIndex = -1;
                    mMyRankTotalItemNum = useItemNum;
                    for (int i = 0; i < useItemNum; i++)
                    {
                        var rankingUserData = rankingDataList[i];

                        var item = _useRankingCompo._items[i];

                        if (!item.gameObject.activeSelf)
                        {
                            item.gameObject.SetActive(true);
                        }

                        // Compared with the logged-in player's viewer id to show the you mark and
                        // the highlight on that row.
                        bool isMyOwnViewerID = PlayerStaticData.UserViewerID == rankingUserData.viewerId;

                        var youMark = item._youMarkLabel.gameObject;
                        if (youMark.activeSelf != isMyOwnViewerID) youMark.SetActive(isMyOwnViewerID);

                        int ranking = rankingUserData.rankingRank;
                        int maxIndex = PLATE_SPRITE_NAME_TABLE.Length;
                        // Ranks 0 to 4 index the plate and gradient tables directly, and higher
                        // ranks use the last entry, the common plate; for example rank 2 uses
                        // index 2 and rank 57 uses index 4.
                        int plateSpriteNameIndex = ranking < maxIndex ? ranking : maxIndex - 1;

                        var sprite_base = item._sprite_base;
                        var spriteName = PLATE_SPRITE_NAME_TABLE[plateSpriteNameIndex];
                        if (sprite_base.spriteName != spriteName) sprite_base.spriteName = spriteName;
                        item._label_order.text = ranking.ToString();
                        item._label_order.gradientTop = RANK_LABEL_GRADIENT_TOP_TABLE[plateSpriteNameIndex];
                        item._label_order.gradientBottom = RANK_LABEL_GRADIENT_BOTTOM_TABLE[plateSpriteNameIndex];
                        item._label_playerName.text = rankingUserData.name;
                        item._label_winNum.text = rankingUserData.score.ToString();
                        item._label_winNumUnit.text = scoreUnit;
                        item.m_ViewerId = rankingUserData.viewerId;

                        if (isMyOwnViewerID)
                        {
                            mMyRankingIndex = i;
                        }
                        item.TriggerNoRanking(false);
                        // The id is copied into a local so each row's click handler opens its own
                        // user; onClick is cleared first because rows are reused across switches.
                        int curViewerId = rankingUserData.viewerId;
                        item._BtnClickHeadIcon.onClick.Clear();
                        item._BtnClickHeadIcon.onClick.Add(new EventDelegate(() =>
                        {
                            OnClickHeadIcon(curViewerId);
                        }));
                        item._HighLight.gameObject.SetActive(isMyOwnViewerID);

                        // Each Attach call returns the callback that applies the texture after its
                        // batch loads, or null, and outputs the path to load, or null when nothing
                        // new must be loaded; both are collected into the current batch.
                        tempOnEndLoad += AttachEmblemTexture(rankingUserData.emblemId, item._tex_emblem, out loadPath);
                        tempLoadPathList.Add(loadPath);
                        tempOnEndLoad += AttachDegreeTexture(rankingUserData.degreeId, item._tex_degree, out loadPath);
                        tempLoadPathList.Add(loadPath);
                        tempOnEndLoad += AttachCountryTexture(rankingUserData.countryCode, item._tex_country, out loadPath);
                        tempLoadPathList.Add(loadPath);
                        tempOnEndLoad += AttachRankIconTexture(rankingUserData.rank, item._tex_rankIcon, out loadPath);
                        tempLoadPathList.Add(loadPath);

                        // saveCount counts rows past the first batch. With a first batch of 6,
                        // rows 0 to 4 give negative values and queue nothing, row 5 gives 0 and
                        // queues rows 0 to 5, rows 10, 15 and so on queue five rows each, and the
                        // last row queues whatever remains. With 3 rows, row 2 gives 0 and queues
                        // all three.
                        int saveCount = ++loadCount - fastLoadMinNum;
                        if (saveCount >= 0)
                        {
                            // ランキング再表示用
                            if (saveCount == 0)
                            {
                                // Only the first batch carries DisplayRanking, so the list appears
                                // once the top rows' textures are in while later batches keep
                                // loading.
                                tempOnEndLoad += (id) =>
                                {
                                    DisplayRanking();
                                };
                            }

                            // 読込数
                            if (saveCount % LOAD_ITEM_NUM == 0 || i == useItemNum - 1)
                            {
                                // Null paths, from textures already in the map or from absent ids,
                                // are left out of the request, but their callbacks still run when
                                // the batch ends.
                                List<string> tempLoadPathList_sub = tempLoadPathList.Where(path => !string.IsNullOrEmpty(path)).ToList();
                                // The batch's path list and callback are copied to locals because
                                // the outer variables are replaced right after queuing.
                                LoadQueue.Callback tempOnEndLoad_sub = tempOnEndLoad;
                                _loadQueue.AddToLast(null, tempLoadPathList_sub, null,
                                (id) =>
                                {
                                    // Textures are applied only if no newer switch has started;
                                    // the paths are recorded for unloading in either case.
                                    if (checkTimes == _rankingChangeTimes)
                                    {
                                        tempOnEndLoad_sub(id);
                                    }
                                    // ロードしたものをアンロードする
                                    _unloadList.AddRange(tempLoadPathList_sub);
                                });
                                tempLoadPathList = new List<string>();
                                tempOnEndLoad = null;
                            }
                        }

                    }
                    // Runs after the fill so the own entry can use the row following the last
                    // filled one.
                    CheckIsHasMyOwnRanking();
                }
            }

            // Rows past the used count are hidden, since the component keeps its rows from earlier
            // switches.
            for (int i = useItemNum; i < _useRankingCompo._items.Length; i++)
            {
                GameObject itemObj = _useRankingCompo._items[i].gameObject;
                if (itemObj.activeSelf)
                {
                    itemObj.SetActive(false);
                }
            }

            // With rows, DisplayRanking runs later from the first batch's callback once the queue
            // starts; with none it is called directly.
            if (useItemNum > 0)
            {
                _loadQueue.StartLoad();
            }
            else
            {
                // 表示登録
                DisplayRanking();
            }
        }

        /// <summary> ランキング表示登録 </summary>
        void DisplayRanking()
        {
            UIManager.GetInstance().closeInSceneCenterLoading();

            _useRankingCompo.EndPreparing();

            _onFinishRankingChange?.Invoke();

            // From now on, later fetches wait CONNECT_WAIT_SECONDS before starting.
            _isReady = true;
        }



        #region キャッシュデータ関連

        /// <summary>
        /// True when no entry exists for the key or the entry is at least UPDATE_INTERVAL_MINUTES
        /// old by local time; for example an entry stored 4 minutes ago is reused and one stored 5
        /// minutes ago is fetched again.
        /// </summary>
        bool IsUpdatableRankingData(string key)
        {
            var cache = _rankingDataCacheList.Find((x) => { return x.Key == key; });
            if (cache == null)
            {
                // キャッシュがない
                return true;
            }
            if ((DateTime.Now - cache.UpdateDateTime).TotalMinutes >= UPDATE_INTERVAL_MINUTES)
            {
                // 一定時間経過したので、更新する
                return true;
            }
            return false;
        }

        /// <summary>
        /// An existing key is removed first so its new entry goes to the end. A new key added when
        /// 20 entries exist evicts index 0, the entry added or replaced longest ago, so the list
        /// never grows past CACHE_MAX_NUM.
        /// </summary>
        void AddRankingDataCache(string key, Wizard.Scripts.Network.Data.TaskData.Ranking.Ranking data)
        {
            int index = _rankingDataCacheList.FindIndex((x) => { return x.Key == key; });
            if (index >= 0)
            {
                // あったら消す
                _rankingDataCacheList.RemoveAt(index);
            }
            else
            {
                if (_rankingDataCacheList.Count >= CACHE_MAX_NUM)
                {
                    // キャッシュ数が最大値に達していたら、古いデータを消す
                    _rankingDataCacheList.RemoveAt(0);
                }
            }

            var cache = new RankingDataCache(key, DateTime.Now, data);

            _rankingDataCacheList.Add(cache);
        }

        Wizard.Scripts.Network.Data.TaskData.Ranking.Ranking GetRankingDataCache(string key)
        {
            // Returns the data of the first entry with the key; callers build the key the same way
            // as the fetch does.
            return _rankingDataCacheList.Find((x) => { return x.Key == key; }).Data;
        }

        #endregion

        /// <summary>
        /// Each Attach helper first clears the texture so a reused row does not show the previous
        /// user's image while loading. The prefix e, d, r or c keeps ids of different kinds apart
        /// as keys in _loadTexDic.
        /// </summary>
        LoadQueue.Callback AttachEmblemTexture(long id, UITexture uiTex, out string loadPath)
        {
            uiTex.mainTexture = null;
            return AttachTexture("e" + id, ResourcesManager.AssetLoadPathType.Emblem_S, id.ToString(), uiTex, out loadPath);
        }

        LoadQueue.Callback AttachDegreeTexture(int id, UITexture uiTex, out string loadPath)
        {
            uiTex.mainTexture = null;
            return AttachTexture("d" + id, ResourcesManager.AssetLoadPathType.Degree_S, id.ToString(), uiTex, out loadPath);
        }

        LoadQueue.Callback AttachRankIconTexture(int id, UITexture uiTex, out string loadPath)
        {
            uiTex.mainTexture = null;
            // Rank ids of 0 or below give no path and no callback, leaving the rank icon empty.
            if (id <= 0)
            {
                // 未指定
                loadPath = null;
                return null;
            }
            // The id is formatted with two digits for the asset name, for example 7 as 07.
            return AttachTexture("r" + id, ResourcesManager.AssetLoadPathType.RankIcon_S, id.ToString("00"), uiTex, out loadPath);
        }

        LoadQueue.Callback AttachCountryTexture(string id, UITexture uiTex, out string loadPath)
        {
            uiTex.mainTexture = null;
            // An empty country code hides the flag, and a non-empty one shows it again, since rows
            // are reused.
            if (String.IsNullOrEmpty(id))
            {
                loadPath = null;
                uiTex.gameObject.SetActive(false);
                return null;
            }
            uiTex.gameObject.SetActive(true);
            return AttachTexture("c" + id, ResourcesManager.AssetLoadPathType.Country_S, id, uiTex, out loadPath);
        }

        /// <summary>
        /// The first request for a key adds a null placeholder and outputs the asset path; later
        /// requests for that key output no path and get a callback that only reads the map.
        /// Delegates combined with += run in the order added, so within one batch the loading
        /// callback fills the entry before a repeat reads it.
        /// </summary>
        LoadQueue.Callback AttachTexture(string dicKey, ResourcesManager.AssetLoadPathType loadType, string loadName, UITexture uiTex, out string loadPath)
        {
            LoadQueue.Callback onEndLoad = null;
            loadPath = null;
            if (!_loadTexDic.ContainsKey(dicKey))
            {
                _loadTexDic.Add(dicKey, null);
                ResourcesManager resMgr = Cute.Toolbox.ResourcesManager;
                // 該当キーの値がnull = 読込が終了したら呼び出される
                loadPath = resMgr.GetAssetTypePath(loadName, loadType);
                onEndLoad += (id) =>
                {
                    // After the queue has fetched the asset it is loaded by its typed path, stored
                    // in the map and set on the texture; degree and emblem textures are then
                    // passed to their managers with the id parsed back from loadName.
                    uiTex.mainTexture = _loadTexDic[dicKey] = resMgr.LoadObject(resMgr.GetAssetTypePath(loadName, loadType, true), true, false) as Texture;
                    if (dicKey.StartsWith("d"))
                    {
                        // Degree
                        PlayerStaticData.DegreeTexSize texSize = PlayerStaticData.DegreeTexSize.S;
                        DegreeMgr.SetDegreeTextureOrMaterial(uiTex, Int32.Parse(loadName), texSize, _loadTexDic[dicKey]);
                    }
                    else if (dicKey.StartsWith("e"))
                    {
                        //Emblem
                        PlayerStaticData.EmblemTexSize texSize = PlayerStaticData.EmblemTexSize.S;
                        EmblemMgr.SetEmblemTextureOrMaterial(uiTex, Int64.Parse(loadName), texSize, _loadTexDic[dicKey]);
                    }
                };
            }
            else
            {
                onEndLoad += (id) =>
                {
                    uiTex.mainTexture = _loadTexDic[dicKey];
                    if (dicKey.StartsWith("d"))
                    {
                        // Degree
                        PlayerStaticData.DegreeTexSize texSize = PlayerStaticData.DegreeTexSize.S;
                        DegreeMgr.SetDegreeTextureOrMaterial(uiTex, Int32.Parse(loadName), texSize, _loadTexDic[dicKey]);
                    }
                    else if (dicKey.StartsWith("e"))
                    {
                        //Emblem
                        PlayerStaticData.EmblemTexSize texSize = PlayerStaticData.EmblemTexSize.S;
                        EmblemMgr.SetEmblemTextureOrMaterial(uiTex, Int64.Parse(loadName), texSize, _loadTexDic[dicKey]);
                    }
                };
            }
            return onEndLoad;
        }

        /// <summary>
        /// Shows a drum-roll of all periods of the current type as local begin and end texts. The
        /// selection is kept in a captured local and is applied only when the decision button is
        /// pressed, through ChangeRanking with the same type and class.
        /// </summary>
        void OnClickSeasonSelectBtn()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            List<RankingPeriod> periodList = _dispRankingInfo.PeriodList;

            List<int> periodIdList = new List<int>();
            List<string> dispList = new List<string>();
            for (int i = 0; i < periodList.Count; i++)
            {
                var period = periodList[i];
                periodIdList.Add(period.id);
                dispList.Add(ConvertTime.ToLocal(period.beginTime, period.endTime, ConvertTime.FORMAT.TIME_DATE_LONG));
            }

            int selectPeriodId = _dispPeriod.id;
            Action<int> onChange = (selectIdx) =>
            {
                selectPeriodId = periodIdList[selectIdx];
            };

            // The dialog starts on the index of the period currently shown.
            DialogBase dialog = DrumrollDialog.Create(dispList, periodIdList.IndexOf(selectPeriodId), onChange);
            dialog.SetTitleLabel(SystemText.Get("Ranking_0303"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            dialog.onPushButton1 = () =>
            {
                ChangeRanking(_dispRankingType, _dispClassType, selectPeriodId);
            };
        }

        void InitBtns()
        {
            // The share button is shown only when sharing is open; EventDelegate.Set replaces any
            // earlier handler on each button.
            MonoUtils.SetActive(mBtnShare, NgShareMgr.IsOpenShare());
            EventDelegate.Set(mBtnMyRangking.onClick, OnClickMyRanking);
            EventDelegate.Set(mBtnSeasonAward.onClick, OnClickSeasonAward);
            EventDelegate.Set(mBtnShare.onClick, OnClickShare);
        }

        public void ShowSeasonAwardBtn(RANKING_TYPE type)
        {
            if (_useRankingCompo != null)
            {
                // The season award button is shown only for the two master ranking types.
                _useRankingCompo.ShowSeasonAward(
                    type == RANKING_TYPE.MASTER_ROTATION
                    || type == RANKING_TYPE.MASTER_UNLIMITED);
            }
        }

        void OnClickHeadIcon(int viewerId)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            NtRankingMgr.GetInstance().OpenPriaveZone(viewerId);
        }

        /// <summary>
        /// When rows were filled but the player was not among them, the row right after the last
        /// filled one shows the player's own entry, taken from myInfo of the cached response just
        /// applied. For example, with 50 rows filled the own entry goes into row 50; with every row
        /// filled there is no room and an error is logged.
        /// </summary>
        void CheckIsHasMyOwnRanking()
        {
            if (mMyRankingIndex == -1 && mMyRankTotalItemNum > 0)
            {
                UIManager.GetInstance().createInSceneCenterLoading(false, false);
                string cacheKey = _dispRankingType.ToString() + _dispClassType.ToString() + _dispPeriod.id.ToString();
                Wizard.Scripts.Network.Data.TaskData.Ranking.Ranking rankingData = GetRankingDataCache(cacheKey);
                RankingUser rankingUser = rankingData.myInfo;
                if (rankingUser != null && mMyRankTotalItemNum < _useRankingCompo._items.Length)
                {
                    // This row was hidden by the fill; the batch callback below activates it only
                    // after its textures load, then closes the spinner opened above.
                    var item = _useRankingCompo._items[mMyRankTotalItemNum];
                    item.m_ViewerId = rankingUser.viewerId;
                    item._youMarkLabel.gameObject.SetActive(true);
                    item._sprite_base.spriteName = PLATE_SPRITE_NAME_TABLE[PLATE_SPRITE_NAME_TABLE.Length - 1];
                    item.TriggerNoRanking(true);
                    item._label_playerName.text = rankingUser.name;
                    item._label_winNum.text = rankingUser.score.ToString();
                    string scoreUnit = SystemText.Get(_dispRankingInfo.GetUnitTextId(_dispPeriod._detailType));
                    item._label_winNumUnit.text = scoreUnit;
                    int myViverId = rankingData.viewer_id;
                    item._BtnClickHeadIcon.onClick.Clear();
                    item._BtnClickHeadIcon.onClick.Add(new EventDelegate(() =>
                    {
                        OnClickHeadIcon(myViverId);
                    }));
                    item._HighLight.gameObject.SetActive(true);

                    List<string> tempLoadPathList = new List<string>();
                    string loadPath = null;
                    LoadQueue.Callback tempOnEndLoad = null;

                    tempOnEndLoad += AttachEmblemTexture(rankingUser.emblemId, item._tex_emblem, out loadPath);
                    tempLoadPathList.Add(loadPath);
                    tempOnEndLoad += AttachDegreeTexture(rankingUser.degreeId, item._tex_degree, out loadPath);
                    tempLoadPathList.Add(loadPath);
                    tempOnEndLoad += AttachCountryTexture(rankingUser.countryCode, item._tex_country, out loadPath);
                    tempLoadPathList.Add(loadPath);
                    tempOnEndLoad += AttachRankIconTexture(rankingUser.rank, item._tex_rankIcon, out loadPath);
                    tempLoadPathList.Add(loadPath);
                    tempOnEndLoad += (id) =>
                    {
                        item.gameObject.SetActive(true);
                        _useRankingCompo.EndPreparing();
                        UIManager.GetInstance().closeInSceneCenterLoading();
                    };

                    // Queued after the list batches, with the row index as its id; unlike the list
                    // batches it does not check the switch counter.
                    _loadQueue.AddToLast(mMyRankTotalItemNum.ToString(), tempLoadPathList, null, tempOnEndLoad);
                }
                else
                {
                    // Reached when the response has no own entry or no row is free after the
                    // filled ones.
                    Debug.LogError("找不到 viewerId 为:" + PlayerStaticData.UserViewerID + " 的数据");
                }
            }
        }

        void OnClickMyRanking()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            if (_infoDic.ContainsKey(_dispRankingType))
            {
                // Scrolls to the row index equal to the filled row count, where
                // CheckIsHasMyOwnRanking places the own entry.
                _useRankingCompo.SprintScrollPos(mMyRankTotalItemNum);
            }
        }

        void OnClickSeasonAward()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // Reads the award link from the cached response for the shown type, class and period.
            string cacheKey = _dispRankingType.ToString() + _dispClassType.ToString() + _dispPeriod.id.ToString();
            Wizard.Scripts.Network.Data.TaskData.Ranking.Ranking rankingData = GetRankingDataCache(cacheKey);

            NtRankingMgr.GetInstance().OpenMonthAwardWeb(rankingData.m_SeasonAwardURL);
        }

        void OnClickShare()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            NgShareParams sParam = new NgShareParams();
            sParam.mQrType = QRCodeMgr.QRType.Friend;
            // The QR code carries the logged-in viewer id with the friend QR type.
            sParam.qrCodeUrlParams = new object[] { Cute.Certification.ViewerId };
            sParam.ShareConfigId = NgShareConfigTextId.Ranking;

            NgShareDialogMgr.getInstance().ShowShareDialog(sParam);
        }

        /// <summary>
        /// 背景を共有
        /// </summary>
        public void ShareByBackGround(ShareConst.ShareChannel type, string qrCodeURL = "")
        {
            // Builds a shared picture from the current list's background sprite, rendered through
            // the MyPage UI camera, with the QR URL passed through EncodeUrl; nothing is shared
            // when there is no background or no camera.
            Transform bgTransform = _useRankingCompo.GetBackGround();
            if (bgTransform != null)
            {
                UISprite uiSprite = bgTransform.GetComponent<UISprite>();
                GameObject uiManagerCamera = UIManager.GetInstance().MyPageUICameraObj;
                if (uiManagerCamera != null)
                {
                    Camera camera = uiManagerCamera.GetComponent<Camera>();
                    NgShareParams sParam = new NgShareParams();
                    string base64String = QRCodeMgr.Base64Utility.EncodeUrl(qrCodeURL);
                    sParam.shareQREncodeStr = base64String;

                    UIRoot root = UIManager.GetInstance().UIManagerRoot;
                    NgShareMgr.getInstance().ShareOnePictureByBg(type, camera, uiSprite, root, sParam);
                }
            }
        }
    }
}
