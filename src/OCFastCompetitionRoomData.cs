/*
 * Turns server JSON for fast-competition rooms into client objects. OCFastCompetitionRoom holds a
 * summary of one room in the room list, with an optional owner. OCFastCompetitionRoomDetail holds
 * the full room: competitors keyed by viewer id and the table pairings of the current round. Both
 * parsers build OCFastCompetitor entries whose rank progress comes from
 * Data.Load.data.RankInfoList, so that master data must be loaded before parsing. Each
 * OCFastCompetitionTable pairs two competitors taken from the detail's players map, numbers their
 * seats and recomputes its TableType whenever a seat is assigned, reading the room state from the
 * OCFastCompetitionManager singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using Wizard;
using LitJson;

/// <summary>
/// A room as it appears in the room list; it is built through ParseFromJson, which can return null
/// instead of a room.
/// </summary>
public class OCFastCompetitionRoom
{
    public int id;
    public string name;
    public OCFastCompetitionManager.ROOM_TYPE room_type;
    public OCFastCompetitionManager.RoomWatchType watch_type;
    public Format deck_format;        //フォーマット
    public bool can_comment;            //コメントが有効かどうか
    public int max_player_num;        //最大人数
    public OCFastCompetitionManager.RoomStateType state; //_1_opponent_waiting_の場合_2_ready_まで時間待ち,_2_ready_の場合,_3_battle_まで時間待ち,_3_battle_の場合,_4_after_battle_まで時間待ち,_4_after_battle_の場合,_5_last_4_battle_まで時間待ち,_5_last_4_battleの場合,_6_last_battle_まで時間待ち,_6_last_battle_の場合,_7_ranking_まで時間待ち,_7_rankingの場合,最終ランキング
    public OCFastCompetitor owner_info;
    public int click_time;
    public bool has_passwd;
    public int friend_num;
    public bool is_offcial;
    public bool can_popular;
    /// <summary>
    /// Fills the room fields from a JSON object, then builds owner_info in one of two ways: from
    /// the owner_info object, or as a placeholder when that value is the literal false.
    /// </summary>
    public static OCFastCompetitionRoom ParseFromJson(JsonData data)
    {
        OCFastCompetitionRoom room = new OCFastCompetitionRoom();
        room.id = data["id"].ToInt();
        room.name = data["name"].ToString();
        room.room_type = (OCFastCompetitionManager.ROOM_TYPE)data["room_type"].ToInt();
        room.watch_type = (OCFastCompetitionManager.RoomWatchType)data["watch_type"].ToInt();
        room.deck_format = Data.ParseApiFormat(data["deck_format"].ToInt());
        room.can_comment = data["can_comment"].ToBoolean();
        room.max_player_num = data["max_player_num"].ToInt();
        room.state = (OCFastCompetitionManager.RoomStateType)data["state"].ToInt();
        room.click_time = data["click_time"].ToInt();
        // has_passwd arrives as an integer; only 1 counts as protected, and any other value gives
        // false.
        room.has_passwd = data["has_passwd"].ToInt() == 1;
        room.friend_num = data["friend_num"].ToInt();
        room.is_offcial = data["is_offcial"].ToBoolean();
        room.can_popular = data["can_popular"].ToBoolean();
        JsonData ownerData = data["owner_info"];
        OCFastCompetitor owner;
        // owner_info is either an object or false; comparing the lowercased text catches the false
        // case and sends it to the placeholder branch below.
        if (ownerData.ToString().ToLower() != "false")
        {
            if (ownerData["viewer_id"].ToString() == "null")
            {
                return null;   //owner_viewer_idがNULLの場合はroomが存在しません、跳出
            }
            int viewer_id = ownerData["viewer_id"].ToInt();
            string name = ownerData["name"].ToString();
            int rank = ownerData["rank"].ToInt();
            int battle_point = ownerData["battle_point"].ToInt();
            long emblem_id = ownerData["emblem_id"].ToLong();
            int degree_id = ownerData["degree_id"].ToInt();
            int state = ownerData["state"].ToInt(); //0→見学中、1→対戦中、2→休憩中、3→準備中
            int is_online = ownerData["is_online"].ToInt(); //0→offline、1→online

            //プレイヤーポイント計算する
            int accumulate_point = rank <= 1 ? 0 : Data.Load.data.RankInfoList[rank - 2].accumulate_point;
            // Progress inside the current rank: accumulate_point is the total needed to reach this
            // rank, taken from entry rank-2 or 0 at rank 1. For example rank 3, with entry 1
            // holding 500 and battle_point 700, gives 200 here.
            int each_turn_point = battle_point - accumulate_point;   //1枠目が現回数のpoint
            // Points still missing for the next rank, clamped at zero: if entry rank-1 needs 300
            // and 200 are held, 100 remain; holding 350 gives 0.
            int next_turn_exp = Mathf.Max(0, Data.Load.data.RankInfoList[rank - 1].necessary_point - each_turn_point);   //1枠で足りないpoint

            // The owner's raw state minus one is passed as the invite state, the sex code is empty
            // and the seat is fixed at 1; win and total counts keep their default of 0.
            owner = new OCFastCompetitor(viewer_id, name, degree_id, rank, state - 1, "", 1, emblem_id, battle_point, each_turn_point, next_turn_exp);
            int skinID = ownerData["skin_id"].ToInt();
            owner.skin_id = skinID;
        }
        else
        {
            // Placeholder owner for a room without an owner object; only its skin and rank are
            // set, everything else keeps its default.
            owner = new OCFastCompetitor();
            int skinID;
            // Here skin_id is read from the room object rather than from owner_info, and only when
            // the key exists and parses as an int; otherwise the default skin 1 stays.
            if (data.Keys.Contains("skin_id") && int.TryParse(data["skin_id"].ToString(), out skinID))
            {
                owner.skin_id = skinID;
            }
            // The placeholder takes the rank equal to the number of RankInfoList entries, which is
            // the rank of its last entry.
            owner.Rank = Data.Load.data.RankInfoList.Count;
        }

        room.owner_info = owner;
        return room;
    }
}

/// <summary>
/// Full state of one room: settings, timing, competitors keyed by viewer id and the table pairings
/// of the current round. ParseFromJson creates a new instance on each call.
/// </summary>
public class OCFastCompetitionRoomDetail
{
    public int id;
    public int owner_id;
    public string name;
    public OCFastCompetitionManager.ROOM_TYPE room_type;
    public OCFastCompetitionManager.RoomWatchType watch_type;
    public Format deck_format;        //フォーマット
    public bool can_comment;            //コメントが有効かどうか
    public int max_player_num;        //最大人数
    public bool has_passwd;       //pass wordで保護されているか
    public OCFastCompetitionManager.RoomStateType state;      //ステート
    public long state_time; //時間はMillisLtで入っています
    public long state_end_time; //同時にステート終了時間も入っています

    public OCFastCompetitor owner_info;       //room主人

    public Dictionary<int, OCFastCompetitor> players = new Dictionary<int, OCFastCompetitor>();      //現在の試合者情報
    public Dictionary<int, OCFastCompetitor> reserve_players = new Dictionary<int, OCFastCompetitor>();    //済み試合者情報
    public Dictionary<int, OCFastCompetitionTable> current_encounter = new Dictionary<int, OCFastCompetitionTable>();   //対戦表情報
    public List<OCFastCompetitor> friend_players = new List<OCFastCompetitor>();  //club内friend

    public JsonData round_result;   //roundの対戦結果
    public JsonData player_nos;   //minimum ring/final ring MapNoを入れる

    /// <summary>
    /// Static slot that holds one room detail for the whole app; ParseFromJson does not assign it.
    /// </summary>
    public static OCFastCompetitionRoomDetail CurRoomDetail;

    /// <summary>
    /// Parses settings first, then players, reserve players and tables, in that order, because
    /// tables look up their competitors in the already filled players map. owner_info is taken from
    /// players, with a placeholder when the owner is not among them.
    /// </summary>
    public static OCFastCompetitionRoomDetail ParseFromJson(JsonData data)
    {
        OCFastCompetitionRoomDetail detail = new OCFastCompetitionRoomDetail();
        detail.id = data["id"].ToInt();
        detail.owner_id = data["owner_id"].ToInt();
        detail.name = data["name"].ToString();
        detail.room_type = (OCFastCompetitionManager.ROOM_TYPE)data["room_type"].ToInt();
        detail.watch_type = (OCFastCompetitionManager.RoomWatchType)data["watch_type"].ToInt();
        detail.deck_format = Data.ParseApiFormat(data["deck_format"].ToInt());
        detail.can_comment = data["can_comment"].ToBoolean();
        detail.max_player_num = data["max_player_num"].ToInt();
        detail.state = (OCFastCompetitionManager.RoomStateType)data["state"].ToInt();
        detail.state_time = data["state_time"].ToLong();
        detail.state_end_time = data["state_end_time"].ToLong();
        detail.has_passwd = data["has_passwd"].ToInt() == 1;

        detail.players.Clear();
        detail.friend_players.Clear();
        // 現在の試合者情報と取得する
        JsonData playerInfo = data["players"];
        // An empty players object skips the loop; the object keys themselves are ignored and each
        // entry's own viewer_id is used as the dictionary key.
        if (playerInfo.Count > 0)
        {
            foreach (string key in playerInfo.Keys)
            {
                JsonData info = playerInfo[key] as JsonData;
                int viewerId = info["viewer_id"].ToInt();
                // When a viewer_id appears more than once, the first parsed entry is kept and the
                // later ones are skipped.
                if (!detail.players.ContainsKey(viewerId))
                {
                    OCFastCompetitor competitor = ParseCompetitorFormJson(info);
                    detail.players.Add(viewerId, competitor);

                    // The owner is the same competitor object that is stored in players, so a
                    // change made through either reference shows in both.
                    if (detail.owner_id == viewerId)
                    {
                        detail.owner_info = competitor;
                    }

                    bool isFriend = false;
                    // Friend matching runs only when the friend info, its data and its friend list
                    // are all loaded; otherwise no player is marked as a friend.
                    if (Data.FriendInfo != null && Data.FriendInfo.data != null && Data.FriendInfo.data.friendList != null)
                    {
                        isFriend = Data.FriendInfo.data.friendList.Exists(friend => friend.viewerId == competitor.ViewerId);
                    }
                    if (isFriend)
                    {
                        detail.friend_players.Add(competitor);
                    }
                }
            }
        }

        detail.reserve_players.Clear();
        // Reserve players are kept apart from players and are never linked to the owner, the
        // friend list or the tables.
        JsonData reserve_playersInfo = data["reserve_players"];
        if (reserve_playersInfo.Count > 0)
        {
            foreach (string key in reserve_playersInfo.Keys)
            {
                JsonData info = reserve_playersInfo[key] as JsonData;
                int _viewerId = info["viewer_id"].ToInt();
                if (!detail.reserve_players.ContainsKey(_viewerId))
                {
                    OCFastCompetitor competitor = ParseCompetitorFormJson(info);
                    detail.reserve_players.Add(_viewerId, competitor);
                }
            }
        }

        detail.current_encounter.Clear();
        JsonData battlePairIno = data["current_encounter"];
        if (battlePairIno.Count > 0)
        {
            foreach (string key in battlePairIno.Keys)
            {
                JsonData info = battlePairIno[key] as JsonData;
                // Table ids come from the object keys, so each key must be an integer string or
                // int.Parse throws.
                int tableID = int.Parse(key);
                if (!detail.current_encounter.ContainsKey(tableID))
                {
                    OCFastCompetitionTable t_info = new OCFastCompetitionTable();
                    t_info.TableID = tableID;
                    t_info.CompetitorLeftViewId = info["player1"].ToInt();
                    t_info.CompetitorRightViewId = info["player2"].ToInt();
                    // WinnerViewId is set before the competitors because their setters run
                    // checkState, which reads it; 0 means no winner yet.
                    t_info.WinnerViewId = info["winner"].ToInt();
                    t_info.BattleRoomId = info["battle_room_id"].ToInt();

                    // Competitors are looked up only in players; an id that is not found there
                    // leaves that seat null, which checkState and the score treat as an empty
                    // seat.
                    t_info.CompetitorLeft = detail.players.ContainsKey(t_info.CompetitorLeftViewId) ?
                                            detail.players[t_info.CompetitorLeftViewId] :
                                            null;
                    t_info.CompetitorRight = detail.players.ContainsKey(t_info.CompetitorRightViewId) ?
                                             detail.players[t_info.CompetitorRightViewId] :
                                             null;
                    // Seat ids depend on the table id, so they are written only after both sides
                    // are set.
                    t_info.setPlayersSeatId();

                    // battle_list is optional; without it the win counts and the replay list stay
                    // at zero and empty. Because it is read after the seats are set, the bye check
                    // inside checkState saw zero wins on both sides while seating.
                    if (info.Keys.Contains("battle_list"))
                    {
                        t_info.SetCompetitionCount(info["battle_list"]);      //battle_listの中身は [replay/id,player1 or player2]
                    }
                    detail.current_encounter.Add(tableID, t_info);
                }
            }
        }
        // Both are kept as raw JSON and are null when their key is absent.
        detail.round_result = data.Keys.Contains("round_result") ? data["round_result"] : null;
        detail.player_nos = data.Keys.Contains("player_nos") ? data["player_nos"] : null;

        // No player matched owner_id, so a placeholder owner gets the room's skin_id and the rank
        // of the last RankInfoList entry.
        if (detail.owner_info == null)
        {
            OCFastCompetitor owner = new OCFastCompetitor();
            owner.skin_id = data["skin_id"].ToInt();
            owner.Rank = Data.Load.data.RankInfoList.Count;
            detail.owner_info = owner;
        }
        return detail;
    }
    /// <summary>
    /// 対戦者情報再作成
    /// </summary>
    static private OCFastCompetitor ParseCompetitorFormJson(JsonData info)
    {
        OCFastCompetitor player = new OCFastCompetitor();
        player.ViewerId = info["viewer_id"].ToInt();
        player.UserName = info["name"].ToString();
        player.UserEmblemID = info["emblem_id"].ToLong();
        player.Degree = info["degree_id"].ToInt();
        player.BattlePoint = info["battle_point"].ToInt();
        // setRankInfo derives the per-rank progress from BattlePoint, so BattlePoint has to be
        // assigned before this call.
        player.setRankInfo(info["rank"].ToInt());
        player.PlayerState = info["state"].ToInt();
        player.IsOnline = info["is_online"].ToBoolean();
        player.OCRanking = info["ranking"].ToInt();
        player.MasterPoint = info["master_point"].ToInt();
        player.skin_id = info["skin_id"].ToInt();
        player.TreeNO = info["no"].ToInt();
        return player;
    }
}

/// <summary>
/// One match table with a left and a right seat. Competitors are kept both as objects for display
/// and as raw viewer ids from JSON; the two can differ when an id had no matching player.
/// CompetitionState is recomputed whenever a seat is assigned.
/// </summary>
public class OCFastCompetitionTable
{
    private OCFastCompetitor _competitorLeft;
    private OCFastCompetitor _competitorRight;
    public int TableID;
    public int CompetitorLeftViewId;
    public int CompetitorRightViewId;
    public int WinnerViewId;
    public int BattleRoomId;              //対戦中の場合のみ有効
    public int WinNumLeft;
    public int WinNumRight;
    public int CompetitionNum;   //試合済み回数
    public List<long> CompetitionReplayList = new List<long>();  //試合replay IDリスト
    public TableType CompetitionState;      //table状態

    public OCFastCompetitionTable()
    {

    }

    /// <summary>
    /// The seat setters run checkState, but the last line then overwrites CompetitionState with the
    /// state argument, so the passed state wins (default 0, Wait).
    /// </summary>
    public OCFastCompetitionTable(int tableID, OCFastCompetitor competitorLeft, OCFastCompetitor competitorRight, int num = 0, int state = 0)
    {
        this.TableID = tableID;
        this.CompetitorLeft = competitorLeft;
        this.CompetitorRight = competitorRight;
        this.CompetitionNum = num;
        this.CompetitionState = (TableType)state;
    }

    /// <summary>
    /// Assigning a seat reruns checkState, which reads the manager's room state at that moment; a
    /// later change of room state does not update the table until a seat is set again.
    /// </summary>
    public OCFastCompetitor CompetitorLeft
    {
        set
        {
            _competitorLeft = value;
            checkState();
        }
        get { return _competitorLeft; }
    }
    public OCFastCompetitor CompetitorRight
    {
        set
        {
            _competitorRight = value;
            checkState();
        }
        get { return _competitorRight; }
    }

    /// <summary>
    /// 指定viewIdがテーブルに参加しているかどうか
    /// </summary>
    public bool IsInTable(int viewId)
    {
        bool isInTable = false;
        // Compares against the competitor objects, not the raw view ids, so an id that had no
        // player object is reported as not in the table.
        if ((CompetitorLeft != null && CompetitorLeft.ViewerId == viewId) || (CompetitorRight != null && CompetitorRight.ViewerId == viewId))
        {
            isInTable = true;
        }
        return isInTable;
    }

    /// <summary>
    /// プレーヤー情報のupdate
    /// </summary>
    public void refreshPlayerInfo(OCFastCompetitor player)
    {
        bool is_player_update = false;
        // A player is matched by ViewerId and replaces the stored object; each replacement reruns
        // checkState through the setter.
        if (CompetitorLeft != null && player.ViewerId == CompetitorLeft.ViewerId)
        {
            CompetitorLeft = player;
            is_player_update = true;
        }

        if (CompetitorRight != null && player.ViewerId == CompetitorRight.ViewerId)
        {
            CompetitorRight = player;
            is_player_update = true;
        }
        // The new objects carry their own SeatID, so seats are written again after any
        // replacement.
        if (is_player_update)
        {
            // プレイヤー情報更新
            setPlayersSeatId();
        }
    }

    /// <summary>
    /// Seats are numbered two per table starting from 1: table 1 gives 1 and 2, and table 3 gives
    /// 3*2-1 = 5 and 6.
    /// </summary>
    public void setPlayersSeatId()
    {
        if (CompetitorLeft != null)
        {
            CompetitorLeft.SeatID = TableID * 2 - 1;
        }
        if (CompetitorRight != null)
        {
            CompetitorRight.SeatID = TableID * 2;
        }
    }

    /// <summary>
    /// 何回を試合し、何回を勝ち 試合replayを取り込む
    /// </summary>
    public void SetCompetitionCount(JsonData tableJson)
    {
        // Counts are reset first, so each call rebuilds them from this JSON alone.
        WinNumLeft = 0;
        WinNumRight = 0;
        CompetitionNum = 0;
        CompetitionReplayList.Clear();
        // Only a JSON object is counted; an array leaves all counts at zero and the replay list
        // empty.
        if (!tableJson.IsArray)
        {
            // Each key is a replay id and its value the winner's viewer id: {"101":7,"102":9} with
            // left 7 and right 9 gives 2 matches, 1 win each and replays 101 and 102.
            foreach (string key in tableJson.Keys)
            {
                CompetitionNum++;
                int winner_viewer_id = tableJson[key].ToInt();
                // A winner matching neither seat still counts toward CompetitionNum but adds no
                // win to either side.
                if (CompetitorLeft != null && CompetitorLeft.ViewerId == winner_viewer_id)
                {
                    WinNumLeft++;
                }
                if (CompetitorRight != null && CompetitorRight.ViewerId == winner_viewer_id)
                {
                    WinNumRight++;
                }
                CompetitionReplayList.Add(long.Parse(key));
            }
        }
    }

    /// <summary>
    /// Two rule sets: while the room waits for opponents the table shows invitation progress, and
    /// in any other room state it shows battle progress.
    /// </summary>
    public void checkState()
    {
        if (OCFastCompetitionManager.GetInstance().RoomState == (int)OCFastCompetitionManager.RoomStateType.WatiForOpponent)
        {
            // The table is fully invited only when both seats are filled, both players are online
            // and neither still has a pending invite; any other mix with at least one player stays
            // at Invite.
            if (_competitorLeft != null && _competitorRight != null &&
                     _competitorLeft.IsOnline && _competitorRight.IsOnline &&
                     !OCFastCompetitionManager.GetInstance().isPlayerInviting(_competitorLeft.ViewerId) &&
                     !OCFastCompetitionManager.GetInstance().isPlayerInviting(_competitorRight.ViewerId) )
            {
                CompetitionState = TableType.InviteFinish;
            }
            else if (_competitorLeft == null && _competitorRight == null)
            {
                CompetitionState = TableType.Wait;
            }
            else
            {
                CompetitionState = TableType.Invite;
            }
        }
        else
        {
            // The early return keeps an empty table from being reported as Battle.
            if (_competitorLeft == null && _competitorRight == null)
            {
                CompetitionState = TableType.Empty;
                return;
            }
            if (WinnerViewId == 0)
            {
                CompetitionState = TableType.Battle;
            }
            else
            {
                CompetitionState = TableType.BattleFinish;
                // A winner with no recorded wins on either side and no opponent at the table
                // counts as a bye; a winner who had an opponent but no recorded wins stays
                // BattleFinish.
                if (WinnerViewId != 0 && WinNumLeft == 0 && WinNumRight == 0)
                {
                    if (IsViewIdNoEnemy(WinnerViewId))
                    {
                        CompetitionState = TableType.Bye;
                    }
                }   
            }
        }
    }

    /// <summary>
    /// 試合スコア "左:右"
    /// </summary>
    public string GetCompetitionScore()
    {
        // An empty seat shows 0 even if a count was recorded; with both seats filled, WinNumLeft 2
        // and WinNumRight 1 give "2:1".
        int leftWin = CompetitorLeft != null ? WinNumLeft : 0;
        int rightWin = CompetitorRight != null ? WinNumRight : 0;
        return leftWin + ":" + rightWin;
    }

    public void AddCompetitionReplay(long replay_id)
    {
        // The list is recreated if it was set to null, so the add does not hit a null list.
        if (CompetitionReplayList == null)
        {
            CompetitionReplayList = new List<long>();
        }
        CompetitionReplayList.Add(replay_id);
    }

    public bool IsTableFinishBattle()
    {
        // A winner id of 0 means the battle has not finished.
        return WinnerViewId != 0;
    }

    public bool IsTableHasEmptySeat()
    {
        return _competitorLeft == null || _competitorRight == null;
    }

    /// <summary>
    /// 指定viewIdが対戦相手なしで着席しているかどうか
    /// </summary>
    public bool IsViewIdNoEnemy(int viewId)
    {
        bool noEnemy = false;
        // Both seats empty or both filled gives false; the result is true only when the id sits
        // alone at the table.
        if (_competitorLeft == null || _competitorRight == null)
        {
            if ((_competitorLeft != null && _competitorLeft.ViewerId == viewId) || (_competitorRight != null && _competitorRight.ViewerId == viewId))
            {
                noEnemy = true;
            }
        }
        return noEnemy;
    }

    /// <summary>
    /// Works on the raw viewer ids; any id other than the left one, including an unknown id,
    /// returns the left id.
    /// </summary>
    public int getEnemyViewId(int viewId)
    {
        int enemyViewId = 0;
        if (CompetitorLeftViewId == viewId)
        {
            enemyViewId = CompetitorRightViewId;
        }
        else
        {
            enemyViewId = CompetitorLeftViewId;
        }
        return enemyViewId;
    }

    public enum TableType
    {
        Wait = 0, //未招待
        Invite = 1, //招待中
        InviteFinish = 2, //招待済み
        Ready = 3, //未開始
        ReadyFinish = 4, //開始
        Battle = 5, //対戦中
        BattleFinish = 6, //対戦済み
        Bye = 7, //ByeWin
        Empty = 8 //空
    }
}

/// <summary>
/// One participant with display data, rank progress and tournament status. The rank-progress fields
/// and their Unlimited_ counterparts are filled by setRankInfo or passed in through the
/// constructor.
/// </summary>
public class OCFastCompetitor
{
    public enum CompetitorStateType
    {
        NORMAL = 0,      //正常対戦
        LOOSE = 1,     //敗者状態
        OFFLINE_LOSE,     //offline敗者状態
        SURRENDER,
        NO_ROOM_OP,
    }

    public int ViewerId;
    public string UserName;
    public int Degree;
    public int InviteState;   //prepare以外は皆0略
    public string SexCode;
    public int SeatID;          //座席順 1P,2P //左か右ののブロック
    public long UserEmblemID;    //頭像
    public int Rank;
    public int BattlePoint;
    public int UserBattlePointEachRank;
    public int UserNextRankExp;
    public int MasterPoint; //master ポイント
    public int Unlimited_Rank;
    public int Unlimited_BattlePoint;
    public int Unlimited_UserBattlePointEachRank;
    public int Unlimited_UserNextRankExp;
    public int Unlimited_MasterPoint;
    public int WinNum;
    public int TotalNum;
    public string CountyCode;
    public bool IsOnline;      //オンライン状態
    public int PlayerState;     //現在状態 OCFastCompetitionManager.PLAYERSTATE 正常、敗者復活、喪失権利 etc.
    public int OCRanking = 0;     //順位
    public int TreeNO;   //対戦シートにおけるマッチNO　ただし0から始める
    public int skin_id = 1;
    public int NtHonour = 100000;       //NT戦ポイント
    public int totalDisconnectSec;        //open_competition_statusでPlayerStateにおける切断状態であった合計時間 (sec)

    public OCFastCompetitor()
    {
    }

    /// <summary>
    /// Only stores the given values; the rank-progress arguments must already be computed by the
    /// caller, as nothing is derived here.
    /// </summary>
    public OCFastCompetitor(int playerID, string userName, int degree, int rank, int inviteState, string sexCode, int seat, long headID, int battlePoint, int userBattlePointEachRank, int userNextRankExp, int winNum = 0, int totalNum = 0)
    {
        this.ViewerId = playerID;
        this.UserName = userName;
        this.Degree = degree;
        this.Rank = rank;
        this.InviteState = inviteState;
        this.SexCode = sexCode;
        this.SeatID = seat;
        this.UserEmblemID = headID;
        this.BattlePoint = battlePoint;
        this.UserBattlePointEachRank = userBattlePointEachRank;
        this.UserNextRankExp = userNextRankExp;
        this.WinNum = winNum;
        this.TotalNum = totalNum;
    }

    /// <summary>
    /// Recomputes rank progress from the current BattlePoint and Unlimited_BattlePoint, so those
    /// must be set first. RankInfoList is indexed at rank-1, so the rank must be between 1 and the
    /// number of entries.
    /// </summary>
    public void setRankInfo(int Rotation_rank, int Unlimited_rank = 0)
    {
        Rank = Rotation_rank;
        int accumulate_point = Rank <= 1 ? 0 : Data.Load.data.RankInfoList[Rank - 2].accumulate_point;
        UserBattlePointEachRank = BattlePoint - accumulate_point;   //1枠目が現回数のpoint
        UserNextRankExp = Mathf.Max(0, Data.Load.data.RankInfoList[Rank - 1].necessary_point - UserBattlePointEachRank);   //1枠で足りないpoint

        Unlimited_Rank = Rotation_rank;
        int Unlimited_accumulate_point = Unlimited_Rank <= 1 ? 0 : Data.Load.data.RankInfoList[Unlimited_Rank - 2].accumulate_point;
        Unlimited_UserBattlePointEachRank = Unlimited_BattlePoint - Unlimited_accumulate_point;   //1枠目が現回数のpoint
        Unlimited_UserNextRankExp = Mathf.Max(0, Data.Load.data.RankInfoList[Unlimited_Rank - 1].necessary_point - Unlimited_UserBattlePointEachRank);   //1枠で足りないpoint
    }

    /// <summary>
    /// Master means rank 25 or higher; Rotation checks Rank, and every other format checks
    /// Unlimited_Rank.
    /// </summary>
    public bool isMaster(Format format = Format.Rotation)
    {
        if(format == Format.Rotation)
        {
            return Rank >= 25;
        }
        else
        {
            return Unlimited_Rank >= 25;
        }
    }
}
