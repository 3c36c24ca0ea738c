/*
 * Drives a player or watcher from room lookup to a ready real-time battle connection for room
 * matches. The constructor copies an InitializeParameter into controller state, picks a Matching
 * subclass and registers itself as RoomBase.ConnectController. StartConnect, ConnectRecoveryRoom
 * and ReSetConnectCoroutine are coroutines that share one pattern: start a request through OwnCtrl
 * or the network checker, poll ConnectRoomResultType each frame until something other than IDLE is
 * written, then pass it to _ResultCheck, which shows any error dialog and says whether to go on.
 * That result is the shared state written by server callbacks, the timeout coroutine, the checker
 * callbacks and the result-code handlers, so each wait must be preceded by a reset to IDLE.
 * InitPlayerController must run before any connect coroutine, since OwnCtrl and OppoCtrl are used
 * throughout. Static rule helpers map BattleRule and format values to deck counts and battle
 * types.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using Cute;
using Wizard.Battle;
using Wizard.ErrorDialog;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// 部屋接続時の処理を行います.
    /// </summary>
    public class RoomConnectController
    {
        /// <summary>
        /// Both values are copied from InitializeParameter by the constructor.
        /// </summary>
        public bool IsOfflineWatch;
        public int WatchOwnerID;

        /// <summary>
        /// タイムアウト時間[s].
        /// </summary>
        private const float TIMEOUT_SEC = 40f;

        /// <summary>
        /// 接続完了通知.
        /// </summary>
        public event Action OnConnectDone;

        /// <summary>
        /// 接続結果を取得/設定.
        /// </summary>
        public ConnectRoomResult ConnectRoomResultType { get; set; }

        /// <summary>
        /// ゲート情報のデッキ数が合わない場合の処理を行ったかどうか
        /// </summary>
        public bool IsEnterErrorDeckCount { get; set; } = false;

        /// <summary>
        /// False whenever no room UI is attached yet, so ExitRoomTask and _GoHome treat a
        /// controller without RoomUIClass as a non-tournament room.
        /// </summary>
        public bool IsTournament
        {
            get
            {
                if (RoomUIClass == null)
                {
                    return false;
                }
                return RoomUIClass.IsTournament;
            }
        }

        //トーナメントの決着が決まっているとき
        public bool IsTournamentSettled { get; set; } = false;

        /// <summary>
        /// 部屋のIDを取得/設定.
        /// </summary>
        private string _roomId;

        /// <summary>
        /// Setting the id also seeds DisplayRoomID, but only while it is null or empty: with
        /// DisplayRoomID null, setting "12345" makes both "12345"; a later set of "67890" changes
        /// RoomID only and the display keeps "12345".
        /// </summary>
        public string RoomID
        {
            get
            {
                return _roomId;
            }
            set
            {
                _roomId = value;

                if (string.IsNullOrEmpty(DisplayRoomID))
                {
                    DisplayRoomID = value;
                }
            }
        }

        public int TotalBattleNum;

        public int TotalWatchBattleNum;


        /// <summary>部屋IDの桁数.</summary>
        public const int ID_NUMBER_OF_DIGIT = 5;
        public const int CONVENTION_ID_NUMBER_OF_DIGIT = 5;
        public bool IsRelease;




        /// <summary>
        /// ギルド招待ボタンが有効になっているか
        /// </summary>
        public bool IsEnableGuildInviteButton { get; set; }

        /// <summary>
        /// ギルド参加しているか
        /// </summary>
        public bool IsJoinGuild { get; set; }

        /// <summary>
        /// UI上に表示する部屋ID
        /// </summary>
        public string DisplayRoomID { get; set; }

        /// <summary> 未所持スリーブを装備した状態でゲートに入ることを許可しているか </summary>
        public bool CanUseNonPossessionCard { get; set; }

        /// <summary> 部屋のUI. </summary>
        public RoomBase RoomUIClass { get; set; }

        /// <summary> マッチングクラス. </summary>
        public Matching MatchingClass { get; set; }

        /// <summary> タイムアウト計測用. </summary>
        private UnityEngine.Coroutine _timeOutCoroutine;

        /// <summary>観戦イベントの振り分け.</summary>
        private RoomWatchEventDispatch _watchEventDispatch;

        /// <summary>部屋用ダイアログ.</summary>
        public static RoomDialog RoomDialog { get; set; }

        /// <summary>
        /// 自分から退室
        /// </summary>
        public bool IsDisconnectSelf { get; set; } = false;

        #region 外部公開プロパティ.

        /// <summary> このコントローラが扱うリアルタイム通信クラス. </summary>
        public RealTimeNetworkAgent NetworkAgent { get; private set; }

        /// <summary> フォーマット関連イベントハンドラ. </summary>
        public RoomFormatEventHandler FormatEventHandler { get; private set; }

        /// <summary> 自身の対戦制御.</summary>
        public PlayerController OwnCtrl { get; private set; }

        /// <summary> 相手の対戦制御.</summary>
        public PlayerController OppoCtrl { get; private set; }

        /// <summary>
        /// Set by ConnectRecoveryRoom from the task it is given and cleared by
        /// ClearRoomRecoveryInfo; null outside a recovery.
        /// </summary>
        public OpenRoomBattleGetRecoveryParamTask RecoveryTask { get; private set; }

        /// <summary> ポジションモード. </summary>
        public PositionMode PositionModeValue { get; private set; }

        /// <summary> 対戦パラメータ. </summary>
        public BattleParameter BattleParameterInstance { get; set; }

        /// <summary> 既に対戦が開始しているか. </summary>
        public static bool IsAlreadyStartBattle { get; set; }

        /// <summary> 部屋の復帰中か. </summary>
        public bool IsRoomRecovery { get; private set; }

        /// <summary> コンベンションモードかどうか. </summary>
        public bool IsConvention { get; private set; }

        /// <summary> 部屋チャットが使用可能 </summary>
        public bool IsGuildChatPost { get; private set; }

        /// <summary> コンベンション情報. </summary>
        public ConventionInfo ConventionInfo { get; private set; }

        /// <summary> 2Pick用の自分のスリーブID. </summary>
        public long SelfSleeveIdForTwoPick { get; set; }

        /// <summary> ギャザリングルームかどうか </summary>
        public bool IsGathering { get; private set; }

        /// <summary>
        /// When this is non-null and its IsEntryRoom is true, an OWNER enters the existing room by
        /// RoomID instead of creating a new one, in both server phases of StartConnect.
        /// </summary>
        public GatheringAutoJoinTaskInfo GatheringAutoJoinTaskInfo { get; private set; }

        /// <summary> 自動参加で部屋に入るか. </summary>
        private bool _isAutoJoinEntry
        {
            get
            {
                // The null check comes first so that rooms built without auto-join info fall back
                // to the create-room path.
                return this.GatheringAutoJoinTaskInfo != null && this.GatheringAutoJoinTaskInfo.IsEntryRoom;
            }
        }

        public bool IsReceivedInitWatch { get; set; }

        /// <summary> 通信接続中か. </summary>
        public bool IsConnect { get; private set; }

        /// <summary>部屋情報.</summary>
        public class InitializeParameter
        {
            /// <summary>オフラインウォッチなのか</summary>
            public bool IsOfflineWatch;

            /// <summary>inviteUserId</summary>
            public int WatchOwnerID;

            /// <summary> 部屋のID. </summary>
            public string RoomId { get; private set; }

            /// <summary> 主従のモード. </summary>
            public PositionMode PositionModeType { get; private set; }

            /// <summary>BattleParameter.</summary>
            public BattleParameter BattleParameterInstance { get; set; }

            /// <summary> コンベンション情報. </summary>
            public ConventionInfo ConventionInfo { get; set; } = default;

            /// <summary> フレンド観戦を受付けるかどうか. </summary>
            public bool IsPermitFriendWatch { get; set; }

            /// <summary> ギルド観戦を受付けるかどうか. </summary>
            public bool IsPermitGuildWatch { get; set; }

            /// <summary> コンベンションモードかどうか. </summary>
            public bool IsConvention { get => (ConventionInfo != null); }

            /// <summary> コンベンションの再戦・観戦を広場に戻ることなしで行できるのか. </summary>
            public bool IsEnableConventionRematch { get; set; } = false;

            /// <summary> コンベンションの先攻後攻選択が可能か </summary>
            public bool IsEnableTurnSelect { get; set; } = true;

            /// <summary> 部屋チャットが使用可能 </summary>
            public bool IsGuildChatPost { get; set; } = false;

            /// <summary> ギャザリングルームかどうか </summary>
            public bool IsGathering { get; set; } = false;

            public GatheringAutoJoinTaskInfo GatheringAutoJoinTaskInfo { get; set; }

            /// <summary>コンストラクタ.</summary>
            public InitializeParameter(PositionMode positionMode, BattleParameter battleParameter, string roomId = null)
            {
                // roomId defaults to null; the controller constructor passes it through the RoomID
                // setter, so DisplayRoomID also stays null in that case.
                this.RoomId = roomId;
                this.PositionModeType = positionMode;
                this.BattleParameterInstance = battleParameter;

                // Turn selection is allowed unless the caller turns it off after construction; the
                // controller copies the value in its constructor.
                IsEnableTurnSelect = true;
            }
        }

        /// <summary>ユーザー.</summary>
        public class RoomUserData
        {
            /// <summary>ユーザーID.</summary>
            public int ViewerId { get; set; }

            /// <summary>名前.</summary>
            public string Name { get; set; }

            /// <summary> degreeの番号. </summary>
            public int DegreeId { get; set; }

            /// <summary> 国コード. </summary>
            public string CountryId { get; set; }

            /// <summary> レート. </summary>
            public int Rank { get; set; }

            /// <summary>エンブレム番号</summary>
            public int EmblemId { get; set; }

            /// <summary> 公式ユーザーか. </summary>
            public bool IsOfficialUser { get; set; }

            /// <summary>APIのデータを解析.</summary>
            /// <param name="data">解析データ.</param>
            public void Parse(LitJson.JsonData data)
            {
                // Each field is read by key with no presence check, so the payload must carry all
                // seven keys shown here.
                this.ViewerId = data["viewer_id"].ToInt();
                this.Name = data["name"].ToString();
                this.DegreeId = data["degree_id"].ToInt();
                this.CountryId = data["country_code"].ToString();
                this.Rank = data["rank"].ToInt();
                this.EmblemId = data["emblem_id"].ToInt();
                // The official flag arrives as an integer; any non-zero value, not only 1, counts
                // as official.
                this.IsOfficialUser = (data["is_official_user"].ToInt() != 0);
            }
        }
        #endregion

        #region 外部公開定数
        /// <summary>
        /// Failures are negative and IDLE (-1) means "not yet decided", which is the value every
        /// wait loop polls for; Success is an alias with the same value as SUCCESS, so the two
        /// compare equal.
        /// </summary>
        public enum ConnectRoomResult
        {
            IDLE = -1,
            TIMEOUT = -2,
            ERROR = -3,
            CONNECT_ERROR = -4,
            SUCCESS = 0,
            Success = SUCCESS,
        }
        /// <summary>
        /// Each alias shares the value of a base member, so the switches on PositionModeValue only
        /// need the OWNER, VISITOR and WATCHER cases; NT_NONE (99) matches none of them and those
        /// switches then do nothing.
        /// </summary>
        public enum PositionMode
        {
            OWNER,
            VISITOR,
            WATCHER,
            NT_NONE = 99,
            // Other names callers give the owner and the visitor
            Host = OWNER,
            Guest = VISITOR,
            MEMBER = VISITOR,
            HOST = OWNER,
            GUEST = VISITOR,
            Entry = OWNER,
            Spectator = WATCHER,
            Watch = WATCHER,
            // The one who enters another's room to battle
            Aggressor = VISITOR,
        }
        public const int SERVER_ROOM_TYPE_NORMAL = 1;
        public const int SERVER_ROOM_TYPE_TWOPICK = 2;
        public const int SERVER_ROOM_TYPE_TWOPICK_BACK_DRAFT = 3;
        public const int SERVER_ROOM_TYPE_BO3 = 4;
        public const int SERVER_ROOM_TYPE_BO5 = 5;
        public const int SERVER_ROOM_TYPE_TWOPICK_QUBE = 6;
        public const int SERVER_ROOM_TYPE_HOF = 7;
        public const int SERVER_ROOM_TYPE_TWOPICK_BO3 = 8;
        public const int SERVER_ROOM_TYPE_TWOPICK_BO5 = 9;
        public const int SERVER_ROOM_TYPE_WINDFALL = 10;

        /// <summary>
        /// 先攻後攻の設定
        /// </summary>
        public enum FirstTurn
        {
            INVALID = 0,        // 無効.
            RANDOM = 1,         // ランダム.
            OWNER_FIRST_TURN,   // オーナーが常に先攻.
            OWNER_SECOND_TURN,  // オーナーが常に後攻.

            /// <summary>
            /// MAX is 4, one past OWNER_SECOND_TURN (3), bounding the settable values;
            /// GUEST_FIRST_TURN has the same value as OWNER_SECOND_TURN, and NOT_RECEIVE (-1) lies
            /// outside the INVALID..MAX range.
            /// </summary>
            MAX,

            // Other names callers give
            GUEST_FIRST_TURN = OWNER_SECOND_TURN,
            NOT_RECEIVE = -1,
        }

        /// <summary>
        /// 部屋生成時の指定.
        /// </summary>
        public FirstTurn FirstTurnType { get; set; } = FirstTurn.RANDOM;

        /// <summary>
        /// 対戦のルール.
        /// </summary>
        public enum BattleRule
        {
            None = 0,
            /// <summary>
            /// Bo3, Bo5, Bo3Ban and Bo5Ban take the values 2 to 5 in order after Bo1.
            /// </summary>
            Bo1 = 1,    //1本勝負.
            Bo3,        //3本先取.
            Bo5,        //5本先取.
            Bo3Ban,     //3本先取(禁止カードあり).
            Bo5Ban,     //5本先取(禁止カードあり).
        }
        #endregion

        #region ルール判定
        /// <summary> 複数デッキの履歴をすぐに消すか. </summary>
        public bool IsMultiDeckHistoryClearSoon
        {
            get
            {
                // Dereferences OwnCtrl.Target, so this is only usable after InitPlayerController;
                // the room owner keeps the history (false) and every other position clears it soon
                // (true).
                if (OwnCtrl.Target.IsOwner)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary> 複数デッキを使うルールか. </summary>
        public bool IsMultiDeckRule
        {
            get
            {
                // Reads BattleParameterInstance.Rule, so the battle parameter must be set; the
                // same holds for every instance rule property below.
                return IsMultiDeck(BattleParameterInstance.Rule);
            }
        }

        /// <summary> 選択するデッキ数. </summary>
        public int SelectDeckCount
        {
            get
            {
                // Battle decks plus one more for ban rules, e.g. Bo3Ban gives 2 + 1 = 3 decks to
                // pick while the battle uses 2; this matches RuleSelectDeckCount for the current
                // rule.
                int count = RuleBattleDeckCount(BattleParameterInstance.Rule);
                if (IsDeckBanRule(BattleParameterInstance.Rule))
                {
                    count++;
                }
                return count;
            }
        }

        /// <summary> 対戦で使うデッキ数. </summary>
        public int BattleUseDeckCount
        {
            get
            {
                return RuleBattleDeckCount(BattleParameterInstance.Rule);
            }
        }

        /// <summary> 禁止デッキありのルールか. </summary>
        public static bool IsDeckBanRule(BattleRule rule)
        {
            // Only the two Ban variants count; None, Bo1, Bo3 and Bo5 all return false.
            return rule == BattleRule.Bo3Ban || rule == BattleRule.Bo5Ban;
        }

        /// <summary> 複数デッキを使うルールか. </summary>
        public static bool IsMultiDeck(BattleRule rule)
        {
            // Bo3, Bo5 and both Ban rules are multi-deck; None and Bo1 fall through to false.
            if (rule == BattleRule.Bo3 || rule == BattleRule.Bo5)
            {
                return true;
            }
            if (IsDeckBanRule(rule))
            {
                return true;
            }
            return false;
        }

        /// <summary> 2Pickの対戦タイプか. </summary>
        public static bool IsTwoPickFormat(NetworkDefine.ServerBattleType type)
        {
            // Both the general and the room-specific 2Pick server types count as 2Pick.
            return type == NetworkDefine.ServerBattleType.TwoPick || type == NetworkDefine.ServerBattleType.RoomTwoPick;
        }

        /// <summary> 上位ランク向けのルール表示を行うフォーマットか. </summary>
        public static bool IsShowHighRankRoomRuleFormat(BattleParameter battleFormatBase)
        {
            // True for the Hof or Windfall deck format, or for either 2Pick battle type, whatever
            // the deck format is.
            return battleFormatBase.DeckFormat == Format.Hof
                || battleFormatBase.DeckFormat == Format.Windfall
                || battleFormatBase.BattleType == NetworkDefine.ServerBattleType.TwoPick
                || battleFormatBase.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick;
        }

        public bool IsShowHighRankFormat
        {
            get
            {
                return IsShowHighRankRoomRuleFormat(BattleParameterInstance);
            }
        }

        public bool IsTwoPick
        {
            get
            {
                return IsTwoPickFormat(BattleParameterInstance.BattleType);
            }
        }

        public bool IsChaosFormat
        {
            get
            {
                // The Chaos 2Pick format only counts when the battle type is also 2Pick, so a
                // leftover TwoPickFormat on a normal battle is ignored.
                return IsTwoPick && BattleParameterInstance.TwoPickFormat == TwoPickFormat.Chaos;
            }
        }

        /// <summary> ルールごとの対戦デッキ数. </summary>
        public static int RuleBattleDeckCount(BattleRule rule)
        {
            // Bo3 and Bo3Ban give 2 decks and Bo5 and Bo5Ban give 3; None, Bo1 and any other value
            // give 1.
            switch (rule)
            {
                case BattleRule.Bo3:
                case BattleRule.Bo3Ban:
                    return 2;
                case BattleRule.Bo5:
                case BattleRule.Bo5Ban:
                    return 3;
                default:
                    return 1;
            }
        }

        /// <summary> ルールごとの選択デッキ数. </summary>
        public static int RuleSelectDeckCount(BattleRule rule)
        {
            // Static form of SelectDeckCount, e.g. Bo5Ban gives 3 + 1 = 4 while plain Bo5 gives 3.
            int count = RuleBattleDeckCount(rule);
            if (IsDeckBanRule(rule))
            {
                count++;
            }
            return count;
        }

        public bool IsTwoPickDraftAPI
        {
            get
            {
                return IsTwoPickDraftMatchingAPI(BattleParameterInstance.TwoPickFormat);
            }
        }

        public static bool IsTwoPickDraftMatchingAPI(TwoPickFormat rule)
        {
            // Of the 2Pick formats, only Backdraft uses the draft matching API.
            return rule == TwoPickFormat.Backdraft;
        }

        public static bool IsNormalMatchingAPI(BattleParameter rule)
        {
            // Every battle type other than RoomTwoPick, including the general TwoPick type, uses
            // the normal matching API.
            if (rule.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick)
            {
                return false;
            }
            return true;
        }

        /// <summary> 観戦者か. </summary>
        public bool IsWatch
        {
            get
            {
                // IsWatch and IsPlayer are exact complements; NT_NONE counts as a player here.
                return PositionModeValue == PositionMode.WATCHER;
            }
        }

        /// <summary> 対戦者か. </summary>
        public bool IsPlayer
        {
            get
            {
                return !(PositionModeValue == PositionMode.WATCHER);
            }
        }

        /// <summary> フレンド観戦を受付けるかどうか. </summary>
        public bool IsPermitFriendWatch { get; private set; }

        /// <summary> ギルド観戦を受付けるかどうか. </summary>
        public bool IsPermitGuildWatch { get; private set; }

        /// <summary> コンベンションの再戦が可能か. </summary>
        public bool IsConventionRematchEnable { get; private set; }

        /// <summary> 先攻後攻選択が可能か </summary>
        public bool IsEnableTurnSelect { get; private set; }

        /// <summary> 部屋のルールから対戦タイプを取得. </summary>
        public static DataMgr.BattleType RoomRuleToBattleType(BattleParameter battleParameter)
        {
            // RoomTwoPick with Backdraft gives TwoPickBackdraft and with any other format gives
            // RoomTwoPick; every other server type, the general TwoPick type included, maps to
            // RoomBattle.
            if (battleParameter.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick)
            {
                if (battleParameter.TwoPickFormat == TwoPickFormat.Backdraft)
                {
                    return DataMgr.BattleType.TwoPickBackdraft;
                }
                return DataMgr.BattleType.RoomTwoPick;
            }
            return DataMgr.BattleType.RoomBattle;
        }

        /// <summary> 観戦情報からコンベンション情報を設定. </summary>
        public void SetConventionInfo(ConventionRoomBattleWatchTask watchTask)
        {
            // Takes the convention info from a watch task and makes turn selection follow its
            // IsSelectableTurn flag.
            this.ConventionInfo = watchTask.ConventionInfo;
            IsEnableTurnSelect = this.ConventionInfo.IsSelectableTurn;
        }
        #endregion

        public RoomConnectController(InitializeParameter param)
        {
            // Starting at IDLE means the first wait loop in StartConnect blocks until a server
            // callback writes a result.
            this.ConnectRoomResultType = ConnectRoomResult.IDLE;

            // 部屋IDを復帰させる.
            this.RoomID = param.RoomId;

            // モードに応じた値をセット.
            this.PositionModeValue = param.PositionModeType;

            // ルールに応じた値をセット.
            this.BattleParameterInstance = param.BattleParameterInstance;

            this.IsPermitFriendWatch = param.IsPermitFriendWatch;
            this.IsPermitGuildWatch = param.IsPermitGuildWatch;
            // IsConvention comes from the parameter, which derives it from ConventionInfo being
            // non-null, so both values copied here agree at construction.
            this.IsConvention = param.IsConvention;
            this.ConventionInfo = param.ConventionInfo;
            this.IsConventionRematchEnable = param.IsEnableConventionRematch;

            // 対戦ルームをコントローラにセット.
            RoomBase.ConnectController = this;

            // 通信接続中にする処理.
            IsConnect = true;
            this.IsEnableTurnSelect = param.IsEnableTurnSelect;
            this.IsRoomRecovery = false;
            this.IsGuildChatPost = param.IsGuildChatPost;
            // The 2Pick sleeve is read from the saved challenge config once, when the controller
            // is built.
            this.SelfSleeveIdForTwoPick = Data.Load.data._challengeConfig.TwoPickSleeveId;
            this.IsGathering = param.IsGathering;
            this.GatheringAutoJoinTaskInfo = param.GatheringAutoJoinTaskInfo;

            // Format.Max marks "no deck format", in which case the global current format is left
            // as it was.
            if (param.BattleParameterInstance.DeckFormat != Format.Max)
            {
                Data.CurrentFormat = param.BattleParameterInstance.DeckFormat;
            }

            // Sets a process-wide flag, so the most recently built controller decides convention
            // mode for offline convention code.
            Convention.Offline.IsConventionMode = this.IsConvention;

            //ダイアログ.
            RoomDialog = new RoomDialog();


            //マッチング時のイベントハンドラ.
            this.FormatEventHandler = new RoomFormatEventHandler(this);

            this.IsOfflineWatch = param.IsOfflineWatch;
            this.WatchOwnerID = param.WatchOwnerID;

            // マッチングのインスタンスを作成.
            if (IsWatch)
            {
                // Watchers get the room-watch matching; players get a Matching_Room configured
                // with the convention, gathering and battle parameter values.
                MatchingClass = new Matching_RoomWatch();
            }
            else
            {
                CreateMatchingRoom(IsConvention, IsGathering, BattleParameterInstance);
            }
        }

        /// <summary>
        /// Calling this again while a dispatcher exists does nothing; NetworkAgent must already be
        /// set, so it belongs after a successful connect.
        /// </summary>
        public void InitializeWatchEventDispatch()
        {
            if (this._watchEventDispatch != null) { return; }
            this._watchEventDispatch = new RoomWatchEventDispatch(this);
            this.NetworkAgent.OnReceivedEvent += _watchEventDispatch.OnReceived;
        }

        /// <summary>
        /// Each side is stopped separately and the handler is detached only when both are stopped,
        /// e.g. a call with true and then one with false unsubscribes on the second call and drops
        /// the dispatcher so a later InitializeWatchEventDispatch builds a new one.
        /// </summary>
        public void RemoveWatchEventDispath(bool isOwn)
        {
            if (this._watchEventDispatch == null) { return; }

            if (isOwn)
            {
                _watchEventDispatch.IsReceiveStopOwn = true;
            }
            else
            {
                _watchEventDispatch.IsReceiveStopOppo = true;
            }

            if (_watchEventDispatch.IsReceiveStopOwn && _watchEventDispatch.IsReceiveStopOppo)
            {
                this.NetworkAgent.OnReceivedEvent -= _watchEventDispatch.OnReceived;
                this._watchEventDispatch = null;
            }
        }


        /// <summary>
        /// Replaces MatchingClass, and also returns the new instance so callers can keep
        /// configuring it.
        /// </summary>
        public Matching_Room CreateMatchingRoom(bool isConvention, bool isGathering, BattleParameter battleParameter)
        {
            var matchingClass = new Matching_Room(isConvention, isGathering);
            matchingClass.SetBattleParameter(battleParameter);
            MatchingClass = matchingClass;

            return matchingClass;
        }

        /// <summary>
        /// モードに応じた対戦制御を構築.
        /// </summary>
        public void InitPlayerController()
        {
            Player owner;   //自身のプレイヤー.
            Player visitor; //相手のプレイヤー.

            // OwnCtrl always wraps the Player for the local position: for VISITOR the local
            // variable named owner holds a RoomVisitor and the opponent is the RoomOwner. Watchers
            // get two watching controllers, one per side.
            switch (PositionModeValue)
            {
                case PositionMode.OWNER:
                    owner = new RoomOwner();
                    visitor = new RoomVisitor();
                    OwnCtrl = new PlayerControllerForOwn(owner, this);
                    OppoCtrl = new PlayerControllerForOpponent(visitor, this);
                    break;

                case PositionMode.VISITOR:
                    owner = new RoomVisitor();
                    visitor = new RoomOwner();
                    OwnCtrl = new PlayerControllerForOwn(owner, this);
                    OppoCtrl = new PlayerControllerForOpponent(visitor, this);
                    break;

                case PositionMode.WATCHER:
                    owner = new RoomOwner();    //watcherは見てるだけだから関係ない.
                    visitor = new RoomVisitor();
                    OwnCtrl = new PlayerControllerForWatching(owner, this);
                    OppoCtrl = new PlayerControllerForWatching(visitor, this);
                    break;
            }
        }

        /// <summary>自身のプレイヤ設定を自身のポジションで復旧.
        /// </summary>
        public void InitializeOwnPlayer()
        {
            // Gives OwnCtrl a fresh Player of the local position; a watcher is restored as
            // RoomOwner, matching the side InitPlayerController gives it.
            switch (PositionModeValue)
            {
                case PositionMode.OWNER:
                    OwnCtrl.SetNewTarget(new RoomOwner());
                    break;

                case PositionMode.VISITOR:
                    OwnCtrl.SetNewTarget(new RoomVisitor());
                    break;

                case PositionMode.WATCHER:
                    OwnCtrl.SetNewTarget(new RoomOwner());
                    break;
            }
        }

        /// <summary>
        /// 相手のプレイヤ設定を自身のポジションから計算して復旧.
        /// </summary>
        public void InitializeOpponentPlayer()
        {
            // Gives OppoCtrl a fresh Player of the side opposite the local position; for a watcher
            // this is RoomVisitor, matching InitPlayerController.
            switch (this.PositionModeValue)
            {
                case PositionMode.OWNER:
                    OppoCtrl.SetNewTarget(new RoomVisitor());
                    break;

                case PositionMode.VISITOR:
                    this.OppoCtrl.SetNewTarget(new RoomOwner());
                    break;

                case PositionMode.WATCHER:
                    this.OppoCtrl.SetNewTarget(new RoomVisitor());
                    break;
            }
        }

        public bool IsTournamentTimeOutCheack { get; set; } = true;

        /// <summary>
        /// Runs four phases: a room API request, the real-time node connection (with retries during
        /// the OC fast competition), the battle-server create or join under a 40 s timer, and the
        /// completion notice. Each phase ends early through _ResultCheck on failure.
        /// </summary>
        public IEnumerator StartConnect(string battleId="")
        {
            // 部屋を再利用しなくなったのでデストロイ.
            RoomBase.DestroyMyRoomInfo();

            LocalLog.AccumulateTraceLog("StartConnect 1");

            // プレイヤコントローラ作成.
            InitPlayerController();

            // The default empty string skips this, so only an explicit battle id reaches the own
            // controller.
            if(battleId != "")
            {
                (this.OwnCtrl as PlayerControllerForOwn).SetBattleId(battleId);
            }

            // 接続結果を初期化.
            this.ConnectRoomResultType = ConnectRoomResult.IDLE;



            // An OWNER creates the room unless auto-join says to enter it; VISITOR and WATCHER
            // always enter by RoomID.
            switch (PositionModeValue)
            {
                case PositionMode.OWNER:
                    if (this._isAutoJoinEntry)
                    {
                        OwnCtrl.EnterRoomServer(RoomID);
                    }
                    else
                    {
                        OwnCtrl.CreateRoomServer(this);
                    }

                    break;
                case PositionMode.VISITOR:
                    OwnCtrl.EnterRoomServer(RoomID);
                    break;

                case PositionMode.WATCHER:
                    OwnCtrl.EnterRoomServer(RoomID);
                    break;

            }

            // Waits for the server callback of the request above to write a result; no timer has
            // been started by this coroutine at this point.
            while (true)
            {
                if (this.ConnectRoomResultType != ConnectRoomResult.IDLE)
                {
                    break;
                }

                yield return null;
            }
            // 部屋表示なしでダイアログ表示.
            RoomDialog.DispDialog();

            // A failed room request tears down any network and ends here without a _ResultCheck
            // dialog; RoomDialog.DispDialog has already run.
            if (this.ConnectRoomResultType != ConnectRoomResult.SUCCESS)
            {
                // コネクタが失敗したら終了.
                this.DestroyRealTimeNetwork();
                yield break;
            }

            // Set when a retry dialog is up and cleared by that dialog's close action, so the loop
            // below can wait for the user before trying again.
            bool ntIsNeedWaitRetry = false;
            while (true)
            {
                UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);

                // ConnectRealTimeNetworkAgent first resets the result to IDLE through InitTimeout,
                // so the polling loop below reflects only this attempt.
                yield return this.ConnectRealTimeNetworkAgent(true);

                // Offline matching is updated every frame until IsCheckConnectResultType reports
                // success or a callback writes a failure.
                while (true)
                {
                    this.MatchingClass.UpdateOffLineMatching();

                    // 接続結果.
                    if (this.IsCheckConnectResultType())
                    {
                        break;
                    }

                    // UI側スレッドで動かさないとダメらしい.
                    yield return null;
                }

                // Outside the OC fast competition, or on ERROR, one attempt is final and the
                // result goes to the common check below.
                if (OCFastCompetitionManager.GetInstance() == null || !OCFastCompetitionManager.GetInstance().IsInOCFastCompetition()
                    || this.ConnectRoomResultType == ConnectRoomResult.ERROR)
                {
                    break;
                }
                // Inside the competition a success ends the loop; a failure shows the retry
                // dialog, whose close action logs the retry and releases the wait below.
                if(this._ResultCheck(this.ConnectRoomResultType,
                                     RoomSetupErrorAction.CALL_ACTION,
                                     () => {
                                         BrivoRix.NtDRPF.SendOCFastLog("retry connect node");
                                         ntIsNeedWaitRetry = false;
                                     },
                                     true))
                {
                    break;
                }

                // The failed agent is torn down before waiting so the next
                // ConnectRealTimeNetworkAgent starts from scratch.
                DestroyRealTimeNetwork();
                ntIsNeedWaitRetry = true;
                while (ntIsNeedWaitRetry) yield return null;
            }

            // 接続結果.
            if (!this._ResultCheck(this.ConnectRoomResultType,
                                   RoomSetupErrorAction.CALL_ACTION,
                                   this.ExitRoomTask))
            {
                // On CONNECT_ERROR, IDLE or TIMEOUT the dialog runs ExitRoomTask when closed;
                // ERROR returns false with no dialog, so nothing is run from here.
                yield break;
            }

            // Only players have a PlayerControllerForOpponent; for a watcher the cast yields null
            // and this step is skipped.
            var sock = this.OppoCtrl as PlayerControllerForOpponent;
            if (sock != null)
            {
                // コネクト完了を通知.
                sock.OnConnectSuccess(this.NetworkAgent);
            }

            // タイムアウト監視を開始.  Open～Join間でタイムアウトとするためここで開始.
            this.StartTimeout();

            // StartTimeout has just reset the result to IDLE, so it must come before these calls:
            // a watcher's direct SUCCESS written earlier would be wiped by that reset.
            switch (PositionModeValue)
            {
                case PositionMode.OWNER:
                    if (this._isAutoJoinEntry)
                    {
                        this.OwnCtrl.EnterRoomBattleServer();
                    }
                    else
                    {
                        this.OwnCtrl.CreateRoomBattleServer(this);
                    }
                    break;

                case PositionMode.VISITOR:
                    this.OwnCtrl.EnterRoomBattleServer();
                    break;

                case PositionMode.WATCHER:
                    this.ConnectRoomResultType = ConnectRoomResult.SUCCESS;
                    break;
            }

            // 接続結果.
            while (true)
            {
                // Ends when the battle-server callback or the 40 s timer writes a result.
                if (this.ConnectRoomResultType != ConnectRoomResult.IDLE)
                {
                    break;
                }

                yield return null;
            }

            // 接続結果.
            if (!this._ResultCheck(this.ConnectRoomResultType,
                                   RoomSetupErrorAction.CALL_ACTION,
                                   this.ExitRoomTask))
            {
                yield break;
            }

            // メンテ情報.
            if (this.NetworkAgent != null && this.NetworkAgent.IsExistTitleReturnError)
            {
                // Set after the result check passed, so the steps below still run and the
                // completion notice fires; only later readers of ConnectRoomResultType see ERROR.
                this.ConnectRoomResultType = ConnectRoomResult.ERROR;
            }
            
            // タイムアウト監視停止.
            BattleCoroutine.GetInstance().StopCoroutine(this._timeOutCoroutine);

            // 対戦ルームをコントローラにセット.
            RoomBase.ConnectController = this;

            // 通信接続中にする処理.
            IsConnect = true;

            // 完了通知.
            this.OnConnectDone.Call();
        }


        /// <summary>
        /// Clears the shared result and stops any running timer so a new phase's wait loop does not
        /// see an old value or an old timeout.
        /// </summary>
        private void InitTimeout()
        {
            this.ConnectRoomResultType = ConnectRoomResult.IDLE;
            if (this._timeOutCoroutine != null)
            {
                BattleCoroutine.GetInstance().StopCoroutine(this._timeOutCoroutine);
            }
        }

        /// <summary>
        /// Each call restarts the 40 s window from zero; a previous timer is stopped by InitTimeout
        /// first.
        /// </summary>
        private void StartTimeout()
        {
            //タイムアウト監視.
            InitTimeout();
            // The handle is kept so the connect coroutines can stop the timer once the phase
            // finishes.
            _timeOutCoroutine = BattleCoroutine.GetInstance().StartCoroutine(this.TimeMeasurement(TIMEOUT_SEC));
        }

        /// <summary>部屋の復帰接続.</summary>
        public IEnumerator ConnectRecoveryRoom(OpenRoomBattleGetRecoveryParamTask task)
        {
            // IsRoomRecovery is read once by ConnectRealTimeNetworkAgent, passed to the agent and
            // cleared there, so it only covers the next node connection.
            this.IsRoomRecovery = true;
            this.RecoveryTask = task;
            // The cast below assumes a player position; the battle id comes from the recovery
            // task.
            LocalLog.AccumulateTraceLog("ConnectRecoveryRoom 1");
            (this.OwnCtrl as PlayerControllerForOwn).SetBattleId(task.BattleId);
            // Recovery always resumes as a plain room battle, whatever the room's rule would map
            // to through RoomRuleToBattleType.
            GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;

            yield return this.ConnectRealTimeNetworkAgent(true);
            LocalLog.AccumulateTraceLog("ConnectRecoveryRoom 2");
            // 接続結果.
            while (true)
            {
                // Polls until the node is open and initialized or a checker callback writes
                // TIMEOUT or CONNECT_ERROR.
                if (this.IsCheckConnectResultType())
                {
                    break;
                }

                yield return null;
            }
            // 接続結果.
            if (!this._ResultCheck(this.ConnectRoomResultType,
                                   RoomSetupErrorAction.GO_TITLE))
            {
                // With GO_TITLE the failure dialog restarts the software when closed; the agent
                // may be null here, hence the null-conditional call.
                LocalLog.AccumulateTraceLog("ConnectRecoveryRoom 3 " + this.ConnectRoomResultType);
                this.NetworkAgent?.SetIsRecovery(false);
                this.DestroyRealTimeNetwork();
                yield break;
            }

            var sock = this.OppoCtrl as PlayerControllerForOpponent;
            if (sock != null)
            {
                // The skip sequence number must be set before OnConnectSuccess hands the agent to
                // the opponent controller.
                sock.SetSkipSeqNumber(task.SkipSeqNumber);
                sock.OnConnectSuccess(this.NetworkAgent);
            }

            //タイムアウト監視.
            this.StartTimeout();


            // Init(true) starts the own controller's recovery setup; its callback writes the
            // result awaited below under the 40 s timer.
            this.OwnCtrl.Init(true);

            // 接続結果.
            while (true)
            {
                if (this.ConnectRoomResultType != ConnectRoomResult.IDLE)
                {
                    break;
                }

                yield return null;
            }

            // 接続結果.
            if (!this._ResultCheck(this.ConnectRoomResultType,
                                   RoomSetupErrorAction.GO_TITLE))
            {
                LocalLog.AccumulateTraceLog("ConnectRecoveryRoom 4 " + this.ConnectRoomResultType);
                // The agent's recovery flag is switched off on both the failure and success paths
                // once recovery ends.
                this.NetworkAgent.SetIsRecovery(false);
                this.DestroyRealTimeNetwork();
                yield break;
            }

            LocalLog.AccumulateTraceLog("ConnectRecoveryRoom 5 ");
            this.NetworkAgent.SetIsRecovery(false);
            // 完了通知.
            this.OnConnectDone.Call();

        }


        /// <summary>部屋の再接続.</summary>
        /// <returns>Null.</returns>
        /// <param name="matching">Matching.</param>
        public IEnumerator ReSetConnectCoroutine(Matching matching = null)
        {
            // Both controllers reset their room state first, and the turn-order UI is refreshed
            // when a room UI is attached.
            this.OwnCtrl.OnRoomReCreate();
            this.OppoCtrl.OnRoomReCreate();

            if (RoomUIClass != null)
            {
                RoomUIClass.FirstTurnSelect.RefreshEnableFirstTurnChange();
            }

            LocalLog.AccumulateTraceLog("ReSetConnectCoroutine 1");
            // Passing false marks this as a reconnection, which puts the checker into
            // before-battle retry mode when no battle has started.
            yield return this.ConnectRealTimeNetworkAgent(false);

            // 接続結果.
            while (true)
            {
                // Same polling as in the other connect coroutines: success once the agent is open
                // and initialized, or any failure a callback wrote.
                if (this.IsCheckConnectResultType())
                {
                    break;
                }

                yield return null;
            }
            // 接続結果.
            if (!this._ResultCheck(this.ConnectRoomResultType,
                                   RoomSetupErrorAction.GO_TITLE))
            {
                // GO_TITLE means a failed reconnection leads to a software reset when the dialog
                // closes.
                LocalLog.AccumulateTraceLog("ReSetConnectCoroutine 2 ConnectRoomResultType = " + this.ConnectRoomResultType);
                this.DestroyRealTimeNetwork();
                yield break;
            }

            // タイムアウト監視停止.
            BattleCoroutine.GetInstance().StopCoroutine(this._timeOutCoroutine);
            LocalLog.AccumulateTraceLog("ReSetConnectCoroutine 3  ");
            // IsCheckConnectResultType left SUCCESS, so the result is reset for
            // InitilizeRoomBattleServer's callback to write the next one.
            this.ConnectRoomResultType = ConnectRoomResult.IDLE;

            this.OwnCtrl.InitilizeRoomBattleServer(this.RoomID);

            while (true)
            {
                if (this.ConnectRoomResultType != ConnectRoomResult.IDLE)
                {
                    break;
                }

                yield return null;
            }

            // 接続結果.
            if (!this._ResultCheck(this.ConnectRoomResultType,
                                   RoomSetupErrorAction.CALL_ACTION, this.ExitRoomTask))
            {
                // On failure ExitRoomTask runs when the dialog closes, closing or leaving the room
                // through the API.
                yield break;
            }

            // OpponentにOpenNodeネットワークエージェントをセットする.
            var sock = this.OppoCtrl as PlayerControllerForOpponent;
            // The opponent controller receives the new agent before the own controller starts the
            // room again.
            if (sock != null)
            {
                sock.OnConnectSuccess(this.NetworkAgent);
            }

            // タイムアウト監視を開始.  Open～Join間でタイムアウトとするためここで開始.
            this.StartTimeout();

            // 部屋生成.
            this.OwnCtrl.Init(false);



            // 接続結果.
            while (true)
            {
                if (this.ConnectRoomResultType != ConnectRoomResult.IDLE)
                {
                    break;
                }

                yield return null;
            }

            // 接続結果.
            if (!this._ResultCheck(this.ConnectRoomResultType,
                                   RoomSetupErrorAction.GO_HOME))
            {
                // GO_HOME sends the user to My Page through _GoHome when the dialog closes; the
                // network is dropped right away.
                this.DestroyRealTimeNetwork();
                yield break;
            }



            // 完了通知.
            this.OnConnectDone.Call();
        }

        /// <summary>タイムアウト計測.</summary>
        /// <returns></returns>
        private IEnumerator TimeMeasurement(float timeout)
        {
            // A Stopwatch measures wall-clock time checked once per frame, so the limit does not
            // depend on frame rate or time scale.
            var sw = new Stopwatch();
            sw.Start();

            while (sw.Elapsed.TotalSeconds < timeout)
            {
                yield return null;
            }

            // Writes TIMEOUT whatever the current value, so the coroutine must be stopped once a
            // phase succeeds or a later TIMEOUT overwrites the result.
            this.ConnectRoomResultType = ConnectRoomResult.TIMEOUT;
        }

        /// <summary>
        /// Calling this when no agent is held does nothing, and IsConnect stays as it was in that
        /// case.
        /// </summary>
        public void DestroyRealTimeNetwork()
        {
            // 切断.
            if (this.NetworkAgent != null)
            {
                // The DESTROY_OBJECT_LOG.Room value tags the teardown as coming from the room
                // flow.
                this.NetworkAgent.DestroyObj(RealTimeNetworkAgent.DESTROY_OBJECT_LOG.Room);
                this.NetworkAgent = null;
                this.IsConnect = false;
            }
        }

        /// <summary>
        /// A non-tournament OWNER or WATCHER closes the room for everyone; a VISITOR, or anyone in
        /// a tournament, only leaves it by RoomID.
        /// </summary>
        private void ExitRoomTask()
        {
            var own = this.OwnCtrl;

            // isTournamentならExitroomに送る.
            if (PositionModeValue != PositionMode.VISITOR && !this.IsTournament)
            {
                // ビジターじゃないなら完全に抜けてなくなるようにする.
                OpenRoomBattleCloseRoomTask task = new OpenRoomBattleCloseRoomTask(this);
                // No completion callback is passed, so the network teardown below runs without
                // waiting for the API response.
                own.ConnectAPI(task, null);
            }
            else
            {
                // ビジターなら直接抜けるのみ.
                OpenRoomBattleLeaveRoomTask task = new OpenRoomBattleLeaveRoomTask(this);
                task.SetParameter(RoomID);
                own.ConnectAPI(task, null);
            }

            this.DestroyRealTimeNetwork();
        }

        #region 下請メソッド
        /// <summary>サーバー接続処理.</summary>
        private IEnumerator ConnectRealTimeNetworkAgent(bool isFirstConnect)
        {
            LocalLog.AccumulateTraceLog("ConnectRealTimeNetworkAgent 1");
            // Resets the shared result to IDLE and stops any old timer before a new node
            // connection starts.
            InitTimeout();
            // 既存対戦インスタンスを削除.
            ToolboxGame.DestroyNetworkAgent();

            // The checker uses RoomID as the battle id; its timeout and connect-error callbacks
            // feed ConnectRoomResultType, which ends the wait below.
            this.MatchingClass._matchingNetworkConnectCheker.SetBattleId(this.RoomID);
            this.MatchingClass._matchingNetworkConnectCheker.OnTimeoutInitNetwork = this.TimeoutInitNetwork;
            this.MatchingClass._matchingNetworkConnectCheker.OnConnectError = this.ConnectError;
            this.MatchingClass._matchingNetworkConnectCheker.Start();

            // Only reconnections (isFirstConnect false) made before any battle has started switch
            // the checker into before-battle retry mode.
            if (!RoomConnectController.IsAlreadyStartBattle && this.MatchingClass != null && !isFirstConnect)
            {
                this.MatchingClass._matchingNetworkConnectCheker.SetBeforeBattleStartRetry();
            }

            this.MatchingClass._matchingNetworkConnectCheker.SetNotInitBattle();

            // Waits for the global agent to exist and report open; a non-IDLE result from a
            // checker callback ends the wait early.
            while (ToolboxGame.RealTimeNetworkAgent == null ||
                   !ToolboxGame.RealTimeNetworkAgent.IsOpen())
            {
                // ストーリーオフラインなら、リアルタイム通信をスキップしてオフラインの更新へ移行.
                this.MatchingClass.UpdateOffLineMatching();

                if (this.ConnectRoomResultType != ConnectRoomResult.IDLE) //タイムアウト処理が入った
                {
                    break;
                }

                yield return null;
            }

            // Without an agent nothing is adopted and the callers' result checks handle the
            // failure; an agent that exists but never opened is still adopted below.
            if (ToolboxGame.RealTimeNetworkAgent == null)
            {
                this.DestroyRealTimeNetwork();
                yield break;
            }

            // ネットワークの取得/設定.
            this.NetworkAgent = ToolboxGame.RealTimeNetworkAgent;
            // The recovery flag is handed to the agent and then cleared, so only the first
            // connection after ConnectRecoveryRoom is a recovery.
            this.NetworkAgent.SetIsRecovery(this.IsRoomRecovery);
            IsRoomRecovery = false;
            this.NetworkAgent.SetRoomWatchMode(IsWatch);
            // Result-code errors from the node go to CommonResultCodeError, which routes them by
            // position.
            this.NetworkAgent.OnResultCodeError = this.CommonResultCodeError;
            switch (this.PositionModeValue)
            {
                case PositionMode.OWNER:
                case PositionMode.VISITOR:
                    // Players route acks to their own controller; watchers send nothing and get no
                    // ack handler.
                    var own = this.OwnCtrl as PlayerControllerForOwn;
                    this.NetworkAgent.OnAck = own.OnAck;
                    break;
                case PositionMode.WATCHER:
                    break;
            }
        }

        /// <summary>
        /// Called by the network checker when initialization times out; the wait loops pick up
        /// TIMEOUT on the next frame.
        /// </summary>
        private void TimeoutInitNetwork()
        {
            this.ConnectRoomResultType = ConnectRoomResult.TIMEOUT;
        }

        /// <summary>
        /// Called by the network checker on a connection error; _ResultCheck shows the generic
        /// network error dialog for it.
        /// </summary>
        private void ConnectError()
        {
            this.ConnectRoomResultType = ConnectRoomResult.CONNECT_ERROR;
        }

        /// <summary>
        /// Writes SUCCESS and marks the agent RoomReady when it is open and initialized, even over
        /// a failure written earlier. Returns true for any non-IDLE result, e.g. a null agent with
        /// IDLE gives false and polling goes on.
        /// </summary>
        private bool IsCheckConnectResultType()
        {
            if (this.NetworkAgent != null &&
                this.NetworkAgent.IsOpen() &&
                this.NetworkAgent.IsInitNetworkSuccess())
            {
                this.ConnectRoomResultType = ConnectRoomResult.SUCCESS;
                NetworkAgent.SetCurrentMatchingStatus(RealTimeNetworkAgent.MatchingStatus.RoomReady);
            }

            if (this.ConnectRoomResultType != ConnectRoomResult.IDLE)
            {
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>エラー時のアクション指定.</summary>
        private enum RoomSetupErrorAction
        {
            /// <summary>指定のアクションを呼ぶ.</summary>
            CALL_ACTION = 0,
            /// <summary>ホームに帰る.</summary>
            GO_HOME = 1,
            /// <summary>タイトルに帰る.</summary>
            GO_TITLE = 2,
        }


        /// <summary>エラーをDialog表示及びアクションを起こします.</summary>
        /// <param name="result">接続結果.</param>
        /// <param name="errorActionType">エラー時のアクション.</param>
        /// <param name="inDialogCloseAction">Dialogを閉じるときのActionを指定.</param>
        private bool _ResultCheck(ConnectRoomResult result, RoomSetupErrorAction errorActionType, Action inDialogCloseAction = null, bool isNtRetryTips = false)
        {
            // Builds the error dialog for the cases below. The close action is chosen by priority:
            // GO_TITLE resets the software, GO_HOME runs _GoHome, otherwise the given action, if
            // any.
            Action<string, string, string> dialog = (head, body, buttonTextNt) =>
            {
                // The no-retry timeout dialog type is used for every error here; the texts are
                // overwritten below.
                DialogBase dlg = Wizard.ErrorDialog.Dialog.Create(Wizard.ErrorDialog.Data._TIMEOUT_NORETRY);
                dlg.SetTitleLabel(head);
                dlg.SetText(body);

                if (errorActionType == RoomSetupErrorAction.GO_TITLE)
                {
                    //再起動
                    dlg.SetButtonText(Data.SystemText.Get("System_0006"));
                    dlg.OnClose = () =>
                    {
                        //タイトルに返す処理.
                        SoftwareReset.exec();
                    };
                }
                else if (errorActionType == RoomSetupErrorAction.GO_HOME)
                {
                    dlg.OnClose = () =>
                    {
                        //ホームに帰る.
                        this._GoHome();
                    };
                }
                else if (inDialogCloseAction != null)
                {
                    dlg.OnClose = () =>
                    {
                        inDialogCloseAction.Invoke();
                    };
                }

                // A custom button label is applied last, so it replaces the restart label GO_TITLE
                // sets.
                if (buttonTextNt != null)
                {
                    dlg.SetButtonText(buttonTextNt);
                }

                // Readies the view scene so the dialog can be seen.
                UIManager.GetInstance().OnReadyViewScene();
            };

            SystemText text = Data.SystemText;

            // 結果.
            switch (result)
            {
                // CONNECT_ERROR and an undecided IDLE share the network error dialog;
                // isNtRetryTips swaps in the retry texts and custom button label.
                case ConnectRoomResult.CONNECT_ERROR:
                case ConnectRoomResult.IDLE:
                    if (result == ConnectRoomResult.ERROR &&
                        (OCFastCompetitionManager.GetInstance() != null && OCFastCompetitionManager.GetInstance().IsInOCFastCompetition()))
                    {
                        // NT OCFastのときは何もしない
                    }
                    else
                    {
                        if (!isNtRetryTips)
                        {
                            dialog(text.Get("ErrorHeader_0012"), text.Get("Error_0012"), null);
                        }
                        else
                        {
                            dialog(text.Get("Nt_Offline_321"), text.Get("Nt_Offline_322"), text.Get("Nt_Offline_323"));
                        }
                    }

                    return false;
                // TIMEOUT always shows its own dialog, and isNtRetryTips has no effect on it.
                case ConnectRoomResult.TIMEOUT:
                    dialog(text.Get("ErrorHeader_0006"), text.Get("Error_0006"), null);

                    return false;
                // ERROR returns false with no dialog and no close action, so callers simply stop.
                case ConnectRoomResult.ERROR:
                    return false;
                // SUCCESS and any other value let the caller continue.
                default:
                    return true;
            }
        }

        /// <summary>ロビーに戻るみたいなメニューが存在せず、つじつまの合わないデータの場合、問答無用でホームに返される.</summary>
        private void _GoHome()
        {
            // Used as the GO_HOME close action. A non-tournament OWNER first closes the room
            // through the API, then moves the view when the response arrives; other positions move
            // at once.
            switch (this.PositionModeValue)
            {
                case PositionMode.OWNER:
                    // A tournament owner goes home without closing the room through the API.
                    if (IsTournament)
                    {
                        //中にいる場合はとくにリクエストせずにホームに戻す
                        this._MoveView(Cute.NetworkTask.ResultCode.Error);
                        return;
                    }

                    // 部屋コネクトがうまくいかない時、APIで部屋を破棄する.
                    OpenRoomBattleCloseRoomTask task = new OpenRoomBattleCloseRoomTask(this);

                    // The request runs on the room UI's coroutine host, so RoomUIClass must be
                    // set; _MoveView is the response callback.
                    this.RoomUIClass.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, this._MoveView, null, null, contentValidation:false));

                    break;
                case PositionMode.VISITOR:
                    this._MoveView(Cute.NetworkTask.ResultCode.Error);
                    break;
                case PositionMode.WATCHER:
                    this._MoveView(Cute.NetworkTask.ResultCode.Success);
                    break;

            }
        }

        /// <summary>
        /// The result code is ignored; every call goes to My Page and drops the stored room info.
        /// </summary>
        private void _MoveView(Cute.NetworkTask.ResultCode in_ResultCode)
        {
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);

            // 部屋の破棄.
            RoomBase.DestroyMyRoomInfo();
        }

        /// <summary>
        /// Dereferences OppoCtrl.Target, so it needs InitPlayerController to have run.
        /// </summary>
        public void ClearRoomRecoveryInfo()
        {
            this.RecoveryTask = null;
            this.OppoCtrl.Target.NeedRoomRecoverHistoryClear = false;
        }

        /// <summary>
        /// Ignored once matching has stopped networking on an error code; otherwise watchers and
        /// players get separate handlers, and a true result tells matching about the code.
        /// </summary>
        public void CommonResultCodeError(int code)
        {
            if (this.MatchingClass.IsStopNetWorkWithErrorCode)
            {
                return;
            }

            bool isError;
            if (this.PositionModeValue == PositionMode.WATCHER)
            {
                isError = ResultCodeErrorForWatcher(code);
            }
            else
            {
                isError = ResultCodeError(code);
            }

            if (isError)
            {
                //エラーコードを受け取ったので、怪我されたら困る通信は止める
                MatchingClass.ReceiveResultCodeError(code);
            }
        }

        private bool ResultCodeError(int code)
        {
            (this.OwnCtrl as PlayerControllerForOwn).StopEscapeRoomReceiveCorutineAndCloseDialog();

            SystemText text = Data.SystemText;
            LocalLog.AccumulateTraceLog("ResultCodeError 1 code = " + code);
            // 結果.
            NetworkBattleDefine.ReceiveNodeResultCode result = (NetworkBattleDefine.ReceiveNodeResultCode)code;
            // Known codes show a dialog and close or exit to a chosen scene; any unknown code
            // becomes ERROR, which wait loops pick up and _ResultCheck handles silently.
            switch (result)
            {
                case NetworkBattleDefine.ReceiveNodeResultCode.FoundRemovedUserErrorSelf:
                    this.OwnCtrl.OnGatheringErrorCloseOrExitWithDialog(text.Get("ErrorHeader_5304"), text.Get("Error_5304"), UIManager.ViewScene.MyPage);
                    return true;

                case NetworkBattleDefine.ReceiveNodeResultCode.FoundRemovedUserErrorOppo:

                    // An owner whose opponent was removed kicks them and shows the disconnect
                    // state while staying in the room; returning false keeps matching running.
                    if (this.OwnCtrl.Target.IsOwner)
                    {
                        RoomConnectChecker connectChecker = this.RoomUIClass.RoomConnectChecker;
                        if (connectChecker != null)
                        {
                            this.OwnCtrl.ForceKickRoom();
                            connectChecker.SetDispOpponentDisconnect(true);
                            // リトライ防止のため、OFF.
                            connectChecker.StopAlive();
                        }
                        return false;
                    }
                    else
                    {
                        // A removed owner sends the visitor back to the gathering screen in
                        // gathering rooms and to the lobby otherwise.
                        UIManager.ViewScene viewScene = IsGathering ? UIManager.ViewScene.Gathering : UIManager.ViewScene.Lobby;

                        this.OwnCtrl.OnGatheringErrorForceCloseWithDialog(text.Get("Common_0021"), text.Get("RoomBattle_0026"), viewScene);
                    }

                    return true;

                case NetworkBattleDefine.ReceiveNodeResultCode.RoomTimeEndError:
                    this.OwnCtrl.OnGatheringErrorCloseOrExitWithDialog(text.Get("ErrorHeader_5311"), text.Get("Error_5311"), UIManager.ViewScene.Gathering);
                    return true;

                case NetworkBattleDefine.ReceiveNodeResultCode.RoomTornamentOwnTimeEndError:
                    // ルームのオーナーがぬけた
                    this.OwnCtrl.OnGatheringErrorCloseOrExitWithDialog(text.Get("ErrorHeader_5311"), text.Get("Gathering_Room_0006"), UIManager.ViewScene.Gathering);
                    return true;

                case NetworkBattleDefine.ReceiveNodeResultCode.RoomTornamentOppoTimeEndError:
                    // 相手がぬけた
                    this.OwnCtrl.OnGatheringErrorCloseOrExitWithDialog(text.Get("ErrorHeader_5311"), text.Get("Gathering_Room_0005"), UIManager.ViewScene.Gathering);
                    return true;

                case NetworkBattleDefine.ReceiveNodeResultCode.BattleFinishTimeEnd:
                    // 時間切れになった
                    this.OwnCtrl.OnGatheringErrorCloseOrExitWithDialog(text.Get("ErrorHeader_5311"), text.Get("Gathering_Room_0007"), UIManager.ViewScene.Gathering);
                    return true;

                default:
                    this.ConnectRoomResultType = ConnectRoomResult.ERROR;
                    return true;
            }
        }

        private bool ResultCodeErrorForWatcher(int code)
        {
            // Only two codes show a watcher error and drop the network here.
            var watcher = this.OwnCtrl as PlayerControllerForWatching;

            switch ((NetworkBattleDefine.ReceiveNodeResultCode)code)
            {
                case NetworkBattleDefine.ReceiveNodeResultCode.FoundRemovedUserErrorWatcher:
                    watcher.OnGatheringError(5304, UIManager.ViewScene.MyPage);
                    DestroyRealTimeNetwork();
                    return true;

                case NetworkBattleDefine.ReceiveNodeResultCode.WatcherInRemovedOwnerRoomError:
                    watcher.OnGatheringError(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("RoomBattle_0026"), UIManager.ViewScene.Gathering);
                    DestroyRealTimeNetwork();
                    return true;
            }

            // Every code returns true, so CommonResultCodeError passes each watcher error code on
            // to matching.
            return true;
        }
    }
}
