/*
 * Clears per-player deck and win data on room events, following whether the room is two-pick and
 * whether it uses the multi-deck rule. Every change goes to the Player objects held by the
 * RoomConnectController given to the constructor.
 */
namespace Wizard.RoomMatch
{
    /// <summary>
    /// ルーム形式ごとのルーム関連情報ハンドリングクラス
    /// </summary>
    public class RoomFormatEventHandler
    {
        private RoomConnectController _roomConnectController;
        public RoomFormatEventHandler(RoomConnectController controller)
        {
            _roomConnectController = controller;
        }
        public void OnEnterOpponent()
        {
            // Only two-pick rooms reset the own deck list and wins when a new opponent enters.
            if (_roomConnectController.IsTwoPick)
            {
                _roomConnectController.OwnCtrl.Target.ClearDeckListAndWin();
            }
        }

        public void OnLeaveOpponent()
        {
            // Win classes are cleared whenever the opponent leaves, whatever the room format.
            _roomConnectController.OwnCtrl.Target.ClearWinClassList();
            if (!_roomConnectController.IsTwoPick && _roomConnectController.IsMultiDeckRule)
            {
                _roomConnectController.OwnCtrl.Target.SelectedDeck = null;
            }

        }

        public void OnMultiDeckRematchDecide()
        {
            // A two-pick rematch clears both players' chosen decks; in any other format only the
            // own choice is cleared.
            if (_roomConnectController.IsTwoPick)
            {
                _roomConnectController.OwnCtrl.Target.SelectedDeck = null;
                _roomConnectController.OppoCtrl.Target.SelectedDeck = null;

            }
            else
            {
                _roomConnectController.OwnCtrl.Target.SelectedDeck = null;
            }
        }

        public void OnMatchingStart()
        {
            // Watchers in two-pick multi-deck rooms, and everyone in non-two-pick multi-deck
            // rooms, start matching with no chosen deck.
            if (_roomConnectController.IsTwoPick && _roomConnectController.IsMultiDeckRule && _roomConnectController.IsWatch)
            {
                _roomConnectController.OwnCtrl.Target.SelectedDeck = null;
            }
            if (!_roomConnectController.IsTwoPick && _roomConnectController.IsMultiDeckRule)
            {
                _roomConnectController.OwnCtrl.Target.SelectedDeck = null;
            }
        }

    }
}
