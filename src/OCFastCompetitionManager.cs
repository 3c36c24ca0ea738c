/*
 * Keeps the client-side state of a tournament room: its settings, the seated and invited
 * competitors, the current round's tables and the per-round history, plus the socket agent used to
 * talk to the room server. Server pushes arrive in OnReceivedEvent, which parses the JSON into
 * these dictionaries through setPlayerInfo, setTableInfo and their list variants, advances
 * RoomState, plays result effects and changes scenes, then tells the UI through
 * callProtocolListener keyed by EventType. User actions go out either as HTTP tasks (create,
 * enter, invite) or as socket messages through EmitMsg. JoinRoom and comeBackCo must run
 * initOcNetWork first, because EmitMsg drops any message while NetworkAgent is null. Seats, tables
 * and tree numbers convert into one another through getDeckNoBySeatId, getRoundTypeNo and
 * getTableIdByTreeNo. JPRoom and its coroutines connect to a separate battle room through
 * RoomConnectController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using LitJson;
using Wizard;
using Wizard.RoomMatch;
using static Cute.Toolbox;

/// <summary>
/// Lazily created singleton: every screen reads and writes the same public fields, so a value
/// written by one handler is what the next caller sees; nothing here is reset except by ClearData,
/// leaveRoom, InitCompetition or a new roomInfo.
/// </summary>
public class OCFastCompetitionManager {
	private static OCFastCompetitionManager instance;
	/// <summary>
	/// Set to 0 by InitCompetition.
	/// </summary>
	public int CurCompetitor;
    public int MaxCompetitor;
    /// <summary>
    /// Index into COMPETITION_TYPE, which holds one entry, so 0 is the only value
    /// GetCompetitionTypeString can read.
    /// </summary>
    public int CompetitionType;
    /// <summary>
    /// Zero-based rule index (0, 1, 2) used to index COMPETITION_RULE and COMPETITION_RULE_NUM;
    /// convertServerRuleTypeToIndex derives it from the server's room type, and CreateOCFastRoom
    /// takes it straight from the UI.
    /// </summary>
    public int CompetitionRule;
    /// <summary>
    /// Server room type as received (1, 2 or 3); startCreateJpRoom casts it to a battle rule, while
    /// CompetitionRule holds the zero-based form.
    /// </summary>
    public int CompetitionRuleReal;
    /// <summary>
    /// Games played per table, 1, 3 or 5 for server room types 1, 2, 3; GetTotalBattleLeft
    /// subtracts each table's played count from it.
    /// </summary>
    public int CompetitionNumOneTable;
    public bool CanTalkOnScreen;
    /// <summary>
    /// The owner's viewer id from room data; compared with the user's id to pick the owner's room
    /// screen and to decide how roomClose is handled, and its being nonzero is passed to the start
    /// effect and read by the playerLeave case.
    /// </summary>
    public int OwnerViewID;
    public int CurRound;

    /// <summary>
    /// Holds RoomStateType values as a plain int, so some code compares it with 0 or 4 directly;
    /// the stateChage case compares the old value with the incoming one before overwriting it.
    /// </summary>
    public int RoomState;
    /// <summary>
    /// Also compared with the user's viewer id in EnterOCFastRoom and ChangeSceneAfterRoomInfo to
    /// decide whether the user is opening their own room; initOcNetWork sends it when connecting.
    /// </summary>
    public int OCFastRoomId;
    /// <summary>
    /// Unix time in seconds when the current state began, as delivered by the server.
    /// </summary>
    public long OCFastRoomStateTime;
    /// <summary>
    /// Unix time in seconds when the current state ends; setTimeLeftSecondRoomState turns it into
    /// OCFastRoomStateTimeLeft.
    /// </summary>
    public long OCFastRoomStateEndTime;
    /// <summary>
    /// Seconds until OCFastRoomStateEndTime at the last refresh, clamped to 0 so a past end time
    /// reads as zero.
    /// </summary>
    public int OCFastRoomStateTimeLeft;
    public Wizard.Format OCFastRoomDeckFormat;
    public OCFastCompetitor OwnerInfo;
    /// <summary>
    /// When true, the create and enter paths emit COMEBACK instead of CREATEROOM or ENTERROOM, and
    /// CreateOCFastRoom asks for confirmation before joining.
    /// </summary>
    public bool OCFastRoomIs_Old;
    /// <summary>
    /// Battle room id from the enterBattleRoom message; 0 means none, and JPRoom needs it nonzero
    /// to enter as visitor or watcher. Cleared when a round ends.
    /// </summary>
    public int OCFastJpRoomId;

    public int OCFastRoomListLastPage;

    

    /// <summary>
    /// Set true once a roomInfo, replace or error message has been handled, and reset by ClearData
    /// and leaveRoom.
    /// </summary>
    public bool InitedRoomInfo = false;
    /// <summary>
    /// While true, ChangeSceneAfterRoomInfo waits; JoinRoom sets it for a newly created room and
    /// clears it when the room scene finishes loading.
    /// </summary>
    public bool LoadingRoomUI = false;
    public int oc_inivite_data_count = 0;

    public bool IsReplayBattle = false;
    /// <summary>
    /// Backing field of IsWatchBattle; checkWatchState and the stateChage case write it directly as
    /// well.
    /// </summary>
    private bool isWatchBattle = false;
    public int WatchOwnerID;

    public int redis_index;

    /// <summary>
    /// Cleared when the room enters ROOM_STATE_ROUND_FINISH and when WatchRoom opens its dialog.
    /// </summary>
    public bool IsWatchRecovery;
    /// <summary>
    /// Set by the two buttons of WatchRoom's dialog: false for the first, true for the second.
    /// </summary>
    public bool IsChooseToWatchRecovery;
    public float watchRecoveryProgress;
    
    /// <summary>
    /// Default of 3, replaced by initParam when the text entry parses as an int; WatchRoom refuses
    /// a table winner once the battles left in the round are at or below this.
    /// </summary>
    public int WATCH_LIMIT = 3;
    public bool IsSortTableOn;
    /// <summary>
    /// From the room data and the winnerWatchChg message; checkWatchState lets a player whose own
    /// table is finished watch only while this is true.
    /// </summary>
    public bool canWinnerWatch;

    /// <summary>
    /// When true and the draw scene is current, the battle room events fire at once; otherwise they
    /// wait for AddFinishChangeViewFuncNt.
    /// </summary>
    public bool isOCFast16InitEvent = false;
    /// <summary>
    /// Set together with receiveRoomCloseJsonData by roomClose and forceToLeave, so a screen shown
    /// later can still read why the room ended.
    /// </summary>
    public bool isReceiveRoomClose = false;
    public JsonData receiveRoomCloseJsonData = null;

    /// <summary>
    /// Set when a round key of 8 appears in round results or when saveHistotyTable saves a ROUND_8
    /// table; reset by ClearData and InitCompetition.
    /// </summary>
    public bool isHasRound8;

    /// <summary>
    /// Last socket error as a dialog number (error code + 971000), kept even when the dialog is
    /// suppressed; ClearData resets it to 0.
    /// </summary>
    public int urlErrorCode;

    /// <summary>
    /// Time of the last accepted exchange, from Time.realtimeSinceStartup; ExchangeCompetitor
    /// refuses calls within 0.2 s of it.
    /// </summary>
    private float exchangeTime;

    /// <summary>
    /// The single net status widget currently shown; addOCFastNetStatus destroys any previous one
    /// before creating the next.
    /// </summary>
    private GameObject ocFastNetStatusObj;
    /// <summary>
    /// Listeners per event type, called in the order they were added.
    /// </summary>
    private Dictionary<EventType,List<OCFastCallAction>> OCFastCompetitonEventDic = new Dictionary<EventType, List<OCFastCallAction>>();
    
    /// <summary>
    /// Node URL and token for the room socket; isNeedReturn treats both being non-empty as a room
    /// to return to.
    /// </summary>
    public string OCFastWatchRoomUrl = "";
    public string OCFastRoomNodeUrl = "";
    public string OCFastToken = "";

    public string OCFastRoomRecoverNodeUrl = "";
    public string OCFastRecoverToken = "";
    
    public int OCFastRoomStateSettingTime = 1800;
    
    public string OCFastRoomName = "";
    public string OCFastRoomPass = "";
    /// <summary>
    /// Cast from the server's watchType integer; GetWatchTypeString indexes WATCH_TYPE with it, so
    /// it must be 0, 1 or 2 there, not NONE.
    /// </summary>
    public RoomWatchType OCFastWatchType = RoomWatchType.NONE;
    public RoomConnectController.PositionMode OCFastJpRoomMode = RoomConnectController.PositionMode.NT_NONE;
    /// <summary>
    /// Seated players keyed by viewer id. During a running competition players who leave stay here
    /// with their new state.
    /// </summary>
    public Dictionary<int, OCFastCompetitor> OCFastCompetitorDic =
        new Dictionary<int, OCFastCompetitor>();
    /// <summary>
    /// Final player data for the results screen, filled by the finish message or by a roomInfo that
    /// arrives in state 4.
    /// </summary>
    public Dictionary<int, OCFastCompetitor> OCFastCompetitorFinishDic =
        new Dictionary<int, OCFastCompetitor>();
    /// <summary>
    /// Tables of the current round keyed by table id, starting at 1; the stateChage case empties it
    /// when fighting begins and deckChange messages refill it.
    /// </summary>
    public Dictionary<int, OCFastCompetitionTable> OCFastCompetitonTableDic =
        new Dictionary<int, OCFastCompetitionTable>();
    /// <summary>
    /// Tables of earlier and coming rounds, keyed first by round type and then by table id;
    /// GetTreeCompetition reads it for every round except the current one.
    /// </summary>
    public Dictionary<OCFastTreeItem.RoundType, Dictionary<int, OCFastCompetitionTable>> OCFastCompetitonHistoryTableDic =
        new Dictionary<OCFastTreeItem.RoundType, Dictionary<int, OCFastCompetitionTable>>();
    /// <summary>
    /// Sorted copy of the current tables, rebuilt by createSortTableList after each change to
    /// OCFastCompetitonTableDic.
    /// </summary>
    public List<OCFastCompetitionTable> OCFastCompetitonTableList =
        new List<OCFastCompetitionTable>();
    public List<OCFastCompetitionInvitor> OCFastCompetitionInviteList = new List<OCFastCompetitionInvitor>();
    /// <summary>
    /// Invited (reserved) players who have not entered yet, keyed by viewer id; isPlayerInviting
    /// counts a player as inviting only when present here and absent from OCFastCompetitorDic.
    /// </summary>
    public Dictionary<int, OCFastCompetitor> OCFastCompetitorInviteDic= new Dictionary<int, OCFastCompetitor>();
    public List<OCFastCompetitionRoom> OCFastCompetitionRoomList = new List<OCFastCompetitionRoom>();
    public Dictionary<int, OCFastCompetitionRoom> OCFastCompetitionRoomDic =
        new Dictionary<int, OCFastCompetitionRoom>();
    /// <summary>
    /// Static initializers like this one resolve their texts once, when the type is initialized, so
    /// later text changes are not picked up.
    /// </summary>
    public static string[] COMPETITION_TYPE =new string[]{Data.SystemText.Get("Nt_Offline_008")};
    /// <summary>
    /// Holds text keys, not texts: GetCompetitionRuleString and getRuleTypeStrByType resolve them
    /// at call time.
    /// </summary>
    public static string[] COMPETITION_RULE = new string[]{"Nt_Offline_200","RoomBattle_0077","RoomBattle_0078"};
    /// <summary>
    /// Indexed by the RoomWatchType value, so entry 0 is BOTH_NOT, 1 BOTH and 2 ONE_SIDE.
    /// </summary>
    public static string[] WATCH_TYPE = new string[]{Data.SystemText.Get("Nt_Offline_041"),Data.SystemText.Get("Nt_Offline_040"),Data.SystemText.Get("Nt_Offline_039")};
    /// <summary>
    /// Games per table for rule index 0, 1, 2, matching the CompetitionNumOneTable values set by
    /// convertServerRuleTypeToIndex.
    /// </summary>
    public static int[] COMPETITION_RULE_NUM = new int[] {1,3,5};

    /// <summary>
    /// Copy of the friend list given to CreateOCFastRoom, stored when the room is joined.
    /// </summary>
    public List<UserFriend> inivteFriend = new List<UserFriend>();
    
    /// <summary>
    /// Time of the last pong; MinValue means none has arrived yet, which getOCFastNetworkStatus
    /// reports as GREAT.
    /// </summary>
    private DateTime pongTime = DateTime.MinValue;

    /// <summary>
    /// Set true by releaseJpRoomCoAfterBattle before it resets the battle room connection.
    /// </summary>
    public bool isClosingRoom = false;
    //ソケットサーバのコマンド定義 
	protected static readonly string[] NOTIFY_TO_URI = { 
		"",		                //ダミー               -----[0] 
		"createRoom", 			//room作成             -----[1] 
		"enterRoom", 	        //room入場             -----[2] 
		"comeback",	            //接続回復             -----[3] 
		"retire",			    //room退出              -----[4] 
		"kick",	                //room追放              -----[5] 
		"setDeck",  		    //デッキ位置変更           -----[6] 
		"reserve",			    //選手指名              -----[7] 
		"randomDeck",			//選手ランダム指名         -----[8] 
		"startFight",		    //戦闘開始              -----[9] 
        "comment",              // ex.danmaku             -----[10]
        "enterBattleRoom",      // 戦闘Roomに入る -----[11]
    };

    /// <summary>
    /// Each value is the index of its command in NOTIFY_TO_URI inside EmitMsg, so the two lists
    /// must stay in the same order entry by entry.
    /// </summary>
    public enum OCFAST_NOTIFY {
		NONE,           	    // [0] ダミー
		CREATEROOM, 		    // [1] room作成
		ENTERROOM, 		        // [2] room入場
		COMEBACK, 		        // [3] 接続回復
		RETIRE,  			    // [4] room退出
        KICK,               	// [5] room追放
        SETDECK,               	// [6] デッキ位置交換
        RESERVE,             	// [7] 選手指名
        RANDOMDECK,            	// [8] 選手ランダム指名
        STARTFIGHT,            	// [9] 戦闘開始
        COMMENT,                // [10]
        ENTERBATTLEROOM         // [11]
    }

	/// <summary>
	/// Values match the server's watchType integers; CreateOCFastRoom maps UI index 0, 1, other to
	/// 2, 1, 0.
	/// </summary>
	public enum RoomWatchType {
		
		BOTH_NOT = 0,
		BOTH = 1,
		ONE_SIDE = 2,
		NONE = -1,
		// One side watched: the enemy's hand is not shown.
		ENEMY_HAND = ONE_SIDE,
	}

	/// <summary>The watch types as the battle's class panels name them.</summary>
	public static class OC_FAST_WATCH_TYPE {
		// Two players watched with neither hand shown.
		public const RoomWatchType F_2P = RoomWatchType.BOTH_NOT;
	}

	/// <summary>The watch types as the battle's effects name them.</summary>
	public static class OCFastWatchBattleType {
		// The quick watch, where neither hand is shown and the effects are skipped.
		public const RoomWatchType Fast = RoomWatchType.BOTH_NOT;
	}

	/// <summary>The watch types as the opponent's hand names them.</summary>
	public static class E_FAST_COMPETITION_TYPE_WATCH {
		// Only the watched player's own side is shown.
		public const RoomWatchType SELF = RoomWatchType.ONE_SIDE;
	}

	/// <summary>
	/// Keys of OCFastCompetitonEventDic; the numbers carry no meaning beyond identifying a listener
	/// list.
	/// </summary>
	public enum EventType {
		ROOM_INFO = 0,
        INVITE_LIST_UPDATE,
        RANDOM_MATCH,
        INVITE_COMPETITOR,
        RECEIVE_INVITE,
        EXCHANGE_COMPETITOR,
        DELETE_COMPETITOR,
        LEAVE_ROOM,
        START_GAME,
        CREATE_JP_ROOM,
        ENTER_JP_ROOM,
        STATE_CHANGE,
        FINISH_OCFAST,
        JPROOM_DISCONNECT,
        PAUSE_TIME_COUNT,
        RESUME_TIME_COUNT,
        FORCE_UPDATE_WATCHDATA,
        FORCE_RELASE_JPROOM,
	}

    /// <summary>
    /// getOCFastNetworkStatus returns NONE, WORSE, MEDIUM or GREAT.
    /// </summary>
    public enum OCFAST_NET_STATUS {
		OFFLINE = -1,
		NONE = 0,
        WORSE,
        MEDIUM,
        GREAT,
	}

    /// <summary>
    /// Server room types sent by CreateOCFastRoom; convertServerRuleTypeToIndex maps 1, 2, 3 back
    /// to rule index 0, 1, 2.
    /// </summary>
    public enum ROOM_TYPE {
        NORMAL = 1,
        BO3 = 2,
        BO5 = 3
    }
    /// <summary>
    /// Values of RoomState; code elsewhere also uses the literal 0 for ROOM_STATE_INIT and 4 for
    /// ROOM_STATE_FINISH.
    /// </summary>
    public enum RoomStateType{
        ROOM_STATE_INIT=0,
        ROOM_STATE_COUNT_DOWN,
        ROOM_STATE_FIGHTING,
        ROOM_STATE_ROUND_FINISH,
        ROOM_STATE_FINISH,
        // Names the watch list and the room data give the states
        Standby = ROOM_STATE_INIT,
        WatiForOpponent = ROOM_STATE_COUNT_DOWN,
    }

    /// <summary>The room's state as the draw screen reads it (the values of RoomState).</summary>
    public enum OCFAST_ROOM_STATE {
        SELECT = RoomStateType.ROOM_STATE_INIT,
        BATTLE = RoomStateType.ROOM_STATE_FIGHTING,
        FINISH = RoomStateType.ROOM_STATE_FINISH,
    }

    /// <summary>A competitor's state (the values of PlayerState; 2 is a retired player).</summary>
    public enum OCFAST_PLAYER_STATE {
        NONE = 0,
        FIGHTING = 1,
        RETIRE = 2,
        WAITING = 3,
        DISCONNECT = 4,
    }

    /// <summary>
    /// Listener signature; the data argument is the received JSON for some events and null for
    /// others.
    /// </summary>
    public delegate void OCFastCallAction(JsonData data);



    /// <summary>
    /// Set when fighting begins from the init state; the next deckChange treats a still-empty table
    /// dictionary as a reason to check the result effect, then clears this.
    /// </summary>
    private bool isNeedTestShowJInjiShiBAI = false;
    
    /// <summary>
    /// Creates the instance on first use and runs initParam once; later calls return the same
    /// object.
    /// </summary>
    public static OCFastCompetitionManager GetInstance()
    {
        if (instance == null)
        {
            instance = new OCFastCompetitionManager();
            instance.initParam();
        }
        return instance;
    }

    /// <summary>
    /// Reads two overrides from system text; it runs again for every roomInfo message, so the
    /// values follow the text data.
    /// </summary>
    private void initParam()
    {
        int outInt;
        if (int.TryParse(Wizard.Data.SystemText.Get("Nt_Offline_156"), out outInt))
        {
            // When parsing fails WATCH_LIMIT keeps its current value, unlike the next setting,
            // which falls back to 300.
            WATCH_LIMIT = outInt;
        }

        if (int.TryParse(Wizard.Data.SystemText.Get("Nt_Offline_266"), out outInt))
        {
            OCFastDefJpRoomOppoDisSec = outInt;
        }
        else
        {
            OCFastDefJpRoomOppoDisSec = 300;
        }
    }
    
    /// <summary>
    /// Set by initOcNetWork and cleared by ClearData and leaveRoom; IsInOCFastCompetition and
    /// IsOCNetworkOpen test it, and EmitMsg sends nothing while it is null.
    /// </summary>
    public OCServerZenvalorNetworkAgent NetworkAgent { get; private set; }


    public bool IsWatchBattle
    {
        get => isWatchBattle;
        set => isWatchBattle = value;
    }

    /// <summary>
    /// Deferred result effect: 0 none, 1 win, 2 loss. Set when the user's table finishes while
    /// every table is finished, and consumed by the next stateChage, which calls checkEffect(value
    /// == 1) and resets it.
    /// </summary>
    private int needCheckEffectValue = 0;
    
    /// <summary>
    /// Set when the state turns to fighting from init or countdown; the next deckChange then plays
    /// the result effect at once, even if every table has finished, and clears it.
    /// </summary>
    private bool isDeckChangeCheckEffect;

    /// <summary>
    /// Set by ocfastRecoverBack; ChangeSceneAfterRoomInfo reads and clears it, and an error message
    /// sends the user to MyPage while it is set.
    /// </summary>
    public bool isNeedChangeSceneAfterRoomInfo;
    

    //---------------------------
    // new 
    //---------------------------
    
    public void DeleteCompetitor(int seatID,int viewID)
    {
        // Only the viewer id goes to the server; the local dictionaries change when the server's
        // kick message arrives in OnReceivedEvent.
        Dictionary<string,object> sendData = new Dictionary<string, object>();
        sendData.Add("kickViewerID",viewID);
        OCFastCompetitionManager.GetInstance().EmitMsg(OCFastCompetitionManager.OCFAST_NOTIFY.KICK,sendData);
    }
    
    /// <summary>
    /// Asks the server to move viewid1 into seatid2's deck. Example: seatid2 = 3 gives deck 2, side
    /// 1, and tree number 2 * 2 - 2 + 0 = 2, sent as dstNO.
    /// </summary>
    public void ExchangeCompetitor(int viewid1, int seatid1, int viewid2, int seatid2) {
        // Throttle: requests closer than 0.2 s to the last accepted one are refused with error
        // dialog 324 instead of being sent.
        if (Time.realtimeSinceStartup - exchangeTime > 0.2f) {
            exchangeTime = Time.realtimeSinceStartup;
            int deckNo = getDeckNoBySeatId(seatid2);
            int deckSide = getDeckSideBySeatId(seatid2);
            int roundTypeNo = getRoundTypeNo(deckNo, deckSide);
            Dictionary<string, object> sendData = new Dictionary<string, object>();
            sendData.Add("dstViewerID", viewid1);
            sendData.Add("dstNO", roundTypeNo);
            sendData.Add("dstDeckNO", deckNo);
            sendData.Add("dstDeckSide",deckSide);
            EmitMsg(OCFAST_NOTIFY.SETDECK,sendData);
        }
        else
        {
            Wizard.ErrorDialog.Dialog.Create(324);
        }
    }

    /// <summary>
    /// Two seats per deck, rounding up: seat 5 gives 5 / 2 + 1 = 3 and seat 6 gives 6 / 2 = 3.
    /// </summary>
    public int getDeckNoBySeatId(int seatID)
    {
        int deckNo = 0;
        if (seatID % 2 == 0)
        {
            deckNo = seatID / 2;
        }
        else
        {
            deckNo = seatID / 2 + 1;
        }
        return deckNo;
    }
    
    /// <summary>
    /// Odd seats are side 1 (left) and even seats side 2 (right), so seat 5 is left and seat 6
    /// right of deck 3.
    /// </summary>
    public int getDeckSideBySeatId(int seatID)
    {
        int deckSide = 0;
        if (seatID % 2 == 0)
        {
            deckSide = 2;
        }
        else
        {
            deckSide = 1;
        }

        return deckSide;
    }

    /// <summary>
    /// Sends the HTTP invite and, after it succeeds, the socket RESERVE for the same viewer. The
    /// callback runs on success, failure and error alike; ignoreError turns off the task's
    /// result-code, time-out and HTTP-status popups.
    /// </summary>
    public void InviteCompetitor(int viewID,int seatID,bool ignoreError = false, Action callback = null) {
        // Only seated players count as already present; a player who is merely invited can be
        // invited again.
        if (GetCompetitor(viewID) == null) {
            var invitationTask = new OCFastCompetitionInviteTask();
            int deckNo = getDeckNoBySeatId(seatID);
            int deckSide = getDeckSideBySeatId(seatID);
            var roundTypeNo = getRoundTypeNo(deckNo, deckSide);
            invitationTask.SetParameter(viewID, deckNo, deckSide, roundTypeNo);
            if (ignoreError) {
                invitationTask.SkipAllCuteResultCodeCheckErrorPopup();
                invitationTask.SkipCuteTimeOutPopup();
                invitationTask.SkipCuteHttpStatusErrorPopup();
            }
            Toolbox.NetworkManager.StartCoroutine(
                Toolbox.NetworkManager.Connect(invitationTask, result => {
                    var sendData = new Dictionary<string, object>();
                    sendData.Add("reserveViewerID", viewID);
                    // RESERVE goes out only after the HTTP task succeeds, and INVITE_COMPETITOR
                    // listeners fire after the callback.
                    EmitMsg(OCFAST_NOTIFY.RESERVE, sendData);
                    callback.Call();
                    callProtocolListener(EventType.INVITE_COMPETITOR);
                }, result => {
                    callback.Call();
                }, errorNo => {
                    callback.Call();
                }, true, false, true, true));
        }
        else {
            // The player is already seated, so no request is made and a notice dialog is shown
            // instead.
            var invitationDuplicateDialog = UIManager.GetInstance().CreateDialogClose(false);
            invitationDuplicateDialog.SetSize(DialogBase.Size.M);
            invitationDuplicateDialog.SetTitleLabel(Data.SystemText.Get("ErrorHeader_99710"));
            invitationDuplicateDialog.SetText(Data.SystemText.Get("Nt_Offline_269"), false);
            invitationDuplicateDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        }
    }
    
    /// <summary>
    /// Looks only at seated players; use GetAllKindCompetitor to include invited ones.
    /// </summary>
    public OCFastCompetitor GetCompetitor(int viewerID)
    {
        return OCFastCompetitorDic.ContainsKey(viewerID) ? OCFastCompetitorDic[viewerID] : null;
    }
    
    public OCFastCompetitor GetFinishCompetitor(int viewerID)
    {
        return OCFastCompetitorFinishDic.ContainsKey(viewerID) ? OCFastCompetitorFinishDic[viewerID] : null;
    }
    
    /// <summary>
    /// A new dictionary of seated plus invited players; a viewer id in both keeps the seated entry.
    /// </summary>
    public Dictionary<int, OCFastCompetitor> GetAllCompetitorDic()
    {
        return MergePlayerDictionary(OCFastCompetitorDic,OCFastCompetitorInviteDic);
    }

    /// <summary>
    /// Copies first, then the entries of second whose keys are not yet present, so first wins on
    /// duplicates; either argument may be null. The values are the same competitor objects, not
    /// copies.
    /// </summary>
    public Dictionary<int, OCFastCompetitor> MergePlayerDictionary(Dictionary<int,OCFastCompetitor> first, Dictionary<int,OCFastCompetitor> second)
    {
        Dictionary<int, OCFastCompetitor> tempDic = new Dictionary<int, OCFastCompetitor>();
        if (first != null)
        {
            foreach (var playerPair in first.Where(playerPair => !tempDic.ContainsKey(playerPair.Key)))
            {
                tempDic.Add(playerPair.Key, playerPair.Value);
            }
        }

        if (second != null)
        {
            foreach (var playerPair in second.Where(playerPair => !tempDic.ContainsKey(playerPair.Key)))
            {
                tempDic.Add(playerPair.Key, playerPair.Value);
            }
        }
        
        return tempDic;
    }

    /// <summary>
    /// Seated dictionary first, then the invite dictionary, else null; table parsing uses it to
    /// resolve both player slots.
    /// </summary>
    public OCFastCompetitor GetAllKindCompetitor(int viewerID)
    {
        return OCFastCompetitorDic.ContainsKey(viewerID) ? OCFastCompetitorDic[viewerID] : (OCFastCompetitorInviteDic.ContainsKey(viewerID) ? OCFastCompetitorInviteDic[viewerID] : null);
    }

    /// <summary>
    /// InviteState is derived from this everywhere: 0 when it returns true, 1 otherwise.
    /// </summary>
    public bool isPlayerInviting(int viewerID)
    {
        bool isInviting = false;
        if (!OCFastCompetitorDic.ContainsKey(viewerID) &&
            OCFastCompetitorInviteDic.ContainsKey(viewerID))
        {
            isInviting = true;
        }
        return isInviting;
    }
    
    //---------------------------
    // socket
    //---------------------------

    public void AddProtocolListener(EventType listenerType, OCFastCallAction action) {
        // No duplicate check: adding the same action twice makes it run twice per event, and each
        // RemoveProtocolListener call removes one occurrence.
        if (OCFastCompetitonEventDic.ContainsKey(listenerType))
        {
            OCFastCompetitonEventDic[listenerType].Add(action);
        }
        else
        {
            List<OCFastCallAction> ursactionList = new List<OCFastCallAction>();
            ursactionList.Add(action);
            OCFastCompetitonEventDic.Add(listenerType,ursactionList);
        }
    }
    
    /// <summary>
    /// A type with no list is ignored; List.Remove drops the first matching occurrence.
    /// </summary>
    public void RemoveProtocolListener(EventType listenerType, OCFastCallAction action)
    {
        if (OCFastCompetitonEventDic.ContainsKey(listenerType))
        {
            OCFastCompetitonEventDic[listenerType].Remove(action);
        }
    }
    
    /// <summary>
    /// Walks the live list by index, so a listener added during dispatch is called in the same
    /// pass; a type with no listeners does nothing.
    /// </summary>
    public void callProtocolListener(EventType listenerType, JsonData data = null)
    {
        if (OCFastCompetitonEventDic.ContainsKey(listenerType))
        {
            List<OCFastCallAction> tempList = OCFastCompetitonEventDic[listenerType];
            for (int i = 0; i < tempList.Count; i++)
            {
                tempList[i](data);
            }
        }
    }

    /// <summary>
    /// Full reset of a session: destroys both network agents, empties every player and table
    /// dictionary and the recovery data. Room settings such as RoomState and OwnerViewID are left
    /// as they are.
    /// </summary>
    public void ClearData() {
        ToolboxGame.DestroyNetworkAgent();
        ToolboxGame.DestroyAllZenvalorNetworkAgent();
        NetworkAgent = null;
        
        InitedRoomInfo = false;
        IsWatchBattle = false;
        IsReplayBattle = false;
        IsWatchRecovery = false;
        
        OCFastRoomId = 0;
        OCFastRoomNodeUrl = "";
        OCFastToken = "";
        OCFastWatchType = RoomWatchType.NONE;
        watchRecoveryProgress = 0.0f;
        
        OCFastCompetitorDic.Clear();
        OCFastCompetitorInviteDic.Clear();
        OCFastCompetitonTableDic.Clear();
        OCFastCompetitonTableList.Clear();
        OCFastCompetitorFinishDic.Clear();
        OCFastJpRoomMode =  RoomConnectController.PositionMode.NT_NONE;
        OCFastJpRoomId = 0;
        OCFastCompetitonHistoryTableDic.Clear();
        lastTableNum = 0;
        isHasRound8 = false;
        isReceiveRoomClose = false;
        receiveRoomCloseJsonData = null;

        // The danmaku socket manager keeps its own state, which is cleared here together with the
        // room's.
        OCBattleDanmakuSocketManager.GetInstance().ClearData();

        urlErrorCode = 0;
        ClearRecoverJpRoomData();
    }

    /// <summary>
    /// RETIRE goes out first while the agent still exists; the teardown follows in leaveRoom after
    /// 0.5 s.
    /// </summary>
    public void LeaveRoom(bool isNeedEmit  = true) {
        if (isNeedEmit)
        {
            EmitMsg(OCFAST_NOTIFY.RETIRE);
        }

        UIManager.GetInstance().StartCoroutine(leaveRoom());
    }

    /// <summary>
    /// Goes to MyPage, then destroys the agents and resets the connection fields. Unlike ClearData
    /// it keeps the player and table dictionaries and the recovery data.
    /// </summary>
    IEnumerator leaveRoom() {
        yield return new WaitForSeconds(0.5f);
        UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
        param.MyPageMenuIndex = MyPageMenu.HOME_INDEX;
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
        
        ToolboxGame.DestroyNetworkAgent();
        ToolboxGame.DestroyAllZenvalorNetworkAgent();
        NetworkAgent = null;

        InitedRoomInfo = false;
        IsWatchBattle = false;
        IsReplayBattle = false;
        OCFastRoomId = 0;
        OCFastRoomNodeUrl = "";
        OCFastToken = "";
        OCFastWatchType = RoomWatchType.NONE;
    }

    /// <summary>
    /// The server does the random placement; the result arrives as a deckChange message.
    /// </summary>
    public void RandomMatch() {
        EmitMsg(OCFAST_NOTIFY.RANDOMDECK);
    }

    /// <summary>
    /// Accepts an invitation over HTTP and on success opens the room hall and fires RECEIVE_INVITE;
    /// no failure handlers are passed.
    /// </summary>
    public void RecieveInvite(int ownerID, int roomID) {
        var invitationTask = new OCFastCompetitionRecieveInviteTask();
        invitationTask.SetParameter(ownerID, roomID);
        Toolbox.NetworkManager.StartCoroutine(
            Toolbox.NetworkManager.Connect(invitationTask, result=>
            {
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionRoomHall);
                callProtocolListener(EventType.RECEIVE_INVITE);
            }, null, null,
                true, false, true, true));
    }

    /// <summary>
    /// Refreshes the invitation list over HTTP; listeners of INVITE_LIST_UPDATE read the result
    /// after success.
    /// </summary>
    public void GetOCFastInviteList() {
        var task = new OCFastCompetitionInviteListTask();
        var networkConnection = Toolbox.NetworkManager.Connect(task, result =>
        {
            callProtocolListener(EventType.INVITE_LIST_UPDATE);
        }, null, null, true, false, true, true);
        Toolbox.NetworkManager.StartCoroutine(networkConnection);
    }

    /// <summary>
    /// Enters a room over HTTP, then joins the socket. It joins as creator (owner path) only for an
    /// old room whose id equals the user's viewer id.
    /// </summary>
    public void EnterOCFastRoom(int room_id, string passwd = "", bool isInvite = false) {
        var task = new OCFastCompetitionEnterRoomTask();
        task.SetParameter(room_id, passwd, isInvite); 
        Toolbox.NetworkManager.StartCoroutine(
            Toolbox.NetworkManager.Connect(task, result =>
            {
                IsWatchBattle = false;
                IsReplayBattle = false;

                if (OCFastRoomIs_Old && room_id == PlayerStaticData.UserViewerID)
                {
                    UIManager.GetInstance().StartCoroutine(JoinRoom(true));
                }
                else
                {
                    UIManager.GetInstance().StartCoroutine(JoinRoom(false));
                }
            },null,null,
                true, false, true, true));
    }
    
    /// <summary>
    /// Maps UI choices to server values before the HTTP create. Example: competitionRule 2 and
    /// competitionWatchUIIndex 0 give room type BO5 (3) and watchType 2 (ONE_SIDE).
    /// </summary>
    public void CreateOCFastRoom(int maxCompetitor, int competitionWatchUIIndex, int competitionType, int competitionRule, int competitionDeckformat, bool canTalk, string desc, string passwd, List<UserFriend> inivteFriendList) {
        // The deck format is stored before the request so the later battle room uses the same one.
        OCFastRoomDeckFormat = (Wizard.Format)competitionDeckformat;
        int deckFormatAPI = Data.FormatConvertApi(OCFastRoomDeckFormat);
        ROOM_TYPE type;
        int watchType = 0;
        if (competitionRule == 0) {
            type = ROOM_TYPE.NORMAL;
        } else if (competitionRule == 1) {
            type = ROOM_TYPE.BO3;
        } else {
            type = ROOM_TYPE.BO5;
        }
        if (competitionWatchUIIndex == 0) {
            watchType = 2;
        }
        else if (competitionWatchUIIndex == 1) {
            watchType = 1;
        }
        else {
            watchType = 0;
        }
        
        var task = new OCFastCompetitionCreateRoomTask();
        task.SetParameter((int)type, watchType, canTalk, maxCompetitor,desc,passwd,deckFormatAPI); 
        Toolbox.NetworkManager.StartCoroutine(
            Toolbox.NetworkManager.Connect(task, result =>
            {
                // Local setup after a successful create: fresh tables for maxCompetitor seats, the
                // owner on table 1, then the socket join as creator.
                Action tempCall = () => {
                    IsWatchBattle = false;
                    IsReplayBattle = false;

                    InitCompetition(maxCompetitor, competitionType, competitionRule, canTalk);

                    // The three-argument overload: table 1 gets OwnerInfo on the left and an empty
                    // right seat.
                    AddCompetitor(1, OwnerInfo, null);
                    
                    inivteFriend = new List<UserFriend>(inivteFriendList);
                    UIManager.GetInstance().StartCoroutine(JoinRoom(true));
                };
			// For an old room the user must confirm with the blue button before joining;
			// cancelling leaves the local state untouched.
			if (OCFastRoomIs_Old) {
				DialogBase msgDialog = UIManager.GetInstance().CreateDialogClose(false);
				msgDialog.SetSize(DialogBase.Size.S);
				msgDialog.SetText(Data.SystemText.Get("Nt_Offline_271"), false);
                msgDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
				msgDialog.SetButtonText(Data.SystemText.Get("TelreVan_003"));
				msgDialog.SetButtonDelegate(() => {
					tempCall();
				});
				}else {
                tempCall();
                    
				}
            },null,null,
                true, false, true, true));
    }
    //--------------------------------
    // Socket Callbacks
    //--------------------------------

    public void OnTestAck(Dictionary<string, object> inObject) {
        string uri = inObject["uri"].ToString();
    }
    
    /// <summary>
    /// After the socket reconnects the client re-announces itself with COMEBACK, as comeBackCo does
    /// after a fresh connection.
    /// </summary>
    void OnReconnectedEvent(Dictionary<string, object> reconnectData)
    {
        EmitMsg(OCFAST_NOTIFY.COMEBACK);
    }

    void OnConnectTimeoutEvent(Dictionary<string, object> reconnectData)
    {
    }

    /// <summary>
    /// Only pongTime matters; getOCFastNetworkStatus measures how long ago the last pong arrived.
    /// </summary>
    private void OnNtPongEvent(Dictionary<string, object> data)
    {
        if (pongTime == DateTime.MinValue)
        {
            pongTime = DateTime.Now;
            return;
        }
        DateTime now = DateTime.Now;
        double diff = (now - pongTime).TotalMilliseconds / 1000;
        pongTime = now;
    }

    /// <summary>
    /// Grades the age of the last pong: up to 2500 ms GREAT, up to 4000 ms MEDIUM, beyond that
    /// WORSE. Example: a pong 3000 ms ago gives MEDIUM.
    /// </summary>
    public OCFAST_NET_STATUS getOCFastNetworkStatus()
    {
        var status = OCFAST_NET_STATUS.NONE;

        // IsOCNetworkOpen is true when no agent exists, so with no agent and no pong yet this
        // reports GREAT rather than NONE.
        if (IsOCNetworkOpen())
        {
            if (pongTime == DateTime.MinValue)
            {
                status = OCFAST_NET_STATUS.GREAT;
            }
            else
            {
                TimeSpan result = DateTime.Now - pongTime;
                double elapsedMilliSeconds = result.TotalMilliseconds;
                if (elapsedMilliSeconds <= 2500)
                {
                    status = OCFAST_NET_STATUS.GREAT;
                }
                else if (elapsedMilliSeconds <= 4000)
                {
                    status = OCFAST_NET_STATUS.MEDIUM;
                }
                else
                {
                    status = OCFAST_NET_STATUS.WORSE;
                }
            }
        }
        else
        {
            status = OCFAST_NET_STATUS.NONE;
        }

        return status;
    }

    /// <summary>
    /// Shows the net status widget under parentTrans. With isCheckPlayerState it appears only while
    /// the room is not finished and the user has a table that the user won, or that is undecided
    /// while the user's PlayerState is 0.
    /// </summary>
    public void addOCFastNetStatus(Transform parentTrans, Vector3 localPos, bool isCheckPlayerState = false)
    {
        bool isNeedShow = false;

        if (isCheckPlayerState)
        {
            if (RoomState != 4)
            {
                OCFastCompetitionTable tableInfo = OCFastCompetitionManager.GetInstance().getTableInfoByViewId(PlayerStaticData.UserViewerID);
                if (tableInfo != null)
                {
                    OCFastCompetitor tempCompetitor = OCFastCompetitionManager.GetInstance().GetCompetitor(PlayerStaticData.UserViewerID);

                    if (tableInfo.WinnerViewId == PlayerStaticData.UserViewerID || ( tableInfo.WinnerViewId == 0 && tempCompetitor.PlayerState == 0))
                    {
                        isNeedShow = true;
                    }
                }
            }
        }
        else
        {
            isNeedShow = true;
        }

        if (isNeedShow)
        {
            if (ocFastNetStatusObj != null)
            {
                // Any earlier widget is destroyed first, so at most one exists.
                GameObject.DestroyImmediate(ocFastNetStatusObj);
                ocFastNetStatusObj = null;
            }

            // Instantiates the prefab, parents it, and resets its scale to 1 so the parent's scale
            // applies unchanged.
            GameObject tmpObj = UnityEngine.Object.Instantiate(Toolbox.ResourcesManager.LoadObject<GameObject>("UI/OfflineCompetition/OCFastNetStatus"));
            tmpObj.transform.parent = parentTrans;
            tmpObj.transform.localPosition = localPos;
            tmpObj.transform.localScale = new Vector3(1, 1, 1);
            ocFastNetStatusObj = tmpObj;
        }
    }

    public void removeOCFastNetStatus()
    {
        if (ocFastNetStatusObj != null)
        {
            GameObject.DestroyImmediate(ocFastNetStatusObj);
            ocFastNetStatusObj = null;
        }
    }


    /// <summary>
    /// Central handler for room-server messages: converts the raw dictionary to JsonData by
    /// round-tripping through JSON text, then switches on the uri. Each case updates the
    /// dictionaries first and notifies listeners last, so listeners see the new state; unknown uris
    /// are ignored.
    /// </summary>
    void OnReceivedEvent(Dictionary<string, object> received) {
        string jsonStr = LitJson.JsonMapper.ToJson(received);
        LitJson.JsonData receivedJsonData = LitJson.JsonMapper.ToObject(jsonStr);

        
        var uri = received["uri"].ToString();
        switch (uri) {
            case "roomInfo":
                //戦闘中に再起動した場合のroomInfo処理
                if (receivedJsonData.Keys.Contains("roomInfo")) {
                    // Remembers whether the user's table was undecided before this refresh, so a
                    // result that arrives with the restart data still plays its effect.
                    bool isInit = false;
                    // Text overrides are read again on every roomInfo.
                    initParam();
                    OCFastCompetitionTable THTableInfo = getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
                    if (THTableInfo != null && !THTableInfo.IsTableFinishBattle())
                    {
                        isInit = true;
                    }
                    JsonData roomInfoData = receivedJsonData["roomInfo"];
                    setRoomInfo(roomInfoData);
                    // Both player dictionaries are rebuilt from scratch, so players missing from
                    // the message are dropped.
                    OCFastCompetitorDic.Clear();
                    OCFastCompetitorInviteDic.Clear();
                    if (roomInfoData.Keys.Contains("players")) {
                        JsonData competitorInfoData = roomInfoData["players"];
                        setPlayerInfoDic(competitorInfoData, OCFastCompetitorDic);
                    }
                    if (roomInfoData.Keys.Contains("reservePlayers")) {
                        JsonData competitorInfoData = roomInfoData["reservePlayers"];
                        setPlayerInfoDic(competitorInfoData, OCFastCompetitorInviteDic);
                    }

                    // Tables are replaced only when currentEncounter is present; otherwise the
                    // previous tables stay.
                    if (roomInfoData.Keys.Contains("currentEncounter")) {
                        OCFastCompetitonTableDic.Clear();
                        JsonData tableInfoData = roomInfoData["currentEncounter"];
                        setTableListDic(tableInfoData, OCFastCompetitonTableDic);
                        createSortTableList();
                    }

                    // History is rebuilt with clearing, and lastTableNum is reset afterwards so
                    // GetCurrentRoundType counts tables again on its next call.
                    if (roomInfoData.Keys.Contains("roundResult") && roomInfoData.Keys.Contains("playerNOs")) {
                        var roundResultData = roomInfoData["roundResult"];
                        var playerNOsData = roomInfoData["playerNOs"];
                        setHistoryTableDic(roundResultData,playerNOsData,OCFastCompetitonHistoryTableDic,true);
                        lastTableNum = 0;
                    }

                    // Back in the init state, any battle room and recovery data from an earlier
                    // round are released.
                    if (RoomState == 0)
                    {
                        releaseJpRoomDirect();
                        ClearRecoverJpRoomData();
                    }

                    // Unlike the playerLeave and deckChange cases, the effect here plays at once
                    // and is never deferred to the next state change.
                    if (isInit)
                    {
                        OCFastCompetitionTable TableInfo = getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
                        if (TableInfo != null)
                        {
                            bool isAllFinish = IsAllFinishTable();
                            if (TableInfo.IsTableFinishBattle())
                            {
                                if (TableInfo.WinnerViewId == Wizard.PlayerStaticData.UserViewerID)
                                {
                                    checkEffect(true);
                                }
                                else
                                {
                                    checkEffect(false);
                                }
                            }
                        }
                    }
                    
                    // ROOM_INFO listeners run before the finished-room data below is filled.
                    callProtocolListener(EventType.ROOM_INFO);
                    //End時に再起動した場合のroomInfo処理
                    if (RoomState == 4) {
                        // In the finished state the players list is also used as the final
                        // standings, and FINISH_OCFAST follows.
                        if (roomInfoData.Keys.Contains("players")) {
                            OCFastCompetitorFinishDic.Clear();
                            JsonData competitorInfoData = roomInfoData["players"];
                            setPlayerInfoDic(competitorInfoData, OCFastCompetitorFinishDic);
                            callProtocolListener(EventType.FINISH_OCFAST);
                        }
                    }
                }

                // Set even when the message had no roomInfo key.
                InitedRoomInfo = true;
                
                // The coroutine waits while LoadingRoomUI is true before choosing a scene.
                Wizard.ToolboxGame.UIManager.StartCoroutine(ChangeSceneAfterRoomInfo());
                break;
            case "playerEnter":
                //room参加
                if (receivedJsonData.Keys.Contains("playerInfo")) {
                    // An entering player is moved from the invite dictionary into the seated one
                    // by playerEnter.
                    OCFastCompetitor competitorInfo = new OCFastCompetitor();
                    JsonData competitorInfoData = receivedJsonData["playerInfo"];
                    setPlayerInfo(competitorInfo, competitorInfoData);
                    playerEnter(competitorInfo);
                }

                if (receivedJsonData.Keys.Contains("deckInfo")) {
                    // A single table update comes with the message; it replaces the table of the
                    // same id and the sorted list is rebuilt.
                    OCFastCompetitionTable tableInfo = new OCFastCompetitionTable();
                    JsonData tableInfoData = receivedJsonData["deckInfo"];
                    setTableInfo(tableInfo, tableInfoData, OCFastCompetitonTableDic);
                    createSortTableList();
                }
                // This case passes the received JSON to ROOM_INFO listeners; most others pass
                // null.
                callProtocolListener(EventType.ROOM_INFO, receivedJsonData);
                break;
            case "playerLeave":
                //room退出
                bool isInEfactCheck = false;
                // Captured before the update: the effect check below runs only if the user's table
                // was undecided before this message.
                OCFastCompetitionTable seThTableInfo = getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
                
                if (seThTableInfo != null
                     && !seThTableInfo.IsTableFinishBattle())
                {
                    isInEfactCheck = true;
                }

                // When the message carries justChgState and the owner id is 0, a leaving player is
                // moved back to the invite dictionary instead of being removed.
                bool isJustChgState = false;
                if (receivedJsonData.Keys.Contains("justChgState"))
                {
                    isJustChgState = receivedJsonData["justChgState"].ToBoolean();
                }
                if (receivedJsonData.Keys.Contains("playerInfo")) {
                    OCFastCompetitor competitorInfo = new OCFastCompetitor();
                    JsonData competitorInfoData = receivedJsonData["playerInfo"];
                    setPlayerInfo(competitorInfo, competitorInfoData);
                    
                    // Players are removed only in the init state; during a competition they stay
                    // in the dictionary with the state the server sent.
                    if (RoomState == 0)
                    {
                        if (OwnerViewID != 0)
                        {
                            playerLeave(competitorInfo);
                            callProtocolListener(EventType.DELETE_COMPETITOR, competitorInfoData);
                        }
                        else
                        {
                            if (isJustChgState)
                            {
                                removePlayerInfoDic(competitorInfo,OCFastCompetitorDic);
                                addPrefreshPlayerInfoDic(competitorInfo,OCFastCompetitorInviteDic);
                            }
                            else
                            {
                                playerLeave(competitorInfo);
                                callProtocolListener(EventType.DELETE_COMPETITOR, competitorInfoData);
                            }
                        }
                    }
                    else
                    {
                        addPrefreshPlayerInfoDic(competitorInfo,OCFastCompetitorDic);
                    }
                }

                if (receivedJsonData.Keys.Contains("deckInfo")) {
                    OCFastCompetitionTable tableInfo = new OCFastCompetitionTable();
                    JsonData tableInfoData = receivedJsonData["deckInfo"];
                    setTableInfo(tableInfo, tableInfoData, OCFastCompetitonTableDic);
                    createSortTableList();
                    
                    // The updated tables are also stored under the current round in the history.
                    saveHistotyTable();
                }
                
                // If every table has now finished, the effect waits in needCheckEffectValue for
                // the next state change; otherwise it plays at once.
                if (isInEfactCheck)
                {
                    OCFastCompetitionTable seTableInfo = getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
                    if (seTableInfo != null)
                    {
                        bool isRoundAllFinish = IsAllFinishTable();
                        if (seTableInfo.IsTableFinishBattle())
                        {
                            if (seTableInfo.WinnerViewId == Wizard.PlayerStaticData.UserViewerID)
                            {
                                if (isRoundAllFinish)
                                {
                                    needCheckEffectValue = 1;
                                }
                                else
                                {
                                    checkEffect(true);
                                }
                                
                            }
                            else
                            {
                                if (isRoundAllFinish)
                                {
                                    needCheckEffectValue = 2;
                                }
                                else
                                {
                                    checkEffect(false);
                                }
                            }
                        }
                    }
                }
                
                
                callProtocolListener(EventType.ROOM_INFO);
                break;
            case "kick":
                // The kicked player leaves both dictionaries and DELETE_COMPETITOR listeners
                // receive the player JSON.
                if (receivedJsonData.Keys.Contains("playerInfo")) {
                    OCFastCompetitor competitorInfo = new OCFastCompetitor();

                    JsonData competitorInfoData = receivedJsonData["playerInfo"];
                    setPlayerInfo(competitorInfo, competitorInfoData);
                    playerLeave(competitorInfo);
                    callProtocolListener(EventType.DELETE_COMPETITOR, competitorInfoData);
                }

                if (receivedJsonData.Keys.Contains("deckInfo")) {
                    OCFastCompetitionTable tableInfo = new OCFastCompetitionTable();

                    JsonData tableInfoData = receivedJsonData["deckInfo"];
                    setTableInfo(tableInfo, tableInfoData, OCFastCompetitonTableDic);
                    createSortTableList();
                }

                callProtocolListener(EventType.ROOM_INFO);
                break;

            case "deckChange":
                //座席交換
                bool isInEfactCheckDeckChange = false;
                // Captured before the update, for the same deferred result check as in the
                // playerLeave case.
                OCFastCompetitionTable dcTableInfo = getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
                if (dcTableInfo != null
                     && !dcTableInfo.IsTableFinishBattle())
                {
                    isInEfactCheckDeckChange = true;
                }
                
                
                // Right after fighting begins the table dictionary has been emptied; if it is
                // still empty, this deckChange brings the round's first tables, so the result
                // check is forced.
                if (isNeedTestShowJInjiShiBAI)
                {
                    if (OCFastCompetitonTableDic.Keys.Count <= 0)
                    {
                        isInEfactCheckDeckChange = true;
                    }

  
                }
                
                isNeedTestShowJInjiShiBAI = false;

               
                // Refresh-only: updates players already known and ignores unknown viewer ids.
                if(receivedJsonData.Keys.Contains("playerInfos")) {
                    JsonData playerInfoDatas = receivedJsonData["playerInfos"];
                    setPlayerInfoDic(playerInfoDatas, OCFastCompetitorDic,true);
                }

                // Tables are upserted by id and the current round is saved into the history.
                if (receivedJsonData.Keys.Contains("deckInfos")) {
                    JsonData tableInfoData = receivedJsonData["deckInfos"];
                    setTableListDic(tableInfoData, OCFastCompetitonTableDic);
                    createSortTableList();
                    
                    saveHistotyTable();
                }

                // Watch state is not recalculated while the battle scene is current.
                if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Battle)
                {
                    checkWatchState();
                }
                // A pending isDeckChangeCheckEffect plays the effect at once even when every table
                // has finished; without it, a round where every table finished defers the effect
                // to the next state change.
                if (isInEfactCheckDeckChange || isDeckChangeCheckEffect)
                {
                    OCFastCompetitionTable dhTableInfo = getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
                    if (dhTableInfo != null && dhTableInfo.IsTableFinishBattle())
                    {
                        
                        bool isRoundAllFinish = IsAllFinishTable();
                        if (dhTableInfo.WinnerViewId == Wizard.PlayerStaticData.UserViewerID)
                        {
                            if (isDeckChangeCheckEffect || !isRoundAllFinish)
                            {
                                checkEffect(true);
                            }
                            else
                            {
                                needCheckEffectValue = 1;
                            }
                            
                        }
                        else
                        {
                            if (isDeckChangeCheckEffect || !isRoundAllFinish)
                            {
                                checkEffect(false);
                            }
                            else
                            {
                                needCheckEffectValue = 2;
                            }
                        }
                    }
                }

                // Consumed by this message whether or not an effect played.
                isDeckChangeCheckEffect = false;
                callProtocolListener(EventType.ROOM_INFO);
                break;

            // Offline and comeback replace the player's entry and push the new data into every
            // current table.
            case "playerOffline":
                //player offline
                if (receivedJsonData.Keys.Contains("playerInfo")) {
                    OCFastCompetitor competitorInfo = new OCFastCompetitor();
                    JsonData competitorInfoData = receivedJsonData["playerInfo"];
                    setPlayerInfo(competitorInfo, competitorInfoData);
                    addPrefreshPlayerInfoDic(competitorInfo,OCFastCompetitorDic);
                    callProtocolListener(EventType.ROOM_INFO, null);
                }

                break;

            case "playerComeback":
                //player comeback
                if (receivedJsonData.Keys.Contains("playerInfo")) {
                    OCFastCompetitor competitorInfo = new OCFastCompetitor();
                    JsonData competitorInfoData = receivedJsonData["playerInfo"];
                    setPlayerInfo(competitorInfo, competitorInfoData);
                    addPrefreshPlayerInfoDic(competitorInfo,OCFastCompetitorDic);
                    callProtocolListener(EventType.ROOM_INFO, null);
                }

                break;

            // A successful invitation adds the player to the invite dictionary, where InviteState
            // becomes 0 unless the player is also seated.
            case "reserve":
                //招待成功
                if (receivedJsonData.Keys.Contains("playerInfo")) {
                    OCFastCompetitor competitorInfo = new OCFastCompetitor();
                    JsonData competitorInfoData = receivedJsonData["playerInfo"];
                    setPlayerInfo(competitorInfo, competitorInfoData);
                    playerInvited(competitorInfo);
                    callProtocolListener(EventType.INVITE_COMPETITOR, competitorInfoData);
                }

                if (receivedJsonData.Keys.Contains("deckInfo")) {
                    OCFastCompetitionTable tableInfo = new OCFastCompetitionTable();
                    JsonData tableInfoData = receivedJsonData["deckInfo"];
                    setTableInfo(tableInfo, tableInfoData, OCFastCompetitonTableDic);
                    createSortTableList();
                }
                callProtocolListener(EventType.ROOM_INFO);
                break;

            // Kept for later reads. LEAVE_ROOM is raised when the message has a reason, except for
            // reason 1 when the user is the owner; a message without a reason raises nothing.
            case "roomClose":
                //room消滅
                isReceiveRoomClose = true;
                receiveRoomCloseJsonData = receivedJsonData;
                if (receivedJsonData.Keys.Contains("reason") &&
                    !(receivedJsonData["reason"].ToInt() == 1 && OwnerViewID == PlayerStaticData.UserViewerID))
                {
                    callProtocolListener(EventType.LEAVE_ROOM, receivedJsonData);
                }
                break;

            // Unlike roomClose, every forced leave raises LEAVE_ROOM.
            case "forceToLeave":
                //強制退室
                isReceiveRoomClose = true;
                receiveRoomCloseJsonData = receivedJsonData;
                callProtocolListener(EventType.LEAVE_ROOM, receivedJsonData);
                break;

            case "stateChage":
                //ステート変更
                if (receivedJsonData.Keys.Contains("roundResult"))
                {
                    JsonData roundResult = receivedJsonData.Keys.Contains("roundResult") ? receivedJsonData["roundResult"] : null;
                    // Sets isHasRound8 when the results contain round 8.
                    checkIsHasRound8(roundResult);
                }
                
                
                // Transitions are classified against the old RoomState, which is overwritten only
                // afterwards: 1 is init to fighting, 2 any other non-fighting state to fighting
                // (tables cleared), 3 fighting to any state other than fighting or finished (round
                // end).
                if (receivedJsonData.Keys.Contains("state")) {
                    int changePageType = 0;
                    int tempState = receivedJsonData["state"].ToInt();

                    if (tempState == (int)RoomStateType.ROOM_STATE_ROUND_FINISH)
                    {
                        // Entering round-finish ends any watch recovery.
                        IsWatchRecovery = false;
                    }
                    
                    if (RoomState == (int)RoomStateType.ROOM_STATE_INIT && tempState == (int)RoomStateType.ROOM_STATE_FIGHTING) {
                        changePageType = 1;
                        isDeckChangeCheckEffect = true;
                    } else if (RoomState != (int)RoomStateType.ROOM_STATE_FIGHTING && tempState == (int)RoomStateType.ROOM_STATE_FIGHTING) {
                        changePageType = 2;
                        if (RoomState == (int)RoomStateType.ROOM_STATE_COUNT_DOWN)
                        {
                            isDeckChangeCheckEffect = true;
                        }
                        OCFastCompetitonTableDic.Clear();
                        OCFastCompetitonTableList.Clear();
                    } else if ((RoomState == (int)RoomStateType.ROOM_STATE_FIGHTING) && (tempState != (int)RoomStateType.ROOM_STATE_FIGHTING) && (tempState !=(int)RoomStateType.ROOM_STATE_FINISH)) {
                        changePageType = 3;
                        // At the end of a round the battle room id and mode from that round are
                        // dropped.
                        OCFastJpRoomId = 0;
                        OCFastJpRoomMode = RoomConnectController.PositionMode.NT_NONE;
                        
                    } else if ((RoomState != (int)RoomStateType.ROOM_STATE_FINISH) && (tempState == (int)RoomStateType.ROOM_STATE_FINISH)) {
                      // On reaching the finished state, a user without a table gets the finish
                      // effect: at once on the draw scene, otherwise queued.
                      if (getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID) == null)
                        {
                            if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                            {
                                OCFastEffectManager.GetInstance().playCompetitionFinishEffect();
                            }
                            else
                            {
                                OCFastEffectManager.GetInstance().addEffectDelay(OCFastEffectManager.GetInstance().playCompetitionFinishEffect);
                            }
                        }

                        if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Battle)
                        {
                            removeOCFastNetStatus();
                        }
                    }

                    // Times are read with ToInt and stored as longs; setTimeLeftSecondRoomState
                    // then recomputes the seconds left.
                    RoomState = tempState;
                    OCFastRoomStateTime = receivedJsonData["stateTime"].ToInt();
                    OCFastRoomStateEndTime = receivedJsonData["stateEndTime"].ToInt();
                    setTimeLeftSecondRoomState();


                    // A result effect deferred by playerLeave or deckChange plays now, with value
                    // 1 meaning win; at a round end the history update is flagged for the effect
                    // manager instead of played here.
                    if (needCheckEffectValue != 0)
                    {
                        checkEffect(needCheckEffectValue == 1);
                        needCheckEffectValue = 0;
                        if (changePageType == 3)
                        {
                            OCFastEffectManager.GetInstance().isNeedSetHistory = true;
                        }
                    } else if (changePageType == 3)
                    {
                        
                        // At a round end without a pending result, the history turn effect plays
                        // now, waits for the click-continue effect to finish, or is queued when
                        // another scene is current.
                        if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                        {
                            if (!OCFastEffectManager.GetInstance().isPlayingClickConitnue())
                            {
                                OCFastEffectManager.GetInstance().playTurnEffect(OCFastEffectManager.OCFAST_EFFECT_FUN.OC_SET_HISTORY);
                            }
                            else
                            {
                                OCFastEffectManager.GetInstance().isNeedPlayNextRoundEffect = true;
                            }
                        }
                        else
                        {
                            OCFastEffectManager.GetInstance().addEffectDelay(OCFastEffectManager.GetInstance().playTurnEffect, OCFastEffectManager.OCFAST_EFFECT_FUN.OC_SET_HISTORY);
                        }
                    }
                    
                    // Init to fighting: the start effect plays in the room or hall scenes and the
                    // draw scene opens after it; in other scenes changeScene runs at once. A start
                    // effect already playing gets the scene change as an extra callback.
                    if (changePageType == 1) {
                        System.Action changeScene = () => {
                            if (UIManager.GetInstance().GetCurrentNowSceneNt() != UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                            {
                                GoToOCFastMatchDraw();
                                checkWatchState();
                            }
                            else
                            {
                                callProtocolListener(EventType.ROOM_INFO,receivedJsonData);
                            }
                        };
                        
                        if (UIManager.GetInstance().GetCurrentNowSceneNt() == UIManager.ViewScene.OCFastCompetitionRoom ||
                            UIManager.GetInstance().GetCurrentNowSceneNt() == UIManager.ViewScene.OCFastCompetitionRoomHall)
                        {
                            if (!OCFastEffectManager.GetInstance().isPlayingCompetitionStartEffect())
                            {
                                OCFastEffectManager.GetInstance().playCompetitionStartEffect(null, () =>
                                {
                                    changeScene();
                                }, true, OwnerViewID != 0);
                            }
                            else
                            {
                                OCFastEffectManager.GetInstance().addStartEffectCallBack(() =>
                                {
                                    changeScene();
                                });
                            }
                        }
                        else
                        {
                            changeScene();
                        }
                        // Cleared after changeScene is scheduled; when changeScene ran
                        // synchronously above, it saw the tables before this clear.
                        OCFastCompetitonTableDic.Clear();
                        OCFastCompetitonTableList.Clear();
                        isNeedTestShowJInjiShiBAI = true;
                    } else if (changePageType == 3) {
                        if (UIManager.GetInstance().GetCurrentNowSceneNt() != UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                        {
                            var _tableInfo = GetInstance().getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);

                            if ((_tableInfo != null) && (_tableInfo.WinnerViewId != 0) && (_tableInfo.WinnerViewId == Wizard.PlayerStaticData.UserViewerID))
                            {
                                if ((GameMgr.GetIns().GetBattleCtrl() != null) && (isWatchBattle == true))
                                {
                                    isWatchBattle = false;
                                    IsWatchRecovery = false;
                                    IsReplayBattle = false;
                                    IsChooseToWatchRecovery = false;
                                    returnToOCFastScene();
                                }
                            }
                        }
                        else
                        {
                            callProtocolListener(EventType.ROOM_INFO);
                        }

                        
                    } else {
                        callProtocolListener(EventType.ROOM_INFO);
                    }
                    // The danmaku UI is removed once the room finishes.
                    if (RoomState == (int)RoomStateType.ROOM_STATE_FINISH) {
                        OCFastCompetitionDanmakuUI.RemoveUI();
                    }
                }

                break;

            case "finish":
                //Roomが終る時に呼ばれる、終わったRoom情報を閲覧する時使われる
                if (receivedJsonData.Keys.Contains("playerInfos")) {
                    // Final standings replace the finish dictionary and FINISH_OCFAST listeners
                    // are called.
                    OCFastCompetitorFinishDic.Clear();
                    JsonData competitorInfoData = receivedJsonData["playerInfos"];
                    setPlayerInfoDic(competitorInfoData, OCFastCompetitorFinishDic);
                    callProtocolListener(EventType.FINISH_OCFAST);
                }

                break;
            case "createBattleRoom":
				// Sets OWNER mode and raises CREATE_JP_ROOM once the draw scene is ready: after a
				// scene change if another scene is current, after the pending change if
				// GetCurrentNowSceneNt already reports the draw scene but GetCurrentScene does
				// not, and at once when the draw scene is current and isOCFast16InitEvent is set.
				System.Action gotoCreateJpRoom = () =>
				{
					if (UIManager.GetInstance().GetCurrentNowSceneNt() != UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
					{
						OCFastJpRoomMode = RoomConnectController.PositionMode.OWNER;

						UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();

						param.OnFinishChangeView = () =>
						{
							callProtocolListener(EventType.CREATE_JP_ROOM);
						};

						GoToOCFastMatchDraw(param);
					}
					else
					{
                        if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                        {
                            UIManager.GetInstance().AddFinishChangeViewFuncNt(() =>
                            {
                                OCFastJpRoomMode = RoomConnectController.PositionMode.OWNER;
                                callProtocolListener(EventType.CREATE_JP_ROOM);
                            });
                        }
                        else
                        {
                            if (GetInstance().isOCFast16InitEvent)
                            {
                                OCFastJpRoomMode = RoomConnectController.PositionMode.OWNER;
                                callProtocolListener(EventType.CREATE_JP_ROOM);
                            }
                            else
                            {
                                UIManager.GetInstance().AddFinishChangeViewFuncNt(() =>
                                {
                                    OCFastJpRoomMode = RoomConnectController.PositionMode.OWNER;
                                    callProtocolListener(EventType.CREATE_JP_ROOM);
                                });
                            }
                        }
                    }
                };

                // From the room or hall, the start effect plays first, or the action joins an
                // effect already playing.
                if (UIManager.GetInstance().GetCurrentNowSceneNt() == UIManager.ViewScene.OCFastCompetitionRoomHall ||
                    UIManager.GetInstance().GetCurrentNowSceneNt() == UIManager.ViewScene.OCFastCompetitionRoom)
                {
                    if (!OCFastEffectManager.GetInstance().isPlayingCompetitionStartEffect())
                    {
                        OCFastEffectManager.GetInstance().playCompetitionStartEffect(null, () =>
                        {
                            gotoCreateJpRoom();
                        }, true, OwnerViewID != 0);
                    }
                    else
                    {
                        OCFastEffectManager.GetInstance().addStartEffectCallBack(() =>
                        {
                            gotoCreateJpRoom();
                        });
                    }
                }
                else
                {
                    gotoCreateJpRoom();
                }

                
                break;
            case "enterBattleRoom":
                // VISITOR mode is set before the id is checked, so a message with id 0 still
                // changes the mode and only logs an error.
                OCFastJpRoomMode = RoomConnectController.PositionMode.VISITOR;
                if (receivedJsonData.Keys.Contains("battleRoomID")) {
                    OCFastJpRoomId = receivedJsonData["battleRoomID"].ToInt();
                }

				if (OCFastJpRoomId != 0)
				{
					System.Action gotoEnterJpRoom = () =>
					{
						if (UIManager.GetInstance().GetCurrentNowSceneNt() != UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) {
							UIManager.ChangeViewSceneParam param_ = new UIManager.ChangeViewSceneParam();

							param_.OnFinishChangeView = () => {
								callProtocolListener(EventType.ENTER_JP_ROOM);
							};

							GoToOCFastMatchDraw(param_);
						}
						else {
                            if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                            {
                                UIManager.GetInstance().AddFinishChangeViewFuncNt(() =>
                                {
                                    callProtocolListener(EventType.ENTER_JP_ROOM);
                                });
                            }
                            else
                            {
                                if (GetInstance().isOCFast16InitEvent)
                                {
                                    callProtocolListener(EventType.ENTER_JP_ROOM);
                                }
                                else
                                {
                                    UIManager.GetInstance().AddFinishChangeViewFuncNt(() =>
                                    {
                                        callProtocolListener(EventType.ENTER_JP_ROOM);
                                    });
                                }
                            }
                        }
                    };

                    if (UIManager.GetInstance().GetCurrentNowSceneNt() == UIManager.ViewScene.OCFastCompetitionRoomHall ||
                        UIManager.GetInstance().GetCurrentNowSceneNt() == UIManager.ViewScene.OCFastCompetitionRoom)
                    {
                        if (!OCFastEffectManager.GetInstance().isPlayingCompetitionStartEffect())
                        {
                            OCFastEffectManager.GetInstance().playCompetitionStartEffect(null, () =>
                            {
                                gotoEnterJpRoom();
                            }, true, OwnerViewID != 0);
                        }
                        else
                        {
                            OCFastEffectManager.GetInstance().addStartEffectCallBack(() =>
                            {
                                gotoEnterJpRoom();
                            });
                        }
                    }
                    else
                    {
                        gotoEnterJpRoom();
                    }

                }
                else
                {
                    Debug.LogError("enterBattleRoom room id  is 0 error");
                }
                
                break;
            case "replace":
				// A replace naming this connection's handshake id is ignored; any other, or one
				// received without an agent, shows error 972100, releases the battle room and
				// clears the whole session.
				bool isSameSocket = false;
                if ((received.Keys.Contains("socket")) && (NetworkAgent != null)) {
                    string socketData = received["socket"].ToString();
                    isSameSocket = (NetworkAgent.getHandShakeSid(true) == socketData);
                }

				if (!isSameSocket)
				{
					InitedRoomInfo = true;
					var msgDialog = Wizard.ErrorDialog.Dialog.Create(972100);
					msgDialog.OnClose = () => {
						msgDialog = null;
					};
					releaseJpRoom();
					ClearData();
				}

                break;
            case "error":
				// Errors become dialog numbers by adding 971000: code 305 shows dialog 971305.
				bool isDialogShow = true;
				if (receivedJsonData.Keys.Contains("errorCode")) {
					// Code 303 shows no dialog: it marks the next UpdateWatchRoomInfo to check the
					// result effect and either forces the draw scene to release its battle room
					// and reload watch data or reloads the room over HTTP. The break leaves the
					// case, so the MyPage redirect below is skipped.
					if (receivedJsonData["errorCode"].ToInt() == 303) {
						isNeedCheckEffectWhenUpdate = true;

						if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
						{
							OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.FORCE_RELASE_JPROOM);
							OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.FORCE_UPDATE_WATCHDATA);
						}
						else
						{
							gotoRoomByIdWhenErro(OCFastRoomId);
						}
						break;
					}
					else if (receivedJsonData["errorCode"].ToInt() == 304 &&
						UIManager.GetInstance().GetCurrentNowSceneNt() == UIManager.ViewScene.OCFastCompetitionRoomHall)
					{
						// Code 304 while the room hall is current is recorded in urlErrorCode
						// without a dialog.
						isDialogShow = false;
					}

					int errorNo = receivedJsonData["errorCode"].ToInt() + 971000;
					InitedRoomInfo = true;
					if (isDialogShow)
					{
						var msgDialog = Wizard.ErrorDialog.Dialog.Create(errorNo);
						msgDialog.OnClose = () => {
							msgDialog = null;
						};
					}
					urlErrorCode = errorNo;
				}
				// During a recovery that asked for a scene change, an error sends the user to
				// MyPage.
				if (isNeedChangeSceneAfterRoomInfo)
				{
					UIManager.ChangeViewSceneParam errorParam = new UIManager.ChangeViewSceneParam();
					UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, errorParam);
				}
                break;
            case "comment":
                if (receivedJsonData.Keys.Contains("commentList"))
                {
                    // Comments from the socket count as competitor comments, which
                    // AddDanmakuFromJson filters during battles.
                    Wizard.ToolboxGame.UIManager.StartCoroutine(AddDanmakuFromJson(receivedJsonData["commentList"],true));
                }
                break;
            case "winnerWatchChg":
            {
                if (receivedJsonData.Keys.Contains("canWinnerWatch"))
                {
                    // A changed winner-watch permission is applied to the user's watch state at
                    // once.
                    canWinnerWatch = receivedJsonData["canWinnerWatch"].ToBoolean();
                    checkWatchState();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Reloads the room over HTTP and on success reopens the watch room hall; a room id of 0 does
    /// nothing.
    /// </summary>
    public void gotoRoomByIdWhenErro(int roomId)
    {
        if (roomId != 0)
        {
            OCFastCompetitionRoomInfoTask task = new OCFastCompetitionRoomInfoTask();
            task.SetParameter(roomId,1);
            UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task,
                (result) => {
                    OCFastCompetitionWatchUI.onWatchRoomHall();
                },
                null,
                null,
                true, false, true, true));
        }
    }

    /// <summary>
    /// Set by socket error 303; UpdateWatchRoomInfo uses it to run the result check and skip
    /// checkWatchState, then clears it.
    /// </summary>
    public bool isNeedCheckEffectWhenUpdate = false;

    /// <summary>
    /// Plays the win or loss screen for the user. It first stops any battle room connection still
    /// running, then picks the effect pair from the room state and from whether the user lost by
    /// retiring.
    /// </summary>
    public void checkEffect(bool win)
    {
        OCFastCompetitionTable tInfo = getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
        if (tInfo != null && tInfo.IsTableFinishBattle())
        {
            // With the user's table already decided, a running battle room connection is stopped;
            // the inner coroutine also has its dialogs cleared and the network agent destroyed.
            if (jproomCoroutine2 != null)
            {
                UIManager.GetInstance().StopCoroutine(jproomCoroutine2);
                UIManager.GetInstance().dialogAllClear();
                Wizard.ToolboxGame.DestroyNetworkAgent();
                jproomCoroutine2 = null;
            }
            if (jproomCoroutine != null)
            {
                UIManager.GetInstance().StopCoroutine(jproomCoroutine);
                jproomCoroutine = null;
                UIManager.GetInstance().closeInSceneCenterLoading(true,false);
            }
        }
        
        
        
        // Defaults for a win; the loss branch replaces all of them.
        OCFastEffectManager.OCFAST_CONTINUE_TYPE loseContType = OCFastEffectManager.OCFAST_CONTINUE_TYPE.GO_IN;
        OCFastEffectManager.OCFAST_CONTINUE_TYPE winContType = OCFastEffectManager.OCFAST_CONTINUE_TYPE.GO_IN;
        OCFastEffectManager.OCFAST_EFFECT_FUN leaveDispFunc = OCFastEffectManager.OCFAST_EFFECT_FUN.OC_FINISH;
        OCFastEffectManager.OCFAST_EFFECT_FUN enterDispFunc = OCFastEffectManager.OCFAST_EFFECT_FUN.None;
        OCFastEffectManager.OCFAST_EFFECT_FUN finishDispFunc = OCFastEffectManager.OCFAST_EFFECT_FUN.None;

        var player = GetCompetitor(Wizard.PlayerStaticData.UserViewerID);
        // A loss counts as retiring when the user's PlayerState is 2.
        var isRetire = !win && player != null && player.PlayerState == 2;

        bool isOnlyOneTable = false;
        int totalTable = GetTotalTableNum();
        // A single current table whose table 1 has a winner is the last match, so it is treated
        // like a finished room.
        if (totalTable == 1)
        {
            if (OCFastCompetitonTableDic.ContainsKey(totalTable) && OCFastCompetitonTableDic[totalTable].WinnerViewId != 0)
            {
                isOnlyOneTable = true;
            }
        }
        
        
        if (win)
        {
            winContType = OCFastEffectManager.OCFAST_CONTINUE_TYPE.CHAMPION;
            loseContType = OCFastEffectManager.OCFAST_CONTINUE_TYPE.GO_IN;
            leaveDispFunc = OCFastEffectManager.OCFAST_EFFECT_FUN.OC_FINISH;
            enterDispFunc = OCFastEffectManager.OCFAST_EFFECT_FUN.OC_NEXT_TURN;
        }
        else
        {
            winContType = OCFastEffectManager.OCFAST_CONTINUE_TYPE.RUNNER_UP;
            loseContType = OCFastEffectManager.OCFAST_CONTINUE_TYPE.ELIMINATE;
            leaveDispFunc = isRetire ? OCFastEffectManager.OCFAST_EFFECT_FUN.OC_FINISH_RETIRE : OCFastEffectManager.OCFAST_EFFECT_FUN.OC_FINISH_LOSE;
            enterDispFunc = isRetire ? OCFastEffectManager.OCFAST_EFFECT_FUN.OC_WAITING_RETIRE : OCFastEffectManager.OCFAST_EFFECT_FUN.OC_WAITING;
            finishDispFunc = isRetire ? OCFastEffectManager.OCFAST_EFFECT_FUN.OC_FINISH_HIDE_RETIRE : OCFastEffectManager.OCFAST_EFFECT_FUN.OC_FINISH_HIDE;
        }

        // Finished room or final match: CHAMPION or RUNNER_UP with the leave screen. Fighting:
        // GO_IN or ELIMINATE with the hide screen. Otherwise the next-turn or waiting screen.
        // Example: losing by retiring while fighting plays ELIMINATE with OC_FINISH_HIDE_RETIRE.
        if ((RoomState == (int)RoomStateType.ROOM_STATE_FINISH) || isOnlyOneTable)
        {
            // Each branch plays at once on the draw scene and is otherwise queued with
            // addEffectDelay until it becomes current.
            if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) {
                OCFastEffectManager.GetInstance().playClickConitnueEffect(winContType, leaveDispFunc);
            }else
            {
                OCFastEffectManager.GetInstance().addEffectDelay(OCFastEffectManager.GetInstance().playClickConitnueEffect, winContType, leaveDispFunc);
            }  
        }else if(RoomState == (int)RoomStateType.ROOM_STATE_FIGHTING) {
            if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) {
                OCFastEffectManager.GetInstance().playClickConitnueEffect(loseContType, finishDispFunc);
            }else
            {
                OCFastEffectManager.GetInstance().addEffectDelay(OCFastEffectManager.GetInstance().playClickConitnueEffect, loseContType, finishDispFunc);
            }
        }else {
            if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus) {
                OCFastEffectManager.GetInstance().playClickConitnueEffect(loseContType, enterDispFunc);
            }else
            {
                OCFastEffectManager.GetInstance().addEffectDelay(OCFastEffectManager.GetInstance().playClickConitnueEffect, loseContType, enterDispFunc);
            }
        }

    }

    /// <summary>
    /// Decides whether the user is a spectator. With canWinnerWatch: watching when the user has no
    /// table, lost, or has a finished table. Without it: a table winner stops watching, a user with
    /// no table or who lost watches, and an undecided table means not watching.
    /// </summary>
    public void checkWatchState()
    {
        var tableInfo = GetInstance().getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
        if (canWinnerWatch)
        {
            if (tableInfo == null)
            {
                IsWatchBattle = true;
            }
            else if(tableInfo.WinnerViewId != 0
                    && tableInfo.WinnerViewId !=
                    Wizard.PlayerStaticData.UserViewerID)
            {
                IsWatchBattle = true;
            }
            else
            {
                if (IsPlayerInTableAndRoundFinish(Wizard.PlayerStaticData.UserViewerID))
                {
                    IsWatchBattle = true;
                }
                else
                {
                    IsWatchBattle = false;
                }
            
            }
        }
        else
        {
            if (tableInfo != null && tableInfo.WinnerViewId != 0
                && tableInfo.WinnerViewId == Wizard.PlayerStaticData.UserViewerID)
            {
                if (isWatchBattle)
                {
                    isWatchBattle = false;
                }
            }
            else
            {
                if (tableInfo == null)
                {
                    IsWatchBattle = true;
                }
                else if(tableInfo.WinnerViewId != 0
                        && tableInfo.WinnerViewId !=
                        Wizard.PlayerStaticData.UserViewerID)
                {
                    IsWatchBattle = true;
                }
                else
                {
                    IsWatchBattle = false;
                }
            }
        }
        
    }
    
    
    //---------------------------
    // JSONの変換
    //---------------------------
    public void setPlayerInfo(OCFastCompetitor player, JsonData data) {
        // InviteState at the end is computed from the dictionaries as they are now, before the
        // caller adds or moves the player; the add helpers compute it again afterwards.
        player.ViewerId = data["viewerId"].ToInt();
        player.UserName = data["name"].ToString();
        player.UserEmblemID = data["emblemID"].ToLong();
        player.Degree = data["degreeID"].ToInt();
        player.BattlePoint = data["battlePoint"].ToInt();
        player.setRankInfo(data["rank"].ToInt(), 0);
        player.PlayerState = data["state"].ToInt();
        player.IsOnline = data["isOnline"].ToBoolean();
        player.OCRanking = data["ranking"].ToInt();
        player.MasterPoint = data["masterPoint"].ToInt();
        player.TreeNO = data["NO"].ToInt();
        player.totalDisconnectSec = data["totalDisconnectSec"].ToInt();

        player.InviteState = isPlayerInviting(player.ViewerId) ? 0 : 1;
    }

    /// <summary>
    /// Copies the room fields, derives the zero-based rule and games per table from roomType, and
    /// recomputes the seconds left.
    /// </summary>
    public void setRoomInfo(JsonData receivedRoomInfo) {
        //room情報
        OCFastRoomId = receivedRoomInfo["id"].ToInt();
        OCFastRoomName = receivedRoomInfo["name"].ToString();
        CompetitionRuleReal = receivedRoomInfo["roomType"].ToInt();
        // Sets CompetitionRule and CompetitionNumOneTable from the server room type.
        convertServerRuleTypeToIndex(CompetitionRuleReal);
        OCFastWatchType = (RoomWatchType)receivedRoomInfo["watchType"].ToInt();
        OCFastRoomDeckFormat = Data.ParseApiFormat(receivedRoomInfo["deckFormat"].ToInt());
        CanTalkOnScreen = receivedRoomInfo["canComment"].ToBoolean();
        
        MaxCompetitor = receivedRoomInfo["maxPlayerNum"].ToInt();
        OCFastRoomPass = receivedRoomInfo["passwd"].ToString();
        OwnerViewID = receivedRoomInfo["ownerID"].ToInt();
        
        RoomState = receivedRoomInfo["state"].ToInt();
        OCFastRoomStateTime = receivedRoomInfo["stateTime"].ToInt();
        OCFastRoomStateEndTime = receivedRoomInfo["stateEndTime"].ToInt();

        canWinnerWatch = receivedRoomInfo["canWinnerWatch"].ToBoolean();
        
       setTimeLeftSecondRoomState();

    }

    /// <summary>
    /// Server types 1, 2, 3 give rule index 0, 1, 2 and 1, 3, 5 games per table; any other value
    /// leaves both fields unchanged.
    /// </summary>
    public void convertServerRuleTypeToIndex(int tempRule)
    {
        if (tempRule == 1)
        {
            CompetitionRule = 0;
            CompetitionNumOneTable = 1;
        }else if (tempRule == 2)
        {
            CompetitionRule = 1;
            CompetitionNumOneTable = 3;
        }else if (tempRule == 3)
        {
            CompetitionRule = 2;
            CompetitionNumOneTable = 5;
        }
    }

    /// <summary>
    /// Types outside the three known values fall back to index 0.
    /// </summary>
    public string getRuleTypeStrByType(ROOM_TYPE tempType)
    {
        int tempIndex = 0;
        if (tempType == ROOM_TYPE.NORMAL)
        {
            tempIndex = 0;
        }else if (tempType == ROOM_TYPE.BO3)
        {
            tempIndex = 1;
        }else if (tempType == ROOM_TYPE.BO5)
        {
            tempIndex = 2;
        }

        return Data.SystemText.Get(COMPETITION_RULE[tempIndex]);
    }

    /// <summary>
    /// Seats the player and drops the invitation; InviteState ends as 1 because the player is now
    /// seated.
    /// </summary>
    public void playerEnter(OCFastCompetitor player) {
        addPrefreshPlayerInfoDic(player,OCFastCompetitorDic);
        removePlayerInfoDic(player, OCFastCompetitorInviteDic);
    }

    public void playerInvited(OCFastCompetitor player) {
        addPrefreshPlayerInfoDic(player,OCFastCompetitorInviteDic);
    }

    /// <summary>
    /// Removes the player from both dictionaries; tables keep their reference until the next table
    /// update.
    /// </summary>
    public void playerLeave(OCFastCompetitor player) {
        removePlayerInfoDic(player,OCFastCompetitorDic);
        removePlayerInfoDic(player, OCFastCompetitorInviteDic);
    }

    /// <summary>
    /// Upsert by viewer id, then InviteState is recomputed and the new object is pushed into every
    /// current table so table views show the fresh data.
    /// </summary>
    public void addPrefreshPlayerInfoDic(OCFastCompetitor player, Dictionary<int, OCFastCompetitor> dic) {
        if (!dic.ContainsKey(player.ViewerId)) {
            dic.Add(player.ViewerId, player);
        }
        else {
            dic[player.ViewerId] = player;
        }

        player.InviteState = isPlayerInviting(player.ViewerId) ? 0 : 1;
        
        refreshTablePlayer(player);
    }

    public void refreshTablePlayer(OCFastCompetitor player)
    {
        if (OCFastCompetitonTableDic != null)
        {
            foreach (var table in OCFastCompetitonTableDic.Values)
            {
                table.refreshPlayerInfo(player);
            }
        }
    }
    

    /// <summary>
    /// InviteState is recomputed only when the player was actually removed.
    /// </summary>
    public void removePlayerInfoDic(OCFastCompetitor player, Dictionary<int, OCFastCompetitor> dic) {
        if (dic.ContainsKey(player.ViewerId)) {
            dic.Remove(player.ViewerId);
            player.InviteState = isPlayerInviting(player.ViewerId) ? 0 : 1;
            
        }
    }

    /// <summary>
    /// Builds a competitor for each member of the JSON object. With isOnlyRefresh, unknown viewer
    /// ids are discarded and only existing entries are replaced.
    /// </summary>
    public void setPlayerInfoDic(JsonData playerLists, Dictionary<int, OCFastCompetitor> dic, bool isOnlyRefresh = false) {
        foreach (var key in playerLists.Keys) {
            OCFastCompetitor competitorInfo = new OCFastCompetitor();
            JsonData competitorInfoData = playerLists[key];
            setPlayerInfo(competitorInfo, competitorInfoData);
            if (!dic.ContainsKey(competitorInfo.ViewerId)) {
                if (!isOnlyRefresh)
                {
                    dic.Add(competitorInfo.ViewerId, competitorInfo);
                }
            }
            else {
                dic[competitorInfo.ViewerId] = competitorInfo;
            }

            competitorInfo.InviteState = isPlayerInviting(competitorInfo.ViewerId) ? 0 : 1;

        }
    }

    /// <summary>
    /// Does nothing when the JSON lacks NO. Players are resolved from the current dictionaries, so
    /// they must be filled before the tables, which is the order roomInfo uses.
    /// </summary>
    public void setTableInfo(OCFastCompetitionTable tableInfo, JsonData tableJson, Dictionary<int, OCFastCompetitionTable> dic = null) {
        if (tableJson.Keys.Contains("NO")) {
            tableInfo.TableID = tableJson["NO"].ToInt();
            tableInfo.CompetitorLeftViewId = tableJson["player1"].ToInt();
            tableInfo.CompetitorRightViewId = tableJson["player2"].ToInt();
            tableInfo.WinnerViewId = tableJson["winner"].ToInt();
            tableInfo.BattleRoomId = tableJson["battleRoomID"].ToInt();
            tableInfo.CompetitorLeft = GetAllKindCompetitor(tableInfo.CompetitorLeftViewId);
            tableInfo.CompetitorRight = GetAllKindCompetitor(tableInfo.CompetitorRightViewId);
            

            if (tableJson.Keys.Contains("battleList"))
            {
                tableInfo.SetCompetitionCount(tableJson["battleList"]);
            }

            tableInfo.setPlayersSeatId();

            if (dic != null) {
                if (!dic.ContainsKey(tableInfo.TableID))
                {
                    dic.Add(tableInfo.TableID, tableInfo);
                }
                else
                {
                    dic[tableInfo.TableID] = tableInfo;
                }
            }
        }
    }

    /// <summary>
    /// Saves the current tables under the current round. Skipped in the init state and when the
    /// round is Max (more than four tables). The history holds the same table objects, so later
    /// edits to them show there.
    /// </summary>
    public void saveHistotyTable()
    {
        if (RoomState != (int) RoomStateType.ROOM_STATE_INIT)
        {
            OCFastTreeItem.RoundType type = GetCurrentRoundType();
            if (type != OCFastTreeItem.RoundType.Max)
            {
                if (type == OCFastTreeItem.RoundType.ROUND_8)
                {
                    isHasRound8 = true;
                }
                foreach (var ocFastTable in OCFastCompetitonTableDic.Values)
                {
                    if (!OCFastCompetitonHistoryTableDic.ContainsKey(type))
                    {
                        OCFastCompetitonHistoryTableDic.Add(type, new Dictionary<int, OCFastCompetitionTable>());
                    }

                    if (OCFastCompetitonHistoryTableDic[type].ContainsKey(ocFastTable.TableID))
                    {
                        OCFastCompetitonHistoryTableDic[type][ocFastTable.TableID] = ocFastTable;
                    }
                    else
                    {
                        OCFastCompetitonHistoryTableDic[type].Add(ocFastTable.TableID, ocFastTable);
                    }
                }
            }
        }

    }
    

    /// <summary>
    /// Prepares the next round's empty tables from this round's winners. Example: from the round of
    /// value 8, setType is 4 and tableCount 2; table 1 takes the winners of tables 1 and 3, table 2
    /// those of tables 2 and 4. Existing history entries are left alone.
    /// </summary>
    public void setHistoryNextRoundData(bool isRefreshUI = false)
    {
        if (RoomState != (int) RoomStateType.ROOM_STATE_INIT)
        {
            OCFastTreeItem.RoundType currentType = GetCurrentRoundType();
            if (currentType != OCFastTreeItem.RoundType.Max && currentType != OCFastTreeItem.RoundType.ROUND_2)
            {
                // The next round's value is half the current one; with two tables per four
                // players, tableCount is half of that again.
                OCFastTreeItem.RoundType setType = (OCFastTreeItem.RoundType) ((int) currentType / 2);

                int tableCount = (int) setType / 2;
                
                
                
                if (!OCFastCompetitonHistoryTableDic.ContainsKey(setType))
                {
                    OCFastCompetitonHistoryTableDic.Add(setType, new Dictionary<int, OCFastCompetitionTable>());
                }
                
                for (int i = 1; i <= tableCount; i++)
                {
                    OCFastCompetitionTable tableInfo = null;
                    if (!OCFastCompetitonHistoryTableDic[setType].ContainsKey(i))
                    {
                        tableInfo = new OCFastCompetitionTable();
                        OCFastCompetitonHistoryTableDic[setType].Add(i,tableInfo);
                        tableInfo.TableID = i;
                        tableInfo.BattleRoomId = 0;

                        // For the final the pairing is by adjacent ids, winner of table 1 against
                        // winner of table 2.
                        if (setType == OCFastTreeItem.RoundType.ROUND_2)
                        {
                            if (OCFastCompetitonTableDic.ContainsKey(i))
                            {
                                tableInfo.CompetitorLeftViewId = OCFastCompetitonTableDic[i].WinnerViewId;
                                tableInfo.CompetitorLeft = GetAllKindCompetitor(tableInfo.CompetitorLeftViewId);
                            }

                            if (OCFastCompetitonTableDic.ContainsKey(i + 1))
                            {
                                tableInfo.CompetitorRightViewId = OCFastCompetitonTableDic[i + 1].WinnerViewId;
                                tableInfo.CompetitorRight = GetAllKindCompetitor(tableInfo.CompetitorRightViewId);
                            }
                        }
                        else
                        {
                            
                            
                            // Other rounds pair tables by tree numbers: getRoundTypeNo(1, 1) is 1
                            // and getRoundTypeNo(1, 2) is 3, so tables 1 and 3 feed next table 1.
                            var keyLeft = getRoundTypeNo(i,1);
                            var keyRight = getRoundTypeNo(i,2);
                            if (OCFastCompetitonTableDic.ContainsKey(keyLeft))
                            {
                                tableInfo.CompetitorLeftViewId = OCFastCompetitonTableDic[keyLeft].WinnerViewId;
                                tableInfo.CompetitorLeft = GetAllKindCompetitor(tableInfo.CompetitorLeftViewId);
                            }

                            if (OCFastCompetitonTableDic.ContainsKey(keyRight))
                            {
                                tableInfo.CompetitorRightViewId = OCFastCompetitonTableDic[keyRight].WinnerViewId;
                                tableInfo.CompetitorRight = GetAllKindCompetitor(tableInfo.CompetitorRightViewId);
                            }
                        }
                        
                        tableInfo.setPlayersSeatId();
                    }
                }
                
            }

            if (isRefreshUI)
            {
                callProtocolListener(EventType.ROOM_INFO);
            }
        }
    }

    /// <summary>
    /// Upserts every table in the JSON; tables absent from it are not removed here.
    /// </summary>
    public void setTableListDic(JsonData tableLists, Dictionary<int, OCFastCompetitionTable> dic) {
        foreach (var key in tableLists.Keys) {
            OCFastCompetitionTable tableInfo = new OCFastCompetitionTable();
            JsonData tableInfoData = tableLists[key];
            setTableInfo(tableInfo, tableInfoData, dic);
        }
    }

    
    /// <summary>
    /// Keys that do not parse become 0; only a defined round value equal to 8 sets the flag.
    /// </summary>
    public void checkIsHasRound8(JsonData roundResult)
    {
        foreach (var _strKey in roundResult.Keys)
        {
            int x;
            int.TryParse(_strKey, out x);
            if (Enum.IsDefined(typeof(OCFastTreeItem.RoundType), x))
            {
                if (x == 8)
                {
                    isHasRound8 = true;
                }

            }
        }
    }


    /// <summary>
    /// Rebuilds history from round results. Each match key "a-b" holds two tree numbers; the table
    /// id comes from the first, and the players from playerNOs for that round. Example: key "1-3"
    /// fills table 1 with the viewers at tree numbers 1 and 3.
    /// </summary>
    public void setHistoryTableDic(JsonData roundResult, JsonData playerNOs, Dictionary<OCFastTreeItem.RoundType, Dictionary<int, OCFastCompetitionTable>> dic, bool isClearHistory = false)
    {
        if (isClearHistory)
        {
            dic.Clear();
        }

        OCFastTreeItem.RoundType currentRoundType = GetCurrentRoundType();

        // Results sent as a JSON array instead of an object are skipped.
        if (roundResult != null && !roundResult.IsArray)
        {
            foreach (var _strKey in roundResult.Keys)
            {
                int key;
                int.TryParse(_strKey, out key);

                // Only defined round values at or above the current round's value are taken, which
                // keeps the current round and earlier, larger rounds.
                if (Enum.IsDefined(typeof(OCFastTreeItem.RoundType),key) && currentRoundType <= (OCFastTreeItem.RoundType)key)
                {
                    if (key == 8)
                    {
                        isHasRound8 = true;
                    }
                    
                    // Round value 2 is skipped; that round's tables come from the current table
                    // dictionary.
                    if (key != 2)
                    {
                        if (playerNOs != null && !playerNOs.IsArray && playerNOs.Keys.Contains(_strKey))
                        {
                            foreach (var matchKey in roundResult[_strKey].Keys)
                            {
                                var battleData = roundResult[_strKey][matchKey];
                                string[] matchKeyStr = matchKey.Split('-');
                                int treeNo1 = int.Parse(matchKeyStr[0]);
                                int treeNo2 = int.Parse(matchKeyStr[1]);


                                int tableId = getTableIdByTreeNo(treeNo1);
                                OCFastCompetitionTable ocTableInfo = null;
                                
                                OCFastTreeItem.RoundType setRoundType = (OCFastTreeItem.RoundType)key;
                               
                                    
                                    if (!dic.ContainsKey(setRoundType))
                                    {
                                        dic.Add(setRoundType, new Dictionary<int, OCFastCompetitionTable>());
                                    }

                                    if (dic[setRoundType].ContainsKey(tableId))
                                    {
                                        ocTableInfo = dic[setRoundType][tableId];
                                    }
                                    else
                                    {
                                        ocTableInfo = new OCFastCompetitionTable();
                                        dic[setRoundType].Add(tableId, ocTableInfo);
                                    }
                                
                                    
                                   
                                ocTableInfo.TableID = tableId;

                                if (playerNOs[_strKey].Keys.Contains(matchKeyStr[0]))
                                {
                                    ocTableInfo.CompetitorLeftViewId = playerNOs[_strKey][matchKeyStr[0]].ToInt();
                                }

                                if (playerNOs[_strKey].Keys.Contains(matchKeyStr[1]))
                                {
                                    ocTableInfo.CompetitorRightViewId = playerNOs[_strKey][matchKeyStr[1]].ToInt();
                                }

                                if (battleData.Keys.Contains("winner"))
                                {
                                    ocTableInfo.WinnerViewId = battleData["winner"].ToInt();
                                }

                                // History tables carry no battle room id.
                                ocTableInfo.BattleRoomId = 0;
                                ocTableInfo.CompetitorLeft = GetAllKindCompetitor(ocTableInfo.CompetitorLeftViewId);
                                ocTableInfo.CompetitorRight = GetAllKindCompetitor(ocTableInfo.CompetitorRightViewId);

                                // Both spellings of the battle list key are accepted.
                                if (battleData.Keys.Contains("battleList"))
                                {
                                    ocTableInfo.SetCompetitionCount(battleData["battleList"]);
                                }else if (battleData.Keys.Contains("battle_list"))
                                {
                                    ocTableInfo.SetCompetitionCount(battleData["battle_list"]);
                                }

                                ocTableInfo.setPlayersSeatId();
                            }
                        }
                    }

                    
                }
            }
        }

        
    }

    /// <summary>
    /// Inverse of getRoundTypeNo: tree numbers 1 and 3 give table 1, 2 and 4 give table 2, 5 and 7
    /// give table 3. Example: treeNo 5 gives sIndex 2, parities 0 and 1 differ, so table 3.
    /// </summary>
    public int getTableIdByTreeNo(int treeNo)
    {
        int tableId = 0;
        int sIndex = treeNo / 2;
        if (sIndex % 2 != treeNo % 2)
        {
            tableId = sIndex + 1;
        }
        else
        {
            tableId = sIndex;
        }

        return tableId;
    }

    /// <summary>
    /// Side 1 for the lower tree number of a pair and 2 for the higher: treeNo 1 gives 1, treeNo 3
    /// gives 2.
    /// </summary>
    public int getTableSideByTreeNo(int treeNo)
    {
        int deckSide = 1;
        int sIndex = treeNo / 2;
        if (sIndex % 2 != treeNo % 2)
        {
            deckSide = 1;
        }
        else
        {
            deckSide = 2;
        }

        return deckSide;
    }

    /// <summary>
    /// Undecided tables (winner 0) come first, then decided ones, each group by table id. Example:
    /// table 1 decided and tables 2, 3 open gives 2, 3, 1.
    /// </summary>
    public void createSortTableList()
    {
        OCFastCompetitonTableList.Clear();
        // The list is replaced by a new one; earlier references to the old list see it emptied.
        OCFastCompetitonTableList = OCFastCompetitonTableDic.Values.ToList();

        OCFastCompetitonTableList.Sort(delegate(OCFastCompetitionTable a, OCFastCompetitionTable b)
        {
            //片方終了してたら下へ
            if (a.WinnerViewId == 0 && b.WinnerViewId != 0)
            {
                return -1;
            }
            else if (a.WinnerViewId != 0 && b.WinnerViewId != 0)
            {
                return a.TableID - b.TableID;
            }
            else if (a.WinnerViewId != 0 && b.WinnerViewId == 0)
            {
                return 1;
            }
            else if (a.WinnerViewId == 0 && b.WinnerViewId == 0)
            {
                return a.TableID - b.TableID;
            }

            return 1;
        });
    }

    /// <summary>
    /// Maps a display position to a table id; a position past the end returns the position itself.
    /// </summary>
    public int getSortTableId(int index)
    {
        if (OCFastCompetitonTableList != null && OCFastCompetitonTableList.Count > index)
        {
            return OCFastCompetitonTableList[index].TableID;
        }

        return index;
    }

    public bool isNeedReturn()
    {
        bool isNeed = false;

        // Both the node URL and the token must be set for a return to be possible.
        if (!String.IsNullOrEmpty(GetInstance().OCFastRoomNodeUrl) &&
            !String.IsNullOrEmpty(GetInstance().OCFastToken))
        {
            isNeed = true;
        }

        return isNeed;
    }

    /// <summary>
    /// The flag tells ChangeSceneAfterRoomInfo to move the user into the room once the first
    /// roomInfo arrives.
    /// </summary>
    public void ocfastRecoverBack(bool isNeedChangeScene = false)
    {
        isNeedChangeSceneAfterRoomInfo = isNeedChangeScene;
        UIManager.GetInstance().StartCoroutine(comeBackCo());
    }
    
    /// <summary>
    /// Declines returning to the room; the callback runs on every outcome and result-code popups
    /// are skipped.
    /// </summary>
    public void OCFastRefuseReturn(Action callback) {
        var task = new OCFastCompetitionRefuseReturnTask();
        task.SkipAllCuteResultCodeCheckErrorPopup();
        var networkConnection = Toolbox.NetworkManager.Connect(task, result =>
        {
            callback.Call();
        }, result =>
        {
            callback.Call();
        }, errorNo => {
            callback.Call();
        }, true, false, true, true);
        Toolbox.NetworkManager.StartCoroutine(networkConnection);
    }


    /// <summary>
    /// COMEBACK is emitted after initOcNetWork returns, also when the connection failed.
    /// </summary>
    public IEnumerator comeBackCo()
    {
        yield return UIManager.GetInstance().StartCoroutine(initOcNetWork());
        
        EmitMsg(OCFAST_NOTIFY.COMEBACK);
    }


    /// <summary>
    /// Rebuilds the room socket: destroys the old agents, keeping the battle agent when a battle
    /// room recovery is pending, creates and connects a new one, then waits for it to open before
    /// attaching the message handlers.
    /// </summary>
    public IEnumerator initOcNetWork()
    {
        ToolboxGame.DestroyAllZenvalorNetworkAgent();
        if (GetInstance().RecoverJpRoomId == 0)
        {
            ToolboxGame.DestroyNetworkAgent();
        }

        yield return ToolboxGame.CreateZenvalorRealTimeNetworkAgent(ZenvalorNetworkAgent.ZenvalorSocketType.OC_SERVER);
        NetworkAgent = ToolboxGame.GetNetworkAgent<OCServerZenvalorNetworkAgent>(ZenvalorNetworkAgent.ZenvalorSocketType.OC_SERVER);
        NetworkAgent.OnAck = OnTestAck;
        bool connectFailed = false;
        // Time-outs and the connect failure callback both end the wait below; the time-out handler
        // is replaced with OnConnectTimeoutEvent once the socket is open.
        NetworkAgent.OnConnectTimeoutEvent = (timeoutData) => { connectFailed = true; };
        NetworkAgent.Connect(Wizard.PlayerStaticData.UserViewerID, OCFastRoomId, OCFastToken, () => { connectFailed = true; });
		// Waits until the socket opens, or the connection fails or times out. Handlers are attached only after that, so
		// messages arriving earlier never reach OnReceivedEvent.
		while (true)
		{
			if (NetworkAgent.isOpen())
			{
				break;
			}
			if (connectFailed)
			{
				yield break;
			}
			yield return null;
		}

        NetworkAgent.OnReceivedEvent = OnReceivedEvent;
        NetworkAgent.OnReconnectedEvent = OnReconnectedEvent;
        NetworkAgent.OnConnectTimeoutEvent = OnConnectTimeoutEvent;
        NetworkAgent.OnNtPongEvent = OnNtPongEvent;

        // With a pending recovery the client asks to re-enter its battle room at once.
        if (GetInstance().RecoverJpRoomId != 0)
        {
            EmitMsg(OCFAST_NOTIFY.ENTERBATTLEROOM);
        }
    }
    
    
    /// <summary>
    /// Chooses a scene after roomInfo. During a recovery from outside the room scenes it opens the
    /// owner's room, the hall, or the draw scene; otherwise it only corrects a draw scene that no
    /// longer matches RoomState.
    /// </summary>
    private IEnumerator ChangeSceneAfterRoomInfo()
    {
        while (LoadingRoomUI)
        {
            yield return null;
        }
        
        if (isNeedChangeSceneAfterRoomInfo && !UIManager.GetInstance().GetCurrentScene().ToString().Contains("OCFastCompetition"))
        {
            if (RoomState == (int)RoomStateType.ROOM_STATE_INIT)
            {
                // The room id is compared with the user's viewer id to choose the owner's room
                // over the hall.
                if (Wizard.PlayerStaticData.UserViewerID == OCFastRoomId)
                {
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionRoom);
                }
                else
                {
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionRoomHall);
                }
            }
            else
            {
                GoToOCFastMatchDraw();

               

                // On the draw scene an undecided table and a lost or missing table make the user a
                // spectator; only a won table clears it.
                OCFastCompetitionTable tableInfo = getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
                if (tableInfo != null && tableInfo.WinnerViewId == 0)
                {
                    IsWatchBattle = true;
                }
                else
                {
                    if (tableInfo == null
                        || (tableInfo.WinnerViewId != 0 && tableInfo.WinnerViewId !=
                            Wizard.PlayerStaticData.UserViewerID))
                    {
                        IsWatchBattle = true;
                    }
                    else if (tableInfo.WinnerViewId != 0 && tableInfo.WinnerViewId ==
                             Wizard.PlayerStaticData.UserViewerID)
                    {
                        IsWatchBattle = false;
                    }
                }



            }
        }
        else
        {
            // A competition already running while a room scene shows moves the user to the draw
            // scene.
            if (UIManager.GetInstance().GetCurrentScene().ToString().Contains("OCFastCompetition")
                  && RoomState != (int)RoomStateType.ROOM_STATE_INIT)
            {
                if (UIManager.GetInstance().GetCurrentNowSceneNt() !=
                    UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                {
                    checkWatchState();
                    GoToOCFastMatchDraw();
                }
            }
            else
            {
                // The room went back to init while the draw scene shows: the code waits out the UI
                // lock if that scene is still loading, then opens the owner's room or the hall.
                if (RoomState == (int) RoomStateType.ROOM_STATE_INIT &&
                    UIManager.GetInstance()
                        .GetCurrentNowSceneNt() == UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                {
                    if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                    {
                        while (UIManager.GetInstance().IsLocked())
                        {
                            yield return null;
                        }
                    }

                    if (OwnerViewID == Wizard.PlayerStaticData.UserViewerID)
                    {
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionRoom);
                    }
                    else
                    {
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionRoomHall);
                    }
                }
            }
        }
        
        // Consumed here, after every branch.
        isNeedChangeSceneAfterRoomInfo = false;
        
    }

    
    /// <summary>
    /// Connects the room socket and opens the matching scene; if the socket is not open it closes
    /// the loading indicator and stops. The create or enter message goes out before the scene
    /// change.
    /// </summary>
    IEnumerator JoinRoom(bool isCreateRoom)
	{
		LoadingRoomUI = false;
        UIManager.GetInstance().createInSceneCenterLoading(true,false,true);
        OCBattleDanmakuSocketManager.GetInstance().danmakuRoomID = 0;
        yield return UIManager.GetInstance().StartCoroutine(initOcNetWork());
        if (NetworkAgent == null || !NetworkAgent.isOpen())
        {
            UIManager.GetInstance().closeInSceneCenterLoading(true,false);
            yield break;
        }
        if (isCreateRoom)
        {
			// Holds ChangeSceneAfterRoomInfo until the room scene finishes loading.
			LoadingRoomUI = true;
			if (!OCFastRoomIs_Old) {
				EmitMsg(OCFAST_NOTIFY.CREATEROOM);
			} else {
				EmitMsg(OCFAST_NOTIFY.COMEBACK);
			}
            UIManager.GetInstance()._Footer.InviteIconDisp(false);
            UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
            param.MyPageMenuIndex = MyPageMenu.HOME_INDEX;
            param.OnFinishChangeView = () => {
				LoadingRoomUI = false;
            };
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionRoom, param);
        }
        else
        {
			if (!OCFastRoomIs_Old) {
				EmitMsg(OCFAST_NOTIFY.ENTERROOM);
            UIManager.GetInstance()._Footer.InviteIconDisp(false);
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionRoomHall);
			} else {
				EmitMsg(OCFAST_NOTIFY.COMEBACK);
                UIManager.GetInstance()._Footer.InviteIconDisp(false);
				if (RoomState == (int)RoomStateType.ROOM_STATE_INIT){
					UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionRoomHall);
				}else{
					GoToOCFastMatchDraw();
				}
			}
            
        }
        UIManager.GetInstance().closeInSceneCenterLoading(true,false);
    }

	/// <summary>
	/// Handles of the battle room coroutines; checkEffect stops them when the user's table is
	/// already decided.
	/// </summary>
	private Coroutine jproomCoroutine = null;
    private Coroutine jproomCoroutine2 = null;

    
    /// <summary>
    /// The owner creates the battle room; anyone else enters it when an id and mode are known, as
    /// watcher if isWatch, else as visitor. Otherwise nothing starts.
    /// </summary>
    public void JPRoom(Action callBack, bool isWatch = false,int roomId = 0)
    {
        if (OCFastJpRoomMode == RoomConnectController.PositionMode.OWNER)
        {
            jproomCoroutine = UIManager.GetInstance().StartCoroutine(startCreateJpRoom(callBack));
        }
        else if(OCFastJpRoomId != 0 &&
                OCFastJpRoomMode != RoomConnectController.PositionMode.NT_NONE)
        {
            jproomCoroutine = UIManager.GetInstance().StartCoroutine(startEnterJpRoom(isWatch,OCFastJpRoomId,callBack));
        }
    }

    /// <summary>
    /// Table count from the last non-empty table dictionary, so GetCurrentRoundType can still
    /// answer while the dictionary is empty between rounds.
    /// </summary>
    public int lastTableNum = 0;

    /// <summary>
    /// Battle room recovery data; a nonzero id keeps the battle agent alive in initOcNetWork and
    /// triggers ENTERBATTLEROOM there. ClearRecoverJpRoomData resets all of it.
    /// </summary>
    public int RecoverJpRoomId = 0;
    public string RecoverJpRoomNodeUrl = "";
    public RoomConnectController.PositionMode RecoverJpRoomMode = RoomConnectController.PositionMode.NT_NONE;
    public bool RecoverJpRoomIsCanWatch = false;
    public List<System.Object> RecoverJpRoomOpponentDeckList = new List<object>();
    public bool RecoverJpRoomIsOwnSelectDeck = false;
    public bool isOpponentOnDisconnect = false;
    /// <summary>
    /// Set by initParam from a text entry, else 300.
    /// </summary>
    public int OCFastDefJpRoomOppoDisSec;
    
    /// <summary>
    /// Creates the battle room with the room's deck format and the server room type as battle rule.
    /// The callback runs only on Success, and the handles and loading indicator are cleared in
    /// every case.
    /// </summary>
    public IEnumerator startCreateJpRoom(Action callBack)
    {
        BattleParameter btParameter = new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom,OCFastRoomDeckFormat,TwoPickFormat.None,(RoomConnectController.BattleRule)CompetitionRuleReal);
        RoomConnectController.InitializeParameter rcParameter = new RoomConnectController.InitializeParameter(OCFastJpRoomMode,btParameter,"");
        rcParameter.IsPermitFriendWatch = true;
        rcParameter.IsPermitGuildWatch = true;
        rcParameter.IsEnableTurnSelect = false;
        GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;
        var connectController = new RoomConnectController(rcParameter);
        // The inner coroutine is kept so checkEffect can stop it while connecting.
        jproomCoroutine2 = UIManager.GetInstance().StartCoroutine( connectController.StartConnect(""));
        yield return jproomCoroutine2;

        if (connectController.ConnectRoomResultType == RoomConnectController.ConnectRoomResult.Success)
        {
            if (callBack != null)
            {
                callBack();
            }
        }
		
        jproomCoroutine = null;
        jproomCoroutine2 = null;
        UIManager.GetInstance().closeInSceneCenterLoading(true,false);
    }

    /// <summary>
    /// Enters an existing battle room; OCFastJpRoomMode becomes WATCHER or VISITOR to match, and
    /// the rule is left to the room.
    /// </summary>
    public IEnumerator startEnterJpRoom(bool isWatch,int roomId, Action callBack)
    {
        RoomConnectController.PositionMode _mode =
            isWatch ? RoomConnectController.PositionMode.WATCHER : RoomConnectController.PositionMode.VISITOR;
        OCFastJpRoomMode = _mode;
        BattleParameter btParameter = new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom,OCFastRoomDeckFormat,TwoPickFormat.None,RoomConnectController.BattleRule.None);
        RoomConnectController.InitializeParameter rcParameter = new RoomConnectController.InitializeParameter(_mode,btParameter,roomId.ToString());
        rcParameter.IsPermitFriendWatch = true;
        rcParameter.IsPermitGuildWatch = true;
        rcParameter.IsEnableTurnSelect = false;
        GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;
        var connectController = new RoomConnectController(rcParameter);
        jproomCoroutine2 = UIManager.GetInstance().StartCoroutine(connectController.StartConnect(""));
        yield return jproomCoroutine2;
        
        if (connectController.ConnectRoomResultType == RoomConnectController.ConnectRoomResult.Success)
        {
            if (callBack != null)
            {
                callBack();
            }
        }
		
        jproomCoroutine = null;
        jproomCoroutine2 = null;
        UIManager.GetInstance().closeInSceneCenterLoading(true,false);
        
    }

    /// <summary>
    /// Games per table from CompetitionRule, 1, 3 or 5.
    /// </summary>
    public int GetCompetitionTotalGame()
    {
        return COMPETITION_RULE_NUM[CompetitionRule];
    }

    public string GetCompetitionTypeString()
    {
        return COMPETITION_TYPE[CompetitionType];
    }
	
	public string GetCompetitionRuleString()
    {
        return Data.SystemText.Get(COMPETITION_RULE[CompetitionRule]);
    }
	
	public string GetWatchTypeString()
    {
        return WATCH_TYPE[(int)OCFastWatchType];
    }

    public string GetCompetitionTalkString()
    {
        if (CanTalkOnScreen)
        {
           return Data.SystemText.Get("Nt_Offline_013");
        }
        else
        {
            return Data.SystemText.Get("Nt_Offline_014");
        }
    }

    /// <summary>
    /// Resets the room locally for a new competition and creates (maxCompetitor + 1) / 2 empty
    /// tables: 7 seats and 8 seats both give 4 tables.
    /// </summary>
    public void InitCompetition(int maxCompetitor, int competitionType, int competitionRule, bool canTalk)
    {
        CurCompetitor = 0;
        MaxCompetitor = maxCompetitor;
        CompetitionType = competitionType;
        CompetitionRule = competitionRule;
        CanTalkOnScreen = canTalk;
        OCFastCompetitorDic.Clear();
        OCFastCompetitonTableDic.Clear();
        isHasRound8 = false;
        OCFastCompetitonHistoryTableDic.Clear();
        lastTableNum = 0;
        OCFastCompetitorFinishDic.Clear();

        int tableEmptyNum = (maxCompetitor + 1) / 2;

        for (int i = 1; i <= tableEmptyNum; i++) {
            OCFastCompetitionTable table = new OCFastCompetitionTable(i, null, null);
            OCFastCompetitonTableDic.Add(i, table);
        }
        createSortTableList();
    }

    /// <summary>
    /// Same table number as getDeckNoBySeatId: seat 5 gives 2 + 1 = 3.
    /// </summary>
    public OCFastCompetitionTable GetCompetitionBySeatID(int seatID) {
        int tableID = seatID / 2 + seatID % 2;
        return GetCompetition(tableID);
    }
    
    /// <summary>
    /// Odd seats read the table's left competitor and even seats the right one; null when the table
    /// does not exist.
    /// </summary>
    public OCFastCompetitor GetCompetitorBySeatID(int seatID) {
        OCFastCompetitor competitor = null;

        int tableID = seatID / 2 + seatID % 2;
        OCFastCompetitionTable tempTable = GetCompetition(tableID);
        int deckSide = getDeckSideBySeatId(seatID);

        if (tempTable != null) {
            if (deckSide == 1) {
                competitor = tempTable.CompetitorLeft;
            }
            else {
                competitor = tempTable.CompetitorRight;
            }
        }

        return competitor;
    }

    public OCFastCompetitionTable GetCompetition(int tableId)
    {
        
        if (OCFastCompetitonTableDic.ContainsKey(tableId))
        {
            return OCFastCompetitonTableDic[tableId];
        }

        return null;
    }

    /// <summary>
    /// The current round reads the live tables and any other round the history; when the round is
    /// Max only live tables are used.
    /// </summary>
    public OCFastCompetitionTable GetTreeCompetition(OCFastTreeItem.RoundType type,int tableId)
    {
        
        OCFastTreeItem.RoundType currentRoundType = GetCurrentRoundType();
        if (currentRoundType != OCFastTreeItem.RoundType.Max)
        {
            if (type == currentRoundType)
            {
                if (OCFastCompetitonTableDic.ContainsKey(tableId))
                {
                    return OCFastCompetitonTableDic[tableId];
                }
            }
            else
            {
                if (OCFastCompetitonHistoryTableDic.ContainsKey(type) &&
                    OCFastCompetitonHistoryTableDic[type].ContainsKey(tableId))
                {
                    return OCFastCompetitonHistoryTableDic[type][tableId];
                }
            }
        }
        else
        {
            if (OCFastCompetitonTableDic.ContainsKey(tableId))
            {
                return OCFastCompetitonTableDic[tableId];
            }
        }

        return null;
    }

    /// <summary>
    /// Round value for the current table count, with lastTableNum used while no tables exist.
    /// Starting from ROUND_2's value and doubling below 16, the first value whose half is at least
    /// the count wins: 3 tables give 8. More than four tables give Max.
    /// </summary>
    public OCFastTreeItem.RoundType GetCurrentRoundType()
    {
        int totalNum = GetTotalTableNum();

        if (totalNum == 0)
        {
            totalNum = lastTableNum;
        }
        else
        {
            // Side effect: lastTableNum follows the last non-empty count.
            lastTableNum = totalNum;
        }

        OCFastTreeItem.RoundType type = OCFastTreeItem.RoundType.ROUND_2;

        int checkRound = (int) type;
        if (totalNum <= 4)
        {
            while (checkRound < 16)
            {
                if (totalNum <= checkRound / 2)
                {
                    type = (OCFastTreeItem.RoundType) checkRound;
                    break;
                }

                checkRound *= 2;
            }
        }
        else
        {
            type = OCFastTreeItem.RoundType.Max;
        }

        return type;
    }

    /// <summary>
    /// Tree number of a seat. Left side: 2 * deck - 2 + deck % 2; right side: 2 * deck + deck % 2.
    /// Deck 1 gives 1 and 3, deck 2 gives 2 and 4, deck 3 gives 5 and 7.
    /// </summary>
    public int getRoundTypeNo(int deck_no, int deck_side)
    {
        int retNo = 1;
        
        if (deck_side == 1)
        {
            retNo = 2 * deck_no - 2 + deck_no % 2;
        }
        else
        {
            retNo = 2 * deck_no + (int)deck_no % 2;
        }

        return retNo;
    }
    
    /// <summary>
    /// Requires a non-null competitor; nothing happens when the table does not exist, and an
    /// existing dictionary entry for the viewer is kept.
    /// </summary>
    public void AddCompetitorLeft(int tableID, OCFastCompetitor competitorLeft) {
        if (OCFastCompetitonTableDic.ContainsKey(tableID)) {
            OCFastCompetitonTableDic[tableID].CompetitorLeft = competitorLeft;
            int viewerID = competitorLeft.ViewerId;
            if (!OCFastCompetitorDic.ContainsKey(viewerID))
            {
                OCFastCompetitorDic.Add(viewerID,competitorLeft);
            }
        }
    }

    public void AddCompetitorRight(int tableID, OCFastCompetitor competitorRight) {
        if (OCFastCompetitonTableDic.ContainsKey(tableID)) {
            OCFastCompetitonTableDic[tableID].CompetitorRight = competitorRight;
            int viewerID = competitorRight.ViewerId;
            if (!OCFastCompetitorDic.ContainsKey(viewerID))
            {
                OCFastCompetitorDic.Add(viewerID,competitorRight);
            }
        }
    }
    
    /// <summary>
    /// Odd seats go left and even seats right on table seat / 2 + seat % 2.
    /// </summary>
    public void AddCompetitor(int seatID, OCFastCompetitor competitor) {
        int tableID = seatID / 2 + seatID % 2;
        if (seatID % 2 > 0) {
            AddCompetitorLeft(tableID, competitor);
        }
        else {
            AddCompetitorRight(tableID, competitor);
        }
    }
    
    /// <summary>
    /// Either side may be null and is then stored as an empty seat; only non-null players are added
    /// to the dictionary.
    /// </summary>
    public void AddCompetitor(int tableID ,OCFastCompetitor competitorLeft, OCFastCompetitor competitorRight) {
        if (OCFastCompetitonTableDic.ContainsKey(tableID)) {
            var tableInfo = OCFastCompetitonTableDic[tableID];
            tableInfo.CompetitorLeft = competitorLeft;
            tableInfo.CompetitorRight = competitorRight;

            if (competitorLeft != null)
            {
                int viewerID = competitorLeft.ViewerId;
                if (!OCFastCompetitorDic.ContainsKey(viewerID))
                {
                    OCFastCompetitorDic.Add(viewerID,competitorLeft); 
                }
            }
            
            if (competitorRight != null)
            {
                int viewerID = competitorRight.ViewerId;
                if (!OCFastCompetitorDic.ContainsKey(viewerID))
                {
                    OCFastCompetitorDic.Add(viewerID,competitorRight);
                }
            }
        }
    }

    /// <summary>
    /// Empties the seat; with isRemoveCompetitor false the player stays in the seated dictionary.
    /// </summary>
    public void RemoveCompetitor(int seatID, bool isRemoveCompetitor = true) {
        int tableID = seatID / 2 + seatID % 2;
        if (OCFastCompetitonTableDic.ContainsKey(tableID)) {
            OCFastCompetitionTable tableInfo = OCFastCompetitonTableDic[tableID];
            if (seatID % 2 > 0) {
                if (tableInfo.CompetitorLeft != null)
                {
                    int viewerID = tableInfo.CompetitorLeft.ViewerId;
                    if (isRemoveCompetitor && OCFastCompetitorDic.ContainsKey(viewerID))
                    {
                        OCFastCompetitorDic.Remove(viewerID);
                    }
                }
                tableInfo.CompetitorLeft = null;
            }
            else {
                if (tableInfo.CompetitorRight != null)
                {
                    int viewerID = tableInfo.CompetitorRight.ViewerId;
                    if (isRemoveCompetitor && OCFastCompetitorDic.ContainsKey(viewerID))
                    {
                        OCFastCompetitorDic.Remove(viewerID);
                    }
                }
                tableInfo.CompetitorRight = null;
            }
        }
    }

    /// <summary>
    /// Sends STARTFIGHT, asking for confirmation first when a seat is empty or a player is still
    /// invited; the empty seat message takes precedence.
    /// </summary>
    public void startFight() {
        
        string dialogStr = "";

        bool isPlayerNotFinish = false;
        int tableEmptyNum = (MaxCompetitor + 1) / 2;

        // Fewer tables than (MaxCompetitor + 1) / 2 also counts as unfilled.
        if (OCFastCompetitonTableDic.Keys.Count < tableEmptyNum)
        {
            isPlayerNotFinish = true;
        }
        else
        {
            foreach (var ocTable in OCFastCompetitonTableDic.Values)
            {
                if (ocTable.IsTableHasEmptySeat())
                {
                    isPlayerNotFinish = true;
                    break;
                }
            }
        }
        
        if (isPlayerNotFinish)
        {
            dialogStr = "Nt_Offline_231";
        }
        else
        {
            bool isPlayerInviting = false;
            foreach (var player in GetAllCompetitorDic().Values)
            {
                if (player.InviteState == 0)
                {
                    isPlayerInviting = true;
                    break;
                }
            }
            
            if (isPlayerInviting)
            {
                dialogStr = "Nt_Offline_232";
            }
        }
        
        Action emitStart = () => {
            EmitMsg(OCFAST_NOTIFY.STARTFIGHT);
        };
        
        if (!String.IsNullOrEmpty(dialogStr))
        {
            DialogBase selectCompetitorSureDialog = UIManager.GetInstance().CreateDialogClose(false);
            selectCompetitorSureDialog.SetSize(DialogBase.Size.S);
            selectCompetitorSureDialog.SetText(Data.SystemText.Get(dialogStr), false);
            selectCompetitorSureDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
            selectCompetitorSureDialog.SetButtonText(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("Common_0005"));
            selectCompetitorSureDialog.onPushButton1 = () => {
                emitStart();
            };
        }
        else
        {
            emitStart();
        }
    }

    /// <summary>
    /// Clears watch progress and danmaku state before returning to the draw scene.
    /// </summary>
    public void returnToOCFastScene(UIManager.ChangeViewSceneParam param = null)
    {
        watchRecoveryProgress = 0.0f;
        OCBattleDanmakuSocketManager.GetInstance().ClearData();
        GoToOCFastMatchDraw(param);
    }
    

    /// <summary>
    /// Goes to the draw scene after BattleEndCoroutin ends any battle. Inside the danmaku socket, a
    /// notice dialog comes first unless one is showing or the battle loading screen is up.
    /// </summary>
    public void GoToOCFastMatchDraw(UIManager.ChangeViewSceneParam param = null)
    {
        if (OCBattleDanmakuSocketManager.GetInstance().IsInOCDanmakuSocket())
        {
            if (OCBattleDanmakuSocketManager.GetInstance().showingDailog == false && !UIManager.GetInstance().IsShowingOCLoadingBattle())
            {
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

                dialog.SetSize(DialogBase.Size.S);
                dialog.SetText(Data.SystemText.Get("Nt_Offline_151"), false);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                dialog.OnClose = delegate()
                {
                    UIManager.GetInstance().StartCoroutine(BattleEndCoroutin(delegate()
                    {
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus, param);
                    }));
                };
            }
            else
            {
                UIManager.GetInstance().StartCoroutine(BattleEndCoroutin(delegate ()
                {
                    Wizard.ToolboxGame.UIManager.CloseOCLoadingBattle();
                    UIManager.GetInstance().CloseInSceneLoadingBattle();
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus, param);
                }));
            }
        }
        else
        {
            Wizard.ToolboxGame.UIManager.CloseOCLoadingBattle();
            UIManager.GetInstance().StartCoroutine(BattleEndCoroutin(delegate ()
            {
                UIManager.GetInstance().CloseInSceneLoadingBattle();
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus, param);
            }));
        }
    }

    /// <summary>
    /// Waits a frame, then for any battle load to end, stops a replay and its room agent, ends the
    /// battle, drops the watch room info, and only then runs the callback.
    /// </summary>
    public IEnumerator BattleEndCoroutin(Action callback)
    {
        yield return null;

        if (BattleManagerBase.GetIns() != null)
        {
            SBattleLoad battleLoad = BattleManagerBase.GetIns().SBattleLoad;

            while (battleLoad != null && !battleLoad.isLoadEnd)
            {
                yield return null;
            }

            NetworkReplayBattleMgr replayBattleMgr = BattleManagerBase.GetIns() as NetworkReplayBattleMgr;
            if (replayBattleMgr != null && replayBattleMgr.ReplayController != null)
            {
                replayBattleMgr.ReplayController._replayDataHandler.Stop();
                BattleCoroutine.GetInstance().StopAllCoroutines();

                if (Wizard.ToolboxGame.RealTimeNetworkAgent != null)
                {
                    Wizard.ToolboxGame.RealTimeNetworkAgent.DestroyObj(RealTimeNetworkAgent.DESTROY_OBJECT_LOG.Room);
                }
            }

            if (GameMgr.GetIns().GetBattleCtrl() != null)
            {
                yield return GameMgr.GetIns().GetBattleCtrl().BattleEnd();
            }
        }

        if (RoomBase.IsConnectControllerActive() && RoomBase.ConnectController.IsWatch == true)
        {
            Wizard.RoomMatch.RoomBase.DestroyMyRoomInfo();
        }

        callback();
    }

    /// <summary>
    /// Formats seconds: 3725 gives "01: 02: 05", 125 gives "02:  05", 7 gives "07", and 0 gives an
    /// empty string.
    /// </summary>
    public string getLeftTimeString(int duration)
    {
        string timeStr = "";
        TimeSpan timeSpan = new TimeSpan(0, 0, System.Convert.ToInt32(duration));
        if (timeSpan.Hours > 0)
        {
            timeStr = timeSpan.Hours.ToString("00") + ": " + timeSpan.Minutes.ToString("00") + ": " + timeSpan.Seconds.ToString("00");
        }
        if (timeSpan.Hours == 0 && timeSpan.Minutes > 0)
        {
            timeStr = timeSpan.Minutes.ToString("00") + ":  " + timeSpan.Seconds.ToString("00");
        }
        if (timeSpan.Hours == 0 && timeSpan.Minutes == 0)
        {
            if (timeSpan.Seconds != 0)
            {
                timeStr = timeSpan.Seconds.ToString("00");
            }
            else
            {
                timeStr = "";
            }
        }

        return timeStr;
    }

    /// <summary>
    /// Resets the battle room connection and then releases the room; without a controller it just
    /// yields one frame.
    /// </summary>
    public IEnumerator releaseJpRoomCoAfterBattle()
    {
		if (RoomBase.ConnectController != null)
		{
			isClosingRoom = true;
			yield return UIManager.GetInstance().StartCoroutine(RoomBase.ConnectController.ReSetConnectCoroutine(null));
			GetInstance().releaseJpRoom();
		}
		else
		{
			yield return null;
		}
    }
		
    /// <summary>
    /// Destroys the battle room only after a return from battle or while watching; otherwise the
    /// connection stays.
    /// </summary>
    public void releaseJpRoom() 
    {
		if (RoomBase.ConnectController != null)
		{
			Action destroyRoom = () =>
			{
				UIManager.GetInstance().StartCoroutine(RoomBase.DestoryMyRoomInfoCoroutineNt());
				OCFastJpRoomMode = RoomConnectController.PositionMode.NT_NONE;
			};
			if (RoomBase.getIsReturnFromBattleNt() == true) {
				destroyRoom();
				RoomBase.OnSoftwareReset();
			} else if(IsWatchBattle)
			{
				destroyRoom();
				RoomBase.OnSoftwareReset();
			}
		}
    }
	/// <summary>
	/// Destroys the battle room without the conditions or the software reset of releaseJpRoom.
	/// </summary>
	public void releaseJpRoomDirect(){
		if (RoomBase.ConnectController != null)
		{
			UIManager.GetInstance().StartCoroutine(RoomBase.DestoryMyRoomInfoCoroutineNt());
			OCFastJpRoomMode = RoomConnectController.PositionMode.NT_NONE;
		}
	}

        
    
    /// <summary>
    /// Opens a watch-mode connection to a battle room after the user picks plain watching or watch
    /// recovery. A table winner whose PlayerState is not 3 is refused while the battles left in the
    /// round are at or below WATCH_LIMIT.
    /// </summary>
    public void WatchRoom(int roomid,int ownerID)
    {
        OCFastCompetitionTable tableInfo = GetInstance().getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
        
        OCFastCompetitor reCompetitor = GetInstance().GetCompetitor(Wizard.PlayerStaticData.UserViewerID);
        bool isRetiredPlayer = false;
        if (reCompetitor != null && reCompetitor.PlayerState == 3)
        {
            isRetiredPlayer = true;
        }
        
        if (IsInOCFastCompetition() && tableInfo != null && 
            tableInfo.WinnerViewId != 0 &&
            tableInfo.WinnerViewId == Wizard.PlayerStaticData.UserViewerID &&
            GetTotalBattleLeft() <= WATCH_LIMIT && !isRetiredPlayer
            )
        {
            DialogBase closeWatch = UIManager.GetInstance().CreateDialogClose(false);
            closeWatch.SetSize(DialogBase.Size.S);
            closeWatch.SetText(Wizard.Data.SystemText.Get("Nt_Offline_155"), false);
            closeWatch.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            closeWatch.SetPanelDepth(9999);
            return;
        }


            // Watchers connect with Format.Max and Bo1; the owner id is kept both in the
            // parameters and in WatchOwnerID.
            Action watch = () =>  {
                RoomConnectController.InitializeParameter param = new RoomConnectController.InitializeParameter
                (RoomConnectController.PositionMode.WATCHER,
                    new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom,
                        Format.Max,
                        TwoPickFormat.None,
                        RoomConnectController.BattleRule.Bo1),
                    roomid.ToString());
                param.IsOfflineWatch = true;
                param.WatchOwnerID = ownerID;
                WatchOwnerID = ownerID;
                Toolbox.NetworkManager.StartCoroutine( JoinRoomWatch(param) );
            };

            // Reset before the dialog; the second button sets IsChooseToWatchRecovery to true.
            IsWatchRecovery = false;

            DialogBase recoveryDialog = UIManager.GetInstance().CreateDialogClose(false);
            recoveryDialog.SetSize(DialogBase.Size.S);
            recoveryDialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Offline_158"));
            recoveryDialog.SetText(Wizard.Data.SystemText.Get("Nt_Offline_159"), false);
            recoveryDialog.AddButton(DialogBase.ButtonType.Blue, true, Wizard.Data.SystemText.Get("Nt_Offline_161"));
            recoveryDialog.AddButton(DialogBase.ButtonType.Yellow, true, Wizard.Data.SystemText.Get("Nt_Offline_160"));
            recoveryDialog.SetButtonDelegate(
                () => { GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE); IsChooseToWatchRecovery = false; watch(); }, 
                () => { GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE); IsChooseToWatchRecovery = true; watch();  }, 
                null, 
                null, 
                null
            );
		
            recoveryDialog.SetPanelDepth(9999);
        
    }

    /// <summary>
    /// Connects as watcher and opens the Room scene only on Success; the loading indicator closes
    /// either way.
    /// </summary>
    public IEnumerator JoinRoomWatch(RoomConnectController.InitializeParameter param)
    {
        UIManager.GetInstance().createInSceneCenterLoading(true,false,true);
        GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;
        var connectController = new RoomConnectController(param);
        yield return UIManager.GetInstance().StartCoroutine(connectController.StartConnect(""));

        if (connectController.ConnectRoomResultType == RoomConnectController.ConnectRoomResult.Success)
        {
            UIManager.GetInstance()._Footer.InviteIconDisp(false);
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Room);
        }
        UIManager.GetInstance().closeInSceneCenterLoading(true,false);
    }

    /// <summary>
    /// Applies a room detail fetched over HTTP, as the watch screens do, in place of socket
    /// messages. Transition effects are compared against the old RoomState before the fields are
    /// overwritten, then every dictionary is rebuilt.
    /// </summary>
    public void UpdateWatchRoomInfo(bool needReturnHall = true)
    {
        bool isInEfactCheck = false;
        // The result check runs only after error 303, and only if the user's table was undecided
        // before this update.
        if (isNeedCheckEffectWhenUpdate)
        {
            OCFastCompetitionTable seTableInfo = getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
            if (seTableInfo != null && !seTableInfo.IsTableFinishBattle())
            {
                isInEfactCheck = true;
            }
        }

        var roomData = OCFastCompetitionRoomDetail.CurRoomDetail;
        var roomState = (int)roomData.state;

        // Fighting to a state other than fighting or finished is a round end: the history effect
        // plays or is queued.
        if (RoomState == (int) RoomStateType.ROOM_STATE_FIGHTING && roomState != (int) RoomStateType.ROOM_STATE_FIGHTING &&
            roomState != (int) RoomStateType.ROOM_STATE_FINISH)
        {
            OCFastEffectManager.GetInstance().isNeedSetHistory = true;
            if(UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus){
				
                OCFastEffectManager.GetInstance().playTurnEffect(OCFastEffectManager.OCFAST_EFFECT_FUN.OC_SET_HISTORY);

			}else{

                 OCFastEffectManager.GetInstance().addEffectDelay(OCFastEffectManager.GetInstance().playTurnEffect, OCFastEffectManager.OCFAST_EFFECT_FUN.OC_SET_HISTORY);
			}
            

        }else if (RoomState != (int) RoomStateType.ROOM_STATE_FINISH && roomState == (int) RoomStateType.ROOM_STATE_FINISH)
        {
            if (getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID) == null)
            {
                if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
                {
                    OCFastEffectManager.GetInstance().playCompetitionFinishEffect();
                }
                else
                {
                    OCFastEffectManager.GetInstance().addEffectDelay(OCFastEffectManager.GetInstance().playCompetitionFinishEffect);
                }
            }
        }

        RoomState = (int) roomData.state;
        OCFastRoomId = roomData.id;
        OCFastRoomName = roomData.name;
        CompetitionRuleReal = (int) roomData.room_type;
        convertServerRuleTypeToIndex(CompetitionRuleReal); 
        OCFastWatchType = roomData.watch_type;
        OCFastRoomDeckFormat = roomData.deck_format;
        CanTalkOnScreen = roomData.can_comment;
        MaxCompetitor = roomData.max_player_num;
        OCFastRoomPass = "";
        OwnerViewID = roomData.owner_id;
        OCFastRoomStateTime = roomData.state_time;
        OCFastRoomStateEndTime = roomData.state_end_time;
        setTimeLeftSecondRoomState();

        OCFastCompetitorDic.Clear();
        OCFastCompetitorInviteDic.Clear();
        OCFastCompetitonTableDic.Clear();
        OCFastCompetitorFinishDic.Clear();

        lastTableNum = 0;
        
        // The finish dictionary was just cleared, so this is true exactly when the room is
        // finished, and the final standings are then filled from the players.
        bool isForceRefresh = false;
        if (RoomState == (int) RoomStateType.ROOM_STATE_FINISH && OCFastCompetitorFinishDic != null && OCFastCompetitorFinishDic.Keys.Count <= 0)
        {
            isForceRefresh = true;
        }

        foreach (var player in roomData.players.Keys)
        {
            OCFastCompetitor competitorInfo = roomData.players[player];
            if (!OCFastCompetitorDic.ContainsKey(competitorInfo.ViewerId))
            {
                OCFastCompetitorDic.Add(competitorInfo.ViewerId, competitorInfo);
            }
            else
            {
                OCFastCompetitorDic[competitorInfo.ViewerId] = competitorInfo;
            }

            competitorInfo.InviteState = isPlayerInviting(competitorInfo.ViewerId) ? 0 : 1;
            
            if (isForceRefresh)
            {
                addPrefreshPlayerInfoDic(competitorInfo,OCFastCompetitorFinishDic);
            }
        }


        foreach (var player in roomData.reserve_players.Keys)
        {
            OCFastCompetitor competitorInfo = roomData.reserve_players[player];
            if (!OCFastCompetitorInviteDic.ContainsKey(competitorInfo.ViewerId))
            {
                OCFastCompetitorInviteDic.Add(competitorInfo.ViewerId, competitorInfo);
            }
            else
            {
                OCFastCompetitorInviteDic[competitorInfo.ViewerId] = competitorInfo;
            }
            
            competitorInfo.InviteState = isPlayerInviting(competitorInfo.ViewerId) ? 0 : 1;
        }

        // Table objects from the room detail are used as they are; their players are not
        // re-resolved here.
        foreach (var table in roomData.current_encounter.Keys)
        {
            OCFastCompetitionTable tableInfo = roomData.current_encounter[table];
            if (!OCFastCompetitonTableDic.ContainsKey(tableInfo.TableID))
            {
                OCFastCompetitonTableDic.Add(tableInfo.TableID, tableInfo);
            }
            else
            {
                OCFastCompetitonTableDic[tableInfo.TableID] = tableInfo;
            }
        }
        
        // History is rebuilt from the round results; next-round placeholders are added only
        // outside fighting and when no history effect is pending.
        setHistoryTableDic(roomData.round_result,roomData.player_nos,OCFastCompetitonHistoryTableDic,true);
        if (!OCFastEffectManager.GetInstance().isNeedSetHistory && RoomState != (int)RoomStateType.ROOM_STATE_FIGHTING)
        {
            setHistoryNextRoundData(false);
        }
       
        createSortTableList();

        // Skipped on the error-303 path and in the battle scene.
        if (IsInOCFastCompetition() && UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Battle &&
            !isNeedCheckEffectWhenUpdate)
        {
            checkWatchState();
        }

        // A spectator in a running competition is moved to the draw scene unless already there or
        // inside the danmaku socket.
        if (needReturnHall &&
            UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus &&
            RoomState >= (int) RoomStateType.ROOM_STATE_FIGHTING && IsWatchBattle &&
            !OCBattleDanmakuSocketManager.GetInstance().IsInOCDanmakuSocket())
        {
            GoToOCFastMatchDraw();
            
            
        }

        if (isInEfactCheck)
        {
            OCFastCompetitionTable ttableInfo = getTableInfoByViewId(Wizard.PlayerStaticData.UserViewerID);
            if (ttableInfo != null)
            {
                bool isAllFinish = IsAllFinishTable();
                if (ttableInfo.IsTableFinishBattle())
                {
                    if (ttableInfo.WinnerViewId == Wizard.PlayerStaticData.UserViewerID)
                    {
                        checkEffect(true);
                    }
                    else
                    {
                        checkEffect(false);
                    }
                }
            }
        }

        // The error-303 flag is consumed by this update.
        isNeedCheckEffectWhenUpdate = false;

    }
    
    /// <summary>
    /// The enum value indexes NOTIFY_TO_URI; with no agent the message is dropped without notice.
    /// </summary>
    public void EmitMsg(OCFAST_NOTIFY notify, Dictionary<string, object> sendData = null) {
        string emitUri = NOTIFY_TO_URI[(int) notify];

        if (NetworkAgent != null)
        {
            NetworkAgent.EmitMsgPack(emitUri, RealTimeNetworkAgent.EmitCategory.room, sendData);
        }
    }

    /// <summary>
    /// Seconds from now to the state's end, clamped at 0. Example: end at now + 90 s gives 90, and
    /// an end already past gives 0.
    /// </summary>
    public void setTimeLeftSecondRoomState()
    {
        DateTime endTimeDate = TimeUtil.FromUnixTime(OCFastRoomStateEndTime);
        DateTime startTimeDate = TimeUtil.FromUnixTime(OCFastRoomStateTime);
        DateTime dateNow = Wizard.PlayerStaticData.UserTime.GetNowTime();
        TimeSpan tempTimeLeft = endTimeDate - dateNow;
        TimeSpan tempTotalTime = endTimeDate - startTimeDate;
        OCFastRoomStateTimeLeft = (int) tempTimeLeft.TotalSeconds;
        if (OCFastRoomStateTimeLeft < 0)
        {
            OCFastRoomStateTimeLeft = 0;
        }
    }

    /// <summary>
    /// Sends a friend request; result-code popups are skipped so _FriendApplyFailure shows the
    /// error instead.
    /// </summary>
    public void ApplyFriend(int playerViewId)
    {
        var task = new Wizard.FriendApplySendTask();
        task.SetParameter(playerViewId);
        task.SkipAllCuteResultCodeCheckErrorPopup();
        Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(task, _FriendApplySuccess, null, _FriendApplyFailure, true, false, true, true));
    }
    protected DialogBase _friendApplyDialog;
    /// <summary>
    /// Closes any earlier dialog before showing the success notice, so one friend dialog exists at
    /// a time.
    /// </summary>
    private void _FriendApplySuccess(NetworkTask.ResultCode in_ResultCode)
    {
        if (_friendApplyDialog != null)
        {
            _friendApplyDialog.Close();
        }
        _friendApplyDialog = null;
        _friendApplyDialog = UIManager.GetInstance().CreateDialogClose(false);
        _friendApplyDialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_012_Title"));
        _friendApplyDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        _friendApplyDialog.SetText(Data.SystemText.Get("OtherFriend_0049"), false);
        _friendApplyDialog.SetPanelDepth(1000);
    }
    private void _FriendApplyFailure(int in_ErrorNo)
    {
        if (_friendApplyDialog != null)
        {
            _friendApplyDialog.Close();
        }
        _friendApplyDialog = Wizard.ErrorDialog.Dialog.Create(in_ErrorNo);
    }

    /// <summary>
    /// Having a room network agent is what counts as being in a competition.
    /// </summary>
    public bool IsInOCFastCompetition()
	{
		bool inOC = false;
		if (NetworkAgent != null)
		{
			inOC = true;
		}
		return inOC;
	}

	public bool IsOCFastScene()
	{
		bool isOCFast = false;
		if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus)
		{
			isOCFast = true;
		}	
		return isOCFast;
	}

    /// <summary>
    /// First table whose IsInTable matches, in dictionary order; null when the viewer has no table.
    /// </summary>
    public OCFastCompetitionTable getTableInfoByViewId(int viewId)
    {
        OCFastCompetitionTable tableInfo = null;

        if (OCFastCompetitonTableDic != null)
        {
            foreach (var table in OCFastCompetitonTableDic.Values)
            {
                if (table.IsInTable(viewId))
                {
                    tableInfo = table;
                    break;
                }
            }
        }

        return tableInfo;
    }

    /// <summary>
    /// Counts non-null entries of the current tables.
    /// </summary>
    public int GetTotalTableNum()
    {
        int totalNum = 0;
        foreach (var ocTable in OCFastCompetitonTableDic.Values)
        {
            if (ocTable != null)
            {
                totalNum++;
            }
        }

        return totalNum;
    }

    /// <summary>
    /// Sum over undecided tables of games per table minus games played. Example: best of three with
    /// open tables at 1 and 2 games played leaves 2 + 1 = 3.
    /// </summary>
    public int GetTotalBattleLeft()
    {
        int totalLeft = 0;
        
        if (OCFastCompetitonTableDic != null)
        {
            foreach (var ocTable in OCFastCompetitonTableDic.Values)
            {
                if (!ocTable.IsTableFinishBattle())
                {
                    totalLeft += (CompetitionNumOneTable - ocTable.CompetitionNum);
                }
            }
        }

        return totalLeft;
    }

    public bool IsPlayerInTableAndRoundFinish(int viewId)
    {
        bool isInAndFinish = false;

        var tableInfo = GetInstance().getTableInfoByViewId(viewId);
        if (tableInfo != null && tableInfo.IsTableFinishBattle())
        {
            isInAndFinish = true;
        }

        return isInAndFinish;
    }

    public bool IsPlayerInTableWin(int viewId)
    {
        bool isWin = false;

        var tableInfo = GetInstance().getTableInfoByViewId(viewId);

        if (tableInfo != null && tableInfo.IsTableFinishBattle() && tableInfo.WinnerViewId == viewId)
        {
            isWin = true;
        }

        return isWin;
    }

    /// <summary>
    /// Guards against opening a second results dialog until the first closes.
    /// </summary>
    public bool isShowingResultDialog = false;
    /// <summary>
    /// Clears all dialogs and shows the results prefab in a dialog, once the room is finished and
    /// final standings exist.
    /// </summary>
    public void CheckIsShowResult()
    {
        if (!isShowingResultDialog && OCFastCompetitorFinishDic.Keys.Count > 0 && RoomState == (int) RoomStateType.ROOM_STATE_FINISH)
        {
            UIManager.GetInstance().dialogAllClear();
            isShowingResultDialog = true;
            
            GameObject obj = GameObject.Instantiate(Toolbox.ResourcesManager.LoadObject<GameObject>("UI/OfflineCompetition/OCFastCompetitionResult"));


            DialogBase Result = UIManager.GetInstance().CreateDialogClose(false);
            Result.SetSize(DialogBase.Size.M);
            Result.SetTitleLabel(Data.SystemText.Get("Nt_Offline_220"));
            Result.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            Result.SetObj(obj);

            Result.OnClose = () =>
            {
                isShowingResultDialog = false;
            };
        }
    }

    /// <summary>
    /// Same conditions as CheckIsShowResult, without showing anything.
    /// </summary>
    public bool IsCanShowResult()
    {
        if (!isShowingResultDialog && OCFastCompetitorFinishDic.Keys.Count > 0 && RoomState == (int) RoomStateType.ROOM_STATE_FINISH)
        {

            return true;
        }

        return false;
    }

    /// <summary>
    /// True for a seated user who lost a finished table or has no table in this round; false for a
    /// user who is not seated.
    /// </summary>
    public bool IsInCompetitionButNotWin()
    {
        bool isInAndNotWin = false;
        if (OCFastCompetitorDic.ContainsKey(Wizard.PlayerStaticData.UserViewerID))
        {
            bool isFind = false;
            
            foreach (var ocFastTable in OCFastCompetitonTableDic.Values)
            {
                if (ocFastTable.IsInTable(Wizard.PlayerStaticData.UserViewerID))
                {
                    isFind = true;
                    if (ocFastTable.IsTableFinishBattle() && ocFastTable.WinnerViewId != Wizard.PlayerStaticData.UserViewerID)
                    {
                        isInAndNotWin = true;
                        break;
                    }
                }
            }

            if (!isFind)
            {
                isInAndNotWin = true;
            }
        }
        
        return isInAndNotWin;
    }

    /// <summary>
    /// True when no current table is undecided, including when there are no tables.
    /// </summary>
    public bool IsAllFinishTable()
    {
        bool isAllFinish = true;
        foreach (var ocFastTable in OCFastCompetitonTableDic.Values)
        {
            if (ocFastTable != null)
            {
                if (!ocFastTable.IsTableFinishBattle())
                {
                    isAllFinish = false;
                    break;
                }
            }
        }

        return isAllFinish;
    }

    /// <summary>
    /// Labels the round by seated player count: up to 2 and up to 4 have their own texts; above
    /// that the bound doubles until count fits. Example: 6 players gives a label with 4, 12 gives
    /// 8. Finished and total table counts fill the rest.
    /// </summary>
    public string GetCompetitionTableFinishStr()
    {
        string finishStr = "";
        int haveFinish = 0;
        int allTable = 0;

        int issetMax = 0;

        foreach (var ocFastTable in OCFastCompetitonTableDic.Values)
        {
            if (ocFastTable != null)
            {
                allTable++;
                if (ocFastTable.IsTableFinishBattle())
                {
                    haveFinish++;
                }

                if (ocFastTable.CompetitorLeft != null)
                {
                    issetMax++;
                }

                if (ocFastTable.CompetitorRight != null)
                {
                    issetMax++;
                }
            }
        }

        int maxTree = 4;
        if (issetMax <= 2)
        {
            finishStr = Wizard.Data.SystemText.Get("Nt_Offline_245");
        }else if (issetMax <= maxTree)
        {
            finishStr = Wizard.Data.SystemText.Get("Nt_Offline_246");
        }
        else 
        {
            while (issetMax > maxTree)
            {
                if (issetMax <= maxTree * 2)
                {
                    finishStr = Wizard.Data.SystemText.Get("Nt_Offline_247",new string[] { maxTree.ToString()});
                    break;
                }
                else
                {
                    maxTree *= 2;
                }
            }
        }

        return Wizard.Data.SystemText.Get("Nt_Offline_236",new string[]{finishStr,haveFinish.ToString(),allTable.ToString()});
    }

    /// <summary>
    /// Raises an event directly, without a server message.
    /// </summary>
    public void TestCallListener(EventType type, LitJson.JsonData json = null)
    {
        callProtocolListener(type,json);
    }
	
    /// <summary>
    /// Sends a comment over the room socket; SendDanmakuPhp sends the same over HTTP with the room
    /// id.
    /// </summary>
    public void SendDanmakuSocket(string msg, int colorIndex)
    {
      Dictionary<string, object> sendMsgData = new Dictionary<string, object>();
      sendMsgData.Add("msg",msg);
      sendMsgData.Add("color", colorIndex);
      EmitMsg(OCFAST_NOTIFY.COMMENT, sendMsgData);
    }

    public void SendDanmakuPhp(string msg, int colorIndex)
    {
        var task = new OCFastCompetitionDanmakuTask();
        task.SetParameter(OCFastRoomId, msg, colorIndex);
        Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(task, null, null, null, true, false, false, true));
    }

    /// <summary>
    /// Shows comments one per frame. An id of 0 marks a prefab comment; when competior is set
    /// during a battle, other comments are skipped.
    /// </summary>
    public IEnumerator AddDanmakuFromJson(LitJson.JsonData data, bool competior = false)
    {
        if (OCFastCompetitionDanmakuUI.Instance != null)
        {
            OCFastCompetitionDanmakuUI ui = OCFastCompetitionDanmakuUI.Instance.GetComponent<OCFastCompetitionDanmakuUI>();
            bool isBattle = UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.Battle);
            for (int i = 0; i < data.Count; i++)
            {
             
                LitJson.JsonData tempJson = data[i];
                bool isPrefab = tempJson["id"].ToInt() == 0 ? true : false;
                
                if ((competior && isBattle) && !isPrefab)
                {
                    
                }
                else
                {
                    string msg = tempJson["msg"].ToString();
                    int color = tempJson["color"].ToInt();
                    ui.OnDanmakuReturn(msg, color, isPrefab);
                    yield return null;
                }

            }
        }
    }

    /// <summary>
    /// True when there is no agent, so callers treat an absent connection as open.
    /// </summary>
    public bool IsOCNetworkOpen()
    {
        if (NetworkAgent != null)
        {
            return NetworkAgent.isOpen();
        }

        return true;
    }

    /// <summary>
    /// Sets up a battle room connection for recovery: points the node server at
    /// RecoverJpRoomNodeUrl, creates the controller, and for conventions reads the saved display
    /// room id.
    /// </summary>
    public void PrepareRoom(RoomConnectController.PositionMode mode, BattleParameter battleParameter, int roomId, bool isPermitFriendWatch, bool isPermitGuildWatch, bool isConvention = false, bool enableTurnSelect = false)
    {
        GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;
        CustomPreference.SetNodeServerURL(RecoverJpRoomNodeUrl);
        UIManager.GetInstance().createInSceneCenterLoading(true, false, true);
        RoomConnectController.InitializeParameter parameter = new RoomConnectController.InitializeParameter(mode, battleParameter, roomId.ToString())
        {
            IsPermitFriendWatch = isPermitFriendWatch,
            IsPermitGuildWatch = isPermitGuildWatch,
            IsEnableTurnSelect = enableTurnSelect,
        };
        var connectController = new RoomConnectController(parameter);
        connectController.InitPlayerController();
        if (isConvention)
        {
            connectController.DisplayRoomID = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ROOM_MATCH_DISPLAY_ID);
        }
        UIManager.GetInstance().closeInSceneCenterLoading(true, false);
        RoomBase.OnAlreadySetup();
    }

    /// <summary>
    /// Converts the opponent decks from the server's snake_case keys to camelCase dictionaries with
    /// long values, replacing the previous list.
    /// </summary>
    public void SetRecoverOpponentDeckList(LitJson.JsonData opponentDeckList)
    {
        RecoverJpRoomOpponentDeckList.Clear();
        for (int i = 0; i < opponentDeckList.Count; ++i)
        {
            Dictionary<string, object> deckInfo = new Dictionary<string, object>();
            RecoverJpRoomOpponentDeckList.Add(deckInfo);
            deckInfo.Add("classId", opponentDeckList[i]["class_id"].ToLong());
            deckInfo.Add("sleeveId", opponentDeckList[i]["sleeve_id"].ToLong());
            deckInfo.Add("charaId", opponentDeckList[i]["chara_id"].ToLong());
        }
    }

    public void ClearRecoverJpRoomData()
    {
        RecoverJpRoomId = 0;
        RecoverJpRoomNodeUrl = "";
        RecoverJpRoomMode = RoomConnectController.PositionMode.NT_NONE;
        RecoverJpRoomIsCanWatch = false;
        RecoverJpRoomOpponentDeckList.Clear();
    }

    /// <summary>
    /// Total disconnection allowance in seconds used by GetCompetitorLeftConnectTime.
    /// </summary>
    public int OCFastDefTotalDisconnectSec = 600;

    /// <summary>
    /// Allowance minus the player's disconnect total, clamped at 0. Example: 450 s used leaves 150;
    /// an unknown player gives 0.
    /// </summary>
    public int GetCompetitorLeftConnectTime(int viewId)
    {
        int leftTime = 0;

        OCFastCompetitor tCompetitor = GetCompetitor(viewId);
        if (tCompetitor != null)
        {
            leftTime = OCFastDefTotalDisconnectSec - tCompetitor.totalDisconnectSec;
            if (leftTime < 0)
            {
                leftTime = 0;
            }
        }

        return leftTime;
    }

    /// <summary>
    /// True while the viewer's table is undecided and the opponent is known and offline.
    /// </summary>
    public bool IsShowWaiting(int viewID)
    {
        bool isShow = false;
        OCFastCompetitionTable tTable = GetInstance().getTableInfoByViewId(viewID);
        if (tTable != null && tTable.WinnerViewId == 0)
        {
            int otherViewID = tTable.getEnemyViewId(viewID);
            OCFastCompetitor tCompetitor = GetInstance().GetCompetitor(otherViewID);
            if (tCompetitor != null && !tCompetitor.IsOnline)
            {
                isShow = true;
            }
        }

        return isShow;
    }

	/// <summary>
	/// Format.All means use the room's format; every format except Rotation gets the unlimited
	/// icon.
	/// </summary>
	public string getDeckFormatSpriteName(Wizard.Format inputFormat = Wizard.Format.All)
	{
		var tFormat = OCFastRoomDeckFormat;
		if (inputFormat != Format.All)
		{
			tFormat = inputFormat;
		}
		if (tFormat != Format.Rotation)
		{
			return "icon_unlimited_s";
		}
		else
		{
			return "icon_rotation_s";
		}
	}
}
