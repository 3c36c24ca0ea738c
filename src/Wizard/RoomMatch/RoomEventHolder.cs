/*
 * Holds the public callbacks for room events, so room code can raise them and UI code can
 * subscribe. The events run from entering and readying to multi-deck, ban, emote, first-turn and
 * recovery notices. The class has no logic, and every field starts null, so a raiser has to check
 * for null before invoking.
 */
using System;
using System.Collections.Generic;

namespace Wizard.RoomMatch
{
    public class RoomEventHolder
    {
        public System.Action OnRoomReady;
        public System.Action OnReady;
        public System.Action OnReceiveSetupComplete;
        public System.Action OnCancelReady;
        public System.Action OnReceiveSetupCancel;
        public System.Action OnSelectDeck;
        public System.Action OnSelectDeckOpen;
        public System.Action OnSelectDeckClose;
        public System.Action OnEnterRoom;
        public System.Action OnExitRoom;
        public System.Action OnKickRoom;
        public System.Action OnCreateRoom;
        public System.Action OnCloseRoom;
        public System.Action OnForceCloseRoom;
        public System.Action<int> OnEmote;
        public System.Action<List<DeckData>> OnMultiDeck;
        public System.Action<DeckData> OnBanDeckDecide;
        public System.Action<List<DeckData>, List<DeckData>> OnMultiDeckWatch;
        public System.Action<DeckData, DeckData> OnBanDeckDecideWatch;
        public System.Action OnMultiDeckRematch;
        public System.Action OnMultiDeckRematchDecide;
        public System.Action<DeckData> DraftDeck;
        public System.Action OnTwoPickDeckReset;
        public OnNotifyDelegate OnNotifyDeckCreateNumber;
        public System.Action<int> OnSetNotifyDeckCreateNumber;
        public Action<RoomConnectController.FirstTurn> OnFirstTurn;
        public System.Action<bool> OnRoomRecovery;

        /// <summary>
        /// Signature for OnNotifyDeckCreateNumber, which receives the received data as a
        /// string-keyed dictionary.
        /// </summary>
        public delegate void OnNotifyDelegate(Dictionary<string, object> received);
    }
}
