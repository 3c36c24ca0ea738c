/*
 * Drives the local player's side of a room match: it copies the user's profile into its Player,
 * creates or enters the room through server API tasks, and then tells the real-time room channel
 * about setup, deck, two-pick and leave steps. Several state changes are split in two: a public
 * method emits a room message through EmitNotify, which raises IsEmitting, and OnAck later runs
 * the matching base-class step and lowers the flag. Server calls go through ConnectAPI, and their
 * completion callbacks set _battleID, room ids and opponent data before any emit that needs them.
 * Each emit that passes EmitMsg's gate is also recorded so EmitRetry can resend the latest message
 * for a uri. Leaving, kicking and closing start a five-second wait coroutine that opens a retry
 * dialog unless StopEscapeRoomReceiveCorutineAndCloseDialog cancels it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TableData.Gathering;
using Player = Wizard.RoomMatch.Player;

namespace Wizard.RoomMatch
{
    public class PlayerControllerForOwn : PlayerController
    {
        /// <summary>
        /// Battle id from the last create, enter or initialize API response, or from SetBattleId;
        /// Reenter, RoomCreate and RoomEntry send it, so it has to be set before those emits.
        /// </summary>
        private string _battleID;

        /// <summary>
        /// Becomes true on the first successful room entry; EnterRoomSuccess skips
        /// base.EnterRoomServer on that first success and calls it on every later one.
        /// </summary>
        private bool _isEmitedEnterRoom;
        /// <summary>
        /// Raised by EmitNotify and lowered by OnAck when the ack's uri parses as a ROOM_URI;
        /// direct EmitMsg calls such as TurnSelect or Emote leave it untouched.
        /// </summary>
        public bool IsEmitting { get; set; }

        /// <summary>
        /// Set once ExitRoom has emitted Leave; nothing in this class sets it back to false.
        /// </summary>
        public bool IsEmitLeave { get; private set; }
        /// <summary>
        /// Cleared when a wait coroutine starts and set by OnReceiveAlive; ForceCloseCoroutine
        /// reads it after each attempt to stop retrying once an alive message has arrived.
        /// </summary>
        private bool _receiveAliveForDisconnect;
        /// <summary>
        /// Seconds, counted with Time.deltaTime, that EscapeRoomReceiveCoroutine waits before its
        /// dialog step.
        /// </summary>
        private const float FAILURE_RETRY_INTERVAL = 5f;

        /// <summary>
        /// Each emit that passes EmitMsg's gate is appended here with a shallow copy of its data,
        /// so EmitRetry can replay the newest entry for a uri; Init starts a fresh list.
        /// </summary>
        private List<NetworkBattleSender.EmitData> _alreadyEmitList = new List<NetworkBattleSender.EmitData>();

        /// <summary>
        /// True only for the room owner; the watch-related sends use it to skip guests.
        /// </summary>
        private bool IsEnableSendForWatch
        {
            get
            {
                if (!this.Target.IsOwner)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// True from SendMultiDeckRematch until ReceiveRematch; a second send while it is still
        /// true is only logged and not blocked.
        /// </summary>
        public bool IsSendRematch { get; private set; }
        /// <summary>
        /// Handle of the running wait coroutine on UIManager, kept so it can be stopped; every
        /// starter stops the previous one first, so at most one runs through these methods.
        /// </summary>
        private Coroutine _escapeRoomWaitCoroutine;
        /// <summary>
        /// Dialog opened by the wait coroutine; closed and cleared together with the coroutine.
        /// </summary>
        private DialogBase _escapeRoomDialog;

        /// <summary>
        /// Prepared auto-join data; when present in a gathering room, CreateRoomServer and
        /// EnterRoomServer reuse it instead of calling the server, and EmitNotifyRoomCreateOrEnter
        /// checks its rule type.
        /// </summary>
        public GatheringAutoJoinTaskInfo GatheringAutoJoinTaskInfo;

        /// <summary>
        /// Fills the local Player from PlayerStaticData and the honour manager. Rank is set in two
        /// steps: a two-pick room first gets the high all-format rank, and UpdateSelfRank then
        /// overwrites it whenever DeckFormat is not Format.Max, so only a Format.Max room keeps
        /// that first value.
        /// </summary>
        public PlayerControllerForOwn(Player target, RoomConnectController room)
            : base(target, room)
        {
            target.Emblem      = PlayerStaticData.UserEmblemID;
            target.Degree      = PlayerStaticData.UserDegreeID;
            target.Country     = PlayerStaticData.UserCountryCode;
            target.Name        = PlayerStaticData.UserName;
            target.IsOfficialUser = PlayerStaticData.IsOfficialUserDisplay;
            target.ViewerId    = PlayerStaticData.UserViewerID;
            target.NtHonour = NtHonourMgr.UserNtHonourId;
            if (room.IsTwoPick == true)
            {
                target.Rank        = PlayerStaticData.UserRankHighAllFormat();
            }
            if (room.BattleParameterInstance.DeckFormat != Format.Max)
            {
                UpdateSelfRank();
            }
            target.DeckCreateNumber = 0;

            this.IsEmitting = false;

            // Copied once here as a reference; if the room controller later points its field at
            // another object, this instance keeps the old one.
            this.GatheringAutoJoinTaskInfo = room.GatheringAutoJoinTaskInfo;
        }

        /// <summary>
        /// Re-announces this player to the room with Reenter, sending the recovery flag and the
        /// current _battleID. The retry list is replaced first so EmitRetry cannot resend messages
        /// from before the re-entry. The callback given to EmitMsg feeds OnAck a local ack for
        /// Reenter, which marks the connect result as SUCCESS and lowers IsEmitting; since EmitMsg
        /// is called directly, IsEmitting is not raised here.
        /// </summary>
        public override void Init(bool isRecovery)
        {
            _alreadyEmitList = new List<NetworkBattleSender.EmitData>();
            Dictionary<string, object> data = new Dictionary<string, object> { { "isRecovery", isRecovery } , { "battleId", _battleID} };
            EmitMsg(ROOM_URI.Reenter, data, () =>
            {
                OnAck(new Dictionary<string, object> { { "uri", ROOM_URI.Reenter } });
            });
        }

        /// <summary>
        /// IsReadySend flips immediately, but base.Ready only runs once OnAck sees the
        /// SetupComplete ack; CancelReady mirrors this with SetupCancel.
        /// </summary>
        public override void Ready()
        {
            Target.IsReadySend = true;
            EmitNotify(ROOM_URI.SetupComplete);
        }
        public override void CancelReady()
        {
            Target.IsReadySend = false;
            EmitNotify(ROOM_URI.SetupCancel);
        }
        /// <summary>
        /// base.CheckGatheringRoom runs from OnAck's CheckGatheringRoom case, not here.
        /// </summary>
        public override void CheckGatheringRoom()
        {
            EmitNotify(ROOM_URI.CheckGatheringRoom);
        }

        /// <summary>
        /// Do not emit method.
        /// </summary>
        public override void SelectDeck(DeckData deck, bool isDefaultDeck)
        {
            Target.SelectedDeck = deck;

            if (_roomConnectController.BattleParameterInstance.DeckFormat == Format.Hof)
            {
                OpenRoomBattleSetDeckTaskHOF selectDeckTask = new OpenRoomBattleSetDeckTaskHOF();
                selectDeckTask.SetParameter(deck.GetDeckID());
                ConnectAPI(selectDeckTask, () =>
                {
                    base.SelectDeck(deck, isDefaultDeck);
                });
            }
            else if (_roomConnectController.BattleParameterInstance.DeckFormat == Format.Windfall)
            {
                OpenRoomBattleSetDeckTaskWindFall selectDeckTask = new OpenRoomBattleSetDeckTaskWindFall();
                selectDeckTask.SetParameter(deck.GetDeckID());
                ConnectAPI(selectDeckTask, () =>
                {
                    base.SelectDeck(deck, isDefaultDeck);
                });
            }
            else
            if (_roomConnectController.IsMultiDeckRule)
            {
                OpenRoomBattleSetDeckTask selectDeckTask = new OpenRoomBattleSetDeckTask(_roomConnectController);
                selectDeckTask.SetParameter(deck.GetDeckID());
                ConnectAPI(selectDeckTask, () =>
                {
                    base.SelectDeck(deck, isDefaultDeck);
                });
            }
            else
            {
                OpenRoomBattleSetDeckTask selectDeckTask = new OpenRoomBattleSetDeckTask(_roomConnectController);
                selectDeckTask.SetParameter(deck.GetDeckID());
                ConnectAPI(selectDeckTask, () =>
                {
                    base.SelectDeck(deck, isDefaultDeck);
                });
            }
        }

        /// <summary>
        /// Runs the base release first, then stops any wait coroutine with its dialog and the
        /// NetworkManager connect coroutine, so no pending retry dialog or reconnect outlives the
        /// room. The centre loading is closed only inside an OC fast competition, and
        /// PermissionDialogCreate is turned back on for the room dialogs.
        /// </summary>
        public override void Release()
        {
            base.Release();
            StopEscapeRoomReceiveCorutineAndCloseDialog();

            Cute.Toolbox.NetworkManager.StopConnectCoroutine();

            if (OCFastCompetitionManager.GetInstance() != null && OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
            {
                UIManager.GetInstance().closeInSceneCenterLoading(true, false);
            }
            RoomConnectController.RoomDialog.PermissionDialogCreate = true;
        }

        /// <summary>
        /// マルチデッキルールの場合のみ使用する関数。
        /// 今使用してるデッキがベットされてると、SelectDeckをBanDeckを見るに破場合がある。
        /// 防ぐためにはSetaPIの返答までスタックさせてから、処理するのでこの関数を作成
        /// それ以外では通常使わないので、通常の処理を。
        /// </summary>
        /// <param name="deck"></param>
        /// <param name="isDefaultDeck"></param>
        public void SelectDeckForMutliDeck(DeckData deck, bool isDefaultDeck, Action apiEndAction)
        {
            if (!_roomConnectController.IsMultiDeckRule)
            {
                return;
            }
            OpenRoomBattleSetDeckTask selectDeckTask = new OpenRoomBattleSetDeckTask(_roomConnectController);
            selectDeckTask.SetParameter(deck.GetDeckID());
            ConnectAPI(selectDeckTask, () =>
            {
                base.SelectDeck(deck, isDefaultDeck);
                apiEndAction();
            });
        }


        /// <summary>
        /// Two-pick rooms only reset DeckCreateNumber and emit nothing, so OnAck's DeckSelect case
        /// and base.SelectDeckOpen are not reached for them.
        /// </summary>
        public override void SelectDeckOpen()
        {
            if (_roomConnectController.IsTwoPick)
            {
                Target.DeckCreateNumber = 0;
                return;
            }

            EmitNotify(ROOM_URI.DeckSelect);
        }

        /// <summary>
        /// base.SelectDeckClose follows from OnAck's DeckConfirm case.
        /// </summary>
        public override void SelectDeckClose()
        {
            EmitNotify(ROOM_URI.DeckConfirm);
        }

        /// <summary>
        /// Sent through EmitMsg directly, so IsEmitting is not raised and OnAck has no TurnSelect
        /// case; type is passed through unchanged as turnSelect.
        /// </summary>
        public void FirstTurnSelect(int type)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("turnSelect", type);
            EmitMsg(ROOM_URI.TurnSelect, data);
        }

        /// <summary>
        /// Resets both win counts and refreshes this player's rank, then asks the server to create
        /// the room. ruleType starts at 1 and is replaced by battle type and rule, then by deck
        /// format: an OpenRoom Bo3 room yields Bo3, but the same room in Hof format ends as Hof
        /// because the format check runs last. The battle id is stored and the result set to
        /// SUCCESS only in the API callback.
        /// </summary>
        public override void CreateRoomServer(RoomConnectController room)
        {
            int ruleType = 1;
            room.OwnCtrl.Target.WinCount   = 0;
            room.OppoCtrl.Target.WinCount  = 0;
            UpdateSelfRank();

            // ギャザリング処理の場合
            if (_roomConnectController.IsGathering && this.GatheringAutoJoinTaskInfo != null)
            {
                this._roomConnectController.RoomID = this.GatheringAutoJoinTaskInfo.RoomId;
                this._roomConnectController.DisplayRoomID = this.GatheringAutoJoinTaskInfo.DisplayRoomId;
                this._roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.SUCCESS;
                return;
            }

            // Battle types other than OpenRoom, TwoPick and RoomTwoPick keep ruleType at 1 unless
            // the format check below changes it.
            switch (_roomConnectController.BattleParameterInstance.BattleType)
            {
                case NetworkDefine.ServerBattleType.OpenRoom:
                {
                    if (_roomConnectController.BattleParameterInstance.Rule == RoomConnectController.BattleRule.Bo1)
                    {
                        ruleType = (int) Definition.ConventionRoomBattleType.Bo1;
                    }
                    else if (_roomConnectController.BattleParameterInstance.Rule == RoomConnectController.BattleRule.Bo3)
                    {
                        ruleType = (int) Definition.ConventionRoomBattleType.Bo3;
                    }
                    else if (_roomConnectController.BattleParameterInstance.Rule == RoomConnectController.BattleRule.Bo5)
                    {
                        ruleType = (int) Definition.ConventionRoomBattleType.Bo5;
                    }

                    break;
                }

                // Cube and Backdraft map to their own Bo1 types whatever the rule; only the Normal
                // two-pick format looks at Bo1, Bo3 or Bo5, and any other two-pick format keeps
                // the default.
                case NetworkDefine.ServerBattleType.TwoPick:
                case NetworkDefine.ServerBattleType.RoomTwoPick:
                {
                    if (_roomConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Cube)
                    {
                        ruleType = (int) Definition.ConventionRoomBattleType.CubeBo1;
                        break;
                    }

                    if (_roomConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Backdraft)
                    {
                        ruleType = (int) Definition.ConventionRoomBattleType.MillBo1;
                        break;
                    }

                    if (_roomConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Normal)
                    {
                        if (_roomConnectController.BattleParameterInstance.Rule == RoomConnectController.BattleRule.Bo3)
                        {
                            ruleType = (int) Definition.ConventionRoomBattleType.twoPickBo3;
                        }
                        else if (_roomConnectController.BattleParameterInstance.Rule ==
                                 RoomConnectController.BattleRule.Bo5)
                        {
                            ruleType = (int) Definition.ConventionRoomBattleType.twoPickBo5;
                        }
                        else if (_roomConnectController.BattleParameterInstance.Rule ==
                                 RoomConnectController.BattleRule.Bo1)
                        {
                            ruleType = (int) Definition.ConventionRoomBattleType.twoPickBo1;
                        }
                    }

                    break;
                }
            }

            // Format別変更。
            if (room.BattleParameterInstance.DeckFormat == Format.Hof)
            {
                ruleType = (int) Definition.ConventionRoomBattleType.Hof;
            }
            else if (room.BattleParameterInstance.DeckFormat == Format.Windfall) {
                ruleType = (int)Definition.ConventionRoomBattleType.Windfall;
            }

            //- connect task
            BaseRoomBattleCreateRoomTask task = null;
            // Convention rooms always pass Casual ranking with the convention id; gathering rooms
            // pass no parameters; open rooms pass the battle parameters and the friend and guild
            // watch permissions converted to 1 or 0.
            if (_roomConnectController.IsConvention)
            {
                ConventionRoomBattleCreateRoomTask convetionTask = new ConventionRoomBattleCreateRoomTask(room);
                convetionTask.SetParameter(
                    room.ConventionInfo.Id,
                    ruleType,
                    (int) Definition.ConventionRoomBattleRanked.Casual,
                    room.IsConventionRematchEnable);
                task = convetionTask;
            }
            else if (_roomConnectController.IsGathering)
            {
                task = new GatheringRoomCreateRoomTask(room);
            }
            else
            {
                OpenRoomBattleCreateRoomTask _task = new OpenRoomBattleCreateRoomTask(room);
                _task.SetParameter(
                    _roomConnectController.BattleParameterInstance,
                    Convert.ToInt32(_roomConnectController.IsPermitFriendWatch),
                    Convert.ToInt32(_roomConnectController.IsPermitGuildWatch),
                    _roomConnectController.IsGuildChatPost
                );
                task       = _task;
            }

            // The base flag marks a create or enter request in flight; it is lowered only inside
            // the completion callback.
            _isWhileCreateOrEnterRoomServer = true;
            ConnectAPI(task, () =>
            {
                _battleID = task.BattleID;
                _roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.SUCCESS;
                _isWhileCreateOrEnterRoomServer = false;
            });
        }

        /// <summary>
        /// Announces the created room on the room channel with the battle id from CreateRoomServer;
        /// base.CreateRoomBattleServer runs from OnAck on the RoomCreate or GatheringEntry ack.
        /// Inside an OC fast competition the competition manager is told as well.
        /// </summary>
        public override void CreateRoomBattleServer(RoomConnectController room)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["battleId"]    = _battleID;
            EmitNotifyRoomCreateOrEnter(ROOM_URI.RoomCreate, data);
            if (OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
            {
                OCFastCompetitionManager.GetInstance().EmitMsg(OCFastCompetitionManager.OCFAST_NOTIFY.ENTERBATTLEROOM, null);
            }
        }

        /// <summary>
        /// Overwrites the battle id that Init, RoomCreate and RoomEntry later send.
        /// </summary>
        public void SetBattleId(string battleId)
        {
            _battleID = battleId;
        }

        /// <summary>
        /// Guests return at once; owners send the single deck through the same path as draft decks.
        /// </summary>
        public void SendDeckInfoForWatch(DeckData deck)
        {
            if (!this.Target.IsOwner)
                return;
            SendOwnerChoiceDeckForWatch(deck);
        }

        /// <summary>
        /// Joins an existing room through the task that matches the room kind. On result_reason 0
        /// the battle id is taken and EnterRoomSuccess copies the opponent data; convention rooms
        /// first copy the returned room ids and fetch convention deck info, running
        /// EnterRoomSuccess only after that second call. Any other result_reason is cast straight
        /// into ConnectRoomResultType.
        /// </summary>
        public override void EnterRoomServer(string roomId)
        {
            // ギャザリング処理の場合
            if (_roomConnectController.IsGathering && this.GatheringAutoJoinTaskInfo != null)
            {
                this._roomConnectController.RoomID = this.GatheringAutoJoinTaskInfo.RoomId;
                this._roomConnectController.DisplayRoomID = this.GatheringAutoJoinTaskInfo.DisplayRoomId;
                this._roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.SUCCESS;
                EnterRoomSuccess(this.GatheringAutoJoinTaskInfo.BaseRoomBattleEnterRoomTask);
                return;
            }

            // Set before the call so the room id is known while the request is pending; convention
            // and gathering rooms overwrite it with the ids the server returns.
            _roomConnectController.RoomID = roomId;
            BaseRoomBattleEnterRoomTask task = null;
            ConventionRoomBattleEnterRoomTask conventionTask = null;
            GatheringRoomEnterRoomTask gatheringTask = null;
            if (_roomConnectController.IsConvention)
            {
                conventionTask = new ConventionRoomBattleEnterRoomTask();
                task = conventionTask;
                conventionTask.SetParameter(roomId, _roomConnectController.ConventionInfo.Id);
            }
            else if (_roomConnectController.IsGathering)
            {
                gatheringTask = new GatheringRoomEnterRoomTask();
                task = gatheringTask;
                gatheringTask.SetParameter(roomId);
            }
            else
            {
                OpenRoomBattleEnterRoomTask _task = new OpenRoomBattleEnterRoomTask();
                task  = _task;
                _task.SetParameter(roomId);
            }

            _isWhileCreateOrEnterRoomServer = true;
            ConnectAPI(task, () =>
            {
                if (task.result_reason == 0)
                {
                    _battleID = task.BattleID;
                    if (_roomConnectController.IsConvention)
                    {
                        DeckConventionInfoTask deckInfoTask = new DeckConventionInfoTask();
                        deckInfoTask.SetParameter(0, _roomConnectController.ConventionInfo, null);
                        _roomConnectController.RoomID = conventionTask.RoomID;
                        _roomConnectController.DisplayRoomID = conventionTask.DisplayRoomID;

                        ConnectAPI(deckInfoTask, () =>
                        {
                            EnterRoomSuccess(task);
                        });
                    }
                    else if (_roomConnectController.IsGathering)
                    {
                        _roomConnectController.RoomID = gatheringTask.RoomId;
                        _roomConnectController.DisplayRoomID = gatheringTask.DisplayRoomId;
                        EnterRoomSuccess(task);
                    }
                    else
                    {
                        EnterRoomSuccess(task);
                    }
                }
                else
                {
                    _roomConnectController.ConnectRoomResultType = (RoomConnectController.ConnectRoomResult) task.result_reason;
                }

                // Lowered whether the server accepted or refused the entry.
                _isWhileCreateOrEnterRoomServer = false;
            });
        }

        /// <summary>
        /// Chooses between the high rank across all formats and the rank for the room's deck
        /// format, according to the room's IsShowHighRankFormat setting.
        /// </summary>
        private void UpdateSelfRank()
        {
            if (_roomConnectController.IsShowHighRankFormat == true)
            {
                Target.Rank = PlayerStaticData.UserRankHighAllFormat();
            }
            else
            {
                Target.Rank = PlayerStaticData.UserRank(_roomConnectController.BattleParameterInstance.DeckFormat);
            }
        }

        /// <summary>
        /// Re-reads result_reason so the auto-join path, which calls this without checking it, is
        /// handled the same way. On success it copies the opponent's profile and both guild flags
        /// from the task, adopts the room's battle parameters, and updates Data.CurrentFormat
        /// unless the format is Format.Max. The rank is refreshed after the parameters change
        /// because it depends on the deck format.
        /// </summary>
        private void EnterRoomSuccess(BaseRoomBattleEnterRoomTask task)
        {
            _roomConnectController.ConnectRoomResultType = (RoomConnectController.ConnectRoomResult) task.result_reason;
            if (_roomConnectController.ConnectRoomResultType == RoomConnectController.ConnectRoomResult.SUCCESS)
            {
                _roomConnectController.OppoCtrl.Target.ViewerId  = task.viewerId;
                _roomConnectController.OppoCtrl.Target.IsFriend = task.isFriend;
                _roomConnectController.OppoCtrl.Target.IsSameGuildMember = task.IsSameGuildMember;
                _roomConnectController.OppoCtrl.Target.IsJoinGuild = task.IsJoinGuildOpponent;
                _roomConnectController.OwnCtrl.Target.IsJoinGuild  = task.IsJoinGuildOwn;
                _roomConnectController.OppoCtrl.Target.Name      = task.userName;
                _roomConnectController.OppoCtrl.Target.Emblem    = task.emblemId;
                _roomConnectController.OppoCtrl.Target.NtHonour = task.ntHonourId;
                _roomConnectController.OppoCtrl.Target.Degree    = task.degreeId;
                _roomConnectController.OppoCtrl.Target.Country   = task.countryCode;
                _roomConnectController.OppoCtrl.Target.BattlePoint   = task.battlePoint;
                _roomConnectController.OppoCtrl.Target.Rank = task.rank;
                _roomConnectController.OppoCtrl.Target.HighFormatRank = task.HighFormatRank;
                _roomConnectController.OppoCtrl.Target.IsOfficialUser = task.IsOfficialUser;

                _roomConnectController.BattleParameterInstance.SetBattleParameter(task.BattleParameterInstance);
                _roomConnectController.IsEnableGuildInviteButton = task.IsEnableInviteGuild;
                _roomConnectController.CanUseNonPossessionCard   = task.CanUseNonPossessionCard;
                if (task.BattleParameterInstance.DeckFormat != Format.Max)
                {
                    Data.CurrentFormat = task.BattleParameterInstance.DeckFormat;
                }

                (_roomConnectController.MatchingClass as Matching_Room).SetBattleParameter(task.BattleParameterInstance);

                UpdateSelfRank();
                CustomPreference.SetNodeServerURL(task.node_server_url);

                if (_isEmitedEnterRoom)
                {
                    base.EnterRoomServer(_roomConnectController.RoomID);
                }
                _isEmitedEnterRoom = true;

                // A guest entering a two-pick multi-deck room asks the server to reset the battle
                // history with true; nothing waits for the reply.
                if (_roomConnectController.IsTwoPick && _roomConnectController.IsMultiDeckRule && ! _roomConnectController.OwnCtrl.Target.IsOwner )
                {
                    OpenRoomBattleResetHistoryTask resetHistoryTask = new OpenRoomBattleResetHistoryTask(_roomConnectController);
                    resetHistoryTask.SetParameter(true);
                    ConnectAPI(resetHistoryTask, null);
                }
            }
        }

        /// <summary>
        /// Restores room state from a recovery response. Both controllers receive the same owner
        /// and guest win pair and the guild invite flag is set even when no opponent is known; when
        /// IsEnableOpponentInfo is false the opponent fields keep their old values. Unlike
        /// EnterRoomSuccess, the room's BattleParameterInstance is replaced by the task's object
        /// rather than updated through SetBattleParameter.
        /// </summary>
        public void RecoverRoomSuccess(OpenRoomBattleGetRecoveryParamTask task)
        {
            _roomConnectController.IsEnableGuildInviteButton = task.IsEnableGuildInviteButton;
            _roomConnectController.OwnCtrl.ReceiveWinCount(task.OwnerWin, task.GuestWin);
            _roomConnectController.OppoCtrl.ReceiveWinCount(task.OwnerWin, task.GuestWin);
            if (task.IsEnableOpponentInfo == false)
                return;

            OpenRoomBattleGetRecoveryParamTask.PlayerData playerData = task.OpponentInfo;
            _roomConnectController.OppoCtrl.Target.ViewerId      = playerData.ViewerId;
            _roomConnectController.OppoCtrl.Target.IsFriend     = task.OpponentIsFriend;
            _roomConnectController.OppoCtrl.Target.IsSameGuildMember = task.OpponentIsSameGuildMember;
            _roomConnectController.OppoCtrl.Target.IsJoinGuild = task.OpponentIsJoinGuild;
            _roomConnectController.OwnCtrl.Target.IsJoinGuild  = task.OwnIsJoingGuild;
            _roomConnectController.OppoCtrl.Target.Name          = playerData.Name;
            _roomConnectController.OppoCtrl.Target.Emblem        = playerData.EmblemId;
            _roomConnectController.OppoCtrl.Target.Degree        = playerData.DegreeId;
            _roomConnectController.OppoCtrl.Target.NtHonour = playerData.NtHonourId;
            _roomConnectController.OppoCtrl.Target.Country       = playerData.CountryCode;
            _roomConnectController.OppoCtrl.Target.BattlePoint = playerData.BattlePoint;
            _roomConnectController.OppoCtrl.Target.Rank          = playerData.Rank;
            _roomConnectController.OppoCtrl.Target.HighFormatRank = playerData.HighFormatRank;
            _roomConnectController.OppoCtrl.Target.IsOfficialUser = playerData.IsOfficialUser;
            _roomConnectController.BattleParameterInstance       = task.BattleParameterInstance;
        }

        /// <summary>
        /// Do not emit method.
        /// </summary>
        public override void InitilizeRoomBattleServer(string roomId)
        {
            _roomConnectController.RoomID = roomId;
            _isWhileInitializeRoomBattleServer = true;
            OpenRoomInitilizeRoomBattle _task = new OpenRoomInitilizeRoomBattle(_roomConnectController);
            _task.SetParameter(roomId);
            ConnectAPI(_task, () =>
            {
                _battleID = _task.BattleID;
                _roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.SUCCESS;

                _isWhileInitializeRoomBattleServer = false;

                _roomConnectController.IsTournamentSettled = _task.IsTournamentSettled;

                PlayerController ownCtrl  = _roomConnectController.OwnCtrl;
                PlayerController oppoCtrl = _roomConnectController.OppoCtrl;

                ownCtrl.Target.MultiDeckWinClassList  = null;
                oppoCtrl.Target.MultiDeckWinClassList = null;
                if (_task.ResultMapPlayer != null)
                {
                    ownCtrl.Target.MultiDeckBattleHistory  = _task.ResultMapPlayer;
                    oppoCtrl.Target.MultiDeckBattleHistory = _task.ResultMapEnemy;

                    ownCtrl.Target.MultiDeckWinClassList  = ConvertResultMap(_task.ResultMapPlayer,  oppoCtrl.Target.ViewerId);
                    oppoCtrl.Target.MultiDeckWinClassList = ConvertResultMap(_task.ResultMapEnemy, PlayerStaticData.UserViewerID);
                }

                ownCtrl.Target.IsReadySend = false;
            });
        }

        /// <summary>
        /// Lists the class ids of the winning results recorded under targetViewerId, in list order.
        /// Example: {42: [Win class 3, Lose class 5, Win class 1]} with targetViewerId 42 gives [3,
        /// 1]; any other id gives a new empty list. resultMap itself must not be null.
        /// </summary>
        public static List<int> ConvertResultMap(Dictionary<int, List<InitializeRoomBattle.Result>> resultMap,
            int targetViewerId)
        {
            if (resultMap.ContainsKey(targetViewerId) == false)
                return new List<int>();

            List<int> list = new List<int>();
            foreach (InitializeRoomBattle.Result result in resultMap[targetViewerId])
            {
                if (result._result == EventBattleResult.Win)
                    list.Add(result._classId);
            }

            return list;
        }

        /// <summary>
        /// Wraps one deck in an array; guests are filtered inside SendDraftChoiceDeckForWatch.
        /// </summary>
        public void SendOwnerChoiceDeckForWatch(DeckData deck)
        {
            DeckData[] deckList = new DeckData[] {deck};
            SendDraftChoiceDeckForWatch(deckList);
        }

        /// <summary>
        /// Sends watchers the owner's chosen decks as parallel arrays: cardIds, skinId and classId
        /// hold one entry per deck at the same index, and chaos rooms add the selected chaos id.
        /// Array.Resize replaces only the local array, so the caller's array keeps its null
        /// entries.
        /// </summary>
        public void SendDraftChoiceDeckForWatch(DeckData[] deck) {
            if (! this.Target.IsOwner)
            {
                return;
            }
            // A deck not known (null) ends the list, so a missing opponent deck is not sent.
            int known = Array.IndexOf(deck, null);
            // Example: [deckA, null, deckB] gives index 1 and trims to [deckA]; a null first entry
            // sends three empty arrays.
            if (known >= 0)
            {
                Array.Resize(ref deck, known);
            }

            Dictionary<string, object> arg = new Dictionary<string, object>();
            Dictionary<string, object> deckInfo = new Dictionary<string, object>();
            arg["deck_info"] = deckInfo;
            
            List<int>[] cardIds = new List<int>[deck.Length];
            int[] skinId = new int[deck.Length];
            int[] classIdList = new int[deck.Length];
            
            for(int i = 0; i < deck.Length; i++)
            {
                cardIds[i] = deck[i].GetCardIdList();
                skinId[i] = deck[i].GetSkinId(false);
                classIdList[i] = deck[i].GetDeckClassID();
            }
            
            deckInfo["cardIds"]  = cardIds;
            deckInfo["skinId"]  = skinId;
            deckInfo["classId"]  = classIdList;
            if (this._roomConnectController.IsChaosFormat)
            {
                deckInfo["chaosId"] = Data.RoomTwoPickInfo.CandidateChaos.SelectedChaosId;
            }

            EmitMsg(ROOM_URI.DeckNotify, arg);
        }

        /// <summary>
        /// Owner only; tells watchers through RoomNotify that the draft decks were reset.
        /// </summary>
        public void SendOpponentResetForWatch()
        {
            if (this.IsEnableSendForWatch == false)
                return;
            this.SendRoomNotify("draftDeckReset");
        }

        /// <summary>
        /// Builds {notify: {notifyMsg: 0}}, where the key name is the signal and the value is
        /// always 0. Uses EmitMsg directly, so IsEmitting is not raised.
        /// </summary>
        private void SendRoomNotify(string notifyMsg)
        {
            Dictionary<string, object> arg = new Dictionary<string, object>();
            Dictionary<string, object> deckInfo = new Dictionary<string, object>();
            deckInfo[notifyMsg] = 0;
            arg["notify"] = deckInfo;
            EmitMsg(ROOM_URI.RoomNotify, arg);
        }

        /// <summary>
        /// Announces entry into the room battle. isFriend goes as 1 or 0 while the guild flags go
        /// as booleans, and the battle id comes from the enter or initialize call.
        /// base.EnterRoomBattleServer waits for the RoomEntry or GatheringEntry ack.
        /// </summary>
        public override void EnterRoomBattleServer()
        {
            int friendNum = 0;
            if (_roomConnectController.OppoCtrl.Target.IsFriend)
            {
                friendNum = 1;
            }
            Dictionary<string, object> data = new Dictionary<string, object> {
                {"isFriend", friendNum },
                {"isGuildMember", _roomConnectController.OppoCtrl.Target.IsSameGuildMember},
                {"isGuildJoined", _roomConnectController.OwnCtrl.Target.IsJoinGuild},
                {"battleId", _battleID}
            };
            EmitNotifyRoomCreateOrEnter(ROOM_URI.RoomEntry, data);

            if (OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
            {
                OCFastCompetitionManager.GetInstance().EmitMsg(OCFastCompetitionManager.OCFAST_NOTIFY.ENTERBATTLEROOM, null);
            }
        }

        /// <summary>
        /// Marks the leave, emits Leave and starts the wait coroutine; if it is not stopped within
        /// five seconds, the dialog's retry calls ExitRoom again with an empty id.
        /// </summary>
        public override void ExitRoom(string roomId)
        {
            IsEmitLeave = true;

            EmitNotify(ROOM_URI.Leave);

            Action onRetry = () =>
            {
                ExitRoom("");
            };
            StopEscapeRoomReceiveCorutineAndCloseDialog();
            this._escapeRoomWaitCoroutine = UIManager.GetInstance().StartCoroutine(EscapeRoomReceiveCoroutine(onRetry));
        }
        /// <summary>
        /// Owners outside a tournament close their room: CloseRoom emits Release, and ReleaseRoom
        /// runs base.CloseRoom once the close API returns. Others leave: ExitRoom emits Leave and
        /// PlayExitRoom calls the leave API. Both CloseRoom and ExitRoom start the wait coroutine,
        /// and the final call stops it again at once, so this path does not show the retry dialog.
        /// </summary>
        protected override void CloseOrExitRoomBeforeInitializeRoomBattleServer()
        {
            //- close my room
            if (Target.IsOwner && !_roomConnectController.RoomUIClass.IsTournament)
            {
                CloseRoom();
                OpenRoomBattleCloseRoomTask closeTask = new OpenRoomBattleCloseRoomTask(_roomConnectController);
                ConnectAPI(closeTask, ReleaseRoom);
            }
            //- exit opponent's room
            else
            {
                ExitRoom(_roomConnectController.RoomID);
                PlayExitRoom();
            }

            StopEscapeRoomReceiveCorutineAndCloseDialog();
        }
        /// <summary>
        /// Waits up to FAILURE_RETRY_INTERVAL seconds, ending early when the device reports no
        /// network. It then stops quietly if the room no longer exists, and outside an OC fast
        /// competition opens an error dialog whose first button runs onRetry and whose second calls
        /// SoftwareReset.exec. StopEscapeRoomReceiveCorutineAndCloseDialog ends it and closes the
        /// dialog, whether or not the dialog has been shown yet.
        /// </summary>
        private IEnumerator EscapeRoomReceiveCoroutine(Action onRetry)
        {
            _receiveAliveForDisconnect = false;

            // Example: at 60 frames per second Time.deltaTime is about 0.0167, so the loop runs
            // about 300 frames before the dialog step.
            for (float timer = 0f; timer < FAILURE_RETRY_INTERVAL; timer += Time.deltaTime)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                    break;
                yield return null;
            }
            if (RoomBase.GetInstance() == null)
                yield break;

            if(OCFastCompetitionManager.GetInstance() == null || OCFastCompetitionManager.GetInstance().IsInOCFastCompetition() == false) 
            { 
                _escapeRoomDialog = UIManager.GetInstance().CreateDialogClose(true);
                _escapeRoomDialog.SetFadeButtonEnabled(false);
                _escapeRoomDialog.SetSize(DialogBase.Size.M);
                _escapeRoomDialog.SetTitleLabel(Data.SystemText.Get("ErrorHeader_0012"));
                _escapeRoomDialog.SetText(Data.SystemText.Get("Error_0012"), false);
                _escapeRoomDialog.AddButton(DialogBase.ButtonType.BackToTitle, true, null);
                _escapeRoomDialog.AddButton(DialogBase.ButtonType.OK, true, null);
                _escapeRoomDialog.onPushButton1 = () =>
                {
                    onRetry.Call();
                };
                _escapeRoomDialog.onPushButton2 = () =>
                {
                    SoftwareReset.exec(null);
                };
                _escapeRoomDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
                _escapeRoomDialog.SetButtonText(Data.SystemText.Get("System_0012"),Data.SystemText.Get("System_0006"),null,null);
            }
        }

        /// <summary>
        /// Calling it again does nothing because both fields are nulled after use; every starter of
        /// the wait coroutine calls it first so only one coroutine and dialog exist at a time.
        /// </summary>
        public void StopEscapeRoomReceiveCorutineAndCloseDialog()
        {
            if (_escapeRoomWaitCoroutine != null)
            {
                UIManager.GetInstance().StopCoroutine(_escapeRoomWaitCoroutine);
                _escapeRoomWaitCoroutine = null;
            }
            if (_escapeRoomDialog != null)
            {
                _escapeRoomDialog.Close();
                _escapeRoomDialog = null;
            }
        }

        /// <summary>
        /// Calls the leave API for the current room and runs base.ExitRoom only after the server
        /// answers.
        /// </summary>
        public void PlayExitRoom()
        {
            OpenRoomBattleLeaveRoomTask leaveTask = new OpenRoomBattleLeaveRoomTask(_roomConnectController);
            leaveTask.SetParameter(_roomConnectController.RoomID);
            ConnectAPI(leaveTask, () =>
            {
                base.ExitRoom(_roomConnectController.RoomID);
            });
        }

        /// <summary>
        /// Acts only while an opponent is present. The network timeout callback is turned off
        /// before the Kick emit, and the wait coroutine's retry runs KickRoom again, which repeats
        /// the opponent check.
        /// </summary>
        public override void KickRoom()
        {
            if (RoomBase.GetInstance().IsExistOppo)
            {
                _roomConnectController.NetworkAgent.SetEnableTimeOutCallBack(false);
                EmitNotify(ROOM_URI.Kick);
                Action onRetry = () =>
                {
                    KickRoom();
                };
                StopEscapeRoomReceiveCorutineAndCloseDialog();
                _escapeRoomWaitCoroutine = UIManager.GetInstance().StartCoroutine(EscapeRoomReceiveCoroutine(onRetry));
            }
        }

        /// <summary>
        /// Applies a kick locally: the opponent controller handles OnKick before the base kick
        /// runs.
        /// </summary>
        public void PlayKick()
        {
            _roomConnectController.OppoCtrl.OnKick();
            base.KickRoom();
        }

        /// <summary>
        /// ClosedRoom処理で待ち受け通信を行わない場合です
        /// </summary>
        public override void ForceKickRoom()
        {
            // Sends Kick with isForce true, raising IsEmitting, and does not check for an
            // opponent.
            Dictionary<string, object> data = new Dictionary<string, object> { { "isForce", true } };
            EmitNotify(ROOM_URI.Kick, data);
        }


        /// <summary>
        /// Records an alive message so ForceCloseCoroutine stops retrying after its current
        /// attempt.
        /// </summary>
        public void OnReceiveAlive()
        {
            _receiveAliveForDisconnect = true;
        }

        /// <summary>
        /// Emits Release and starts the wait coroutine, whose retry calls CloseRoom again;
        /// base.CloseRoom is reached through ReleaseRoom, not here.
        /// </summary>
        public override void CloseRoom()
        {
            EmitNotify(ROOM_URI.Release);

            Action onRetry = () =>
            {
                CloseRoom();
            };

            StopEscapeRoomReceiveCorutineAndCloseDialog();
            _escapeRoomWaitCoroutine = UIManager.GetInstance().StartCoroutine(EscapeRoomReceiveCoroutine( onRetry));
        }
        
        public void ReleaseRoom()
        {
            base.CloseRoom();
        }
        
        public bool IsDoneForceClose { get; set; }

        public override void ForceCloseRoom()
        {
            // Emits ForceRelease without starting the wait coroutine.
            EmitNotify(ROOM_URI.ForceRelease);
        }

        public void StartForceCloseRoom()
        {
            // The coroutine is started without keeping its handle, so
            // StopEscapeRoomReceiveCorutineAndCloseDialog does not stop it.
            UIManager.GetInstance().StartCoroutine(ForceCloseCoroutine());
        }

        public void OwnerForcecloseRoom()
        {
            // Delegates to the opponent controller's ForceCloseRoom.
            _roomConnectController.OppoCtrl.ForceCloseRoom();
        }
        
        /// <summary>
        /// Calls the force-close API until it reports success, waiting 10 seconds between failed
        /// attempts, and then calls the opponent controller's ForceCloseRoom. After every attempt,
        /// a success included, an alive message seen since the start ends the coroutine without
        /// that final call. Example: attempt one fails, 10 seconds pass, attempt two succeeds with
        /// no alive seen, so the opponent close runs.
        /// </summary>
        private IEnumerator ForceCloseCoroutine()
        {
            bool needLoop = true;
            _receiveAliveForDisconnect = false;
            while (needLoop)
            {
                OpenRoomBattleForceCloseRoomTask task = new OpenRoomBattleForceCloseRoomTask(_roomConnectController);
                bool finishAPI = false;
                ConnectAPI(task, () =>
                {
                    finishAPI = true;
                });
                // Polls once per frame until the API callback runs; the coroutine stays here for
                // as long as it does not.
                while (finishAPI != true)
                    yield return null;

                if (task.IsSuccess)
                {
                    needLoop = false;
                }
                else
                {
                    yield return new WaitForSeconds(10f);
                }

                if (_receiveAliveForDisconnect)
                    yield break;
            }

            _roomConnectController.OppoCtrl.ForceCloseRoom();
        }
        /// <summary>
        /// Stamp ids go as strings without asking for an ack, and ChatStamp is the one uri EmitMsg
        /// still sends after the room is ready. base.Emote runs at once rather than from OnAck.
        /// </summary>
        public override void Emote(int id)
        {
            Dictionary<string, object> data = new Dictionary<string, object> { { "stamp", id.ToString() } };
            EmitMsg(ROOM_URI.ChatStamp, data, null, false);

            base.Emote(id);
        }

        /// <summary>
        /// Resets the two-pick deck on the server for the room's format and rule; onFailed, when
        /// given, goes to the failure path.
        /// </summary>
        public void SendDeckReset(Action SuccessFunction,Action onFailed = null)
        {
            var api = new OpenRoom2PickBattleDeckResetTask(_roomConnectController.BattleParameterInstance.TwoPickFormat, _roomConnectController.BattleParameterInstance.Rule);
            api.SetParameter();
            ConnectAPIWithFailedCallBack(api, () =>
            {
                SuccessFunction();
            }, onFailed);   
        }

        /// <summary>
        /// Starts two-pick deck creation on the server and, once it succeeds, emits BeginCreateDeck
        /// with the candidate class ids read from Data.RoomTwoPickInfo, then calls SuccessFunction.
        /// </summary>
        public void Send2PickBeginDeckCreateAPIAfterEmit(Action SuccessFunction,Action onFailed = null)
        {
            OpenRoom2PickBattleBeginDeckCreateTask api = new OpenRoom2PickBattleBeginDeckCreateTask(_roomConnectController.BattleParameterInstance.TwoPickFormat, _roomConnectController.BattleParameterInstance.Rule);
            api.SetParameter();
            ConnectAPIWithFailedCallBack(api, () =>
            {
                Emit2PickBeginDeckCreate(Data.RoomTwoPickInfo.candidateClassIds);
                SuccessFunction();
            }, onFailed);  
        }

        /// <summary>
        /// Stores the candidate classes on Target and looks up a character id for each.
        /// candidateClassIds may hold at most three ids or CopyTo throws; shorter input leaves zero
        /// slots that are still looked up. Only owners attach the candidate payload, taken from the
        /// chaos data in chaos rooms; guests emit BeginCreateDeck with no data, though the lookups
        /// still run.
        /// </summary>
        public void Emit2PickBeginDeckCreate(int[] candidateClassIds)
        {
            Target.CandiateClassIds = new int[3];
            candidateClassIds.CopyTo(Target.CandiateClassIds, 0);
            int[] charaIds = new int[3];
            for (int i = 0; i < charaIds.Length; i++)
            {
                var chara = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(Target.CandiateClassIds[i], true);
                charaIds[i] = chara.chara_id;
            }

            Dictionary<string, object> arg = null;
            if (this.IsEnableSendForWatch)
            {
                if (this._roomConnectController.IsChaosFormat)
                {
                    var chaosData = Data.RoomTwoPickInfo.CandidateChaos.CharaData;
                    arg = new Dictionary<string, object>()
                    {
                        {
                            "candidate_class_ids", new Dictionary<string, object>()
                            {
                                {"class_id_1", chaosData[0].ClassId},
                                {"class_id_2", chaosData[1].ClassId},
                                {"class_id_3", chaosData[2].ClassId},
                                {"chara_id_1", chaosData[0].CharaId},
                                {"chara_id_2", chaosData[1].CharaId},
                                {"chara_id_3", chaosData[2].CharaId},
                                {"chaos_id_1", chaosData[0].ChaosId},
                                {"chaos_id_2", chaosData[1].ChaosId},
                                {"chaos_id_3", chaosData[2].ChaosId},
                                {"usable_class_ids_1", chaosData[0].SourceClassIds},
                                {"usable_class_ids_2", chaosData[1].SourceClassIds},
                                {"usable_class_ids_3", chaosData[2].SourceClassIds}
                            }
                        }
                    };
                }
                else
                {
                    arg = new Dictionary<string, object>()
                    {
                        {
                            "candidate_class_ids", new Dictionary<string, object>()
                                {
                                    {"class_id_1", Target.CandiateClassIds[0]},
                                    {"class_id_2", Target.CandiateClassIds[1]},
                                    {"class_id_3", Target.CandiateClassIds[2]},
                                    {"chara_id_1", charaIds[0]},
                                    {"chara_id_2", charaIds[1]},
                                    {"chara_id_3", charaIds[2]}
                                }
                        }
                    };
                }
            }

            EmitNotify(ROOM_URI.BeginCreateDeck, arg);
        }

        /// <summary>
        /// Chaos rooms pass the class id through SetParameterForChaos. After the server answers,
        /// the selection and the current candidate cards are emitted before SuccessFunction runs.
        /// </summary>
        public void Send2PickSelectClassAPIAfterEmit(int inClassId,Action SuccessFunction)
        {
            OpenRoom2PickBattleSelectClassTask api = new OpenRoom2PickBattleSelectClassTask(_roomConnectController.BattleParameterInstance.TwoPickFormat, _roomConnectController.BattleParameterInstance.Rule);
            if (this._roomConnectController.IsChaosFormat)
            {
                api.SetParameterForChaos(inClassId);
            }
            else
            {
                api.SetParameter(inClassId);
            }
            ConnectAPI(api, () =>
            {
                Emit2PickSelectClass(inClassId,Data.RoomTwoPickInfo.candidateCardInfo.candidateCards);
                SuccessFunction();
            });
        }

        /// <summary>
        /// Guests return before SelectedClassId is set, so their Target keeps its old class. Owners
        /// send the class, character and, in chaos rooms, chaos ids taken from the chaos data, plus
        /// the picked card ids and the candidate list.
        /// </summary>
        public void Emit2PickSelectClass(int inClassId,List<CandidateCard> candidateCardList)
        {
            if (this.IsEnableSendForWatch == false)
                return;
            
            Target.SelectedClassId = inClassId;
            Dictionary<string, object> arg = new Dictionary<string, object>();
            if (this._roomConnectController.IsChaosFormat)
            {
                var chaosData = Data.RoomTwoPickInfo.CandidateChaos;
                arg.Add("class_info", new Dictionary<string, object>()
                {
                    {"selected_class_id", chaosData.SelectedClassId},
                    {"selected_chara_id", chaosData.SelectedCharaId},
                    {"selected_chaos_id", chaosData.SelectedChaosId}
                });
            }
            else
            {
                arg.Add("class_info", new Dictionary<string, object>()
                {
                    {"selected_class_id", Target.SelectedClassId},
                    {"selected_chara_id", GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(Target.SelectedClassId, true).chara_id}
                });
            }
            arg.Add("deck_info", new Dictionary<string, object>(){{"selected_card_ids", Target.SelectedCardIds}});
            arg.Add("candidate_card_list", candidateCardList);

            EmitNotify(ROOM_URI.SelectClass, arg);
        }

        /// <summary>
        /// Sends the picked card to the server, then emits the new pick state and calls
        /// SuccessFunction.
        /// </summary>
        public void Send2PickSelectCardAPIAfterEmit(int selectedId,Action SuccessFunction)
        {
            OpenRoom2PickBattleSelectCardTask api = new OpenRoom2PickBattleSelectCardTask(_roomConnectController.BattleParameterInstance.TwoPickFormat, _roomConnectController.BattleParameterInstance.Rule);
            api.SetParameter(selectedId);
            ConnectAPI(api, () =>
            {
                Emit2PickSelectCard(Data.RoomTwoPickInfo.candidateCardInfo.candidateCards);
                SuccessFunction();
            });
        }

        /// <summary>
        /// Target.CandidateCard is reset to an empty list even when candidateCards is null, in
        /// which case nothing is emitted. Owners set the deck skin id and attach the whole deck
        /// data and candidates; every player sends deckNumber, the current length of the deck's
        /// cardIds, and isFinish 1 once the selection is complete.
        /// </summary>
        public void Emit2PickSelectCard(List<CandidateCard> candidateCards)
        {
            Target.CandidateCard = new List<CandidateCard>();
            if(candidateCards == null)
                return;

            Dictionary<string, object> arg = new Dictionary<string, object>();
            if (Target.IsOwner)
            {
                if (this._roomConnectController.IsChaosFormat)
                {
                    Data.RoomTwoPickInfo.deckData.skinId = Data.RoomTwoPickInfo.CandidateChaos.SelectedCharaId;
                }
                else
                {
                    Data.RoomTwoPickInfo.deckData.skinId
                        = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(Data.RoomTwoPickInfo.deckData.classId, true).skin_id;
                }
                arg.Add("deck_info", Data.RoomTwoPickInfo.deckData);
                arg.Add("candidate_card_list", candidateCards);        //- owner only
            }
            arg.Add("deckNumber", Data.RoomTwoPickInfo.deckData.cardIds.Length);

            if(Data.RoomTwoPickInfo.deckData.isSelectCompleted)
                arg.Add("isFinish", 1);

            EmitNotify(ROOM_URI.SelectCardSet, arg);
        }

        /// <summary>
        /// Same {notify: {name: 0}} shape as SendRoomNotify, but sent through EmitNotify so
        /// IsEmitting is raised.
        /// </summary>
        public void EmitRetry2PickDeckCreate()
        {
            Dictionary<string, object> arg = new Dictionary<string, object>()
            {
                {"notify", new Dictionary<string, object>() {{"retry_deck_create", 0}}}
            };
            EmitNotify(ROOM_URI.RoomNotify, arg);
        }

        /// <summary>
        /// The opponent's ban is recorded locally before the server answers; DeckBan, carrying the
        /// deck id in a one-element list, is emitted only afterwards.
        /// </summary>
        public void SendBanDeck(DeckData deck)
        {
            OpenRoomMultiDeckBanDecideTask task = new OpenRoomMultiDeckBanDecideTask();
            task.SetParameter(deck);

            _roomConnectController.OppoCtrl.Target.BanDeck       = deck;
            _roomConnectController.OppoCtrl.Target.BanDeckStatus = Player.eBanDeckStatus.Select;

            this.ConnectAPI(task, () =>
            {
                int[] deckIdList = new int[1];
                deckIdList[0] = deck.GetDeckID();

                Dictionary<string, object> arg = new Dictionary<string, object>();
                arg.Add("banDeckIdxList", deckIdList);
                EmitNotify(ROOM_URI.DeckBan, arg);
            });
        }

        /// <summary>
        /// Target takes the deck and is marked as sent before the API call; afterwards DeckEntry
        /// lists one entry with the deck's class, its skin as charaId, and its sleeve.
        /// </summary>
        public void SendSetDeckForDeckOpenBo1(DeckData deck)
        {
            Target.SelectedDeck      = deck;
            Target.IsDeckListSendFinish = true;

            OpenRoomBattleSetDeckTask selectDeckTask = new OpenRoomBattleSetDeckTask(_roomConnectController);
            selectDeckTask.SetParameter(deck.GetDeckID());

            this.ConnectAPI(selectDeckTask, () =>
            {
                List<Player.MultiDeckSendInfo> sendDeckList = new List<Player.MultiDeckSendInfo>();
                Player.MultiDeckSendInfo info = new Player.MultiDeckSendInfo();
                info.classId = deck.GetDeckClassID();         //- deck classId
                info.charaId = deck.GetSkinId(false);          //- deck charaId
                info.sleeveId = deck.GetDeckSleeveID();             //- sleeveId
                sendDeckList.Add(info);
                    
                Dictionary<string, object> arg = new Dictionary<string, object>();
                arg.Add("deckList", sendDeckList);

                EmitNotify(ROOM_URI.DeckEntry, arg);
            });
        }
        /// <summary>
        /// Runs in sequence: reset the battle history with false, then register the deck list with
        /// the task for the room kind, then emit DeckEntry with one class, skin and sleeve entry
        /// per deck in list order. Target is updated before any call returns.
        /// </summary>
        public void SendSetMultiDeck(List<DeckData> deckList)
        {
            Target.DeckList          = deckList;
            Target.IsDeckListSendFinish = true;

            OpenRoomBattleResetHistoryTask resetHistoryTask = new OpenRoomBattleResetHistoryTask(_roomConnectController);
            resetHistoryTask.SetParameter(false);

            this.ConnectAPI(resetHistoryTask, () =>
            {
                BaseTask deckTask = null;
                if (_roomConnectController.IsConvention)
                {
                    EventRoomBattleChooseDeckTask eventRoomBattleChooseDeckTask = new EventRoomBattleChooseDeckTask();
                    deckTask = eventRoomBattleChooseDeckTask;
                    eventRoomBattleChooseDeckTask.SetParameter(_roomConnectController.RoomID, deckList);
                }
                else if (_roomConnectController.IsGathering)
                {
                    var gatheringSetDeckTask = new GatheringRoomDeckEntryTask();
                    gatheringSetDeckTask.SetParameter(deckList);
                    deckTask = gatheringSetDeckTask;
                }
                else
                {
                    OpenRoomBattleChooseDeckTask _deckTask = new OpenRoomBattleChooseDeckTask();
                    deckTask = _deckTask;
                    _deckTask.SetParameter( _roomConnectController.RoomID, deckList, _roomConnectController.BattleParameterInstance.DeckFormat);
                }

                this.ConnectAPI(deckTask, () =>
                {
                    List<Player.MultiDeckSendInfo> sendDeckList = new List<Player.MultiDeckSendInfo>();

                    foreach (DeckData deck in deckList)
                    {
                        Player.MultiDeckSendInfo info = new Player.MultiDeckSendInfo();
                        info.classId = deck.GetDeckClassID();         //- deck classId
                        info.charaId = deck.GetSkinId(false);          //- deck charaId
                        info.sleeveId = deck.GetDeckSleeveID();         //- sleeveId
                        sendDeckList.Add(info);
                    }
                    
                    Dictionary<string, object> arg = new Dictionary<string, object>();
                    arg.Add("deckList", sendDeckList);

                    EmitNotify(ROOM_URI.DeckEntry, arg);
                });
            });
        }

        /// <summary>
        /// The owner marks its own rematch choice; a guest clears the owner rematch data on the own
        /// controller, the guest data on the opponent controller, and the owner-selected flag. When
        /// the room clears multi-deck history early, the history reset finishes before Rematch is
        /// emitted.
        /// </summary>
        public void SendMultiDeckRematch()
        {
            if (Target.IsOwner)
            {
                Target.IsOwnerRematchSelected = true;
            }
            else
            {
                _roomConnectController.OwnCtrl.Target.ClearRematchOwner();
                _roomConnectController.OppoCtrl.Target.ClearRematchGuest();

                _roomConnectController.OwnCtrl.Target.IsOwnerRematchSelected = false;
            }

            if (IsSendRematch)
            {
                LocalLog.AccumulateTraceLog("675708SendMultiDeckRematch");
            }

            IsSendRematch = true;

            if (_roomConnectController.IsMultiDeckHistoryClearSoon)
            {
                OpenRoomBattleResetHistoryTask resetHistoryTask = new OpenRoomBattleResetHistoryTask(_roomConnectController);
                resetHistoryTask.SetParameter(true);
                ConnectAPI(resetHistoryTask, () =>
                {
                    EmitRematch();
                });
            }
            else
            {
                EmitRematch();
            }
        }

        private void EmitRematch() {
            EmitNotify(ROOM_URI.Rematch);
        }

        public void ReceiveRematch() {
            IsSendRematch = false;
        }

        /// <summary>
        /// Retires from the convention room through the API and then calls callback.
        /// </summary>
        public void SendConventionRetire(Action callback)
        {
            ConventionRoomRetire api = new ConventionRoomRetire();
            this.ConnectAPI(api, () =>
            {
                callback.Call();
            });
        }

        /// <summary>
        /// Only RoomCreate and RoomEntry are expected; another id is logged as an error but still
        /// emitted. In a tournament gathering with auto-join data both are replaced by
        /// GatheringEntry, and OnAck then picks enter or create from IsEntryRoom.
        /// </summary>
        public void EmitNotifyRoomCreateOrEnter(ROOM_URI id, Dictionary<string, object> data = null)
        {
            if( id != ROOM_URI.RoomCreate && id != ROOM_URI.RoomEntry)
            {
                Debug.LogError("意図しないURI:" + id);
            }

            if( this.GatheringAutoJoinTaskInfo != null && this.GatheringAutoJoinTaskInfo.GatheringInfo.Rule.Type == GatheringRule.eType.TOURNAMENT )
            {
                EmitNotify(ROOM_URI.GatheringEntry, data);
                return;
            }
            EmitNotify(id, data);
        }

        /// <summary>
        /// Each notify raises IsEmitting before sending, even when EmitMsg then drops the message
        /// at its gate; only OnAck lowers it.
        /// </summary>
        private void EmitNotify(ROOM_URI id, Dictionary<string, object> data = null)
        {
            IsEmitting = true;
            EmitMsg(id, data);
        }

        /// <summary>
        /// Handles an ack by its uri name: Reenter marks SUCCESS, and the other listed uris run the
        /// deferred base step. Any uri that parses, listed or not, lowers IsEmitting; a name that
        /// does not parse leaves it raised, and a missing uri key throws from the dictionary
        /// indexer.
        /// </summary>
        public void OnAck(Dictionary<string, object> inObject)
        {
            if (Enum.TryParse(inObject["uri"].ToString(), out ROOM_URI uri))
            {
                switch (uri)
                {
                    case ROOM_URI.Reenter:
                        _roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.SUCCESS;
                        break;
                    case ROOM_URI.SetupComplete:
                        base.Ready();
                        break;
                    case ROOM_URI.SetupCancel:
                        base.CancelReady();
                        break;
                    case ROOM_URI.CheckGatheringRoom:
                        base.CheckGatheringRoom();
                        break;
                    case ROOM_URI.DeckSelect:
                        base.SelectDeckOpen();
                        break;
                    case ROOM_URI.DeckConfirm:
                        base.SelectDeckClose();
                        break;
                    case ROOM_URI.RoomCreate:
                        base.CreateRoomBattleServer(_roomConnectController);
                        break;
                    case ROOM_URI.RoomEntry:
                        base.EnterRoomBattleServer();
                        break;
                    case ROOM_URI.GatheringEntry:
                        if( this.GatheringAutoJoinTaskInfo.IsEntryRoom )
                        {
                            base.EnterRoomBattleServer();
                        }
                        else
                        {
                            base.CreateRoomBattleServer(_roomConnectController);
                        }
                        break;
                }
                IsEmitting = false;
            }
        }

        /// <summary>
        /// Drops the message once the room is ready, except chat stamps, or when there is no
        /// network agent, and drops a guest's message after an exit was received. Otherwise it
        /// records a copy of the data with the agent's last sequence number before the send, then
        /// passes the original dictionary and the callback to EmitMsgPack under the room category.
        /// </summary>
        private void EmitMsg(string uri, Dictionary<string, object> dataList = null, Action callback = null, bool isGetableAck = true)
        {
            if ((RoomBase.GetInstance() != null && RoomBase.GetInstance().IsRoomReadyComplete && uri != ROOM_URI.ChatStamp.ToString()) || _roomConnectController.NetworkAgent == null)
            {
                return;
            }
            if (Target != null && !Target.IsOwner && RoomBase.GetInstance() != null && RoomBase.GetInstance().IsReceiveExitRoom)
            {
                return;
            }

            Dictionary<string, object> data = new Dictionary<string, object>();
            if (dataList != null)
            {
                foreach (var pair in dataList)
                {
                    data.Add(pair.Key,pair.Value);
                }
            }
            // The copy keeps later changes to the top-level dictionary out of a retry; nested
            // dictionaries are still shared.
            _alreadyEmitList.Add(new NetworkBattleSender.EmitData(uri, data, ToolboxGame.RealTimeNetworkAgent.LastEmitSeqNumber));
            if (_roomConnectController != null && _roomConnectController.NetworkAgent != null)
                _roomConnectController.NetworkAgent.EmitMsgPack(uri, RealTimeNetworkAgent.EmitCategory.room, dataList, () => { callback.Call(); }, isGetableAck, true, -1);
        }

        private void EmitMsg(ROOM_URI uri, Dictionary<string, object> dataList = null, Action callback = null, bool isGetableAck = true)
        {
            // Turns the enum into its wire name through RoomParamKey.UriNames before the string
            // overload applies the gate.
            string strUri = RoomParamKey.UriNames[uri];
            EmitMsg(strUri, dataList, callback, isGetableAck);
        }

        /// <summary>
        /// Waits half a second of absolute time, then resends the newest recorded emit for uri, if
        /// any. The entry is removed before EmitMsg records it again, so the list keeps one copy;
        /// if the gate now drops the message, the entry is gone. The resend carries no callback and
        /// does not raise IsEmitting. Example: with Ready, DeckSelect and Ready recorded, a retry
        /// for Ready resends only the second Ready.
        /// </summary>
        public IEnumerator EmitRetry(string uri)
        {
            var timer = TimeUtil.GetAbsoluteTime().Ticks;

            while (NetworkUtility.GetTimeSpanSecond(timer) < 0.5f)
            {
                yield return null;
            }

            if (_alreadyEmitList.Count < 1)
            {
                yield break;
            }

            NetworkBattleSender.EmitData data = _alreadyEmitList.FindLast(x => x.Uri == uri);
            if (data != null)
            {
                _alreadyEmitList.Remove(data);
                EmitMsg(data.Uri, data.Data);
            }
        }
    }
}
