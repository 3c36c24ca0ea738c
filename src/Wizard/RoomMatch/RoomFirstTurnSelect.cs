/*
 * Shows and changes who moves first in a room. Only the host of a room that is not a gathering
 * gets a working control: Initialize wires both the button and its background to the click
 * handler, and hides the button for everyone else. A click advances the setting one step, wrapping
 * from MAX back to RANDOM, and sends it through the own player controller. The control then stays
 * greyed until UpdateFirstTurnSetting reports a value. RefreshEnableFirstTurnChange also keeps it
 * disabled while either player is ready, and OnSetReady re-runs that check when ready state
 * changes.
 */
namespace Wizard.RoomMatch
{
    using UnityEngine;
    using Wizard.RoomMatch;


    /**
    先攻後攻入れ替えボタン的な名前
    */
    public class RoomFirstTurnSelect
    {
        private RoomBase _parent;
        /// <summary>
        /// Set once a change request has been sent and cleared by the next UpdateFirstTurnSetting;
        /// while it is set the control stays disabled, so only one request is outstanding at a
        /// time.
        /// </summary>
        private bool _isFirstTurnResponseWait;
        /// <summary>
        /// Decided in Initialize and turned off for good on NOT_RECEIVE; while false, OnSetReady
        /// and RefreshEnableFirstTurnChange leave the button untouched.
        /// </summary>
        private bool _isEnableFirstTurnButton;




        private RoomConnectController ConnectController { get { return RoomBase.ConnectController; } }

        public RoomFirstTurnSelect(RoomBase parent)
        {
            this._parent = parent;
        }
        public void Initialize()
        {

            if (_parent._firstTurnChangeButton != null && _parent._firstTurnChangeButtonBG != null)
            {
                // Guests, watchers and gathering rooms only see the label; the button is hidden
                // for them and no click handlers are attached.
                _isEnableFirstTurnButton = (ConnectController.PositionModeValue == RoomConnectController.PositionMode.HOST)
                    && !_parent.IsGathering;
                if (_isEnableFirstTurnButton)
                {
                    UIEventListener.Get(this._parent._firstTurnChangeButton.gameObject).onClick += this.OnClickFirstTurnChange;
                    UIEventListener.Get(this._parent._firstTurnChangeButtonBG.gameObject).onClick += this.OnClickFirstTurnChange;
                }
                else
                {
                    this._parent._firstTurnChangeButton.gameObject.SetActive(false);
                }
            }

        }



        public void OnSetReady()
        {
            if (_isEnableFirstTurnButton)
            {
                RefreshEnableFirstTurnChange();
            }
        }

        private void OnClickFirstTurnChange(GameObject obj)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // The enum is stepped as an int, so repeated clicks cycle through the values in
            // declaration order, and reaching MAX starts over at RANDOM.
            int nextFirst = (int)ConnectController.FirstTurnType + 1;
            if (nextFirst == (int)RoomConnectController.FirstTurn.MAX)
            {
                nextFirst = (int)RoomConnectController.FirstTurn.RANDOM;
            }
            PlayerControllerForOwn ownCtrl = (PlayerControllerForOwn)ConnectController.OwnCtrl;
            // With no own controller the click only plays the sound; the wait flag stays unset and
            // the button keeps its state.
            if (ownCtrl == null)
            {
                return;
            }
            ownCtrl.FirstTurnSelect(nextFirst);
            // Set before the refresh below so the button greys out until the response arrives.
            _isFirstTurnResponseWait = true;
            RefreshEnableFirstTurnChange();
        }


        public void UpdateFirstTurnSetting(RoomConnectController.FirstTurn turn)
        {
            // Any reported setting ends the wait, including the echo of the local request, and the
            // refresh re-enables the button if nobody is ready.
            if (_isFirstTurnResponseWait)
            {
                _isFirstTurnResponseWait = false;
                RefreshEnableFirstTurnChange();
            }
            // The refresh above has already run, so after this flag is cleared the button keeps
            // the grey state it was just given and the label is not updated.
            if (turn == RoomConnectController.FirstTurn.NOT_RECEIVE)
            {
                //不正になっているので無効にする
                _isEnableFirstTurnButton = false;
                return;
            }
            if (this._parent._firstTurnLabel == null)
            {
                return;
            }
            SystemText text = Data.SystemText;
            switch (turn)
            {
                case RoomConnectController.FirstTurn.RANDOM:
                    this._parent._firstTurnLabel.text = text.Get("RoomBattle_0102");
                    break;
                case RoomConnectController.FirstTurn.OWNER_FIRST_TURN:
                case RoomConnectController.FirstTurn.GUEST_FIRST_TURN:
                    // The value is stored from the owner's side, so a visitor flips it. Example: a
                    // visitor receiving GUEST_FIRST_TURN gets b = false, flipped to true, and the
                    // label shows the first-turn text.
                    bool b = turn == RoomConnectController.FirstTurn.OWNER_FIRST_TURN;
                    if (_parent.OwnRole == RoomConnectController.PositionMode.VISITOR)
                    {
                        b = !b;
                    }
                    if (b)
                    {
                        this._parent._firstTurnLabel.text = text.Get("Battle_0430");//先攻
                    }
                    else
                    {
                        this._parent._firstTurnLabel.text = text.Get("Battle_0431");//後攻
                    }
                    break;

            }
        }

        public void RefreshEnableFirstTurnChange()
        {
            if (!_isEnableFirstTurnButton)
            {
                return;
            }
            // Enabled only when neither side is ready and no request is pending; one value drives
            // both the grey look and the background collider.
            bool isEnable = true;
            if (_parent.IsReady)
            {
                isEnable = false;
            }
            if (ConnectController.OppoCtrl.Target.IsReady)
            {
                isEnable = false;
            }
            if (_isFirstTurnResponseWait)
            {
                isEnable = false;
            }
            if (this._parent._firstTurnChangeButton != null)
            {
                UIManager.SetObjectToGrey(this._parent._firstTurnChangeButton.gameObject, !isEnable, true);
            }

            if (this._parent._firstTurnChangeButtonBG != null)
            {
                // The background is not greyed; instead its collider is switched off, so its hit
                // area stops taking clicks as well.
                this._parent._firstTurnChangeButtonBG.gameObject.GetComponent<BoxCollider>().enabled = isEnable;
            }
        }

    }
}
