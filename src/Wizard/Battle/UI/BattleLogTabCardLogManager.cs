/*
 * Switches a card log view between the player's list and the enemy's list, each a
 * BattleLogTabCardLog on its own panel. SetUp must run before Show or a button click, because it
 * sets the labels, the empty-log text for the given log type, the button handlers and the two tab
 * references. _isPlayer is the state shared by the buttons, Show and ChangePlayer. The selected
 * side gets the pressed sprite and a visible panel; the other side gets the disabled sprite and a
 * hidden panel.
 */
using UnityEngine;

namespace Wizard.Battle.UI
{
    public class BattleLogTabCardLogManager : MonoBehaviour
    {
        [SerializeField]
        private UIButton _playerButton;
        [SerializeField]
        private UIButton _enemyButton;
        [SerializeField]
        private UIPanel _playerPanel;
        [SerializeField]
        private UIPanel _enemyPanel;
        [SerializeField]
        private UILabel _playerLabel;
        [SerializeField]
        private UILabel _enemyLabel;

        /// <summary>
        /// True while the player's list is selected. Every SetUp call resets it to true.
        /// </summary>
        private bool _isPlayer = true;
        private UISprite _playerSprite;
        private UISprite _enemySprite;
        /// <summary>
        /// Looked up from the two panels in SetUp and null before that.
        /// </summary>
        private BattleLogTabCardLog _cardLogPlayer;
        private BattleLogTabCardLog _cardLogEnemy;
        private BattleLogWindow _logWindow;

        [SerializeField]
        public UILabel EmptyLogPlayer;
        [SerializeField]
        public UILabel EmptyLogEnemy;

        public void SetUp(BattleLogWindow logWindow, BattleLogWindow.BattleLogType type)
        {
            _isPlayer = true;
            _logWindow = logWindow;

            var gameMgr = GameMgr.GetIns();
            // Watching a live battle (watching and not a replay) uses a different pair of side
            // labels.
            _playerLabel.text = gameMgr.IsWatchBattle && !gameMgr.IsReplayBattle
                ? Data.SystemText.Get("RoomBattle_0031")
                : Data.SystemText.Get("BattleLog_0140");
            _enemyLabel.text = gameMgr.IsWatchBattle && !gameMgr.IsReplayBattle
                ? Data.SystemText.Get("RoomBattle_0032")
                : Data.SystemText.Get("BattleLog_0137");

            string text = "";
            // Any log type other than PlayCardLog and Destruction leaves the empty-log text empty.
            switch (type)
            {
                case BattleLogWindow.BattleLogType.PlayCardLog:
                {
                    text = Data.SystemText.Get("Battle_0499");
                    break;
                }
                case BattleLogWindow.BattleLogType.Destruction:
                {
                    text = Data.SystemText.Get("BattleLog_0143");
                    break;
                }
            }

            // Both empty-log labels are turned on here with the same text.
            EmptyLogPlayer.text = text;
            EmptyLogPlayer.gameObject.SetActive(true);
            EmptyLogEnemy.text = text;
            EmptyLogEnemy.gameObject.SetActive(true);

            _playerSprite = this._playerButton.GetComponent<UISprite>();
            // Clearing first keeps repeated SetUp calls from stacking handlers that would each run
            // on one click.
            _playerButton.onClick.Clear();
            _playerButton.onClick.Add(new EventDelegate(() =>
            {
                // A click on the side already selected does nothing and plays no sound.
                if (this._isPlayer) return;
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
                this.ChangePlayer(true);
            }));

            _enemySprite = this._enemyButton.GetComponent<UISprite>();
            _enemyButton.onClick.Clear();
            _enemyButton.onClick.Add(new EventDelegate(() =>
            {
                if (!this._isPlayer) return;
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
                this.ChangePlayer(false);
            }));

            // Copying the shown sprite into normalSprite keeps the selected look after the press
            // ends, because UIButton falls back to normalSprite in its normal state.
            _playerSprite.spriteName = _playerButton.pressedSprite;
            _playerButton.normalSprite = _playerSprite.spriteName;
            _enemySprite.spriteName = _enemyButton.disabledSprite;
            _enemyButton.normalSprite = _enemySprite.spriteName;

            // Both tabs are expected on the same GameObjects as the panels.
            _cardLogPlayer = this._playerPanel.gameObject.GetComponent<BattleLogTabCardLog>();
            _cardLogEnemy = this._enemyPanel.gameObject.GetComponent<BattleLogTabCardLog>();
        }

        public void Show()
        {
            // Show reapplies the current side without touching the sprites, so they keep whatever
            // state the last SetUp or switch gave them.
            _logWindow.SetSwipeEvent();

            if (this._isPlayer)
            {
                this._cardLogPlayer.Show();
            }
            else
            {
                this._cardLogEnemy.Show();
            }

            this.SetActiveLogPlayer(this._isPlayer);
        }


        void ChangePlayer(bool isPlayer)
        {
            // Repeating the current side returns early, so the deselect, sprite and Show work
            // below runs only on a real change.
            if (isPlayer == this._isPlayer) return;
            this._isPlayer = isPlayer;

            BattleLogManager logMgr = BattleLogManager.GetInstance();
            // A selected log item is deselected before the lists switch, so its selection does not
            // carry over to the other side.
            if (logMgr._clickLogItem != null)
            {
                logMgr._clickLogItem.OnUnClickLog();
            }

            if (isPlayer)
            {
                _playerSprite.spriteName = _playerButton.pressedSprite;
                _playerButton.normalSprite = _playerSprite.spriteName;
                _enemySprite.spriteName = _enemyButton.disabledSprite;
                _enemyButton.normalSprite = _enemySprite.spriteName;
                this._cardLogPlayer.Show();
            }
            else
            {
                _enemySprite.spriteName = _enemyButton.pressedSprite;
                _enemyButton.normalSprite = _enemySprite.spriteName;
                _playerSprite.spriteName = _playerButton.disabledSprite;
                _playerButton.normalSprite = _playerSprite.spriteName;
                this._cardLogEnemy.Show();
            }

            this.SetActiveLogPlayer(isPlayer);
        }

        private void SetActiveLogPlayer(bool isPlayer)
        {
            // Both alpha and enabled are switched, so the hidden panel is transparent and inactive
            // while the other one is shown.
            if (isPlayer)
            {
                this._playerPanel.alpha = 1f;
                this._playerPanel.enabled = true;
                this._enemyPanel.alpha = 0f;
                this._enemyPanel.enabled = false;
            }
            else
            {
                this._playerPanel.alpha = 0f;
                this._playerPanel.enabled = false;
                this._enemyPanel.alpha = 1f;
                this._enemyPanel.enabled = true;
            }
        }
    }
}
