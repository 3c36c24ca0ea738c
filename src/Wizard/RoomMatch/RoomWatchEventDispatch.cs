/*
 * Routes each room notification received while watching a match. Every notification is first
 * passed whole to the own and opponent watching controllers, unless that side's stop flag is set.
 * Its "uri" then selects one of two paths. InitWatch hands out the participant list, leave count,
 * wait time, battle count, win counts, turn choice and deck lists. Watch replays playlist entries
 * to whichever controller's target viewer ID matches the entry's "vid". The shared
 * RoomConnectController holds both controllers and the IsReceivedInitWatch flag, which this class
 * clears when built and sets once InitWatch handling finishes.
 */
using System;
using System.Collections.Generic;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// Room通知イベント分類.
    /// </summary>
    public class RoomWatchEventDispatch
    {
        /// <summary>
        /// Room配牌制御.
        /// </summary>
        private RoomConnectController _connectController;

        /// <summary>
        /// When true, the own controller gets no raw notifications in OnReceived. Playlist entries
        /// whose vid matches its target are also skipped.
        /// </summary>
        public bool IsReceiveStopOwn { get; set; }

        /// <summary>
        /// Opponent counterpart of IsReceiveStopOwn, applied at the same two points.
        /// </summary>
        public bool IsReceiveStopOppo { get; set; }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public RoomWatchEventDispatch(RoomConnectController controller)
        {
            _connectController = controller;
            // The controller reports no InitWatch from the moment this dispatcher exists; only
            // OnReceived sets the flag back to true.
            controller.IsReceivedInitWatch = false;
        }

        /// <summary>
        /// 通知受取時の処理.
        /// </summary>
        public void OnReceived (Dictionary<string, object> received)
        {
            // 通知を自身側プレイヤー制御へ反映
            PlayerControllerForWatching ownCtrl = _connectController.OwnCtrl as PlayerControllerForWatching;
            // Both sides are used as watching controllers throughout this class, so each method
            // repeats this pair of casts.
            PlayerControllerForWatching oppoCtrl = _connectController.OppoCtrl as PlayerControllerForWatching;
            // Raw forwarding happens before the uri is inspected, so controllers also see
            // notifications whose uri matches no SEND_PARAMETER name.
            if (!IsReceiveStopOwn)
            {
                ownCtrl.OnReceived(received);    
            }

            if (!IsReceiveStopOppo)
            {
                oppoCtrl.OnReceived(received);
            }
            
            // 通知受け取り時の処理
            string uri = received["uri"].ToString();

            // Enum.IsDefined with a string matches member names exactly and is case-sensitive. Any
            // uri that passes is therefore a valid name for the Enum.Parse below; all other uris
            // end processing here.
            if (!Enum.IsDefined(typeof(PlayerControllerForWatching.SEND_PARAMETER), uri))
            {
                return;
            }
            PlayerControllerForWatching.SEND_PARAMETER parameterType = (PlayerControllerForWatching.SEND_PARAMETER)Enum.Parse(typeof(PlayerControllerForWatching.SEND_PARAMETER), uri);
            // Only InitWatch and Watch have handlers; other defined members fall through with no
            // action.
            switch (parameterType)
            {
                case PlayerControllerForWatching.SEND_PARAMETER.InitWatch:
                    ReceivedInitWatch(received);
                    // The flag is set only after ReceivedInitWatch has passed on users, counts and
                    // decks; if that handling throws, it stays false.
                    _connectController.IsReceivedInitWatch = true;
                    break;
                case PlayerControllerForWatching.SEND_PARAMETER.Watch:
                    ReceivedWatch(received);
                    break;
            }
        }

        /// <summary>
        /// イニット受取り処理.
        /// </summary>
        private void ReceivedInitWatch (Dictionary<string,object> received)
        {
            PlayerControllerForWatching ownCtrl = _connectController.OwnCtrl as PlayerControllerForWatching;
            PlayerControllerForWatching oppoCtrl = _connectController.OppoCtrl as PlayerControllerForWatching;
            // 参加者情報
            ParseInitWatchUserList(received);
            // The whole dictionary is handed to both controllers, which read the leave count from
            // it themselves.
            if (received.ContainsKey ("leaveCount"))
            {
                ownCtrl.ReceiveLeaveCount(received);
                oppoCtrl.ReceiveLeaveCount(received);
            }

            // 待機時間
            object value;
            // Both sides receive the same wait time.
            if (received.TryGetValue("waitTime", out value))
            {
                ownCtrl.ReceiveWaitTime(Convert.ToInt32(value));
                oppoCtrl.ReceiveWaitTime(Convert.ToInt32(value));
            }

            // バトル回数
            if (received.TryGetValue("battleNum", out value))
            {
                // At InitWatch the watched battle total starts equal to the battle total.
                _connectController.TotalBattleNum = Convert.ToInt32(value);
                _connectController.TotalWatchBattleNum = _connectController.TotalBattleNum;
            }

            // バトル勝利数
            bool isBattleWin = false;
            // A value of -1 marks a side whose count was absent. For example, if only ownerWin=2
            // arrives, both controllers get (2, -1).
            int victoryWinCount = -1;
            int defeatWinCount = -1;
            if (received.TryGetValue("ownerWin", out value))
            {
                victoryWinCount = Convert.ToInt32(value);
                isBattleWin = true;
            }

            if (received.TryGetValue("guestWin", out value))
            {
                defeatWinCount = Convert.ToInt32(value);
                isBattleWin = true;
            }

            // いずれかの勝利数が入っている場合
            if (isBattleWin)
            {
                // Reached only if at least one of ownerWin or guestWin was present.
                ownCtrl.ReceiveWinCount(victoryWinCount, defeatWinCount);
                oppoCtrl.ReceiveWinCount(victoryWinCount, defeatWinCount);
            }

            // どちらが先攻ボタンを押したか
            if (received.TryGetValue("turnSelect", out value))
            {
                // The choice is cast to FirstTurn and applied to the room-wide first-turn
                // selector, not to either controller.
                RoomBase.GetInstance().FirstTurnSelect.UpdateFirstTurnSetting((RoomConnectController.FirstTurn)ConvertValue.ToInt(value));
            }
            
            // Deck lists and ban lists go only to the own controller. The false argument here
            // contrasts with true in the DeckBan playlist path.
            object obj;
            // デッキ情報
            if (received.TryGetValue("deckList", out obj))
            {
                // 全体配信
                ownCtrl.ReceiveInitWatchDeckList (obj as Dictionary<string, object>, false);
            }

            // BAN選択のデッキ情報
            if (received.TryGetValue("banDeckIdxList", out obj))
            {
                // 全体配信
                ownCtrl.ReceiveBanDeckDecide (obj as Dictionary<string, object>, false);
            }
        }

        /// <summary>
        /// 参加中のユーザ情報受け取り処理.
        /// </summary>
        private void ParseInitWatchUserList (Dictionary<string,object> received)
        {
            // 参加中のユーザ情報抽出
            object obj;
            // Without a user list no controller gets user info.
            if (!received.TryGetValue ("userInfoList", out obj))
            {
                return;
            }

            List<object> userInfoList = obj as List<object>;

            PlayerControllerForWatching ownCtrl = _connectController.OwnCtrl as PlayerControllerForWatching;
            PlayerControllerForWatching oppoCtrl = _connectController.OppoCtrl as PlayerControllerForWatching;
            
            // ユーザ情報を反映
            foreach (object userInfo in userInfoList)
            {
                Dictionary<string, object> dict = userInfo as Dictionary<string, object>;
                RoomBattleWatchTaskBase.UserInfo info = new RoomBattleWatchTaskBase.UserInfo(dict);
                    
                // Ownership normally comes from an isOwner value of 1. In a watched competition
                // battle it is instead decided by matching viewerId against WatchOwnerID.
                bool isOwner = (Convert.ToInt32(dict["isOwner"]) == 1);
                // 視聴対象のオーナーと比較する
                if (OCFastCompetitionManager.GetInstance().IsWatchBattle)
                {
                    isOwner = (_connectController.WatchOwnerID == info.viewerId);
                }
                    
                // The owner is set up on the own controller and every other user on the opponent
                // controller. If several non-owners are listed, each overwrites the previous one's
                // setup.
                if (isOwner)
                {
                    PlayerControllerForWatching owner = ownCtrl as PlayerControllerForWatching;
                    owner.SetupUserInfo (info, owner.Target);
                }
                else
                {
                    PlayerControllerForWatching guest = oppoCtrl as PlayerControllerForWatching;
                    guest.SetupUserInfo (info, guest.Target);
                }
            }
        }
        /// <summary>
        /// Room通知受け取り処理.
        /// </summary>
        private void ReceivedWatch (Dictionary<string,object> received)
        {
            // Watch notifications carry only the playlist.
            ParsePlayListRoom(received);
        }


        /// <summary>
        /// Room用PlayList受け取り、抽出.
        /// </summary>
        private void ParsePlayListRoom (Dictionary<string,object> received)
        {
            // プレイリスト情報抽出
            object value;
            // A Watch notification without "playlist_room" has no effect here.
            if (!received.TryGetValue ("playlist_room", out value))
            {
                return;
            }

            PlayerControllerForWatching ownCtrl = _connectController.OwnCtrl as PlayerControllerForWatching;
            PlayerControllerForWatching oppoCtrl = _connectController.OppoCtrl as PlayerControllerForWatching;

            // While either controller reports a battle receiver, the entire playlist is dropped,
            // including sequence numbers.
            if (ownCtrl.IsExistBattleReceiver || oppoCtrl.IsExistBattleReceiver)
            {
                return;
            }
            
            
            List<object> valueList = value as List<object>;

            // Entries are processed in list order, so later entries see state left by earlier
            // ones.
            for (int i = 0; i < valueList.Count; ++i)
            {
                Dictionary<string,object> playlist = valueList[i] as Dictionary<string,object>; 
                // Both controllers take this entry's "seq" before any filtering, so even skipped
                // or unmatched entries advance it. TwoPickWatch waits for this number to become
                // nonzero.
                ownCtrl.SeqenceNo = oppoCtrl.SeqenceNo = ConvertValue.ToInt (playlist ["seq"]);
                PlayerController.ROOM_URI parameterType = (PlayerController.ROOM_URI)Enum.Parse(typeof(PlayerController.ROOM_URI), playlist ["uri"].ToString ());
                int send_viewerID = ConvertValue.ToInt (playlist ["vid"]);
                PlayerControllerForWatching targetForWatching = null;
                // The target is chosen by viewer ID. If both targets share the ID, the opponent
                // check below wins. A matching side whose stop flag is set skips the entry
                // outright; for the own side, this happens before the opponent check.
                if (ownCtrl.Target.ViewerId == send_viewerID)
                {
                    targetForWatching = ownCtrl;
                    if (IsReceiveStopOwn)
                    {
                        continue;
                    }
                }
                if (oppoCtrl.Target.ViewerId == send_viewerID)
                {
                    targetForWatching = oppoCtrl;
                    if (IsReceiveStopOppo) 
                    {
                        continue;
                    }
                }

                // Entries from viewers matching neither target are ignored.
                if (targetForWatching != null)
                {
                    send_viewerID = ConvertValue.ToInt (playlist ["vid"]);

                    // Two-pick specific handling applies only to entries sent by the own target
                    // while the room is in two-pick mode.
                    if (_connectController.IsTwoPick && (send_viewerID == ownCtrl.Target.ViewerId))
                    {
                        switch (parameterType)
                        {
                            // 2Pickのデッキ作成の開始通知を受け取った
                            case PlayerController.ROOM_URI.BeginCreateDeck:
                                ownCtrl.ReceiveTwoPickBeginCreateDeck(playlist);
                                break;
                            // 2Pickの選択した特徴の受け取り
                            case PlayerController.ROOM_URI.SelectClass:
                                ownCtrl.ReceiveTwoPickSelectClass(playlist);
                                break;
                            // 2Pickの選択したカードの受け取り
                            case PlayerController.ROOM_URI.DeckNotify:
                                if (playlist.ContainsKey("deck_info"))
                                {
                                    ownCtrl.Receive2PickDeckInfo(playlist["deck_info"] as Dictionary<string, object>);
                                }
                                break;
                            // 選択したカードセットの設定
                            case PlayerController.ROOM_URI.SelectCardSet:
                                ownCtrl.Receive2PickSelectCardSet(playlist);
                                break;
                            default:
                                break;
                        }
                    }
                    else if (send_viewerID != ownCtrl.Target.ViewerId)
                    {
                        switch (parameterType)
                        {
                            // 相手が2Pickのデッキ作成の開始通知を受け取った
                            case PlayerController.ROOM_URI.BeginCreateDeck:
                                targetForWatching.ReceiveOpponentBeginCreateDeck();
                                break;
                            default:
                                break;
                        }
                    }

                    // This switch runs for every matched entry after the branches above. In
                    // two-pick, an own SelectCardSet therefore triggers both
                    // Receive2PickSelectCardSet and ReceiveTwoPickSelectedCardNumber, and
                    // DeckNotify triggers both Receive2PickDeckInfo and ReceiveDraftDeckCreate.
                    switch (parameterType)
                    {
                        // チャット&スタンプを受信
                        case PlayerController.ROOM_URI.ChatStamp:
                            targetForWatching.ReceiveChatStamp(playlist);
                            break;
                        case PlayerController.ROOM_URI.SelectCardSet:
                            targetForWatching.ReceiveTwoPickSelectedCardNumber(playlist);
                            break;
                        // キック & 退室時
                        case PlayerController.ROOM_URI.Kick:
                        case PlayerController.ROOM_URI.Leave:
                            targetForWatching.TwoPickReset();
                            break;
                        // デッキ選択
                        case PlayerController.ROOM_URI.DeckSelect:
                        // A two-pick build start also opens deck selection, just as DeckSelect
                        // does.
                        case PlayerController.ROOM_URI.BeginCreateDeck:
                            targetForWatching.SelectDeckOpen();
                            break;
                        case PlayerController.ROOM_URI.DeckConfirm:
                            targetForWatching.SelectDeckClose();
                            break;
                        // 先攻後攻の情報を受けっとた
                        case PlayerController.ROOM_URI.TurnSelect:
                            // The raw int from the entry is passed on without conversion to
                            // FirstTurn.
                            int selectFirstTurn = ConvertValue.ToInt(playlist["turnSelect"]);
                            targetForWatching.ChangeFirstTurnSetting(selectFirstTurn);
                            break;
                        // デッキの視聴
                        case PlayerController.ROOM_URI.DeckNotify:
                            if (playlist.ContainsKey("deck_info"))
                            {
                                Dictionary<string, object> deckInfo = playlist["deck_info"] as Dictionary<string, object>;
                                targetForWatching.ReceiveDraftDeckCreate(deckInfo);
                            }
                            break;
                        case PlayerController.ROOM_URI.RoomNotify:
                            targetForWatching.ReceiveRoomNotify(playlist);
                            break;
                        case PlayerController.ROOM_URI.Rematch:
                            targetForWatching.ReceiveRematch();
                            break;
                        // 決定した視聴デッキを受信
                        case PlayerController.ROOM_URI.DeckEntry:
                            // DeckEntry and DeckBan go to the own controller whichever side sent
                            // them. DeckBan passes true, whereas the InitWatch path passes false.
                            ownCtrl.ReceiveDeckEntry(playlist);
                            break;
                        // BAN選択のデッキ表示
                        case PlayerController.ROOM_URI.DeckBan:
                            ownCtrl.ReceiveBanDeckDecide (playlist ["banDeckIdxList"] as Dictionary<string, object>, true);
                            break;
                    }
                }
            }
        }
    }
}
