/*
 * Coordinates the two draft player displays of the room. Initialize wires each display to the room
 * UI and subscribes to opponent events. An opponent deck reset clears the count and closes open
 * deck views, and a drafted opponent deck is shown on the _player display. The locally chosen deck
 * goes to the _enemy display in SetDeckView, RestoreLastBattleDeck and the spectator hook.
 * OnMatchingStart saves that deck's card ids to PlayerPrefs as JSON, and SetupRecovery reads them
 * back into the data manager and Data.RoomTwoPickInfo.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// ２ピック用UIクラス
    /// </summary>
    public class OCFastRoomTwoPickDraftUI : MonoBehaviour
    {
        /// <summary> 自分側の表示情報 </summary>
        private OCFastRoomTwoPickDraftPlayerDisplay _player;

        /// <summary> 相手の本を表示する情報 </summary>
        private OCFastRoomTwoPickDraftPlayerDisplay _enemy;

        /// <summary> ２ＰＩＣＫに消えやすい参照 </summary>
        private OCFastRoomTwoPickUI _parent;

        /// <summary>
        /// Set by SetDeckView; OnMatchingStart reads its card ids, so SetDeckView must run first.
        /// </summary>
        private DeckData _ownerSelectDeck;

        public void Initialize(OCFastRoomTwoPickUI parent, OCFastRoomTwoPickDraftPlayerDisplay player, OCFastRoomTwoPickDraftPlayerDisplay enemy)
        {
            _parent = parent;
            _player = player;
            _enemy = enemy;

            player.Initialize(parent, this);
            enemy.Initialize(parent, this);

            // For spectators, the watched player's drafted deck is also routed to the _enemy
            // display.
            if (RoomBase.ConnectController.IsWatch)
            {
                RoomBase.ConnectController.OwnCtrl.Target.EventHolder.DraftDeck = (deck)=>{ _enemy.SetDeck(deck);};
            }

            Player opponent = RoomBase.ConnectController.OppoCtrl.Target;
            //相手のデッキリセットイベントを追加
            opponent.EventHolder.OnTwoPickDeckReset = () =>
            {
                OnOpponentDeckReset();

                // Only a playing client forwards the reset to spectators; spectators just update
                // their own view.
                if (RoomBase.ConnectController.OwnCtrl is PlayerControllerForOwn)
                {
                    (RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn).SendOpponentResetForWatch();
                }

            };

            opponent.EventHolder.DraftDeck = (deck) =>
            {
                _player.SetDeck(deck);
                // A drafted opponent deck also reveals the stage setting button on the same
                // display.
                _player.SetStageSettingButtonVisible(true);
            };
        }

        /// <summary>
        /// 相手のデッキリセットイベント
        /// </summary>
        public void OnOpponentDeckReset()
        {
            //カードを捨て直して来たので、カードの枚数は初期状態に。
            SetCardCount(0);

            // 開いているデッキを閉じる
            _parent.DeckViewClose();
            _parent.CardDetail.Hide();
            _player.SetDeckViewDisable();
        }

        /// <summary>
        /// ２ピックデッキ表示決定ボタンを有効無効にする
        /// </summary>
        /// <param name="enable"></param>
        public void SetEnableDeckSelectButton(bool enable)
        {
            _player.SetEnableDeckSelectButton(enable);            
        }

        /// <summary>
        /// ２ピックデッキのカウント表示を有効にする
        /// </summary>
        /// <param name="visible"></param>
        public void SetCardCountVisible(bool visible)
        {
            _player.SetCardCountVisible(visible);
        }

        /// <summary>
        /// ２ピックデッキの現在枚数を設定する
        /// </summary>
        /// <param name="count"></param>
        public void SetCardCount(int count)
        {
            _player.SetCardCount(count);
        }

        /// <summary>
        /// 相手の有無 相手が取得出来ているかで判断
        /// </summary>
        public void SetExistOpponent(bool exist)
        {
            // 時間計測用の関数を通らない部分のボタンを設定します。
            SetEnableDeckSelectButton(exist);
            SetCardCountVisible(exist); 
            // By this point the select button and the count already follow exist; on leave the
            // count still ends up hidden, because OnLeaveOpponent hides it again after re-enabling
            // its root.
            if (exist == true )
            {
                OnEnterOpponent();
            }
            else
            {
                _player.OnLeaveOpponent();
            }
        }

        /// <summary>
        /// 相手が部屋に入ったイベント
        /// </summary>
        private void OnEnterOpponent()
        {
            _player.OnEnterOpponent();
            // ステージ詳細ボタンを非表示
            _player.SetStageSettingButtonVisible(false);
        }

        /// <summary>
        /// フレンド招待
        /// </summary>
        public void OnInviteFriend(RoomVisitor visitor)
        {
            _enemy.SetInviteDisplay(visitor);
            _enemy.HideKickButton();
        }

        /// <summary>
        /// デッキを再構築開始
        /// </summary>
        public void OnStartDeckReCreate()
        {
            // 一時的に利用不可にします
            _enemy.SetEnableDeckReCreateButton(false);
        }

        /// <summary>
        /// フレンド招待キャンセル
        /// </summary>
        public void OnInviteFriendCancel()
        {
            _enemy.OnInviteFriendCancel();
        }

        /// <summary>
        /// 2Pickデッキ決定処理をします。
        /// </summary>
        public void SetDeckCreateEnable()
        {
            // フェース決定ボタンを表示
            _player.SetEnableDeckSelectButton(true);
            // ステージ詳細ボタンを非表示
            _player.SetStageSettingButtonVisible(false);

            // デッキ表示を無効化
            _enemy.SetDeckViewDisable();
        }

        /// <summary>
        /// 2Pickデッキを表示します。
        /// </summary>
        public void SetDeckView(DeckData deck)
        {
            // Stored for OnMatchingStart; the deck is shown on the _enemy display and both select
            // buttons are hidden.
            _ownerSelectDeck = deck;

            // フェース決定ボタンを非表示にする
            _player.SetEnableDeckSelectButton(false);
            // フェース決定ボタンを非表示にする
            _enemy.SetEnableDeckSelectButton(false);

            // ステージ詳細ボタンを表示
            _player.SetStageSettingButtonVisible(true);

            _enemy.SetDeck(deck);
        }

        /// <summary>
        /// デッキ再構築ボタンを有効無効にします。
        /// </summary>
        /// <param name="visible"></param>
        public void SetTwoPickDeckReCreateButtonVisible(bool visible)
        {
            // Showing the rebuild button also hides the select button, while hiding it leaves the
            // select button as it was.
            if (visible == true)
            {
                _player.SetEnableDeckSelectButton(false);
            }

            _enemy.SetEnableDeckReCreateButton(visible);
        }

        public void SetTwoPickDeckReCreateButtonToGrey(bool grey)
        {
            _enemy.SetTwoPickDeckReCreateButtonToGrey(grey);
        }

        /// <summary>
        /// マッチング開始時のイベント
        /// </summary>
        public void OnMatchingStart()
        {
            // Spectators never save a deck. Example: a deck with card ids 10 and 20 is saved as
            // the JSON text [10,20].
            if (RoomBase.ConnectController.OwnCtrl is PlayerControllerForOwn)
            {
                var key = PlayerPrefsWrapper.ROOM_MATCH_2PICK_DRAFT_MY_SELECT_DECK;
                string jsonText = JsonMapper.ToJson(_ownerSelectDeck.GetCardIdList());
                PlayerPrefsWrapper.SetValue(key, jsonText);
            }
        }

        public void SetupRecovery()
        {
            var key = PlayerPrefsWrapper.ROOM_MATCH_2PICK_DRAFT_MY_SELECT_DECK;
            // Parses the JSON written by OnMatchingStart; the same list goes to the data manager's
            // room deck and is copied into an array for Data.RoomTwoPickInfo.
            List<int> cardIds = JsonMapper.ToObject<List<int>>(PlayerPrefsWrapper.GetValue(key));
            GameMgr.GetIns().GetDataMgr()._roomTwoPickDeckData.SetCardIdList(cardIds, false);
            Data.RoomTwoPickInfo.deckData.cardIds = cardIds.ToArray();
        }

        /// <summary>
        /// 戻ってくる際に、最後に選択した状態に復帰して見せる
        /// </summary>
        public void RestoreLastBattleDeck( DeckData mySelectDeck , bool isBattleEnd )
        {
            // Stays false without a connection, so nothing is restored in that case.
            bool isAlreadyStartBattle = false;

            if (RoomBase.ConnectController != null )
            {
                isAlreadyStartBattle = RoomConnectController.IsAlreadyStartBattle;
            }

            if (isAlreadyStartBattle == true)
            {
                // 選んだデッキを表示する
                int classId = Data.RoomTwoPickBeforeBattleInfo.receiveDeck.classId;
                // Slot 0 holds the own selected deck and slot 1 the opponent's; a slot stays null
                // when its data is missing, and the array is sent to spectators as it is.
                DeckData[] deckDatas = new DeckData[2];

                PlayerControllerForOwn ownerController = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;

                // 戦うことで表示することになるクラスのカードデータ
                if (mySelectDeck != null)
                {
                    _enemy.SetDeck(mySelectDeck);
                    deckDatas[0] = mySelectDeck;
                }

                // 戦った相手のクラス
                if (GameMgr.GetIns().GetDataMgr().GetClassPrmDictionary().ContainsKey(classId) == true)
                {
                    DeckData data = new DeckData(Format.Max, DeckAttributeType.Invalid);
                    data.SetDeckClassID(classId);
                    data.SetCardIdList(new List<int>(Data.RoomTwoPickBeforeBattleInfo.receiveDeck.cardIds), false);
                    data.SetSkinId(GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(classId, true).skin_id);
                    _player.SetDeck(data);
                    // ステージ詳細ボタンを表示
                    _player.SetStageSettingButtonVisible(true);

                    deckDatas[1] = data;
                }

                // Only a playing client sends the restored decks for spectators.
                if (ownerController != null)
                {
                    ownerController.SendDraftChoiceDeckForWatch(deckDatas);
                }
            }
        }
    }
}
