/*
 * Holds one chat log entry. It is built either from a bare message type for special entries or
 * from a server JSON object plus the list of chat users sent with it. The JSON path resets the
 * fields, reads the ids, type and time, fills exactly one payload chosen by the type (text, stamp
 * id, replay, deck, room, gathering winners or tournament room), then looks up the speaker by
 * viewer id. TalkerType is derived on each read from the message type and the local player's
 * viewer id. GetResourcePathList combines TalkerType with the payload to list the assets needed
 * before display, and CloseContent drops payload objects when the server sent a payload key with a
 * null value.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using static Cute.Toolbox;

namespace Wizard
{
    /// <summary>
    /// チャットのメッセージ情報
    /// </summary>
    public class ChatMessageInfo
    {
        /// <summary>
        /// メッセージ種別
        /// </summary>
        public enum eMessageType
        {
            /// <summary>値が不正</summary>
            INVALID_VALUE = -1,

            /// <summary>通常発言</summary>
            NORMAL,

            /// <summary>スタンプ</summary>
            STAMP,

            /// <summary>デッキ表示</summary>
            DECK,

            /// <summary>メンバー参加</summary>
            JOIN,

            /// <summary>メンバー退出</summary>
            LEAVE,

            /// <summary>リプレイ表示</summary>
            REPLAY,

            /// <summary>リーダー変更</summary>
            CHANGE_LEADER,

            /// <summary>副リーダー変更</summary>
            CHANGE_SUB_LEADER,

            /// <summary>ギルド作成</summary>
            CREATE_GUILD,

            /// <summary>メンバー解散</summary>
            REMOVE,

            /// <summary>対戦部屋</summary>
            ROOM_MATCH,

            /// <summary>ギルド説明変更</summary>
            DESCRIPTION,

            /// <summary>集いの場作成</summary>
            GATHERING_CREATE,

            /// <summary>集いの場参加</summary>
            GATHERING_JOIN,

            /// <summary>集いの場からメンバー退室</summary>
            GATHERING_LEAVE,

            /// <summary>集いの場解散</summary>
            GATHERING_REMOVE,
            
            /// <summary>集いの場戦いメッセージ</summary>
            GATHERING_BATTLE_START,

            /// <summary>集いの場戦い終了メッセージ</summary>
            GATHERING_BATTLE_END,

            /// <summary>集いの場対面マッチングメッセージ</summary>
            GATHERING_TOURNAMENT_ROOM
        }

        /// <summary>
        /// 発言者の種別
        /// </summary>
        public enum eTalkerType
        {
            /// <summary> 値が不正 </summary>
            INVALID,

            /// <summary> 発言者がいない </summary>
            NO_MEMBER,

            /// <summary> 自分 </summary>
            OWN,

            /// <summary> 自分以外 </summary>
            OTHER
        }

        #region public プロパティ

        /// <summary> 表示対象かどうか </summary>
        public bool IsVisibleMessage { get; private set; } = true;

        /// <summary> データを削除したかどうか </summary>
        public bool IsCloseContent { get; private set; }

        /// <summary> 発言者の種別 </summary>
        public eTalkerType TalkerType
        {
            get
            {
                // INVALID is returned only for types not named below, such as INVALID_VALUE, which
                // the JSON constructor stores when message_type is -1 because -1 is a defined
                // value.
                var ret = eTalkerType.INVALID;
                switch (this.MessageType)
                {
                    // System-style entries have no speaker, so they get NO_MEMBER even if the JSON
                    // carried a viewer id.
                    case eMessageType.JOIN:
                    case eMessageType.LEAVE:
                    case eMessageType.CHANGE_LEADER:
                    case eMessageType.CHANGE_SUB_LEADER:
                    case eMessageType.CREATE_GUILD:
                    case eMessageType.REMOVE:
                    case eMessageType.DESCRIPTION:
                    case eMessageType.GATHERING_CREATE:
                    case eMessageType.GATHERING_JOIN:
                    case eMessageType.GATHERING_LEAVE:
                    case eMessageType.GATHERING_REMOVE:
                    case eMessageType.GATHERING_BATTLE_START:
                    case eMessageType.GATHERING_BATTLE_END:
                    case eMessageType.GATHERING_TOURNAMENT_ROOM:
                        ret = eTalkerType.NO_MEMBER;
                        break;
                    case eMessageType.NORMAL:
                    case eMessageType.STAMP:
                    case eMessageType.DECK:
                    case eMessageType.REPLAY:
                    case eMessageType.ROOM_MATCH:
                        // This is evaluated on every read against the current local player id, so
                        // the result is not fixed at parse time.
                        if (this.ViewerId == PlayerStaticData.UserViewerID)
                        {
                            // 自分
                            ret = eTalkerType.OWN;
                        }
                        else
                        {
                            // 自分以外
                            ret = eTalkerType.OTHER;
                        }
                        break;
                }

                return ret;
            }
        }
        /// <summary> 発言者のビューワーID </summary>
        public int ViewerId { get; private set; }
        /// <summary> 発言者のユーザー情報 </summary>
        public ChatUserInfo UserInfo { get; private set; }
        /// <summary> メッセージID </summary>
        public int MessageId { get; private set; }
        /// <summary> メッセージ種別 </summary>
        public eMessageType MessageType { get; private set; }
        /// <summary> メッセージ </summary>
        public string Message { get; private set; }
        /// <summary> 作成時刻 </summary>
        public int CreateTime { get; private set; }
        /// <summary> スタンプID </summary>
        public int StampId { get; private set; }
        /// <summary> リプレイ情報 </summary>
        public ReplayInfoItem ReplayInfo { get; private set; }
        /// <summary> デッキ情報 </summary>
        public DeckLogData DeckInfo { get; private set; }
        /// <summary> 対戦部屋情報 </summary>
        public RoomMatchData RoomData { get; private set; }
        /// <summary> 集いの場戦い結果、勝利ユーザー情報 </summary>
        public GatheringWinnerUsers GatheringWinnerUsersInfo { get; private set; }
        /// <summary> 集いの場戦い風部屋情報 </summary>
        public GatheringTournamentRoomData GatheringTournamentRoom { get; private set; }

        #endregion

        #region メッセージ情報

        /// <summary>
        /// 特殊メッセージ用の初期化
        /// </summary>
        public ChatMessageInfo(eMessageType messageType)
        {
            // After initialize every other field stays at its default, so a special entry has
            // ViewerId 0, no payload, and a null UserInfo because SetUserInfo is never called on
            // this path.
            this.initialize();

            this.MessageType = messageType;
        }

        /// <summary>
        /// Jsonから作成
        /// </summary>
        public ChatMessageInfo(JsonData messageData, List<ChatUserInfo> userList)
        {
            this.initialize();

            // userList must not be null: SetUserInfo calls Find on it, and the gathering payloads
            // search it too.
            this.ParseMessageData(messageData, userList);
        }

        /// <summary>
        /// 会話作成時刻を取得
        /// </summary>
        public string GetCreateTimeText()
        {
            // CreateTime goes through UnixTimeToDateTime, then ToLocalByDateTime, then
            // DateTimeToAgoText, in that order.
            return ConvertTime.DateTimeToAgoText(ConvertTime.ToLocalByDateTime(ConvertTime.UnixTimeToDateTime(CreateTime)));
        }

        /// <summary>
        /// メッセージ内に含まれるリソースを獲得して配列で返します
        /// </summary>
        public List<string> GetResourcePathList()
        {
            // Paths are gathered per message type first, then the speaker's own paths are added,
            // and duplicates are removed at the end.
            var path = new List<string>();

            switch (this.MessageType)
            {
                case eMessageType.STAMP:
                    path.Add(ResourcesManager.GetAssetTypePath(StampId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Stamp));
                    break;
                case eMessageType.DECK:
                    if (this.DeckInfo != null)
                    {
                        // The id returned by GetExistingSleeveId, not the deck's raw value, is
                        // used for both the master lookup and the texture path. DeckLogData sets a
                        // fixed sleeve id on every logged deck.
                        var sleeveId = Cute.Toolbox.ResourcesManager.GetExistingSleeveId(this.DeckInfo.DeckData.GetDeckSleeveID());
                        var sleeve = Wizard.Data.Master.SleeveMgr.Get(sleeveId);

                        path.Add(ResourcesManager.GetAssetTypePath(sleeveId.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture));
                        // Premium sleeves need extra assets, which the card manager appends to
                        // this same list through the ref parameter.
                        if (sleeve.IsPremiumSleeve)
                        {
                            UIManager.GetInstance().getUIBase_CardManager().AddPremireSleevePath(ref path, sleeve);
                        }
                        path.Add(ResourcesManager.GetAssetTypePath(this.DeckInfo.DeckData.GetSkinId().ToString(), Cute.ResourcesManager.AssetLoadPathType.DeckListTexture));
                    }
                    break;
                case eMessageType.REPLAY:
                    if (this.ReplayInfo != null)
                    {
                        // The speaker's small emblem is added only when the speaker was found in
                        // the user list. The opponent emblem id is used as the string it arrived
                        // as.
                        if (this.UserInfo != null)
                            path.Add(ResourcesManager.GetAssetTypePath(this.UserInfo.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S));
                        path.Add(ResourcesManager.GetAssetTypePath(this.ReplayInfo.opponent_emblem_id, Cute.ResourcesManager.AssetLoadPathType.Emblem_S));
                    }
                    break;
                case eMessageType.GATHERING_BATTLE_END:
                    // Entries are null when a viewer id in the winner text did not parse, so they
                    // are skipped here.
                    foreach (var user in this.GatheringWinnerUsersInfo.WinnerList)
                    {
                        if (user == null)
                            continue;
                        path.Add(ResourcesManager.GetAssetTypePath(user.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S));
                    }
                    break;
                case eMessageType.GATHERING_TOURNAMENT_ROOM:
                    // Adds each matched player's medium emblem and degree paths.
                    if(this.GatheringTournamentRoom != null)
                    { 
                        path.AddRange(this.GatheringTournamentRoom.User1.GetResourcePathList());
                        path.AddRange(this.GatheringTournamentRoom.User2.GetResourcePathList());
                    }
                    break;
                case eMessageType.NORMAL:
                case eMessageType.JOIN:
                case eMessageType.LEAVE:
                case eMessageType.CHANGE_LEADER:
                case eMessageType.CHANGE_SUB_LEADER:
                case eMessageType.CREATE_GUILD:
                case eMessageType.REMOVE:
                case eMessageType.ROOM_MATCH:
                case eMessageType.DESCRIPTION:
                case eMessageType.GATHERING_CREATE:
                case eMessageType.GATHERING_JOIN:
                case eMessageType.GATHERING_LEAVE:
                case eMessageType.GATHERING_REMOVE:
                case eMessageType.GATHERING_BATTLE_START:
                // These types carry no assets beyond the speaker's, which are added below.
                default:
                    break;
            }

            // Only speaking types add the speaker's assets. For REPLAY this means the speaker's
            // emblem is listed twice, once as Emblem_S above and once as Emblem_M here, which are
            // different paths.
            if (this.TalkerType == eTalkerType.OTHER || this.TalkerType == eTalkerType.OWN)
            {
                if (this.UserInfo != null)
                {
                    path.AddRange(this.UserInfo.GetResourcePathList());
                }
            }

            // For example, two tournament players or two winners with the same emblem id yield the
            // same path, and Distinct keeps it once.
            path = path.Distinct().ToList();
            return path;
        }

        /// <summary>
        /// Sets the flag and nulls the four object payloads. GatheringWinnerUsersInfo, StampId and
        /// Message are left as they are. After this call GetResourcePathList adds nothing for DECK,
        /// REPLAY or GATHERING_TOURNAMENT_ROOM payloads.
        /// </summary>
        public void CloseContent()
        {
            this.IsCloseContent = true;

            this.ReplayInfo = null;
            this.DeckInfo = null;
            this.RoomData = null;
            this.GatheringTournamentRoom = null;
        }

        #endregion

        #region private 関数

        /// <summary>
        /// 初期化
        /// </summary>
        private void initialize()
        {
            // Runs only from the constructors, so properties not reset here are already at their
            // defaults. MessageType starts as NORMAL, so the JSON path keeps NORMAL when the sent
            // type number is undefined.
            this.ViewerId = 0;
            this.MessageId = 0;
            this.MessageType = eMessageType.NORMAL;
            this.Message = null;
            this.CreateTime = 0;
            this.StampId = 0;
            this.ReplayInfo = null;
            this.DeckInfo = null;
        }

        /// <summary>
        /// <see cref="ChatMessageInfo"/>のデータをパースしてから初期化を行います
        /// </summary>
        /// <param name="json"><see cref="ChatMessageInfo"/>を作成するjsonデータ</param>
        /// <param name="userList">ユーザーID配列</param>
        private void ParseMessageData(JsonData json, List<ChatUserInfo> userList)
        {
            this.ViewerId = json["viewer_id"].ToInt();
            this.MessageId = json["message_id"].ToInt();
            var type = json["message_type"].ToInt();
            // For example, 5 becomes LEAVE, while 99 fails IsDefined and stays NORMAL, so its
            // "message" field is then read as text.
            if (System.Enum.IsDefined(typeof(eMessageType), type))
                this.MessageType = (eMessageType)type;
            this.CreateTime = json["create_time"].ToInt();

            // Exactly one payload field is filled per entry; the others stay null or 0.
            switch (this.MessageType)
            {
                case eMessageType.NORMAL:
                    this.Message = json["message"].ToString();
                    break;
                case eMessageType.STAMP:
                    // A stamp id arrives in the same "message" field that carries text for NORMAL
                    // entries.
                    this.StampId = json["message"].ToInt();
                    break;
                case eMessageType.REPLAY:
                    this.ParseReplayData(json);
                    break;
                case eMessageType.DECK:
                    this.ParseDeckData(json);
                    break;
                case eMessageType.ROOM_MATCH:
                    this.ParseRoomMatchData(json);
                    break;
                case eMessageType.GATHERING_BATTLE_END:
                    // For this type "message" holds comma-separated winner viewer ids, which
                    // GatheringWinnerUsers resolves against userList.
                    this.GatheringWinnerUsersInfo = new GatheringWinnerUsers(json["message"].ToString(), userList);
                    break;
                case eMessageType.GATHERING_TOURNAMENT_ROOM:
                    this.ParseGatheringTournamentRoomData(json, userList);
                    break;

                /*以下処理をしないデータ*/
                case eMessageType.JOIN:
                case eMessageType.LEAVE:
                case eMessageType.CHANGE_LEADER:
                case eMessageType.CHANGE_SUB_LEADER:
                case eMessageType.CREATE_GUILD:
                case eMessageType.REMOVE:
                case eMessageType.DESCRIPTION:
                case eMessageType.GATHERING_CREATE:
                case eMessageType.GATHERING_JOIN:
                case eMessageType.GATHERING_LEAVE:
                case eMessageType.GATHERING_REMOVE:
                case eMessageType.GATHERING_BATTLE_START:
                default:
                    break;
            }

            // Runs after every type, including ones with no payload. UserInfo is null when no user
            // in the list has this viewer id.
            this.SetUserInfo(userList);
        }

        /// <summary>
        /// リプレイIdを読み込みます
        /// </summary>
        /// <param name="json"><see cref="ChatMessageInfo"/>を作成するjsonデータ</param>
        private void ParseReplayData(JsonData json)
        {
            // A missing key leaves ReplayInfo null without marking the entry closed. A key present
            // with a null value closes the content instead.
            if (!json.Keys.Contains("replay"))
            {
                return;
            }
            var replayItem = json["replay"];
            if(replayItem == null)
            {
                this.ReplayInfo = null;
                this.CloseContent();
                return;
            }

            this.ReplayInfo = new ReplayInfoItem(replayItem);
        }

        /// <summary>
        /// デッキ情報を読み込みます
        /// </summary>
        /// <param name="json"><see cref="ChatMessageInfo"/>を作成するjsonデータ</param>
        private void ParseDeckData(JsonData json)
        {
            // Same rule as the replay parser: a missing key just returns, and a null value calls
            // CloseContent.
            if (!json.Keys.Contains("deck"))
            {
                return;
            }

            var deckItem = json["deck"];
            if (deckItem == null)
            {
                this.DeckInfo = null;
                this.CloseContent();
                return;
            }
            this.DeckInfo = new DeckLogData(deckItem);
        }

        /// <summary>
        /// 対戦部屋情報を読み込みます
        /// </summary>
        /// <param name="json"><see cref="ChatMessageInfo"/>を作成するjsonデータ</param>
        private void ParseRoomMatchData(JsonData json)
        {
            // Same missing-key versus null-value rule, applied to the "room" key.
            if (!json.Keys.Contains("room"))
            {
                return;
            }

            var roomData = json["room"];
            if (roomData == null)
            {
                this.RoomData = null;
                this.CloseContent();
                return;
            }
            this.RoomData = new RoomMatchData(roomData);
        }

        private void ParseGatheringTournamentRoomData(JsonData json, List<ChatUserInfo> chatUserList)
        {
            if(!json.Keys.Contains("room"))
            {
                return;
            }
            // Visibility is set before the null-room check, so even a closed room entry is hidden
            // unless the local player is one of the two viewers. For example, viewer_id1 10,
            // viewer_id2 20 and a local id of 30 give false. When the "room" key is missing,
            // visibility stays true.
            this.IsVisibleMessage = (json["viewer_id1"].ToInt() == PlayerStaticData.UserViewerID || json["viewer_id2"].ToInt() == PlayerStaticData.UserViewerID);

            if(json["room"] == null)
            {
                this.GatheringTournamentRoom = null;
                this.CloseContent();
                return;
            }

            // The whole message JSON is passed rather than json["room"], because the viewer_id1
            // and viewer_id2 keys sit at the top level.
            this.GatheringTournamentRoom = new GatheringTournamentRoomData(json, chatUserList);
        }

        /// <summary>
        /// 発言者情報を登録します
        /// </summary>
        /// <param name="userList">ユーザー情報一覧</param>
        private void SetUserInfo(List<ChatUserInfo> userList)
        {
            this.UserInfo = userList.Find(x => x.ViewerId == this.ViewerId);
        }

        #endregion

        /// <summary>
        /// Built from the room JSON object; the battle parameters are read from that same object.
        /// </summary>
        public class RoomMatchData
        {
            public string RoomId { get; private set; }
            public BattleParameter BattleParameterInstance { get; private set;}
            public bool IsWatchEnabled { get; private set; }

            public RoomMatchData(JsonData json)
            {
                this.RoomId = json["room_id"].ToString();
                this.BattleParameterInstance = BattleParameter.JsonToBattleParameter(json);
                // Only the value 1 enables watching; 0 or any other number gives false.
                this.IsWatchEnabled = (json["is_watch_enabled"].ToInt() == 1) ? true : false;
            }
        }

        public class DeckLogData
        {
            public int MessageId { get; private set; }
            public bool IsAbleDeleteDeck { get; private set; }
            public DeckData DeckData { get; private set; }

            /// <summary>
            /// デッキログのJsonからデッキログクラスをインスタンス作成
            /// </summary>
            public DeckLogData(JsonData jsonData)
            {
                // The API's numeric deck_format is converted to a format before the DeckData is
                // created, since the format is a constructor argument.
                var format = Wizard.Data.ParseApiFormat(jsonData["deck_format"].ToInt());

                this.DeckData = new DeckData(format, DeckAttributeType.CustomDeck);
                this.DeckData.Initialize(jsonData);

                // This runs after Initialize, so it overrides any sleeve the JSON set; the skin id
                // is then set again from GetSkinId(true).
                this.DeckData.SetDeckSleeveID(3000011L);
                this.DeckData.SetSkinId(this.DeckData.GetSkinId(true));

                this.MessageId = jsonData["message_id"].ToInt();
                this.IsAbleDeleteDeck = jsonData["delete_permission_exists"].ToBoolean();
            }


            /// <summary>
            /// JSONからデッキログクラスのリストをインスタンス作成
            /// </summary>
            public static List<DeckLogData> ParseDeckDataList(JsonData jsonDeckList)
            {
                // One entry per array element, in array order; an empty array gives an empty list.
                var decklogList = new List<DeckLogData>();

                for (int i = 0; i < jsonDeckList.Count; i++)
                {
                    decklogList.Add(new DeckLogData(jsonDeckList[i]));
                }

                return decklogList;
            }

            public static List<DeckData> ConvertDeckDataList(List<DeckLogData> deckLogDataList)
            {
                // Returns the inner DeckData of each log, in the same order.
                return deckLogDataList.ConvertAll(log => log.DeckData);
            }

            /// <summary>
            /// DeckIdからデッキログデータを取得
            /// </summary>
            public static DeckLogData GetDeckLogDataByDeckId(List<DeckLogData> deckLogDataList, int deckId)
            {
                // Returns the first log whose deck id matches, or null if none does.
                return deckLogDataList.Find(data => data.DeckData.GetDeckID() == deckId);
            }
        }

        /// <summary>
        /// 集いの場戦い結果、勝利ユーザー情報
        /// </summary>
        public class GatheringWinnerUsers
        {
            /// <summary>
            /// Initialized here so WinnerList is never null, even when the constructor returns
            /// early.
            /// </summary>
            public List<ChatUserInfo> WinnerList { get; private set; } = new List<ChatUserInfo>();

            public GatheringWinnerUsers(string message, List<ChatUserInfo> chatUserList)
            {
                // An empty string yields no winners. Otherwise "10,20" splits into two ids, each
                // resolved against the user list.
                if (message == "")
                    return;

                var messages = message.Split(',');
                foreach (var viewerIdText in messages)
                {
                    int viewerId;
                    ChatUserInfo user = null;
                    if(int.TryParse(viewerIdText, out viewerId))
                        user = chatUserList.First(data => data.ViewerId == viewerId);
                    // A null is added when the text is not an integer (for example the empty piece
                    // in "10,,20"), so the list keeps one slot per comma-separated piece.
                    WinnerList.Add(user);
                }
            }
        }

        /// <summary>
        /// 集いの場戦い風部屋情報
        /// </summary>
        public class GatheringTournamentRoomData
        {
            public RoomMatchData RoomData { get; private set; }
            public ChatUserInfo User1 { get; private set; }
            public ChatUserInfo User2 { get; private set; }

            /// <summary>
            /// True when either matched player is the local player.
            /// </summary>
            public bool IsMyselfMathcedRoom
            {
                get { return User1.IsMyself() || User2.IsMyself(); }
            }

            public GatheringTournamentRoomData(JsonData jsonData, List<ChatUserInfo> chatUserList)
            {
                // The room comes from the nested "room" object, while both player ids come from
                // the top level of the same message JSON.
                this.RoomData = new RoomMatchData(jsonData["room"]);
                int viewerId1 = jsonData["viewer_id1"].ToInt();
                int viewerId2 = jsonData["viewer_id2"].ToInt();

                // First throws when either viewer id is absent from the chat user list.
                this.User1 = chatUserList.First(data => data.ViewerId == viewerId1);
                this.User2 = chatUserList.First(data => data.ViewerId == viewerId2);
            }
        }
    }

}
