/*
 * Wires up the battle log button. On click it first cancels the player's card selection when one
 * is in progress, then opens the battle log of type Battle. Start also attaches the UI atlas and,
 * on iPhone X, shifts an existing UIAnchor by 80 pixels on x. EnableButton, DisableButton and
 * SetActive act on the serialized button, whose GameObject need not be this one.
 */
using UnityEngine;


namespace Wizard.Battle.UI
{
    /// <summary>
    /// バトルログボタンクラス
    /// </summary>
    public class BattleLogButton : MonoBehaviour
    {
        [SerializeField]private UIButton _button;

        // iOSのみ・ホームボタンのない新しいiPhoneではデフォルトの吹き出し位置がボタンに被っているため微修正
        private float IPHONEX_LEFT_BORDER = 80f;

        /// <summary>
        /// Startメソッド
        /// </summary>
        private void Start()
        { 
            _button.onClick.Add(new EventDelegate(() =>
            {
                CancelUserSelect();
                BattleLogManager.GetInstance().ShowLog(BattleLogWindow.BattleLogType.Battle, true);
            }));
            UIManager.GetInstance().AttachAtlas(this.gameObject, true);
            if(UIManager.IsIphoneX == true)
            {
                UIAnchor anchor =  this.gameObject.GetComponent<UIAnchor>();
                if(anchor != null)
                {
                    // Only an existing UIAnchor is changed; without one, the button keeps its
                    // position.
                    anchor.pixelOffset = new Vector2(IPHONEX_LEFT_BORDER, 0);
                    anchor.enabled = true;
                }
            }
        }
        // 選択中のカードキャンセル
        void CancelUserSelect()
        {
            // 観戦は選択できないのでスルー
            if (GameMgr.GetIns().IsWatchBattle)
            {
                return;
            }
            // Each check below ends the method on its own: no manager, no player, or no selection
            // in progress. SelectCancelActCard runs only when a selection exists.
            BattleManagerBase battleManager = BattleManagerBase.GetIns();

            if (battleManager == null)
            {
                return;
            }

            BattlePlayer player = battleManager.BattlePlayer;

            if (player == null)
            {
                return;
            }

            if (player.PlayerBattleView.IsSelecting == false)
            {
                return;
            }

            battleManager.TouchControl.SelectCancelActCard();
        }
        /// <summary>
        /// 有効ボタンをセットします
        /// </summary>
        public void EnableButton()
        {
            _button.isEnabled = true;
        }

        /// <summary>
        /// 無効ボタンをセットします
        /// </summary>
        public void DisableButton()
        {
            _button.isEnabled = false;
        }
        public void SetActive(bool isActive)
        {
            _button.gameObject.SetActive(isActive);
        }
    }
}
