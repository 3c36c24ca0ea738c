/*
 * Holds one room-match participant's profile, ready state and multi-deck progress, and turns room
 * actions into events on its RoomEventHolder. OnEnter copies incoming join data into the profile
 * fields. The action methods (Ready, SelectDeck, EnterRoom, ExitRoom and others) update any flags
 * they change before raising the matching event, so listeners already see the new state. IsReady
 * can only change through these methods and Clear, because its setter is private. Separate reset
 * methods clear different subsets of state for an opponent leaving, a rematch on the owner or
 * guest side, or a full deck-list reset. Subclasses supply IsOwner and Deck.
 */
using System;
using System.Collections.Generic;
using Cute;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// プレイヤー情報クラス
    /// </summary>
    public abstract class Player
    {
        /// <summary>
        /// 未設定のエモートID
        /// </summary>
        public const int EMOTE_NONE_ID = -1;

        /// <summary>
        /// 勝利数未取得
        /// </summary>
        public const int NO_GET_WIN = -1;

        /// <summary>
        /// 最後に使用したエモートID
        /// </summary>
        public int LastEmoteId = EMOTE_NONE_ID;

        /// <summary>
        /// Battle開始時のコールバック
        /// </summary>
        public Action OnStartBattle;

        /// <summary>
        /// オーナーかどうか
        /// </summary>
        public abstract bool IsOwner { get; }

        /// <summary>
        /// 自分の現在制作中のデッキ
        /// </summary>
        public abstract DeckData Deck { get; }

        /// <summary>
        /// 取得している勝利数
        /// </summary>
        public int WinCount { get; set; } = NO_GET_WIN;

        /// <summary>
        /// ViewerIDが設定されているかどうか
        /// </summary>
        public bool IsValid { get { return this.ViewerId != 0; } }

        // イベント
        public RoomEventHolder EventHolder { get; set; } = new RoomEventHolder();

        //レディ情報
        public bool IsReady { get; private set; }

        /// <summary>
        /// レディ送信済みかどうか
        /// </summary>
        public bool IsReadySend { get; set; }

        /// <summary>
        /// エンブレムID
        /// </summary>
        public Int64 Emblem { get; set; }

        /// <summary>
        /// 称号
        /// </summary>
        public int Degree { get; set; }

        /// <summary>
        /// 国コード
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// ”名誉”
        /// </summary>
        public int NtHonour { get; set; }

        /// <summary>
        /// ユーザー名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Bp
        /// </summary>
        public int BattlePoint { get; set; }

        /// <summary>
        /// マスターポイント
        /// </summary>
        public int MasterPoint { get; set; }

        /// <summary>
        /// ランク
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// 最高ランク
        /// </summary>
        public int HighFormatRank { get; set; }

        /// <summary>
        /// フレンドかどうか
        /// </summary>
        public bool IsFriend { get; set; }

        /// <summary>
        /// ViewerID
        /// </summary>
        public int ViewerId { get; set; }

        /// <summary>
        /// 公式ユーザーかどうか
        /// </summary>
        public bool IsOfficialUser { get; set; }

        /// <summary>
        /// カオスID
        /// 0はカオスではない
        /// </summary>
        public int ChaosId { get; set; }

        /// <summary>
        /// カオススキン上書きするかどうか
        /// </summary>
        public bool IsChaosSkinOverride { get; set; }

        /// <summary>
        /// 同じギルドかどうか
        /// </summary>
        public bool IsSameGuildMember { get; set; }

        /// <summary>
        /// 自分はギルド加入しているか
        /// </summary>
        public bool IsJoinGuild { get; set; }

        /// <summary>
        /// フレンド招待ずみかどうか
        /// </summary>
        public bool IsFriendInviting { get; set; }

        /// <summary>
        /// 現在構築中のデッキに埋め込むデッキ番号
        /// </summary>
        public int DeckCreateNumber { get; set; }

        /// <summary>
        /// 2pickのクラスID候補
        /// </summary>
        public int[] CandiateClassIds { get; set; }

        /// <summary>
        /// 選択中のクラスID
        /// </summary>
        public int SelectedClassId { get; set; }

        /// <summary>
        /// 選択したカードId
        /// </summary>
        public int[] SelectedCardIds { get; set; }

        /// <summary>
        /// Two-pick candidate cards; unlike the deck and win-list fields, none of the reset methods
        /// in this class clear this list.
        /// </summary>
        public List<Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateCard> CandidateCard { get; set; }

        /// <summary>
        /// オーナーのみがもつリマッチ再戦ボタンの選択状態
        /// </summary>
        public bool IsOwnerRematchSelected { get; set; }

        /// <summary>
        /// 2pickデッキ構築が可能な状態かどうか
        /// </summary>
        public bool IsTwoPickDeckCreateEnable { get; set; }

        /// <summary>
        /// デッキ選択の「デッキ選択」ボタンが押されているかどうか
        /// </summary>
        public bool IsDeckSelectOpen { get; set; }

        /// <summary>
        /// マルチデッキにおいて勝利したデッキのリスト
        /// </summary>
        public List<Int32> MultiDeckWinClassList { get; set; }

        /// <summary>
        /// マルチデッキにおいて同一ユーザーとの対戦結果のリスト
        /// </summary>
        public Dictionary<int, List<InitializeRoomBattle.Result>> MultiDeckBattleHistory { get; set; }

        /// <summary>
        /// Returns how many results are recorded against the given opponent id in
        /// MultiDeckBattleHistory. It returns 0 when the history is null or has no entry for that
        /// opponent; an entry holding two results gives 2.
        /// </summary>
        public int GetMultiDeckHistoryCount(int opponentId)
        {
            if (MultiDeckBattleHistory == null) {
                return 0;
            }

            List<InitializeRoomBattle.Result> outResult;

            if (MultiDeckBattleHistory.TryGetValue(opponentId, out outResult)) {
                return outResult.Count;
            }

            return 0;
        }

        /// <summary>
        /// True only when the win list exists and has at least one entry, so a null list and an
        /// empty list both count as no wins.
        /// </summary>
        public bool MultiDeckWinClassExist
        {
            get
            {
                if (this.MultiDeckWinClassList == null || this.MultiDeckWinClassList.Count == 0) {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Null-tolerant count of the win list: a null list reads as 0 instead of throwing.
        /// </summary>
        public int MultiDeckWinClassCount
        {
            get
            {
                if (this.MultiDeckWinClassList == null) {
                    return 0;
                }

                return this.MultiDeckWinClassList.Count;
            }
        }

        /// <summary>
        /// Decides the multi-deck winner by comparing wins with the number of decks the room
        /// requires: with BattleUseDeckCount 2, two win entries give true and one gives false.
        /// </summary>
        public bool IsMultiDeckWinner(RoomConnectController room)
        {
            // Checked first so an empty or null list is never a winner, even if the room's
            // required deck count is 0 or less.
            if (!this.MultiDeckWinClassExist) {
                return false;
            }

            return this.MultiDeckWinClassCount >= room.BattleUseDeckCount;
        }

        /// <summary>
        /// 自分のデッキリスト
        /// </summary>
        public List<DeckData> DeckList { get; set; }

        /// <summary>
        /// 相手にデッキリストを全て送信したかどうか．
        /// </summary>
        public bool IsDeckListSendFinish { get; set; }

        /// <summary>
        /// BAN指定したデッキ
        /// </summary>
        public DeckData BanDeck { get; set; }

        /// <summary>
        /// BAN指定のイベントステータス
        /// </summary>
        public eBanDeckStatus BanDeckStatus { get; set; }

        /// <summary>
        /// 選択したデッキを取得する際に加工する処理
        /// </summary>         
        public Func<DeckData, DeckData> SelectedDeckCustomize { get; set; }

        /// <summary>
        /// Raw deck as last assigned; the SelectedDeck getter never writes back to it, so the
        /// customization is reapplied on every read.
        /// </summary>
        private DeckData _selectedDeck = null;
        /// <summary>
        /// 選択したデッキ
        /// </summary>
        public DeckData SelectedDeck
        {
            get
            {
                // A null deck is returned as is and is never passed to the customizer.
                var d = this._selectedDeck;
                if (d != null)
                {
                    if (this.SelectedDeckCustomize != null)
                    {
                        // Callers receive the customizer's return value, while the field keeps the
                        // deck that was assigned.
                        d = this.SelectedDeckCustomize(d);
                    }
                }
                return d;
            }
            set
            {
                this._selectedDeck = value;
            }
        }

        /// <summary>
        /// リマッチの対戦結果などのクリアが必要か
        /// </summary>
        public bool NeedRoomRecoverHistoryClear { get; set; }

        /// <summary>
        /// マルチデッキにおけるデッキ送信時に使用する対戦相手に送るデッキデータクラス
        /// </summary>
        public class MultiDeckSendInfo
        {
            /// <summary>
            /// Per-deck summary sent to the opponent in multi-deck mode, carrying only class,
            /// character and sleeve ids.
            /// </summary>
            public int classId;
            public int charaId;
            public long sleeveId;
        }

        /// <summary>
        /// 指定タイプ
        /// </summary>
        public enum eBanDeckStatus
        {
            /// <summary>指定していない</summary>
            NoSelect,

            /// <summary>相手を選択した</summary>
            Select,

            /// <summary>指定完了</summary>
            DecideBoth
        }

        /// <summary>
        /// OnEnter受付
        /// </summary>
        /// <param name="received"></param>
        public void OnEnter(System.Collections.Generic.Dictionary<string, object> received)
        {
            // Profile fields are overwritten only when the message carries userName; otherwise the
            // previous profile is kept and only the invite flag and win count below are reset.
            if (received.ContainsKey("userName"))
            {
                this.Name = received["userName"].ToString();
                this.Emblem = ConvertValue.ToLong(received["emblemId"]);
                this.Degree = ConvertValue.ToInt(received["degreeId"]);
                this.NtHonour = ConvertValue.ToInt(received["honourId"]);
                this.Country = received["countryCode"].ToString();
                this.Rank = ConvertValue.ToInt(received["rank"]);
                this.HighFormatRank = ConvertValue.ToInt(received["maxRank"]);
                this.IsSameGuildMember = ConvertValue.ToBool(received["isGuildMember"]);
                this.IsJoinGuild = ConvertValue.ToBool(received["isGuildJoined"]);
                // The opponent id from the message becomes this player's ViewerId, which makes
                // IsValid true for any non-zero value.
                this.ViewerId = ConvertValue.ToInt(received["oppoId"]);
                // Official and friend flags arrive as integers, and only the value 1 counts as
                // true; 0 and 2 both give false.
                this.IsOfficialUser = ConvertValue.ToInt(received["isOfficial"]) == 1;
                this.IsFriend = ConvertValue.ToInt(received["isFriend"]) == 1;
            }
            // Runs on every join, with or without profile data, so a newly entered player starts
            // with no pending invite and a win count of 0 rather than NO_GET_WIN.
            this.IsFriendInviting = false;
            this.WinCount = 0;
        }

        /// <summary>
        /// Full multi-deck reset: clears wins and battle history, then drops the deck list and the
        /// banned deck; BanDeckStatus is left as it is.
        /// </summary>
        public void ClearDeckListAndWin()
        {
            this.ClearWinClassList();
            this.DeckList = null;
            this.BanDeck = null;
        }

        /// <summary>
        /// Empties the win list in place, so anyone holding the list instance sees it empty. The
        /// battle history is dropped entirely, so GetMultiDeckHistoryCount returns 0 afterwards.
        /// </summary>
        public void ClearWinClassList()
        {
            if (this.MultiDeckWinClassList != null)
            {
                this.MultiDeckWinClassList.Clear();
            }
            this.MultiDeckBattleHistory = null;
        }

        /// <summary>
        /// 対戦相手が退出した時
        /// </summary>
        public void OnLeaveEnemy()
        {
            // Resets the send, rematch and ready-sent flags, the deck number and the banned deck;
            // the deck list, win list and win count are kept.
            this.IsDeckListSendFinish = false;
            this.IsOwnerRematchSelected = false;
            this.IsReadySend = false;
            this.DeckCreateNumber = 0;
            this.BanDeck = null;
        }

        /// <summary>
        /// リマッチ成立時の情報クリア(オーナー)
        /// </summary>
        public void ClearRematchOwner()
        {
            // On a rematch the owner keeps its DeckList and BanDeckStatus but must resend the
            // list, so IsDeckListSendFinish is cleared.
            this.ClearWinClassList();
            this.IsDeckListSendFinish = false;
            this.IsOwnerRematchSelected = false;
            this.BanDeck = null;
        }

        /// <summary>
        /// リマッチ成立時の情報クリア(ゲスト)
        /// </summary>
        public void ClearRematchGuest()
        {
            // On a rematch the guest drops its deck list, banned deck and wins, and its ban step
            // returns to NoSelect.
            this.ClearDeckListAndWin();

            this.BanDeckStatus = eBanDeckStatus.NoSelect;
        }

        /// <summary>
        /// ルーム入室時の呼出
        /// </summary>
        public virtual void ReadyRoom()
        {
            // Raises OnRoomReady without changing any state.
            this.EventHolder.OnRoomReady.Call();
        }

        /// <summary>
        /// Battle開始時の処理
        /// </summary>
        public virtual void StartBattle()
        {
            // Raises the delegate field rather than an EventHolder event;
            // PlayerController.SetNewTarget copies this field so it survives a player swap.
            this.OnStartBattle.Call();
        }

        public virtual void Ready()
        {
            // IsReady is set before the event so handlers observe the ready state.
            this.IsReady = true;
            this.EventHolder.OnReady.Call();
        }

        /// <summary>
        /// Only raises the event and leaves IsReady unchanged; Ready is what sets it.
        /// </summary>
        public void ReceiveSelfSetupComplete()
        {
            this.EventHolder.OnReceiveSetupComplete.Call();
        }

        /// <summary>
        /// Clears readiness before raising OnCancelReady, mirroring Ready.
        /// </summary>
        public virtual void CancelReady()
        {
            this.IsReady = false;
            this.EventHolder.OnCancelReady.Call();
        }

        public void ReceiveSelfSetupCancel()
        {
            this.EventHolder.OnReceiveSetupCancel.Call();
        }

        /// <summary>
        /// Choosing a deck withdraws readiness; this base method does not store the deck passed in.
        /// </summary>
        public virtual void SelectDeck(DeckData deck)
        {
            this.IsReady = false;
            this.EventHolder.OnSelectDeck.Call();
        }

        public virtual void SelectDeckOpen()
        {
            // Opening the deck picker resets DeckCreateNumber to 0 before listeners run.
            this.DeckCreateNumber = 0;

            this.IsDeckSelectOpen = true;
            this.EventHolder.OnSelectDeckOpen.Call();
        }

        public virtual void SelectDeckClose()
        {
            this.IsDeckSelectOpen = false;
            this.EventHolder.OnSelectDeckClose.Call();
        }

        public virtual void EnterRoom()
        {
            this.IsReady = false;
            this.EventHolder.OnEnterRoom.Call();
        }

        /// <summary>
        /// Leaving sets ViewerId to 0, which makes IsValid false, and resets the win count to 0.
        /// </summary>
        public virtual void ExitRoom()
        {
            this.IsReady = false;
            this.WinCount = 0;
            this.ViewerId = 0;
            this.EventHolder.OnExitRoom.Call();
        }

        /// <summary>
        /// Unlike the other room exits, a kick leaves IsReady as it is; PlayerController.OnKick
        /// resets it separately through Clear.
        /// </summary>
        public virtual void KickRoom()
        {
            this.EventHolder.OnKickRoom.Call();
        }

        /// <summary>
        /// Creating, closing or force-closing a room each withdraw readiness before raising their
        /// own event.
        /// </summary>
        public virtual void CreateRoom()
        {
            this.IsReady = false;
            this.EventHolder.OnCreateRoom.Call();
        }

        public virtual void CloseRoom()
        {
            this.IsReady = false;
            this.EventHolder.OnCloseRoom.Call();
        }

        public virtual void ForceCloseRoom()
        {
            this.IsReady = false;
            this.EventHolder.OnForceCloseRoom.Call();
        }

        public virtual void Emote(int id)
        {
            // Stored before the event is raised, so a handler reading LastEmoteId sees the emote
            // just sent.
            this.LastEmoteId = id;
            this.EventHolder.OnEmote.Call(id);
        }

        /// <summary>
        /// Only relays the turn order to listeners; PlayerController.ChangeFirstTurnSetting changes
        /// the room's stored setting.
        /// </summary>
        public virtual void FirstTurnSetting(RoomConnectController.FirstTurn turn)
        {
            this.EventHolder.OnFirstTurn.Call(turn);
        }

        /// <summary>
        /// Resets only readiness and keeps profile, deck and win state; PlayerController calls it
        /// on room re-creation and on a kick.
        /// </summary>
        public void Clear()
        {
            this.IsReady = false;
        }
    }
}
