/*
 * Runs the friend page. On open, SceneStart fetches four lists strictly in order: the invite list,
 * the friend list, received applications, then sent applications. Each server callback rebuilds
 * the one shared PlayerList from the cached response and sets a per-category flag in
 * isAccessArray. When a list's category is on screen, LoadAssetGroup loads the rows' icons and
 * then LoadEndChangeMenu calls CategoryMenuUpdate, which lays out the wrap-content scroll view;
 * rows read PlayerList through negated real indices. Buttons send search, apply, approve, reject
 * and cancel requests, then refresh the list or mark categories stale. Mail, room invites, chat
 * skins and a deck viewer are also hosted here.
 */
using Cute;
using static Wizard.CardMaster;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using Wizard;
using DeckEdit;

namespace Wizard.UIFriend
{

    /// <summary>
    /// フレンドページのクラス
    /// </summary>
    public class Friend : UIBase
    {
        /// <summary>
        /// フレンド情報設定
        /// </summary>
        /// 
        public struct PlayerData
        {
            /// <summary>
            /// viewerId
            /// </summary>
            public int ViewerId;

            /// <summary>
            /// Record ID of an application, taken from the sent, received and battle-history lists.
            /// The approve-all path sends it to the server and then uses it to remove the matching
            /// entries from PlayerList and from the cached received-application data.
            /// </summary>
            public int ApplyId;

            /// <summary>
            /// ユーザー名
            /// </summary>
            public string Name;

            /// <summary>
            /// エンブレムID
            /// </summary>
            public long EmblemId;

            /// <summary>
            /// 称号ID
            /// </summary>
            public int DegreeId;

            /// <summary>
            /// ランク番号
            /// </summary>
            public int Rank;

            /// <summary>
            /// 国コード
            /// </summary>
            public string Country;

            /// <summary>
            /// フレンド申請時刻
            /// </summary>
            public DateTime ApplyTime;

            /// <summary>
            /// フレンド申請受取時刻
            /// </summary>
            public DateTime ApplyReceivedTime;

            /// <summary>
            /// 救援時刻
            /// </summary>
            public DateTime BattleTime;

            /// <summary>
            /// 基幹時刻
            /// </summary>
            public DateTime TaskTime;

            /// <summary>
            /// フレンド状態
            /// </summary>
            public bool isFriend;
            /// <summary>
            /// These two flags, like isFriend, are filled only by SetBattlePlayerList. Each one
            /// compares the same history status against a different status constant.
            /// </summary>
            public bool isFriendApply;
            public bool isFriendApplyRecived;

            /// <summary>
            /// 同一ギルドメンバー
            /// </summary>
            bool isSameGuildMember;
            /// <summary>
            /// Exposes the private backing field; Copy sets it through this property.
            /// </summary>
            public bool IsSameGuildMember { get => isSameGuildMember; set => isSameGuildMember = value; }

            /// <summary>
            /// Filled only from the played-together history; the other list builders leave it at
            /// its default.
            /// </summary>
            public BattleParameter BattleParameter;
            /// <summary>
            /// ミッション情報
            /// </summary>
            int missionType;
            /// <summary>
            /// Raw mission type of an application. The two application list builders compare it
            /// with MissionType.NONE to decide whether mission icons are wanted at all.
            /// </summary>
            public int MissionType { get => missionType; set => missionType = value; }

            /// <summary>
            /// 招待拒否情報
            /// </summary>
            public bool isInvite;

            /// <summary>
            /// Unread-mail count. SortPlayerList uses it as the primary key, so friends with more
            /// mail appear first.
            /// </summary>
            public int MailCount;

            /// <summary>
            /// Builds the single search-result entry from the searched user's fields. ViewerId,
            /// ApplyId, the times and all the flags stay at their defaults.
            /// </summary>
            public PlayerData(string in_Name, long in_EmblemId, int in_DegreeId, int in_Rank, string in_Country, int in_MailCount)
            {
                // Assigning a default value to this zeroes every field first. That meets the C#
                // rule that a struct constructor must assign all fields before returning, and it
                // leaves the fields not set below at zero, null or false.
                this = new PlayerData();

                Name = in_Name;
                EmblemId = in_EmblemId;
                DegreeId = in_DegreeId;
                Rank = in_Rank;
                Country = in_Country;
                MailCount = in_MailCount;
            }

            /// <summary>
            /// Copies identity, display and friendship fields from a UserFriend. Fields it does not
            /// touch (apply data, times, mail count, mission type, invite flag) keep whatever this
            /// value already held.
            /// </summary>
            public void Copy(UserFriend src)
            {
                ViewerId = src.viewerId;
                Name = src.name;
                EmblemId = src.emblemId;
                DegreeId = src.degreeId;
                Rank = src.rank;
                Country = src.countryCode;
                isFriend = src.IsFriend;
                IsSameGuildMember = src.IsSameGuildMember;
            }
        }

        /// <summary>
        /// Start and end of a mission window. IsMissionPeriod treats both ends as inside the
        /// window.
        /// </summary>
        public class MissionSchedule
        {
            public DateTime BeginTime { get; private set; }
            public DateTime EndTime { get; private set; }

            public MissionSchedule(DateTime beginTime, DateTime endTime)
            {
                BeginTime = beginTime;
                EndTime = endTime;
            }
        }

        public class FriendChatData
        {
            public int emblemID;
            public bool isPlayer;
            public string message;
            public DateTime sendTime;
            public FriendChatType msgType;

            /// <summary>
            /// True only for a message of exactly five characters: '#' followed by four ASCII
            /// digits. "#0123" passes, "#12a4" fails at 'a', and "#123" fails on its length.
            /// </summary>
            public bool IsEmotion()
            {
                if (message.StartsWith("#") && message.Length == 5)
                {
                    // Starts at 1 to skip the leading '#'.
                    for (int i = 1; i < message.Length; i++)
                    {
                        char c = message[i];
                        if (c > '9' || c < '0')
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Returns the number after '#' for an emotion message and 0 for anything else.
            /// </summary>
            public int EmotionId()
            {
                int emotionId = 0;
                if (IsEmotion())
                {
                    // IsEmotion has already checked for four digits, so the substring is at most
                    // 9999 and parses; for example "#0123" gives "0123", which parses to 123.
                    // TryParse's bool result is not needed.
                    int.TryParse(message.Substring(1, message.Length - 1), out emotionId);
                    return emotionId;
                }
                return emotionId;
            }
        }
        /// <summary>
        /// Count of received applications. It is re-read from Data.ReceiveFriendApplyInfo in
        /// SetApplyRecivedPlayerList and in CategoryMenuUpdate, before CategoryMenu displays it.
        /// </summary>
        public int WaitApplyNumber { get; protected set; }          //　承認待ちの数
        /// <summary>
        /// The list on screen. The Set…List callbacks check it to decide whether to start an asset
        /// load, and CategoryMenuUpdate indexes its title table with it.
        /// </summary>
        public CATEGORY ChoiceCategory { get; set; }                //　カテゴリ選択
        /// <summary>
        /// One list shared by every category. Each Set…List method and the search callback clear
        /// and refill it; wrap-content rows read it by index; dialogs and bulk actions iterate it.
        /// </summary>
        public List<PlayerData> PlayerList = new List<PlayerData>();     //　現在のプレイヤーのリスト
        /// <summary>
        /// Entries used to mark friends with isInvite while the friend list is built;
        /// RemoveFriendInvite deletes entries from it.
        /// </summary>
        public List<UserFriend> FriendInviteList = new List<UserFriend>();     //　現在のプレイヤーのリスト

        /// <summary>
        /// Icon asset paths of the first rows, loaded in one batch before the list is shown.
        /// </summary>
        public List<string> LoadBookingList = new List<string>();        //　読み込み予約リスト
        /// <summary>
        /// Asset paths treated as loaded. Rows and dialogs receive this list, and RemoveAssetGroup
        /// releases its contents when the list is reloaded or the page closes.
        /// </summary>
        public List<string> LoadedList = new List<string>();             //　読み込み済みリスト
        /// <summary>
        /// Per-row asset paths for rows after the first batch. They are keyed by row index so that
        /// a queue callback can move them into LoadedList.
        /// </summary>
        protected Dictionary<int, List<string>> LoadQueueDict = new Dictionary<int, List<string>>();   //　キューで読み込むリスト
        protected LoadQueue m_loadQueue = new LoadQueue();

        /// <summary>
        /// Friend limit from the server, shown as count/limit in the FRIEND title.
        /// </summary>
        public int FriendMax { get; protected set; }                //　フレンド数の上限

        public FriendCategoryMenu CategoryMenuInst
        {
            get
            {
                return CategoryMenu;
            }
        }

        //　カテゴリー選択の状態
        public enum CATEGORY
        {
            /// <summary>
            /// Declaration order gives the indices into isAccessArray and into the title table in
            /// CategoryMenuUpdate, so reordering or inserting members shifts both.
            /// </summary>
            FRIEND,                 // フレンド一覧　　　　　　　
            APPLY_RECEIVED,         // 招待状・届いた一覧　　　　
            APPLY_OUT,              // 招待状・送信中一覧　　　　　　
            BATTLE_PLAYER,          // 一緒に戦ったプレイヤー一覧　　　　　　　
            SEARCH,                 // IDで探す　　　　　　　　　
            NONE,                   // 未選択
        }

        //　チャットメッセージの種類
        public enum FriendChatType
        {
            None,
            Normal,
            MatchRoom,
            CardShare,
            Max,
        }

        /// <summary>
        /// ラベル情報
        /// </summary>
        [Serializable]
        public struct LabelInfo
        {
            /// <summary>
            /// _Init skips entries whose Label is null and fills the others from SystemText using
            /// TextId.
            /// </summary>
            public UILabel Label;           //　ラベル
            public string TextId;           //　テキストのパス
        }

        [SerializeField]
        protected FriendCategoryMenu CategoryMenu;  //　カテゴリーメニュー

        // 固定テキストラベル一覧
        [SerializeField]
        protected LabelInfo[] StaticTextLabel;

        // スクロールオブジェクト
        [SerializeField]
        protected GameObject ScrollObject;

        // スクロールのコンテンツ
        [SerializeField]
        protected GameObject ScrollContentsObject;

        // スクロールビュー
        [SerializeField]
        protected GameObject ScrollViewObject;

        // スクロールバー
        [SerializeField]
        protected GameObject ScrollBarObject;

        // スクロールエリア
        [SerializeField]
        protected GameObject ScrollAreaObject;

        // IDで検索するオブジェクト
        [SerializeField]
        protected GameObject PlayerSearchObject;

        // IDで検索するボタン
        [SerializeField]
        protected UIButton PlayerSearchButton;

        // IDで検索するボタンのラベル
        [SerializeField]
        protected UILabel PlayerSearchButtonLabel;

        // フレンドのステータスエリア
        [SerializeField]
        protected GameObject FriendInfoObject;

        // Uiのインプット
        [SerializeField]
        protected UIInput UIInputObject;

        // フレンドのいない表示オブジェクト
        [SerializeField]
        protected GameObject NoneObject;

        // フレンドのいない表示ラベル
        [SerializeField]
        protected UILabel NoneLabel;

        // カテゴリーのタイトルラベル
        [SerializeField]
        protected UILabel CategoryTitleLabel;

        // カテゴリーの数ラベル
        [SerializeField]
        protected UILabel CategoryNumber;

        // 送信中フレンド申請削除のボタンオブジェクト
        [SerializeField]
        protected GameObject AllSendApplyRemoveButton;

        // 送信中フレンド申請削除のボタンのラベル
        [SerializeField]
        protected UILabel AllSendApplyRemoveLabel;

        // 受取中フレンド申請削除のボタンオブジェクト
        [SerializeField]
        protected GameObject AllGetApplyRemoveButton;

        // 受取中フレンド申請承認のボタンオブジェクト
        [SerializeField]
        protected GameObject AllGetApplyApproveButton;

        // 受取中フレンド申請削除のボタンのラベル
        [SerializeField]
        protected UILabel AllGetApplyRemoveLabel;

        // スクロールのラップコンテンツ
        [SerializeField]
        protected UIWrapContent WrapContents;

        // スクロールバーのサイズ変更用
        [SerializeField]
        protected WrapContentsScrollBarSize WrapScrollbarSize;

        // 共有QRコードボタン
        [SerializeField]
        protected UIButton FriendShareCodeButton;

        // 共有QRコードオブジェクト
        [SerializeField]
        protected GameObject FriendShareCode;

        // QRコード表示のアンカー
        [SerializeField]
        protected UIAnchor FriendShareCodeAnchor;

        /// <summary>
        /// Layout values captured once in _Init. CategoryMenuUpdate restores the scroll bar, panel
        /// and sprite sizes from them on every refresh.
        /// </summary>
        protected float PanelDefaultSize;
        protected Vector3 PanelDefaultPosition;
        protected Vector3 ScrollBarDefaultPosition;
        protected int ScrollSpriteDefaultHeight;
        protected int ScrollBarSpriteDefaultHeight;

        /// <summary>
        /// Both offsets are 0, so the application-list branch of CategoryMenuUpdate gives the same
        /// position and height as the other lists. A non-zero value would shift only the sent and
        /// received lists.
        /// </summary>
        protected const int SizeOffSetHeight = 0;          //　サイズのオフセット
        protected const int PositionOffSetY = 0;           //　位置のオフセット

        /// <summary>
        /// Height of the empty-state sprite, captured in onFirstStart and reapplied each time the
        /// empty message is shown.
        /// </summary>
        private int DefaultNoneBgHeight;  //  显示背景框默认高度
        /// <summary>
        /// Set while Final releases assets. SceneStart waits on it, so a page reopened quickly does
        /// not start loading before the previous cleanup ends.
        /// </summary>
        private bool m_isFinalizing;                                                // ページ終了処理中フラグ
        protected uint ViewerId;                                                    //　送信するのにIDを持っておかないといけない
        public static int SearchViewerId;                                           //　遷移先からのViewerIDの変数
        protected int FriendApplyMax;                                               //　フレンド申請の送信数
        /// <summary>
        /// Cleared before an approve-all batch and set by the first error callback, so only the
        /// first failing request of a batch runs the error handling.
        /// </summary>
        private bool isHandleAll;
        /// <summary>
        /// SceneStart raises this flag before the category menu is initialised and waits until
        /// CategoryMenuUpdate or a search callback clears it.
        /// </summary>
        protected bool isLoadExe;                                                   //　読み込み処理中フラグ
        /// <summary>
        /// One flag per CATEGORY member. A flag is true once that list has been received and is set
        /// false by SetGetServerData to mark it for refetching.
        /// </summary>
        protected bool[] isAccessArray;                                    //　更新するかどうかの配列
        private const int NoneBgOffSetHeight = -80; //  空状态提示偏移值

        // 読みこみ中のオブジェクト一覧
        private const int LOAD_MIN = 6;
        /// <summary>
        /// Set from the received and sent application responses; the later response overwrites the
        /// earlier one.
        /// </summary>
        private MissionSchedule _missionSchedule;
        /// <summary>
        /// True when at least one application in the current list carries a mission type.
        /// UpdateMissionIcons clears it once the mission window has ended.
        /// </summary>
        private bool _isShowMissionIcon;
        /// <summary>
        /// Every FriendData row under the wrap content, collected once in _Init, so that
        /// UpdateMissionIcons can switch their icons off.
        /// </summary>
        private List<FriendData> _listFriendDataView;
        /// <summary>
        /// Raised by SetFriendPlayerInviteList. SceneStart waits on it before requesting the friend
        /// list, because isInvite is computed from FriendInviteList.
        /// </summary>
        private bool isGetInvite = false;

        #region デッキプレビュー関連
        public const string HANDLEFRIEND_PREFAB_PATH = "UI/NtHandleFriendDialog";

        [SerializeField]
        private NtDeckDetailDialog _deckDetailDialogPrefab;
        private NtDeckDetailDialog _deckDetailDialog;

        [SerializeField]
        private UICardList _deckPreviewPrefab;
        /// <summary>
        /// The preview and card detail are created from their prefabs on first use and then reused.
        /// _loadCardList keeps the card asset paths of the shown deck so that HideDeckViewer can
        /// release them.
        /// </summary>
        private UICardList _deckPreview;

        [SerializeField]
        private CardDetailUI _cardDetailPrefab;
        private CardDetailUI _cardDetail;

        private List<string> _loadCardList;
        #endregion デッキプレビュー関連

        /// <summary>
        /// Search lock. _isLock starts true and Update clears it once realtimeSinceStartup passes
        /// _startLockTime + WAIT_LOCK_TIME. Because _startLockTime starts at 0, the first search is
        /// possible one second after application start, and each accepted search locks the button
        /// for another second.
        /// </summary>
        private float _startLockTime = 0;
        private const float WAIT_LOCK_TIME = 1f;
        private bool _isLock = true;

        [SerializeField]
        private NtFriendMailView friendMailView;
        [SerializeField]
        private GameObject ObjCategoryMenu;
        [SerializeField]
        private GameObject ObjMainMenu;
        /// <summary>
        /// Top bar created by _Init; it is hidden together with both menus while the mail view is
        /// open.
        /// </summary>
        private GameObject ObjTopbar;
        #region // 着せ替え
        [SerializeField]
        private UITexture texClassSkin;
        [SerializeField]
        private GameObject btnChangeSkin;
        [SerializeField]
        private NtSkinSelectList skinSelectOriginal;
        [SerializeField]
        private NtEmotionJobFilter skinFilter;

        private DialogBase skinDialog;

        private bool isLoadPlayskinComplete = false;
        /// <summary>
        /// True while Co_WaitForUnloadAsset shows its loading overlay. LoadClear closes that
        /// overlay if the page closes in the meantime.
        /// </summary>
        private bool onChangingSkinLoading;
        /// <summary>
        /// Chat skin shown in texClassSkin; RefreshImage reloads it from Data.Load.
        /// </summary>
        private int skinID = 1;         // 既定スキン
        /// <summary>
        /// Last flags read from skinFilter; starts at 1.
        /// </summary>
        private int skinFilterFlag = 1; // 既定フィルター
        private NtSkinSelectList currentSkinView;

        /// <summary>
        /// Receives the skin filter flags whenever the filter validates or the panel opens.
        /// </summary>
        public Action<int> onFilterOutterUpdate;
        #endregion

        // シングルトン用変数
        public static Friend instance = null;

        /// <summary>
        /// start関数
        /// </summary>
        public override void onFirstStart()
        {
            // The footer flag is set before base.onFirstStart runs so that the base start sees it.
            IsShowFooterMenu = true;
            base.onFirstStart();

            // 初期化
            _Init();

            // Captured once here so CategoryMenuUpdate can reset the empty-state background to
            // this height.
            DefaultNoneBgHeight = NoneObject.GetComponent<UISprite>().height; 

            UIEventListener.Get(btnChangeSkin).onClick = OnChangeSkinClick;
            // Other code can reach the page through the static instance from this point on.
            instance = this;

            EventDelegate.Set(FriendShareCodeButton.onClick, () =>
            {
                FriendShareCodeDialog();
            });

            // The QR-code anchor needs the UI camera. If no object named CameraUI exists, the
            // anchor keeps its serialized camera.
            var cameraUI = GameObject.Find("CameraUI");
            if (cameraUI != null)
            {
                var camera = cameraUI != null ? cameraUI.GetComponent<Camera>() : null;
                FriendShareCodeAnchor.uiCamera = camera;
            }
        }

        // on ui created after, data loaded.
        protected override void onOpen()
        {
            // Reallocated on every open with one slot per CATEGORY member (six), all false, so
            // SceneStart's waits and isGetServerData start from "not fetched". This happens before
            // base.onOpen runs.
            isAccessArray = new bool[Enum.GetValues(typeof(CATEGORY)).Length];
            base.onOpen();

            // Paired with the removal in onClose and toggled by ShowOrHideNotMailUI, so the
            // handler is attached only while the list UI is visible.
            skinFilter.OnValidate += OnValidateFilter;

            StartCoroutine(SceneStart());

            // Both received-application bulk buttons start hidden; CategoryMenuUpdate later shows
            // the remove button when the received list is chosen.
            AllGetApplyApproveButton.SetActive(false);
            AllGetApplyRemoveButton.SetActive(false);
        }

        /// <summary>
        /// シーン開始処理
        /// </summary>
        /// <returns>IEnumerator</returns>
        protected IEnumerator SceneStart()
        {
            // Each request below waits for its callback's flag before the next one starts. Every
            // Set…List clears the shared PlayerList, and the friend list needs FriendInviteList to
            // be filled first.
            friendMailView.Hide();

            // Waits until an earlier Final has finished releasing assets.
            while (m_isFinalizing)
            {
                yield return null;
            }

            // カテゴリーをNONEにしておく
            ChoiceCategory = CATEGORY.NONE;
            // Reset so that the wait below ends only after this open's invite response.
            isGetInvite = false;

            InviteGetListTask task = new InviteGetListTask();
            task.SetParameter();
            // Error popups are suppressed for the invite-list request.
            task.SkipAllCuteResultCodeCheckErrorPopup();
            StartCoroutine(Toolbox.NetworkManager.Connect(task,
            SetFriendPlayerInviteList,
            null,
            null));

            while (!isGetInvite)
            {
                yield return null;
            }

            // フレンド一覧情報を送る
            FriendInfoTask FriendInfo = new FriendInfoTask();
            // The callback fills PlayerList and marks FRIEND as fetched. ChoiceCategory is NONE at
            // this point, so it does not start an asset load.
            FriendInfo.SetParameter();
            StartCoroutine(Toolbox.NetworkManager.Connect(FriendInfo,
           SetFriendPlayerList,
            null,
            null));


            // 上記の情報を取得出来るまで処理を止める
            while (isAccessArray[(int)CATEGORY.FRIEND] == false)
            {
                yield return null;
            }

            //　申請受信情報を送る
            ReceiveFriendApplyInfoTask receive_appply_task = new ReceiveFriendApplyInfoTask();
            receive_appply_task.SetParameter();
            StartCoroutine(Toolbox.NetworkManager.Connect(receive_appply_task,
            code => 
            {
                // The mission window comes from the response task and is stored before the list is
                // built, so the list's mission icons can be checked against it.
                SetMissionPeriod(
                    receive_appply_task.MissionSchedule);
                SetApplyRecivedPlayerList(); 
            },
            null,
            null));

            while (isAccessArray[(int)CATEGORY.APPLY_RECEIVED] == false)
            {
                yield return null;
            }

            SendFriendApplyInfoTask send_apply_task = new SendFriendApplyInfoTask();
            send_apply_task.SetParameter();
            StartCoroutine(Toolbox.NetworkManager.Connect(send_apply_task,
            code => 
            {
                // The sent-application response carries its own schedule, which replaces the one
                // stored from the received list.
                SetMissionPeriod(
                    send_apply_task.MissionSchedule);
                SetApplyPlayerList();
            },
            null,
            null));

            while (isAccessArray[(int)CATEGORY.APPLY_OUT] == false)
            {
                yield return null;
            }

            // After the three lists have loaded, PlayerList holds the sent applications. The loop
            // below waits for the refresh chain started by the menu initialisation to clear
            // isLoadExe.
            isLoadExe = true;
            CategoryMenu.FriendCategoryMenuInit();

            while (isLoadExe)
            {
                yield return null;
            }

            // Tells the UI manager that the page is ready to be shown.
            UIManager.GetInstance().OnReadyViewScene(true);
            yield break;
        }

        public void SetMissionPeriod(MissionSchedule missionSchedule)
        {
            // Replaces any earlier schedule; a null schedule makes IsMissionPeriod return false.
            _missionSchedule = missionSchedule;
        }

        public override bool IsUseCommonBackground()
        {
            return true;
        }

        void Update()
        {
            // Runs every frame: checks the mission icons and releases the search lock.
            UpdateMissionIcons();

            // Example: with _startLockTime at 10.2, the lock opens on the first frame where
            // realtimeSinceStartup is above 11.2.
            if (_isLock && _startLockTime + WAIT_LOCK_TIME < Time.realtimeSinceStartup)
            {
                _startLockTime = 0;
                _isLock = false;
            }
        }

        private void UpdateMissionIcons()
        {
            if (!_isShowMissionIcon)
            {
                return;
            }

            // Mission icons belong only to the sent and received application lists.
            if (ChoiceCategory != CATEGORY.APPLY_OUT && ChoiceCategory != CATEGORY.APPLY_RECEIVED)
            {
                return;
            }

            // Hides every row's icon once and clears the flag, so later frames return at the first
            // check until a list rebuild raises the flag again.
            if (!IsMissionPeriod())
            {
                foreach (var item in _listFriendDataView)
                {
                    item.SetActiveMissionIcon(false);
                }
                _isShowMissionIcon = false;
            }
        }

        private bool IsMissionPeriod()
        {
            if (_missionSchedule == null)
                return false;

            // Uses the server-adjusted UTC time. Both bounds are inclusive, so a current time
            // equal to EndTime still counts as inside the window.
            DateTime nowTime = PlayerStaticData.UserTime.GetNowTime_UTC();
            return _missionSchedule.BeginTime <= nowTime && nowTime <= _missionSchedule.EndTime;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected void _Init()
        {
            // Called from onFirstStart. It fills the static labels, wires the wrap content,
            // captures the default layout that CategoryMenuUpdate restores, and creates the top
            // bar.
            SystemText systemText = Data.SystemText;

            // 固定テキストをセットする
            for (int i = 0; i < StaticTextLabel.Length; i++)
            {
                if (StaticTextLabel[i].Label != null)
                {
                    // Each TextId is looked up in SystemText; entries without a label are skipped.
                    StaticTextLabel[i].Label.text = systemText.Get(StaticTextLabel[i].TextId);
                }

            }

            // スクロールビュー用意
            WrapContents.onInitializeItem = _OnInitializeItem;      // デリゲート指定

            // いったん0
            WrapContents.maxIndex = 0;

            // Passing true includes inactive children, so rows hidden by _OnInitializeItem are
            // still collected.
            _listFriendDataView = WrapContents.transform.GetComponentsInChildren<FriendData>(true).ToList();

            // The search button starts disabled. The call below immediately evaluates the current
            // input text and may enable it.
            PlayerSearchButton.isEnabled = false;
            PlayerSearchInputOnChange();
            CategoryMenu.SetButtonColor();

            ScrollObject.SetActive(true);

            //　スクロールミスが表示されるせいで最初はスクロールを使えない状態にしておくので、オブジェクの最初のサイズと座標を取得しておく。
            PanelDefaultSize = ScrollViewObject.GetComponent<UIPanel>().baseClipRegion.w;
            // The w component of baseClipRegion is the panel's clip height. Together with the
            // local position, it is restored when a refresh resets the scroll.
            PanelDefaultPosition = ScrollViewObject.transform.localPosition;

            //　スクロールビューやバーのサイズ変更に使うので最初のサイズを取得しておく。
            UISprite ScrollContentsSprite = ScrollContentsObject.GetComponent<UISprite>();
            ScrollSpriteDefaultHeight = ScrollContentsSprite.height;

            UISprite ScrollBarSprite = ScrollBarObject.transform.GetComponentInChildren<UISprite>();
            ScrollBarSpriteDefaultHeight = ScrollBarSprite.height;

            UIScrollBarWrapContent ScrollBarWrap = ScrollBarObject.GetComponent<UIScrollBarWrapContent>();
            // The scroll bar's wrap helper is given the same wrap content so it can map bar
            // movement to rows.
            ScrollBarWrap.m_WrapContents = WrapContents;

            ScrollBarDefaultPosition = ScrollBarWrap.transform.localPosition;

            // 左下のボタンを有効にしておく
            UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
            param.MyPageMenuIndex = (int)CommonHeader.ButtonType.Friend;
            // Creates the top bar with the page title on the MyPage layer and keeps it in
            // ObjTopbar so the mail view can hide it.
            var tempComponent = UIManager.GetInstance().CreateTopBar(gameObject, systemText.Get("OtherTop_0005"), UIManager.ViewScene.MyPage, true, param);
            GameObject tempObj = tempComponent.gameObject;
            tempObj.layer = LayerMask.NameToLayer("MyPage");
            ObjTopbar = tempObj;
        }

        /// <summary>
        /// カテゴリー切り替えの処理
        /// </summary>
        public void CategoryMenuChange()
        {
            // A category switch always resets the scroll to the top. Other callers use
            // CategoryMenuUpdate(false) to keep the current position.
            CategoryMenuUpdate(true);
        }

        /// <summary>
        /// カテゴリーの表示更新（対戦等で帰ってきた際に使用）
        /// </summary>
        public void CategoryMenuUpdate(bool in_ScrollReset = false)
        {
            // The search view manages its own objects through SearchObjectUpdate, so the list
            // layout is left untouched here.
            if (ChoiceCategory == CATEGORY.SEARCH)
            {
                return;
            }

            ScrollViewObject.SetActive(true);

            // 申請待ちの件数を更新する
            WaitApplyNumber = Data.ReceiveFriendApplyInfo.data.applyList.Count;
            // The count is re-read from the cached received data on every refresh, so it reflects
            // removals made by the approve and reject callbacks.
            CategoryMenu.WaitApplyNumberUpdate();

            // Clearing isLoadExe ends SceneStart's wait. The wrap range set next runs from
            // -(Count-1) to 0 because rows use negative real indices: 4 players give minIndex -3,
            // and _OnInitializeItem negates -3..0 back to rows 3..0.
            isLoadExe = false;

            // ラップコンテンツの表示中の範囲を更新
            WrapContents.minIndex = -(PlayerList.Count - 1);

            // ID検索のオブジェクトは隠しておく。
            PlayerSearchObject.SetActive(false);

            // カテゴリーのタイトルとその後ろのカテゴリーの文字数を作成
            string[] categoryTitle = {
                Data.SystemText.Get("OtherFriend_0002"),
                Data.SystemText.Get("OtherFriend_0004"),
                Data.SystemText.Get("OtherFriend_0003"),
                Data.SystemText.Get("OtherFriend_0033"),
                ""
            };

            // The index follows CATEGORY order: FRIEND 0, APPLY_RECEIVED 1, APPLY_OUT 2,
            // BATTLE_PLAYER 3, SEARCH 4 (empty text). Line breaks are removed so the title stays
            // on one line.
            CategoryTitleLabel.text = categoryTitle[(int)ChoiceCategory].Replace("\n", "");
            ScrollObject.SetActive(true);

            // フレンドのときはカテゴリーのタイトルの後ろに数字を付ける。
            if (ChoiceCategory == CATEGORY.FRIEND)
            {
                // Example: 12 friends with a limit of 50 produce the prefix text, then "12/50",
                // then the suffix text.
                CategoryNumber.text = Data.SystemText.Get("Nt_Friend_038") + PlayerList.Count.ToString() + "/" + FriendMax.ToString() + Data.SystemText.Get("OtherFriend_0042");
                // The skin button and skin preview appear only in the friend list.
                btnChangeSkin.SetActive(true);
                texClassSkin.SetActive(true);
            }
            else
            {
                CategoryNumber.text = "";
                btnChangeSkin.SetActive(false);
                texClassSkin.SetActive(false);
            }

            // 送信中は削除のボタンを出し、受取中は削除・承認のボタンを出す
            if (ChoiceCategory == CATEGORY.APPLY_OUT)
            {
                // The sent list gets the cancel-all button, the received list gets the reject-all
                // button, and the other lists get neither.
                AllSendApplyRemoveButton.SetActive(true);
                AllGetApplyRemoveButton.SetActive(false);
            }
            else if (ChoiceCategory == CATEGORY.APPLY_RECEIVED)
            {
                AllSendApplyRemoveButton.SetActive(false);
                AllGetApplyRemoveButton.SetActive(true);
            }
            else
            {
                AllSendApplyRemoveButton.SetActive(false);
                AllGetApplyRemoveButton.SetActive(false);
            }

            // フレンドの数が0のときは誰も居ないことを知らせるようにしておく
            if (PlayerList.Count == 0)
            {
                // The empty message depends on the category. For SEARCH and NONE the label keeps
                // its previous text.
                ScrollContentsObject.SetActive(false);
                NoneObject.gameObject.SetActive(true);

                switch (ChoiceCategory)
                {
                    case CATEGORY.FRIEND:
                        NoneLabel.text = Data.SystemText.Get("OtherFriend_0025");
                        break;
                    case CATEGORY.APPLY_OUT:
                        NoneLabel.text = Data.SystemText.Get("OtherFriend_0023");
                        break;
                    case CATEGORY.APPLY_RECEIVED:
                        NoneLabel.text = Data.SystemText.Get("OtherFriend_0024");
                        break;
                    case CATEGORY.BATTLE_PLAYER:
                        NoneLabel.text = Data.SystemText.Get("OtherFriend_0026");
                        break;
                    default:
                        break;
                }

                // Bulk buttons are greyed while the list is empty and un-greyed in the non-empty
                // branch.
                UIManager.SetObjectToGrey(AllGetApplyRemoveButton, true);
                UIManager.SetObjectToGrey(AllSendApplyRemoveButton, true);

                if (ChoiceCategory == CATEGORY.APPLY_OUT || ChoiceCategory == CATEGORY.APPLY_RECEIVED)
                {
                    // Both branches restore the same captured height.
                    NoneObject.GetComponent<UISprite>().height = DefaultNoneBgHeight;
                }
                else
                {
                    NoneObject.GetComponent<UISprite>().height = DefaultNoneBgHeight;
                }

                // The height is halved with integer division before the sign flip: a height of 301
                // gives 150, so the label's y becomes -150.
                float halfHeight = -(NoneObject.GetComponent<UISprite>().height / 2);
                NoneLabel.transform.localPosition = new Vector3(NoneLabel.transform.localPosition.x, halfHeight, NoneLabel.transform.localPosition.z);
            }
            else
            {
                ScrollContentsObject.SetActive(true);
                NoneObject.gameObject.SetActive(false);

                UIManager.SetObjectToGrey(AllGetApplyRemoveButton, false);
                UIManager.SetObjectToGrey(AllSendApplyRemoveButton, false);

                // The scroll bar size and the wrap-content order are updated before the layout
                // values below are restored.
                WrapScrollbarSize.ContentUpdate();

                // リストをソートする
                WrapContents.SortBasedOnScrollMovement();

                float OffsetHeightPos;
                int ContentsDefaultHeight;
                int ScrollbarDefaultHeight;
                float PanelDefaultPositionY;
                float ScrollViewDefaultHeight;

                // 申請一覧に表示するとき、ヘッダーを消しているので高さと座標を変更する。
                if (ChoiceCategory == CATEGORY.APPLY_OUT || ChoiceCategory == CATEGORY.APPLY_RECEIVED)
                {
                    OffsetHeightPos = ScrollBarDefaultPosition.y - PositionOffSetY;
                    ContentsDefaultHeight = ScrollSpriteDefaultHeight;
                    ScrollbarDefaultHeight = ScrollBarSpriteDefaultHeight;

                    PanelDefaultPositionY =  PanelDefaultPosition.y - PositionOffSetY;
                    ScrollViewDefaultHeight = PanelDefaultSize - SizeOffSetHeight;


                }
                else
                {
                    OffsetHeightPos = ScrollBarDefaultPosition.y;
                    ContentsDefaultHeight = ScrollSpriteDefaultHeight;
                    ScrollbarDefaultHeight = ScrollBarSpriteDefaultHeight;

                    PanelDefaultPositionY = PanelDefaultPosition.y;
                    ScrollViewDefaultHeight = PanelDefaultSize;
                }


                // スクロールビューの座標やサイズを元に戻す
                UIScrollBar ScrollBar = ScrollBarObject.GetComponent<UIScrollBar>();
                // The bar value is kept so a refresh without reset can return to the same scroll
                // position.
                float oldValue = ScrollBar.value;

                ScrollBar.transform.localPosition = new Vector3(ScrollBarDefaultPosition.x, OffsetHeightPos, ScrollBarDefaultPosition.z);

                UISprite ScrollContentsSprite = ScrollContentsObject.GetComponent<UISprite>();
                ScrollContentsSprite.height = ContentsDefaultHeight;

                // Passing true includes inactive children, so every bar sprite gets the default
                // height even while hidden.
                UISprite[] Sprites = ScrollBarObject.transform.GetComponentsInChildren<UISprite>(true);

                foreach (UISprite ChildSprite in Sprites)
                {
                    ChildSprite.height = ScrollbarDefaultHeight;
                }

                // Only a reset moves the panel back, zeroes clipOffset and restores the clip
                // height; otherwise the current scroll offset stays.
                if (in_ScrollReset)
                {
                    UIPanel ScrollViewPanel = ScrollViewObject.GetComponent<UIPanel>();
                    ScrollViewPanel.gameObject.transform.localPosition = new Vector3(PanelDefaultPosition.x, PanelDefaultPositionY, PanelDefaultPosition.z);
                    ScrollViewPanel.clipOffset = Vector2.zero;

                    // スクロールのきていた範囲を初期状態に戻す。
                    ScrollViewPanel.baseClipRegion = new Vector4(ScrollViewPanel.baseClipRegion.x, ScrollViewPanel.baseClipRegion.y, ScrollViewPanel.baseClipRegion.z, ScrollViewDefaultHeight);
                }

                // フレンドの数が画面に収まるなら、バーとエリアを非表示にする。
                UIPanel ScrollPanel = ScrollViewObject.GetComponent<UIPanel>();
                {
                    var PlayerCount = PlayerList.Count;
                    // The bar is hidden when all rows fit with 10 units to spare. Example:
                    // itemSize 120 with 4 rows gives 490, so a panel 600 high hides the bar and
                    // the area and snaps the view back.
                    if (ScrollPanel.height > PlayerCount * WrapContents.itemSize + 10)
                    {
                        ScrollBarObject.SetActive(false);
                        ScrollAreaObject.SetActive(false);

                        ScrollViewObject.GetComponent<UIScrollView>().ResetPosition();
                    }
                    else
                    {
                        ScrollBarObject.SetActive(true);
                        ScrollAreaObject.SetActive(true);
                    }

                    if (in_ScrollReset)
                    {
                        // ラップコンテンツの表示を更新 
                        ScrollViewObject.GetComponent<UIScrollView>().ResetPosition();
                        WrapContents.WrapContent();
                    }
                    else
                    {
                        ScrollViewObject.GetComponent<UIScrollView>().ResetPosition();
                        // The value is changed twice so that the bar's change handling runs even
                        // if oldValue equals the current value, redrawing the rows at the saved
                        // position.
                        ScrollBar.value = 0;                                    // ラップコンテンツの表示を更新
                        ScrollBar.value = oldValue;
                    }

                    // Calls WrapContent until it returns true. rCount counts down from 233 and
                    // WrapContent is evaluated before the count check, so there are at most 234
                    // calls, which keeps this synchronous caller from looping forever.
                    ForceWrapContent();
                }
            }

            // Closes the centre loading shown by LoadAssetGroup, in both the empty and the
            // non-empty case.
            UIManager.GetInstance().closeInSceneCenterLoading();
        }

        /// <summary>
        /// SortBasedOnScrollMovementが成功するまでRetry呼び出しする(MAX233回で打ち切り）
        /// </summary>
        private void ForceWrapContent()
        {
            // 呼び出し元が同期処理なので無限ループは絶対ダメ。
            for (int rCount = 233; WrapContents.WrapContent() == false && rCount > 0; rCount--)
            {
            }
        }

        /// <summary>
        /// 一覧オブジェクト　表示非表示設定
        /// </summary>
        public void SearchObjectUpdate()
        {
            // フレンドが居ないオブジェクトは非表示にしておく
            NoneObject.SetActive(false);

            // フレンドスクロールのオブジェクトは隠す
            ScrollObject.SetActive(false);

            // ID検索のオブジェクトを表示する。
            PlayerSearchObject.SetActive(true);
        }

        /// <summary>
        /// フレンド招待リストをセットする
        /// </summary>
        public void SetFriendPlayerInviteList(Cute.NetworkTask.ResultCode in_ResultCode)
        {
            // Copies the entries of the friend list currently cached in Data.FriendInfo into a new
            // list and raises isGetInvite; the result code is not examined.
            FriendInviteList = new List<UserFriend>(Data.FriendInfo.data.friendList.ToArray());
            isGetInvite = true;
        }

        /// <summary>
        /// フレンドの情報を入れる
        /// </summary>
        public void SetFriendPlayerList(Cute.NetworkTask.ResultCode in_ResultCode)
        {
            // フレンドの情報を取る前は初期化しておく
            PlayerList.Clear();

            // ユーザーデータの格納変数
            var FriendList = Data.FriendInfo.data.friendList;

            // データの収納
            PlayerData buffer = new PlayerData();   // ユーザーデータ
            // PlayerData is a struct, so Add stores a copy and one buffer can be reused for every
            // entry. isInvite is reset on each pass before the scan below.
            foreach (var FriendData in FriendList)
            {
                buffer.ViewerId = FriendData.viewerId;
                buffer.Name = FriendData.name;
                buffer.EmblemId = FriendData.emblemId;
                buffer.DegreeId = FriendData.degreeId;
                buffer.Rank = FriendData.rank;
                buffer.Country = FriendData.countryCode;
                // TaskTime is the response's server time, the same value for every row.
                buffer.TaskTime = Friend.UnixTimeToDateTime(Data.FriendInfo.servertime);

                buffer.MailCount = FriendData.mailCount;
                buffer.isInvite = false;
                foreach (var FriendInviteData in FriendInviteList)
                {
                    // Marks the friend when its viewer ID appears in FriendInviteList. This is a
                    // linear scan per friend, so n friends and m invites take up to n·m
                    // comparisons.
                    if (FriendInviteData.viewerId == buffer.ViewerId)
                    {
                        buffer.isInvite = true;
                        break;
                    }
                }
                PlayerList.Add(buffer);
            }
            // Sorted by SortPlayerList: more mail first, then by name.
            PlayerList.Sort(SortPlayerList);
            // 最大数の取得
            FriendMax = Data.FriendInfo.data.friendMaxCount;

            // 情報を読み込んだ。
            isAccessArray[(int)CATEGORY.FRIEND] = true;

            // Icons load only when this list is on screen; otherwise the list is just stored for
            // later.
            if (ChoiceCategory == CATEGORY.FRIEND)
            {
                // プレイヤーのイメージを用意する。
                StartCoroutine(LoadAssetGroup(LoadEndChangeMenu));
            }
        }


        /// <summary>
        /// 申請の情報を入れる
        /// </summary>
        public void SetApplyPlayerList()
        {
            // フレンドの情報を取る前は初期化しておく
            PlayerList.Clear();

            // Reset here and raised by any row with a mission type, so icons are wanted only when
            // at least one application has one.
            _isShowMissionIcon = false;

            // ユーザーデータの格納変数
            var ApplyList = Data.SendFriendApplyInfo.data.applyList;
            // データの収納
            PlayerData buffer = new PlayerData();   // ユーザーデータ
            foreach (var ApplyData in ApplyList)
            {
                buffer.ViewerId = ApplyData.viewerId;
                buffer.ApplyId = (int)ApplyData.id;

                buffer.Name = ApplyData.name;
                buffer.EmblemId = ApplyData.emblemId;
                buffer.DegreeId = ApplyData.degreeId;
                buffer.Rank = ApplyData.rank;
                buffer.Country = ApplyData.countryCode;

                // 申請時間を保存しておく。
                buffer.ApplyTime = ApplyData.applyedTime;

                buffer.TaskTime = Friend.UnixTimeToDateTime(Data.SendFriendApplyInfo.servertime);

                buffer.MissionType = ApplyData.MissionType;
                // One row with a mission type is enough; later rows skip the check.
                if (!_isShowMissionIcon && buffer.MissionType != (int)MissionType.NONE)
                {
                    _isShowMissionIcon = true;
                }

                PlayerList.Add(buffer);
            }

            // 送信数の最大値を取得しておく。
            FriendApplyMax = Data.SendFriendApplyInfo.data.sendApplyMaxCount;

            // 情報を読み込んだ。
            isAccessArray[(int)CATEGORY.APPLY_OUT] = true;

            // Same rule as the friend list: icons load only when the sent list is shown.
            if (ChoiceCategory == CATEGORY.APPLY_OUT)
            {
                // プレイヤーのイメージを用意する。
                StartCoroutine(LoadAssetGroup(LoadEndChangeMenu));
            }
        }


        /// <summary>
        /// 申請受取のリストを取得する
        /// </summary>
        public void SetApplyRecivedPlayerList()
        {
            // フレンドの情報を取る前は初期化しておく
            PlayerList.Clear();

            _isShowMissionIcon = false;

            // ユーザーデータの格納変数
            var ApplyList = Data.ReceiveFriendApplyInfo.data.applyList;
            PlayerData buffer = new PlayerData();   // ユーザーデータ
            foreach (var ApplyData in ApplyList)
            {
                // Received rows are identified by ApplyId, which the approve-all callback matches
                // on.
                buffer.ApplyId = (int)ApplyData.id;

                buffer.Name = ApplyData.name;
                buffer.EmblemId = ApplyData.emblemId;
                buffer.DegreeId = ApplyData.degreeId;
                buffer.Rank = ApplyData.rank;
                buffer.Country = ApplyData.countryCode;

                buffer.ApplyReceivedTime = ApplyData.applyedTime;

                buffer.TaskTime = Friend.UnixTimeToDateTime(Data.ReceiveFriendApplyInfo.servertime);

                buffer.MissionType = ApplyData.MissionType;
                if (!_isShowMissionIcon && buffer.MissionType != (int)MissionType.NONE)
                {
                    _isShowMissionIcon = true;
                }

                PlayerList.Add(buffer);
            }
            // 情報を読み込んだ。
            isAccessArray[(int)CATEGORY.APPLY_RECEIVED] = true;

            // 待っている数を更新しておく。
            WaitApplyNumber = Data.ReceiveFriendApplyInfo.data.applyList.Count;

            // Icons load only when the received list is shown, as in the other builders.
            if (ChoiceCategory == CATEGORY.APPLY_RECEIVED)
            {
                // プレイヤーのイメージを用意する。
                StartCoroutine(LoadAssetGroup(LoadEndChangeMenu));
            }
        }


        /// <summary>
        /// 一緒に戦ったプレイヤーを入れる
        /// </summary>
        public void SetBattlePlayerList(Cute.NetworkTask.ResultCode in_ResultCode)
        {
            // フレンドの情報を取る前は初期化しておく
            PlayerList.Clear();

            // ユーザーデータの格納変数
            var PlayedTogetherList = Data.PlayedTogetherInfo.HistoryList;
            // データの収納
            PlayerData buffer = new PlayerData();   // ユーザーデータ
            // The loop variable named PlayerData hides the struct name inside the loop; its fields
            // come from the played-together history.
            foreach (var PlayerData in PlayedTogetherList)
            {
                buffer.ViewerId = PlayerData.ViewerId;
                buffer.Name = PlayerData.Name;
                buffer.EmblemId = PlayerData.EmblemId;
                buffer.DegreeId = PlayerData.DegreeId;
                buffer.Rank = PlayerData.Rank;
                buffer.Country = PlayerData.CountryCode;
                buffer.BattleTime = PlayerData.PlayedTime;
                // The history's friend status is spread over three flags, each compared against a
                // different status constant.
                buffer.isFriend = (PlayerData.FriendStatus == (int)GS_FriendStatusType.IsFriend);
                buffer.isFriendApply = (PlayerData.FriendStatus == (int)GS_FriendStatusType.IsSendingApproveRequest);
                buffer.isFriendApplyRecived = (PlayerData.FriendStatus == (int)GS_FriendStatusType.IsReceiveApproveRequest);
                buffer.ApplyId = PlayerData.ApplyId;
                buffer.BattleParameter = PlayerData.BattleParameter;

                PlayerList.Add(buffer);
            }

            // 情報を読み込んだ。
            isAccessArray[(int)CATEGORY.BATTLE_PLAYER] = true;

            if (ChoiceCategory == CATEGORY.BATTLE_PLAYER)
            {
                // プレイヤーのイメージを用意する。
                StartCoroutine(LoadAssetGroup(LoadEndChangeMenu));
            }
        }

        /// <summary>
        /// スクロールコンテンツセット時call
        /// </summary>
        /// <param name="go">表示に使うオブジェクト</param>
        /// <param name="wrapIndex">表示している位置</param>
        /// <param name="realIndex">実際にコンテンツで使っている位置</param>
        protected void _OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
        {
            // realIndexは左へ行くほどマイナスされていくので数式の関係上プラスに直しておく。
            int data_index = realIndex * -1;
            // The row object is named after its data index.
            go.name = data_index.ToString();

            // 表示オブジェクトを取得する
            var TransformList = go.GetComponentsInChildren<Transform>(true);

            // 表示する箇所が無かったら表示を切る
            if (data_index >= PlayerList.Count || data_index < 0)
            {
                // 全ての表示を消す
                foreach (Transform GameObstrans in TransformList)
                {
                    // GetComponentsInChildren includes go's own Transform, so an out-of-range row
                    // deactivates itself as well as its children. For example, realIndex 2 gives
                    // index -2 and is hidden.
                    GameObstrans.gameObject.SetActive(false);
                }
                return;
            }

            // 表示オブジェクトを有効にしておく。
            foreach (Transform GameObstrans in TransformList)
            {
                GameObstrans.gameObject.SetActive(true);
            }

            // Listのデータをもとに表示を用意
            FriendData friend_data = go.transform.GetComponent<FriendData>();
            // The row receives LoadedList so it can tell which icon assets are ready.
            friend_data.SetPlayerData(PlayerList[data_index], LoadedList);
            friend_data.SetFriendView(this);
        }

        /// <summary>
        /// プレイヤーの情報を表示するダイアログ
        /// </summary>
        /// <param name="PlayerData">プレイヤー一人分のデータ</param>
        /// <param name="LeftButtonCallBack">左のボタンで行う処理</param>
        /// <param name="RightButtonCallBack">右のボタンで行う処理</param>
        /// <param name="TitleId">ダイアログのタイトル</param>
        /// <param name="LeftButtonId">左のボタン</param>
        /// <param name="RightButtonId">右</param>
        /// <param name="TextId">説明文</param>
        public void PlayerDialog(PlayerData PlayerData, System.Action LeftButtonCallBack, System.Action RightButtonCallBack, string TitleId, string LeftButtonId, string RightButtonId, string TextId)
        {
            // The right-hand callback goes to button 1 (blue) and the left-hand callback to button
            // 2 (grey); SetButtonText also takes the right text first. A null left callback leaves
            // the grey button with no action here.
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

            dialog.SetTitleLabel(Data.SystemText.Get(TitleId));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
            dialog.SetButtonText(Data.SystemText.Get(RightButtonId), Data.SystemText.Get(LeftButtonId));

            dialog.onPushButton1 = RightButtonCallBack;
            dialog.onPushButton2 = LeftButtonCallBack;

            // ダイアログ内にオブジェクト追加
            GameObject obj = GameObject.Instantiate(FriendInfoObject);
            // A fresh copy of FriendInfoObject is made for each dialog and filled with the player,
            // LoadedList and the description text.
            dialog.SetObj(obj);
            FriendDataDialog FriendDialog = obj.GetComponent<FriendDataDialog>();
            FriendDialog.SetPlayerData(LoadedList, PlayerData, TextId);
        }

        /// <summary>
        /// フレンドIDのQRコード表示のダイアログ
        /// </summary>
        public void FriendShareCodeDialog()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            var systemText = Data.SystemText;

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(systemText.Get("Nt_Friend_040"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

            // ダイアログ内にオブジェクト追加
            GameObject obj = GameObject.Instantiate(FriendShareCode);
            // A new copy of the QR-code object is placed inside an M-size dialog with a single OK
            // button.
            dialog.SetObj(obj);
        }

        /// <summary>
        /// ID検索のボタン
        /// </summary>
        public void SearchButtonClickCallback()
        {
            // Taps are ignored while the lock is set; each accepted tap locks the button again for
            // WAIT_LOCK_TIME.
            if(_isLock)
            {
                return;
            }
            _isLock = true;
            _startLockTime = Time.realtimeSinceStartup;

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // The button is enabled only after UIUtil.IsValidViewerId has accepted the input text.
            int SearchId = int.Parse(UIInputObject.value);

            FriendUserSearchTask Task = new FriendUserSearchTask();
            Task.SetParameter(SearchId);
            StartCoroutine(Toolbox.NetworkManager.Connect(Task,
                _IDSearchSuccess,
                null,
                null));
        }


        /// <summary>
        /// 検索成功時
        /// </summary>
        protected void _IDSearchSuccess(Cute.NetworkTask.ResultCode ResultCode)
        {
            // 検索で得た情報を
            PlayerData SearchUser = new PlayerData(
                    Data.SearchUserInfo.data.user.name,
                    Data.SearchUserInfo.data.user.emblemId,
                    Data.SearchUserInfo.data.user.degreeId,
                    Data.SearchUserInfo.data.user.rank,
                    Data.SearchUserInfo.data.user.countryCode,
                    Data.SearchUserInfo.data.user.mailCount
                );

            // プレイヤーの情報を入れておく　一回しか使わないから消しておく。
            PlayerList.Clear();

            // リストに一回の分しか居ないことにしておく。
            PlayerList.Add(SearchUser);

            //　プレイヤーのイメージを用意する。
            StartCoroutine(LoadAssetGroup(() =>
            {
                // Runs after the search result's icons have loaded. The list now holds only that
                // player, so only their icons were booked. Booked paths become loaded, isLoadExe
                // is cleared, and a dialog offers to apply; its confirm button runs
                // _FriendApplyTask.
                LoadedList.AddRange(LoadBookingList);
                UIManager.GetInstance().closeInSceneCenterLoading();
                isLoadExe = false;

                // ダイアログで申請しますか？
                PlayerDialog(
                    SearchUser,
                    null,
                    _FriendApplyTask,
                    "OtherFriend_0031",
                    "Common_0005",
                    "OtherFriend_0032",
                    "OtherFriend_0019"
                    );
            }));
        }

        /// <summary>
        /// AWS申請リクエストデータ送信
        /// </summary>
        protected void _FriendApplyTask()
        {
            // Reads the target ID from the input field again instead of from the search result.
            // SearchPlayerViewerId writes its ID there first, so both search paths apply to the
            // searched viewer.
            FriendApplySendTask Task = new FriendApplySendTask();
            Task.SetParameter(int.Parse(UIInputObject.value)); 
            StartCoroutine(Toolbox.NetworkManager.Connect(Task,
                _FriendApplySuccess,
                null,
                null));
        }

        /// <summary>
        /// サーバー送信成功
        /// </summary>
        protected void _FriendApplySuccess(Cute.NetworkTask.ResultCode in_ResultCode)
        {
            // Marks the sent list stale. CategoryMenuChange returns at once while SEARCH is the
            // chosen category.
            isAccessArray[(int)CATEGORY.APPLY_OUT] = false;
            CategoryMenuChange();
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

            dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_011_Title"));
            dialog.SetText(Data.SystemText.Get("OtherFriend_0049"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        }

        /// <summary>
        /// フレンド申請を取り消すボタン
        /// </summary>
        public void FriendApplyAllRemoveButtonCallBack()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

            dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_009_Title"));
            dialog.SetText(Data.SystemText.Get("OtherFriend_0059"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(Data.SystemText.Get("Dia_Friend_009_Button"));

            // Button 2 closes without action. Button 1 sends the cancel-all request with popups
            // suppressed and routes error codes to _ErrorCodeDialogApplyAllRemove.
            dialog.onPushButton2 = () =>
            {
                dialog.CloseWithoutSelect();
            };

            // 承認した場合は、AWSへフレンドの承認についてのデータ送信
            dialog.onPushButton1 = () =>
            {
                FriendApplyCancelAllTask Task = new FriendApplyCancelAllTask();
                Task.SetParameter();
                Task.SkipAllCuteResultCodeCheckErrorPopup();
                StartCoroutine(Toolbox.NetworkManager.Connect(Task,
                    _FriendApplyAllRemoveSuccess,
                    null,
                    _ErrorCodeDialogApplyAllRemove));
            };
        }

        /// <summary>
        /// 申請全削除通信成功
        /// </summary>
        protected void _FriendApplyAllRemoveSuccess(Cute.NetworkTask.ResultCode in_ResultCode)
        {
            // Clears both the shown list and the cached sent data, so the refresh shows the empty
            // state without refetching.
            PlayerList.Clear();
            Data.SendFriendApplyInfo.data.applyList.Clear();
            CategoryMenuChange();

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_010_Title"));
            dialog.SetText(Data.SystemText.Get("OtherFriend_0047"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        }


        /// <summary>
        /// 申請中のフレンドを取り消すボタン
        /// </summary>
        public void FriendGetApplyAllRemoveButtonCallBack()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

            dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_005_Title"));
            dialog.SetText(Data.SystemText.Get("OtherFriend_0057"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(Data.SystemText.Get("Dia_Friend_005_Button"));

            // Same two-button pattern as cancel-all, with rejection of every received application.
            dialog.onPushButton2 = () =>
            {
                dialog.CloseWithoutSelect();
            };

            // 承認した場合は、AWSへフレンドの承認についてのデータ送信
            dialog.onPushButton1 = () =>
            {
                FriendApplyRejectAllTask Task = new FriendApplyRejectAllTask();
                Task.SetParameter();
                Task.SkipAllCuteResultCodeCheckErrorPopup();
                StartCoroutine(Toolbox.NetworkManager.Connect(Task,
                    _FriendGetApplyAllRemoveSuccess,
                    null,
                    _ErrorCodeDialogGetApplyAllRemove));
            };
        }

        /// <summary>
        /// 申請中のフレンドを追加するボタンコールバック
        /// </summary>
        public void FriendGetApplyAllApproveButtonCallBack()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

            dialog.SetTitleLabel(Data.SystemText.Get("Nt_Friend_042"));
            dialog.SetText(Data.SystemText.Get("Nt_Friend_043"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(Data.SystemText.Get("Nt_Friend_044"));

            dialog.onPushButton2 = () =>
            {
                dialog.CloseWithoutSelect();
            };

            // 承認した場合は、AWSへフレンドの承認についてのデータ送信
            dialog.onPushButton1 = () =>
            {
                //素早く連打された場合のエラー通信を抑制するため2段階用意する
                isHandleAll = false;
                // Sends one approve request per current row, each with its own callbacks.
                // isHandleAll was just reset, so only the first error of this batch reaches the
                // error handling.
                PlayerList.ForEach(playerData =>
                {
                    FriendApplyApproveTask task = new FriendApplyApproveTask();
                    task.SetParameter(playerData.ApplyId);
                    task.SkipAllCuteResultCodeCheckErrorPopup();
                    StartCoroutine(Toolbox.NetworkManager.Connect(task,
                        _ =>
                        {
                            // PlayerListから該当IDを削除(WRAP再生成の前に処理する)
                            PlayerList.RemoveAll(x => x.ApplyId == playerData.ApplyId);
                            // Removing by ApplyId from both the list and the cached data before
                            // CategoryMenuUpdate(false) makes the list shrink by one row per
                            // success while keeping the scroll position.
                            Data.ReceiveFriendApplyInfo.data.applyList.RemoveAll(x => x.id == playerData.ApplyId);

                            //データ上書き
                            SetGetServerData(CATEGORY.FRIEND);
                            // The friend list is marked stale. The battle list is refetched if it
                            // is shown and marked stale otherwise, since its friend statuses may
                            // have changed.
                            if (ChoiceCategory == CATEGORY.BATTLE_PLAYER)
                            {
                                PlayedTogetherInfoTask PlayedTogetherInfoTask = new PlayedTogetherInfoTask();
                                PlayedTogetherInfoTask.SetParameter();
                                StartCoroutine(Toolbox.NetworkManager.Connect(PlayedTogetherInfoTask,
                                    SetBattlePlayerList,
                                    null,
                                    null));
                            }
                            else
                            {
                                SetGetServerData(CATEGORY.BATTLE_PLAYER);
                            }
                            //表示更新
                            CategoryMenuUpdate(false);
                        },
                        null,
                        ErrorCodeDialogAddOk));
                });
            };
        }


        /// <summary>
        /// 申請中のフレンド承認押下後の致命的エラーへの対応
        /// </summary>
        /// <param name="in_ErrorNo"></param>
        public void ErrorCodeDialogAddOk(int in_ErrorNo)
        {
            // Later errors in the same batch return here.
            if (isHandleAll)
            {
                return;
            }
            isHandleAll = true;
            if (in_ErrorNo == 1559) //1559はすでにフレンドになっています
            {
                // For error 1559 the friend list is marked stale and the received list is
                // refetched; AddOkErrorExec then rebuilds the rows and shows the dialog for 1559.
                // Other codes show their dialog directly.
                SetGetServerData(CATEGORY.FRIEND);
                
                // 再取得をかけて
                ReceiveFriendApplyInfoTask Task2 = new ReceiveFriendApplyInfoTask();
                Task2.SetParameter();
                StartCoroutine(Toolbox.NetworkManager.Connect(
                    Task2,
                    AddOkErrorExec,
                    null,
                    null)); 
            }
            else
            {
                ErrorDialog.Dialog.Create(in_ErrorNo);
            }

            // Both error branches refresh the battle list or mark it stale.
            if (ChoiceCategory == CATEGORY.BATTLE_PLAYER)
            {
                PlayedTogetherInfoTask Task = new PlayedTogetherInfoTask();
                Task.SetParameter();
                StartCoroutine(Toolbox.NetworkManager.Connect(Task,
                    SetBattlePlayerList,
                    null,
                    null));
            }
            else
            {
                SetGetServerData(CATEGORY.BATTLE_PLAYER);
            }

        }

        public void AddOkErrorExec(Cute.NetworkTask.ResultCode in_ResultCode)
        {
            // Rebuilds PlayerList from the refetched received data, which also reloads icons if
            // the received list is shown.
            SetApplyRecivedPlayerList();
            ErrorDialog.Dialog.Create(1559);

        }

        /// <summary>
        /// 申請中全削除通信成功
        /// </summary>
        protected void _FriendGetApplyAllRemoveSuccess(Cute.NetworkTask.ResultCode in_ResultCode)
        {
            PlayerList.Clear();
            Data.ReceiveFriendApplyInfo.data.applyList.Clear();
            CategoryMenuChange();

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_006_Title"));
            dialog.SetText(Data.SystemText.Get("OtherFriend_0060"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

            // Also sets the cached received-application count on MyPage data to zero and updates
            // the footer badge; the sent-list version does not do this.
            Data.MyPage.data.ReceiveFriendApplyCount = 0;
            UIManager.GetInstance()._Footer.UpdateOtherBadgeIcon();
        }

        /// <summary>
        /// 検索入力時、IDかを判定してボタンの有効非化
        /// </summary>
        public void PlayerSearchInputOnChange()
        {
            var actValue = UIInputObject.value;
            // The button state follows every input change; PlayerSearchButtonLabel's colour
            // matches the enabled state.
            var isExecButton = UIUtil.IsValidViewerId(actValue);
            if (isExecButton)
            {
                PlayerSearchButton.isEnabled = true;
                PlayerSearchButtonLabel.color = LabelDefine.TEXT_COLOR_NORMAL;
            }
            else
            {
                PlayerSearchButton.isEnabled = false;
                PlayerSearchButtonLabel.color = LabelDefine.TEXT_COLOR_BUTTON_DISABLE;
            }
        }

        /// <summary>
        /// フレンドリストにいるプレイヤーのイメージを用意する
        /// </summary>
        /// <param name="in_LoadEndCallBack">読み込んだ後のコールバック</param>
        protected IEnumerator LoadAssetGroup(System.Action in_LoadEndCallBack)
        {
            // 再読込用にスクロールビューは非表示にしておく
            ScrollViewObject.SetActive(false);
            // Hides the scroll view and shows the centre loading during the reload.
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

            //キューの削除を待つ
            m_loadQueue.Clear();
            // Clearing the queue finishes asynchronously. Waiting on IsClearing keeps callbacks of
            // the old queue from adding paths to LoadedList after it is cleared below.
            while (m_loadQueue.IsClearing)
            {
                yield return null;
            }

            // 表示中のオブジェクトの破棄を行う
            WrapContents.WrapContent();

            // 読み込み中の物はすべて削除しておく
            if (LoadedList.Count != 0)
            {
                // Releases every asset of the previous list before the new list is booked.
                Toolbox.ResourcesManager.RemoveAssetGroup(LoadedList);
            }

            // 各リストの初期化
            LoadedList.Clear();
            LoadBookingList.Clear();
            LoadQueueDict.Clear();

            // 予約中と読み込み中のファイルを知る必要があるので、それ用のリストを用意しておく
            List<string> LoadReserveList = new List<string>();

            // 各プレイヤーのオブジェクトを必要としているファイルを読みこみ予約を行う
            for (int i = 0; i < PlayerList.Count; i++)
            {
                // オブジェクトを必要としているファイルのパス取得
                var EmblemPath = Toolbox.ResourcesManager.GetAssetTypePath(PlayerList[i].EmblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S);
                // Paths are built from each ID and asset type. The rank is zero-padded to two
                // digits, so rank 5 gives "05".
                var DegreePath = Toolbox.ResourcesManager.GetAssetTypePath(PlayerList[i].DegreeId.ToString(), ResourcesManager.AssetLoadPathType.Degree_S);
                var RankPath = Toolbox.ResourcesManager.GetAssetTypePath(PlayerList[i].Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S);
                string CountryPath = null;
                // A null or empty country skips the country icon for that player.
                if (!string.IsNullOrEmpty(PlayerList[i].Country))
                {
                    CountryPath = Toolbox.ResourcesManager.GetAssetTypePath(PlayerList[i].Country, ResourcesManager.AssetLoadPathType.SexIconS);
                }
                else
                {
                    CountryPath = null;
                }

                // インデックス毎の読み込みリスト
                List<string> LoadList = new List<string>();

                // LoadReserveList removes duplicates across players: a path already booked or
                // queued for an earlier row is not added again for a later row. Premium material
                // and mask paths are added only together with the first booking of that emblem or
                // degree.
                if (!LoadedList.Contains(EmblemPath))// まだ読みこまれてなかったら
                {
                    if (!LoadReserveList.Contains(EmblemPath))// まだ予約されてなかったら
                    {
                        // 予約リストに追加し
                        LoadReserveList.Add(EmblemPath);

                        // インデックス毎のリストに登録
                        LoadList.Add(EmblemPath);

                        // プレミアムならさらに登録
                        if (Data.Master.EmblemMgr.IsPremium(PlayerList[i].EmblemId))
                        {
                            LoadList.Add(Toolbox.ResourcesManager.GetAssetTypePath(PlayerList[i].EmblemId.ToString(), ResourcesManager.AssetLoadPathType.EmblemMaterial));
                            LoadList.Add(Toolbox.ResourcesManager.GetAssetTypePath(PlayerList[i].EmblemId.ToString(), ResourcesManager.AssetLoadPathType.EmblemMask));
                        }
                    }
                }

                if (!LoadedList.Contains(DegreePath))
                {
                    if (!LoadReserveList.Contains(DegreePath))
                    {
                        LoadReserveList.Add(DegreePath);

                        LoadList.Add(DegreePath);

                        if (Data.Master.DegreeMgr.IsPremium(PlayerList[i].DegreeId))
                        {
                            LoadList.Add(Toolbox.ResourcesManager.GetAssetTypePath(PlayerList[i].DegreeId.ToString(), ResourcesManager.AssetLoadPathType.DegreeMaterial));
                            LoadList.Add(Toolbox.ResourcesManager.GetAssetTypePath(PlayerList[i].DegreeId.ToString(), ResourcesManager.AssetLoadPathType.DegreeMask));
                        }
                    }
                }

                if (!LoadedList.Contains(RankPath))
                {
                    if (!LoadReserveList.Contains(RankPath))
                    {
                        LoadReserveList.Add(RankPath);

                        LoadList.Add(RankPath);
                    }
                }

                if (CountryPath != null && !LoadedList.Contains(CountryPath))
                {
                    if (!LoadReserveList.Contains(CountryPath))
                    {
                        LoadReserveList.Add(CountryPath);

                        LoadList.Add(CountryPath);
                    }
                }

                // Rows 0 to LOAD_MIN-1 (six rows) go into the immediate batch and later rows go to
                // the queue. Example: 10 rows give rows 0-5 booked and rows 6-9 queued under keys
                // "6" to "9".
                if (LOAD_MIN > i)
                {
                    LoadBookingList.AddRange(LoadList);
                }
                else
                {
                    LoadQueue.Callback loadCallback = null;

                    LoadQueueDict.Add(i, LoadList);

                    //ロード完了時
                    loadCallback = (id) =>
                    {
                        // The queue passes back the key given to AddToLast, the row index as text,
                        // which is parsed to find that row's paths.
                        LoadedList.AddRange(LoadQueueDict[int.Parse(id)]);
                    };
                    m_loadQueue.AddToLast(i.ToString(), LoadList, null, loadCallback);
                }
            }

            // 組み込み予約が存在していたらロードしておく
            if (LoadBookingList.Count > 0)
            {
                // The immediate batch loads under the centre loading and then calls the end
                // callback. With nothing booked, the callback runs synchronously. The queued rows
                // start loading afterwards through StartLoad.
                UIManager.GetInstance().createInSceneCenterLoading(false, true, true);
                StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(LoadBookingList, in_LoadEndCallBack));
            }
            else
            {
                in_LoadEndCallBack();
            }

            // 非同期でキューの予約分をロード
            m_loadQueue.StartLoad();
        }

        /// <summary>
        /// カテゴリ切り替え updataを使用せずにメニューを作り直す
        /// </summary>
        private void LoadEndChangeMenu()
        {
            // Marks the booked paths as loaded, rebuilds the list with a scroll reset, and reloads
            // the skin thumbnail.
            LoadedList.AddRange(LoadBookingList);
            CategoryMenuChange();
            RefreshImage();
        }

        /// <summary>
        /// データ取得済みか調べる（フレンド初期化作成に使用）
        /// </summary>
        /// <param name="in_Category">カテゴリー選択情報</param>
        /// <returns>取得済みならtrueを返す</returns>
        public bool isGetServerData(CATEGORY in_Category)
        {
            // Reports whether the category's list has been received since the last
            // SetGetServerData.
            return isAccessArray[(int)in_Category];
        }


        /// <summary>
        /// データ取得後を設定する
        /// </summary>
        /// <param name="in_Category">カテゴリー選択情報</param>
        public void SetGetServerData(CATEGORY in_Category)
        {
            // false means the list must be fetched again.
            isAccessArray[(int)in_Category] = false;
        }

        /// <summary>
        /// フレンド申請一括削除エラーダイアログ
        /// </summary>
        /// <param name="in_ErrorNo">エラーコード</param>
        protected void _ErrorCodeDialogApplyAllRemove(int in_ErrorNo)
        {
            if (in_ErrorNo == 1559) //1559はすでにフレンドになっています
            {
                // For cancel-all, error 1559 is handled exactly like success.
                _FriendApplyAllRemoveSuccess(Cute.NetworkTask.ResultCode.Success);
            }
            else
            {
                ErrorDialog.Dialog.Create(in_ErrorNo);
            }
        }

        /// <summary>
        /// フレンド申請一括削除エラーダイアログ
        /// </summary>
        /// <param name="in_ErrorNo">エラーコード</param>
        protected void _ErrorCodeDialogGetApplyAllRemove(int in_ErrorNo)
        {
            if (in_ErrorNo == 1559) //1559はすでにフレンドになっています
            {
                // The reject-all version follows the same rule: 1559 counts as success, and other
                // codes show their dialog.
                _FriendGetApplyAllRemoveSuccess(Cute.NetworkTask.ResultCode.Success);
            }
            else
            {
                ErrorDialog.Dialog.Create(in_ErrorNo);
            }
        }

        /// <summary>
        /// UnixTimeからDateTimeにして時刻を表示
        /// </summary>
        /// <param name="unixTime">時間</param>
        /// <returns></returns>
        public static DateTime UnixTimeToDateTime(int unixTime)
        {
            // Example: 0 gives 1970-01-01 00:00 UTC and 86400 gives 1970-01-02 00:00 UTC.
            System.DateTime Datetime = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            Datetime = Datetime.AddSeconds(unixTime);
            return Datetime;
        }

        /// <summary>
        /// UnixTimeからDateTimeにして時刻を表示
        /// </summary>
        /// <param name="unixTime">時間</param>
        /// <returns></returns>
        public static DateTime UnixTimeToLocalDateTime(int unixTime)
        {
            // The epoch is converted to the device's local time zone before the seconds are added.
            DateTime Origin = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending seven zeros multiplies the seconds by 10,000,000, the number of 100-ns
            // ticks per second. For example, 60 becomes 600000000 ticks, which is 60 seconds.
            long span = long.Parse(unixTime.ToString() + "0000000");
            TimeSpan SpanTime = new TimeSpan(span);
            return Origin.Add(SpanTime);
        }

        /// <summary>
        /// 戻る時
        /// </summary>
        protected override void onClose()
        {
            // ここで前のぺージに戻る
            UIManager.GetInstance().StartCoroutine(Final());

            //　所属称号エンブレム情報の破棄
            Data.Master.DegreeMgr.UnloadDegreeResources();
            // Final runs on the UIManager, and base.onClose is called only from Final after the
            // asset cleanup. These master-data unloads happen immediately.
            Data.Master.EmblemMgr.UnloadEmblemResources();

            //　所属NT名誉の破棄
            Data.Master.NtHonourMgr.UnloadResources();

            //　着せ替えフィルタの解除
            skinFilter.OnValidate -= OnValidateFilter;
        }

        /// <summary>
        ///　ページ終了処理コルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator Final()
        {
            // ページ終了処理開始
            m_isFinalizing = true;

            // Waits for the queue to empty and for loaded assets to be released.
            yield return UIManager.GetInstance().StartCoroutine(LoadClear());

            // ページ終了処理完了
            m_isFinalizing = false;
            // m_isFinalizing is cleared first, so a pending SceneStart can continue, and only then
            // is the base close run.
            base.onClose();
        }

        /// <summary>
        /// 余分な読み込み資産を削除
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoadClear()
        {
            m_loadQueue.Clear();
            // Same queue drain as in LoadAssetGroup, so no queue callback adds paths after the
            // release below.
            while (m_loadQueue.IsClearing)
            {
                yield return null;
            }

            // 読み込み中の物はすべて削除しておく
            if (LoadedList.Count != 0)
            {
                Toolbox.ResourcesManager.RemoveAssetGroup(LoadedList);
            }

            // 着せ替えダイアログを出している状態で戻るボタンを押された場合、
            // ローディングを裏から消しておく
            if (onChangingSkinLoading)
            {
                // Closes the skin-change loading overlay that Co_WaitForUnloadAsset would
                // otherwise close.
                UIManager.GetInstance().closeInSceneCenterLoading();
            }
        }

        /// <summary>
        /// フレンドリストの並び順を決める
        /// </summary>
        /// <param name="before">前にいる人</param>
        /// <param name="after">後ろにいる人</param>
        private int SortPlayerList(Friend.PlayerData before, Friend.PlayerData after)
        {
            // Higher mail count first: before=3 and after=1 return 1-3 = -2, so the player with 3
            // comes first.
            if (before.MailCount != after.MailCount)
            {
                return after.MailCount - before.MailCount;
            }

            // Ties fall back to string.CompareTo, a culture-sensitive name comparison.
            return before.Name.CompareTo(after.Name);
        }

        /// <summary>
        /// メール画面を表示
        /// </summary>
        /// <param name="data"></param>
        public void ShowFriendMailView(PlayerData data)
        {
            // Messages for the viewer are fetched first; the mail view is shown and the list UI
            // hidden only in the callback.
            FriendMsgInfoTask task = new FriendMsgInfoTask();
            task.SetParameter(data.ViewerId);
            StartCoroutine(Toolbox.NetworkManager.Connect(task, resultCode =>
            {
                friendMailView.ShowFriendMailView(data, this);
                ShowOrHideNotMailUI(false);
            }));
        }

        public void ShowFriendMailView(int viewerId)
        {
            // List.Find on a struct list returns a default PlayerData when no row matches, so an
            // unknown ID requests messages for ViewerId 0.
            PlayerData target = PlayerList.Find(playerData => playerData.ViewerId == viewerId);
            ShowFriendMailView(target);
        }

        /// <summary>
        /// メール画面を表示時の隠蔽処理
        /// </summary>
        /// <param name="show"></param>
        public void ShowOrHideNotMailUI(bool show)
        {
            // Hides or shows the category menu, the main menu and the top bar together, and
            // detaches or reattaches the filter handler to match.
            ObjCategoryMenu.SetActive(show);
            ObjMainMenu.SetActive(show);
            if (ObjTopbar != null)
            {
                ObjTopbar.SetActive(show);
            }
            if (show)
            {
                skinFilter.OnValidate += OnValidateFilter;
            }
            else
            {
                skinFilter.OnValidate -= OnValidateFilter;
            }
        }

        public void GetFriendInfo()
        {
            // Refetches the friend list; SetFriendPlayerList reloads icons if the friend list is
            // shown.
            FriendInfoTask Task = new FriendInfoTask();
            Task.SetParameter();
            StartCoroutine(Toolbox.NetworkManager.Connect(Task,
               SetFriendPlayerList,
                null,
                null));
        }

        public void SearchPlayerViewerId(int search_viewer_id)
        {
            // Writing the ID into the input lets _FriendApplyTask apply to this viewer. The
            // failure and error callbacks clear isLoadExe, so SceneStart's wait also ends when the
            // search fails.
            UIInputObject.value = search_viewer_id.ToString();
            FriendUserSearchTask Task = new FriendUserSearchTask();
            Task.SetParameter(search_viewer_id);
            StartCoroutine(Toolbox.NetworkManager.Connect(Task,
                    _IDSearchSuccess,
                    IDSearchFailure,
                    IDSearchResultErrorCode));
        }

        protected void IDSearchFailure(Cute.NetworkTask.ResultCode ResultCode)
        {
            isLoadExe = false;
        }

        protected void IDSearchResultErrorCode(int code)
        {
            isLoadExe = false;
        }

        /// <summary>
        /// フレンドを部屋へ招待する処理
        /// </summary>
        /// <param name="friendData"></param>
        public void InviteFriendMatchRoom(PlayerData friendData)
        {
            //ルームを作成する
            //ルールを設定して
            Wizard.RoomMatch.RoomRuleSetting _roomCreateSetting = new Wizard.RoomMatch.RoomRuleSetting();

            // 前回の設定を引っ張る
            _roomCreateSetting.BattleParameterInstance.DeckFormat = (Format)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ROOM_MATCH_FORMAT);
            // Format and rule start from the last values saved for room matches.
            _roomCreateSetting.BattleParameterInstance.Rule = GetLastRule(PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE, _roomCreateSetting.BattleParameterInstance.Rule);

            // While rotation room matches are under maintenance a saved Rotation format is changed
            // to Unlimited.
            if (Data.MyPage.data != null && Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_ROTATION))
            {
                if (_roomCreateSetting.BattleParameterInstance.DeckFormat == Format.Rotation)
                {
                    _roomCreateSetting.BattleParameterInstance.DeckFormat = Format.Unlimited;
                }
            }

            NtRoomRuleSelectDialog dialog;
            // The dialog is created before OnDecide is assigned; the handler runs later when a
            // rule is chosen.
            NtRoomRuleSelectDialog.Create(_roomCreateSetting, out dialog);

            _roomCreateSetting.OnDecide = () =>
            {
                // The room is created as owner with an empty room ID; the watch permissions come
                // from the chosen setting.
                Wizard.RoomMatch.RoomConnectController.InitializeParameter parameter = new Wizard.RoomMatch.RoomConnectController.InitializeParameter(
                    Wizard.RoomMatch.RoomConnectController.PositionMode.OWNER,
                    _roomCreateSetting.BattleParameterInstance,
                    "");

                parameter.IsPermitFriendWatch = _roomCreateSetting.EnableFriendWatch;
                parameter.IsPermitGuildWatch = _roomCreateSetting.EnableGuildWatch;

                // After joining, the friend is invited by viewer ID through the room's invite
                // helper.
                StartCoroutine(MyPageItemBattle.JoinRoomSub(parameter, false, null, () =>
                  {
                      Wizard.RoomMatch.RoomInviteFriend roomInvite = Wizard.RoomMatch.RoomBase.GetInstance().GetRoomInviteFriendClass();

                      Wizard.RoomMatch.RoomInviteDialog.InviteConnectByViewerId(
                           friendData.ViewerId,
                           roomInvite,
                           (inResult) =>
                           {
                               // Only when no opponent has joined yet is the invite recorded and
                               // the friend shown greyed. A message carrying the room ID in two
                               // fields is then sent with the Send action, on roomInvite's
                               // coroutine.
                               if (!Wizard.RoomMatch.RoomBase.GetInstance().IsExistOppo)
                               {
                                   //通知送る
                                   roomInvite.InviteFriend = friendData;

                                   //相手情報を透過表示にする
                                   roomInvite.SetGrayEnemyInfo(friendData, true);
                                   //メッセージ送る
                                   FriendSendMsgTask task = new FriendSendMsgTask();
                                   task.SetParameter(friendData.ViewerId,
                                       Wizard.RoomMatch.RoomBase.ConnectController.RoomID.ToString(),
                                       Wizard.RoomMatch.RoomBase.ConnectController.RoomID.ToString(),
                                       (int)GS_FriendMessageActionType.Send);
                                   roomInvite.StartCoroutine(Toolbox.NetworkManager.Connect(task, null));
                               }
                           });
                  }));
            };
        }

        /// <summary>
        /// 最終ルールを取得する
        /// </summary>
        /// <returns>保存されたルール。未保存なら既定のルール</returns>
        Wizard.RoomMatch.RoomConnectController.BattleRule GetLastRule(KeyValuePair<string, int> key, Wizard.RoomMatch.RoomConnectController.BattleRule defaultRule)
        {
            // A stored value of 0 is treated as "never saved" and replaced by defaultRule.
            Wizard.RoomMatch.RoomConnectController.BattleRule lastRule = (Wizard.RoomMatch.RoomConnectController.BattleRule)PlayerPrefsWrapper.GetValue(key);
            if (lastRule == 0)
            {
                return defaultRule;
            }
            return lastRule;
        }

        /// <summary>
        /// ルーム招待の受諾処理
        /// </summary>
        /// <param name="friendData"></param>
        public void AcceptFriendMatchRoom(PlayerData friendData, Action<bool, Wizard.RoomMatch.RoomConnectController> faildCallBack = null)
        {
            // Popups are suppressed. On success the player joins the room from
            // Data.InviteFriendBattle as a visitor with a fixed OpenRoom, Rotation, Bo1 parameter,
            // on a coroutine of the UIManager.
            InviteAcceptTask task = new InviteAcceptTask();
            task.SetParameter(friendData.ViewerId);
            task.SkipAllCuteResultCodeCheckErrorPopup();
            StartCoroutine(Toolbox.NetworkManager.Connect(task,
                (inResultCode) =>
                {
                    // 入室して待機する
                    Wizard.RoomMatch.RoomConnectController.InitializeParameter parameter = new Wizard.RoomMatch.RoomConnectController.InitializeParameter(
                       Wizard.RoomMatch.RoomConnectController.PositionMode.VISITOR,
                       new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom, Format.Rotation, TwoPickFormat.None, Wizard.RoomMatch.RoomConnectController.BattleRule.Bo1, false),
                       Data.InviteFriendBattle.RoomId);

                    UIManager.GetInstance().StartCoroutine(MyPageItemBattle.JoinRoomSub(parameter, true, faildCallBack));
                },
                null,
                (int inErrorNo) =>
                {
                    // On an error code, faildCallBack is called with true and no controller before
                    // the error dialog is shown.
                    if (faildCallBack != null)
                    {
                        faildCallBack(true, null);
                    }
                    ErrorDialog.Dialog.Create(inErrorNo);
                }));
        }

        #region // 着せ替え関連
        /// <summary>
        /// スキン変更をクリックした時
        /// </summary>
        private void OnChangeSkinClick(GameObject go)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // Opens the skin selection with the current chat skin ID; the success callback redraws
            // the selection list.
            skinDialog = UIManager.GetInstance().CreateChatSkinSelect(skinSelectOriginal,
                1,
                result_code =>
                    {
                        skinDialog.InsideObject.GetComponent<NtSkinSelectList>().updateUI();
                    },
                    null,
                    Data.Load.data._playerChatSkinID);
            // Closing the dialog starts the wait that reloads the thumbnail.
            skinDialog.OnClose = OnChangeSkinDialogClose;
        }

        private void OnChangeSkinDialogClose()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO);
            // Plays the close sound and waits for the dialog to be gone before refreshing the
            // thumbnail.
            StartCoroutine(Co_WaitForUnloadAsset());
        }

        /// <summary>
        /// プレイヤースキンの表示を更新
        /// </summary>
        private void RefreshImage()
        {
            // Reads the current chat skin from Data.Load and loads its thumbnail. The loaded path
            // is added to LoadedList so SetPlayerImage can find it and LoadClear can release it.
            skinID = Data.Load.data._playerChatSkinID;

            var assetPath = Toolbox.ResourcesManager.GetAssetTypePath(skinID.ToString(), ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail);
            List<string> Paths = new List<string>();
            if (!Paths.Contains(assetPath))
            {
                Paths.Add(assetPath);
            }
            StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(Paths, () =>
            {
                LoadedList.AddRange(Paths);
                StartCoroutine(SetPlayerImage());
            }));
        }

        private IEnumerator SetPlayerImage()
        {
            // The old texture is cleared while the new one loads.
            texClassSkin.mainTexture = null;
            string skin_file_name = Toolbox.ResourcesManager.GetAssetTypePath(skinID.ToString(), ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail);
            while (true)
            {
                // Polls each frame until RefreshImage's load callback has added the thumbnail
                // path.
                if (LoadedList.Contains(skin_file_name)) break;
                yield return null;
            }
            // The texture itself is loaded with the path form produced by the extra true argument.
            skin_file_name = Toolbox.ResourcesManager.GetAssetTypePath(skinID.ToString(), ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail, true);
            texClassSkin.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(skin_file_name);
            isLoadPlayskinComplete = true;
            yield break;
        }

        /// <summary>
        /// 着せ替えUI → ロードの待機処理
        /// </summary>
        /// <returns></returns>
        private IEnumerator Co_WaitForUnloadAsset()
        {
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
            onChangingSkinLoading = true;
            // A destroyed Unity object compares equal to null, so the loop ends once the dialog is
            // destroyed; the loading then stays up one more second.
            while (skinDialog != null)
            {
                yield return null;
            }

            // 読込みが実際より早くに動くため、見かけの時間調整のため1秒余分に待機する
            yield return new WaitForSeconds(1.0f);

            onChangingSkinLoading = false;
            UIManager.GetInstance().closeInSceneCenterLoading();
            RefreshImage();
            yield return null;
        }
        #endregion // 着せ替え関連

        /// <summary>
        /// フィルター変更処理
        /// </summary>
        private void OnValidateFilter()
        {
            // Copies the filter flags and forwards them to the outer listener, if one is set.
            skinFilterFlag = skinFilter.flags;

            if (onFilterOutterUpdate != null)
            {
                onFilterOutterUpdate(skinFilterFlag);
            }
        }

        /// <summary>
        /// フィルタを表示
        /// </summary>
        /// <param name="type"></param>
        /// <param name="maxPanelDepth"></param>
        /// <param name="inCurrentSkinView"></param>
        public void ShowFilterPanel(NtFriendMailView.FilterType type, int maxPanelDepth = 0, NtSkinSelectList inCurrentSkinView = null)
        {
            string title = string.Empty;
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // フィルタを取得
            skinFilter.gameObject.SetActive(true);         // ←このタイミング出ないと動作が反映されない

            // 表示処理
            if (type == NtFriendMailView.FilterType.Skin)
            {
                // For skin filtering, the panel moves to the SystemUI layer above the caller's
                // panels. The flags end at 1 before UpdateButtonStatus: for example, a stored
                // value of 4 is written, the title is set, and then 1 replaces it.
                skinFilter.gameObject.SetLayer(LayerMask.NameToLayer("SystemUI"));
                title = Data.SystemText.Get("Nt_Friend_022");
                skinFilter.flags = skinFilterFlag;
                skinFilter.SetTitle(title);
                skinFilter.flags = 1;
                skinFilter.UpdateButtonStatus();
                skinFilter.SetPanelDepth(maxPanelDepth + 1);
            }

            // 更新処理
            skinFilterFlag = skinFilter.flags;
            // Whatever flags the filter now holds are stored and reported to the outer listener.
            if (onFilterOutterUpdate != null)
            {
                onFilterOutterUpdate.Invoke(skinFilterFlag);
            }

            // On close, the handler tells the current skin view to show its animation object.
            skinFilter.OnClose += OnSkinFilterCloseClick;
            currentSkinView = inCurrentSkinView;
        }

        private void OnSkinFilterCloseClick()
        {
            // The handler is removed only when a skin view was given.
            if (currentSkinView != null)
            {
                skinFilter.OnClose -= OnSkinFilterCloseClick;
                currentSkinView.ShowAnimeObj();
            }
        }

        /// <summary>
        /// フレンドリストからフレンド招待データを削除
        /// </summary>
        public void RemoveFriendInvite(int viewerId)
        {
            // PlayerData is a struct, so the changed copy must be written back into the list for
            // isInvite to change.
            for (int pCount = 0; pCount < PlayerList.Count; pCount++)
            {
                var playerData = PlayerList[pCount];
                if (playerData.ViewerId == viewerId)
                {
                    playerData.isInvite = false;
                    PlayerList[pCount] = playerData;
                    break;
                }
            }

            // Removes only the first invite entry for the viewer.
            for (int pCount = 0; pCount < FriendInviteList.Count; pCount++)
            {
                if (FriendInviteList[pCount].viewerId == viewerId)
                {
                    FriendInviteList.RemoveAt(pCount);
                    break;
                }
            }
        }

        public void ShowDeckViewerDialog(DeckData deck, bool isUseShareBtn)
        {
            // Runs the deck viewer as a coroutine.
            StartCoroutine(ShowDeckViewer(deck, isUseShareBtn));
        }

        private IEnumerator ShowDeckViewer(DeckData deck, bool isUseShareBtn = true)
        {
            // Shows the loading while the preview is created and the card assets load.
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

            // プレビューがあることを確認
            if (_deckPreview == null)
            {
                // Created once and parented to this page; later calls reuse the same preview and
                // card detail.
                _deckPreview = Instantiate(_deckPreviewPrefab);
                _deckPreview.transform.parent = transform;
                _deckPreview.transform.localPosition = Vector3.zero;
                _deckPreview.transform.localScale = Vector3.one;

                _cardDetail = Instantiate(_cardDetailPrefab);
                _cardDetail.transform.parent = _deckPreview.transform;
                _cardDetail.transform.localPosition = Vector3.zero;
                _cardDetail.transform.localScale = Vector3.one;
                _cardDetail.gameObject.SetActive(false);
                // The card detail uses the Detail layer and the default card master, with flavour,
                // voice and evolution buttons shown.
                _cardDetail.Initialize(LayerMask.NameToLayer("Detail"), CardMaster.CardMasterId.Default);
                _cardDetail.IsShowFlavorTextButton = true;
                _cardDetail.IsShowVoiceButton = true;
                _cardDetail.IsShowEvolutionButton = true;
                yield return null;
            }
            _deckPreview.gameObject.SetActive(false);

            var cardIds = deck.GetCardIdList();
            _loadCardList = _deckPreview.GetLoadFileList(cardIds);
            // Waits for all card assets of the deck to load before initialising the preview.
            yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(_loadCardList, null));

            UIManager.GetInstance().closeInSceneCenterLoading();
            _deckPreview.gameObject.SetActive(true);
            _deckPreview.SetActive(false);

            var deckName = deck.GetDeckName();
            _deckPreview.Init(null, _cardDetail, deckName, HideDeckViewer, "Detail", true, (CardBasePrm.ClanType)deck.GetDeckClassID());
            _deckPreview.SetShareButtonUse(isUseShareBtn);
            _deckPreview.SetFormat(deck.Format);
            // Integer percentage: 7 wins in 12 matches gives 700/12 = 58; a deck with no matches
            // shows 0.
            _deckPreview.SetWinRate(deck.GetTotalMatchCount() > 0 ? deck.GetTotalWin() * 100 / deck.GetTotalMatchCount() : 0);
            yield return null;

            // Base card IDs of the whole deck, used to count copies that share a base.
            var baseIdList = cardIds.ConvertAll(id => CardMaster.GetInstance().GetCardParameterFromId(id).BaseCardId);
            // A normal deck lists its cards as stored. Any other deck is first matched against
            // owned cards by AccordDeck, and shortfalls are shown as virtual copies.
            if (deck.IsNormalDeck())
            {
                deck.GetCardIdList().ForEach(id =>
                {
                    bool isOver = !CardMaster.GetInstance().GetCardParameterFromId(id).IsAvailableFormat(Data.CurrentFormat);
                    // A card is flagged in Unlimited when its limit is above 0 and the deck holds
                    // more copies of its base than the limit. With a limit of 1 and two cards
                    // sharing a base, both cards are flagged.
                    bool isSameKindOver = Data.CurrentFormat == Format.Unlimited
                        && CardMaster.GetInstance().GetCardParameterFromId(id).SameKindNumMaxInUnlimited > 0
                        && baseIdList.Count(entry => entry == CardMaster.GetInstance().GetCardParameterFromId(id).BaseCardId) > CardMaster.GetInstance().GetCardParameterFromId(id).SameKindNumMaxInUnlimited;
                    _deckPreview.addScrollItem(id, isFormatOverCard: isOver, isSameKindOver: isSameKindOver);
                });
            }
            else
            {
                // Each grouped entry adds its owned copies first, then its virtual copies, with
                // the same format flags.
                AccordDeck(deck.GetCardIdList())
                    .ForEach(card =>
                    {
                        bool isOver = !CardMaster.GetInstance().GetCardParameterFromId(card.ids).IsAvailableFormat(Data.CurrentFormat);
                        bool isSameKindOver = Data.CurrentFormat == Format.Unlimited
                            && CardMaster.GetInstance().GetCardParameterFromId(card.ids).SameKindNumMaxInUnlimited > 0
                            && baseIdList.Count(entry => entry == CardMaster.GetInstance().GetCardParameterFromId(card.ids).BaseCardId) > CardMaster.GetInstance().GetCardParameterFromId(card.ids).SameKindNumMaxInUnlimited;
                        for (int mCount = 0; mCount < card.mainCardNum; mCount++)
                        {
                            _deckPreview.addScrollItem(card.ids, isFormatOverCard: isOver, isSameKindOver: isSameKindOver);
                        }

                        for (int vCount = 0; vCount < card.cardNumVirtual; vCount++)
                        {
                            _deckPreview.addScrollItem(card.ids, isVirtual: true, isFormatOverCard: isOver, isSameKindOver: isSameKindOver);
                        }
                    });
            }
            // The QR code is added once all cards are listed, and the preview is activated on the
            // next frame.
            _deckPreview.ShowQRCode();
            yield return null;
            _deckPreview.SetActive(true);
        }

        private void HideDeckViewer()
        {
            // Releases the deck's card assets and clears the preview before hiding it.
            Toolbox.ResourcesManager.RemoveAssetGroup(_loadCardList);
            _deckPreview.RemoveData();
            _deckPreview.gameObject.SetActive(false);
        }

        /// <summary>
        /// Matches a deck against the user's collection. Exactly owned IDs come first; then, for
        /// each base card still short, the base ID, its foil ID, other owned non-foil versions and
        /// other foil versions are used in that order. Any remainder becomes virtual copies of the
        /// base ID.
        /// </summary>
        private List<UIBase_CardManager.CardObjData> AccordDeck(List<int> src)
        {
            var master = CardMaster.GetInstance();
            // Owned IDs and virtual IDs; capacity 40 only sizes the lists.
            var glefas = new List<int>(40);
            var glefasVirtual = new List<int>(40);

            // A copy of the ownership map, so the decrements below do not change the data
            // manager's map.
            Dictionary<int, int> ownCardMap = new Dictionary<int, int>(GameMgr.GetIns().GetDataMgr().GetUserOwnCardData(true));
            var glefasSource = new List<int>(src);
            for (int cardIx = 0; cardIx < src.Count; cardIx++)
            {
                var cardId = src[cardIx];
                // Each exact match uses one owned copy. Remove takes out one occurrence from
                // glefasSource, which ends up holding the unmatched cards.
                if (ownCardMap.ContainsKey(cardId) && ownCardMap[cardId] > 0)
                {
                    glefas.Add(cardId);
                    ownCardMap[cardId] -= 1;
                    glefasSource.Remove(cardId);
                    continue;
                }
            }

            // With every card owned exactly, no base-card matching is needed.
            if (glefasSource.Count <= 0)
            {
                return ToCardDataList(glefas, glefasVirtual);
            }

            // ベースカードIDで所持カードから不足分を補う
            var cardNameList = glefasSource.ConvertAll(id => { return master.GetCardParameterFromId(id).BaseCardId; });
            // Each distinct base ID of the unmatched cards is handled once, with its shortage
            // counted across all unmatched IDs that share it.
            var unresolvedList = cardNameList.Distinct().ToList();
            for (int unresolvedIx = 0; unresolvedIx < unresolvedList.Count; unresolvedIx++)
            {
                var baseCardId = unresolvedList[unresolvedIx];
                var foilCardId = master.GetCardParameterFromId(baseCardId).FoilCardId;
                // Example: three unmatched copies of two different IDs with the same base give a
                // shortage of 3.
                var shortageMount = cardNameList.Count(entry => entry == baseCardId);
                var otherListMap = new Dictionary<int, int>();
                // Collects every owned ID whose base matches, including IDs whose exact copies
                // were used up earlier (count 0).
                foreach (var ownInfo in ownCardMap)
                {
                    if (master.GetCardParameterFromId(ownInfo.Key).BaseCardId == baseCardId)
                    {
                        otherListMap.Add(ownInfo.Key, ownInfo.Value);
                    }
                }
                // The base ID is used first; it is then removed so the later passes do not count
                // it again.
                if (otherListMap.ContainsKey(baseCardId))
                {
                    for (int ownCount = 0; ownCount < otherListMap[baseCardId] && shortageMount > 0; shortageMount--, ownCount++)
                    {
                        glefas.Add(baseCardId);
                    }
                    otherListMap.Remove(baseCardId);
                }
                if (shortageMount > 0)
                {
                    // Next comes the foil version, also removed after use.
                    if (otherListMap.ContainsKey(foilCardId))
                    {
                        for (int ownCount = 0; ownCount < otherListMap[foilCardId] && shortageMount > 0; shortageMount--, ownCount++)
                        {
                            glefas.Add(foilCardId);
                        }
                        otherListMap.Remove(foilCardId);
                    }
                    if (shortageMount > 0)
                    {
                        // Then other owned non-foil versions with the same base, up to their
                        // counts.
                        foreach (var entry in otherListMap)
                        {
                            if (master.GetCardParameterFromId(entry.Key).IsFoil == false)
                            {
                                for (int ownCount = 0; ownCount < entry.Value && shortageMount > 0; shortageMount--, ownCount++)
                                {
                                    glefas.Add(entry.Key);
                                }
                            }
                        }
                        if (shortageMount > 0)
                        {
                            // Then other owned foil versions with the same base.
                            foreach (var entry in otherListMap)
                            {
                                if (master.GetCardParameterFromId(entry.Key).IsFoil == true)
                                {
                                    for (int ownCount = 0; ownCount < entry.Value && shortageMount > 0; shortageMount--, ownCount++)
                                    {
                                        glefas.Add(entry.Key);
                                    }
                                }
                            }
                            if (shortageMount > 0)
                            {
                                // Whatever is still short is added as virtual copies of the base
                                // ID.
                                for (int restCount = 0; restCount < shortageMount; restCount++)
                                {
                                    glefasVirtual.Add(baseCardId);
                                }
                            }
                        }
                    }
                }
            }
            // Grouped and sorted like the exact-match result.
            return ToCardDataList(glefas, glefasVirtual);
        }

        /// <summary>
        /// Counts owned and virtual copies per card ID. For example, [5,5,7] with virtual [7] gives
        /// 5 with 2 owned, and 7 with 1 owned and 1 virtual.
        /// </summary>
        private List<UIBase_CardManager.CardObjData> ToCardDataList(List<int> cardIdList, List<int> shortageIdList)
        {
            var cardDataMap = new Dictionary<int, UIBase_CardManager.CardObjData>();
            foreach (var cardId in cardIdList)
            {
                if (!cardDataMap.ContainsKey(cardId))
                {
                    cardDataMap.Add(cardId, new UIBase_CardManager.CardObjData { ids = cardId });
                }
                cardDataMap[cardId].mainCardNum += 1;
            }

            foreach (var shortageCardId in shortageIdList)
            {
                if (!cardDataMap.ContainsKey(shortageCardId))
                {
                    cardDataMap.Add(shortageCardId, new UIBase_CardManager.CardObjData { ids = shortageCardId });
                }
                cardDataMap[shortageCardId].cardNumVirtual += 1;
            }

            // The order comes from the card manager's SortIDList applied to the distinct IDs.
            var sortedIdList = UIManager.GetInstance().getUIBase_CardManager().SortIDList(cardDataMap.Keys.ToList());
            var resultList = new List<UIBase_CardManager.CardObjData>(sortedIdList.Count);
            foreach (var cardId in sortedIdList)
            {
                resultList.Add(cardDataMap[cardId]);
            }
            return resultList;
        }
    }

}
