/*
 * Drives one player's panel in a two-pick room. Initialize binds the panel to a Player and, on the
 * enemy side, requests a QR image of the room ID whose file is then loaded into a texture.
 * UpdateUI refreshes the base display, the deck view, the watch-only elements, the stage setting
 * button, the picked-card count out of 30 and the ready label from that Player. The QR texture can
 * be toggled between a small and an enlarged position and scale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// 2Pick 用のプレイヤー表示情報
    /// </summary>
    public class RoomTwoPickPlayerDisplay : RoomPlayerDisplayBase
    {
        /// <summary>
        /// The numeric values index CNEnlargeBtnSprite, so their order must match that array.
        /// </summary>
        public enum QRCodeEnlargeType
        {
            ZoomIn = 0,
            ZoomOut,
        }
        
        // Inspector
        [SerializeField] private GameObject _deckNumberRoot = null;

        [SerializeField] private UILabel _deckNumberLabel = null;

        [SerializeField] private UILabel _deckNumberMaxLabel = null;

        [SerializeField] private RoomDeckDisplay _deckView = null;

        [SerializeField] private GameObject _watchRoot = null;

        [SerializeField] private UITexture TextureQRCode;
        [SerializeField] private UIButton CNEnlargeBtn;
        /// <summary>
        /// Indexed by qrCodeState: ZoomIn (0) selects the first entry and ZoomOut (1) the second.
        /// </summary>
        private string[] CNEnlargeBtnSprite = new []{"nt_btn_QRcode_ZoomOut", "nt_btn_QRcode_ZoomIn"};
        private QRCodeEnlargeType qrCodeState = QRCodeEnlargeType.ZoomOut;
        
        /// <summary>
        /// Local positions and scales applied by setqrcodeState; the enlarged state scales the
        /// texture 2.1 times.
        /// </summary>
        private Vector3 QrCodeVecPosOut = new Vector3(0f, -138f, 0f);
        private Vector3 QrCodeVecPosIn = new Vector3(0f, -144f, 0f);

        private Vector3 QrCodeVeSizeOut = new Vector3(1f, 1f, 1f);
        private Vector3 QrCodeVeSizeIn = new Vector3(2.1f, 2.1f, 1f);

        //状態用のテキストの横幅
        const int STATE_TEXT_WIDTH_DEFAULT = 217;
        /// <summary>
        /// Ready label widths chosen by SetDeckCreateNumberDisp depending on whether the deck count
        /// is shown.
        /// </summary>
        const int STATE_TEXT_WIDTH_INVITE = 400;

        /// <summary>
        /// プレイヤー情報削除による初期化用
        /// この中では Player インスタンスは作らず、 外側から渡して使用する。
        /// </summary>
        public void Initialize(RoomBase room, Player player)
        {
            // 親の処理
            InitializeBase(room, player);

            // デッキ表示を更新
            if (_deckView != null)
            {
                // The deck view is optional on a panel and is initialized only when it is
                // assigned.
                _deckView.Initialize(room);
            }

            // 敵の場合
            if (IsEnemy)
            {
                // 部屋番号
                if (TextureQRCode != null)
                {
                    // Only an enemy panel with a QR texture requests generation; the callback
                    // stores the file path on success or an empty string on failure, then starts
                    // loading.
                    Zenvalor.QRCodeMgr.GenerateFromRoomBattle(RoomBase.ConnectController.RoomID, (result, filePath) =>
                    {
                        Data.GenerateDeckCode.deck_qr_path = result ? filePath : "";
                        OnGenerateRoomBattleCode();
                    });
                }
            }

            return;
        }
		
        //---------------------------------------------------------------
        // GUI Event
        //---------------------------------------------------------------
        // 表示更新
        public void UpdateUI(Player player)
        {
            
            // Re-enabled on every update because SetInviteDisplay hides it while a friend is being
            // invited.
            if (_deckNumberRoot != null)
            {
                _deckNumberRoot.SetActive(true);
            }

            // 親の処理
            UpdateDisplayBase(player);

            // デッキ表示更新
            UpdateDeckView(player);

            // 観戦者の場合
            UpdateForWatch();

            // 設定ボタン
            UpdateStageSettingButton(player);

            // The count is drawn against a fixed maximum of 30.
            UpdateDeckCreateNumber(player.DeckCreateNumber);

            // 準備完了表示
            UpdateReadyLabel(player);
        }

        // フレンドの情報を表示
        public override void SetInviteDisplay(Player player)
        {
            // 親の処理
            base.SetInviteDisplay(player);

            // デッキ数
            if (_deckNumberRoot != null)
            {
                _deckNumberRoot.SetActive(false);
            }
        }

        // 準備完了表示
        private void UpdateReadyLabel(Player player)
        {
            UpdateReadyLabelBase(player);
        }

        // 設定ボタン
        private void UpdateStageSettingButton(Player player)
        {
            // Enemy panels never change this button; spectators always see it; players see it only
            // when the opponent is valid and a deck is selected.
            if (IsEnemy)
            {
                return;
            }

            // 観戦者の場合、操作権に関わらずにボタンを使用可能に
            if (RoomBase.ConnectController.IsWatch)
            {
                SetStageSettingButtonVisible(true);
                return;
            }

            // 操作権者側の場合
            if (!RoomBase.ConnectController.OppoCtrl.Target.IsValid)
            {
                SetStageSettingButtonVisible(false);
                return;
            }

            // 自分がデッキを選択している場合
            SetStageSettingButtonVisible(player.SelectedDeck != null);
        }


        // 観戦用表示処理
        private void UpdateForWatch()
        {
            // The watch root and, on the own panel, the ready label and line follow whether this
            // client is a spectator.
            bool isForWatch = RoomBase.ConnectController.IsWatch;

            if (_watchRoot != null)
            {
                _watchRoot.SetActive(isForWatch);
            }

            // 準備完了表示
            if (!IsEnemy)
            {
                SetReadyLabelDisp(isForWatch);
                SetReadyLineDisp(isForWatch);
            }
        }

        public override List<string> GetResourcePathList(Player player)
        {
            List<string> pathList = base.GetResourcePathList(player);
            // Deck textures are added only for a valid player with a selected deck.
            if (player.IsValid && player.SelectedDeck != null)
            {
                pathList.AddRange(RoomDeckDisplay.GetDeckTexturePath(player.SelectedDeck, true));
            }

            return pathList;
        }

        // デッキ更新
        private void UpdateDeckView(Player player)
        {
            // Without a deck view or a valid player the panel is left as it is; otherwise the deck
            // is hidden until one is chosen and the opponent is valid.
            if (_deckView == null || !player.IsValid)
            {
                return;
            }

            // デッキ未選択、または相手が無効の場合
            if (player.SelectedDeck == null || !RoomBase.ConnectController.OppoCtrl.Target.IsValid)
            {
                _deckView.gameObject.SetActive(false);
                return;
            }

            _deckView.gameObject.SetActive(true);
            _deckView.SetupWithoutLoad(player.SelectedDeck, true);
        }

        // デッキ作成数更新
        private void UpdateDeckCreateNumber(int deckNumber)
        {
            if (_deckNumberLabel == null)
            {
                return;
            }

            // Example: 17 picks gives "17" and "/30" without grey; exactly 30 greys the whole
            // count.
            _deckNumberLabel.text = deckNumber.ToString();
            _deckNumberMaxLabel.text = "/" + 30.ToString();

            if (deckNumber == 30)
            {
                // グレーに変更
                UIManager.SetObjectToGrey(_deckNumberRoot, true);
            }
            else
            {
                // グレー解除
                UIManager.SetObjectToGrey(_deckNumberRoot, false);
            }
        }

        // デッキ番号を指定した表示状態にする
        public void SetDeckCreateNumberDisp(bool inDisp)
        {
            if (_deckNumberRoot != null)
            {
                _deckNumberRoot.SetActive(inDisp);
            }

            //テキストの横幅をデッキ数表示がONかOFで切り替える
            if (_readyLabel != null && _deckNumberRoot != null)
            {
                // Reads activeSelf after the change: 217 when the count is visible, 400 when it is
                // hidden.
                if (_deckNumberRoot.activeSelf)
                {
                    _readyLabel.width = STATE_TEXT_WIDTH_DEFAULT;
                }
                else
                {
                    _readyLabel.width = STATE_TEXT_WIDTH_INVITE;
                }
            }
        }

        #region [ポストコード : QRCode関連]
        private void OnGenerateRoomBattleCode()
        {
            // The coroutine runs on the UIManager instance, not on this component.
            UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture());
        }

        private System.Collections.IEnumerator LoadQRCodeTexture()
        {
            Texture2D qr_code = null;

            string deck_qr_path = Data.GenerateDeckCode.deck_qr_path;
            if (!string.IsNullOrEmpty(deck_qr_path))
            {
                string qr_url = "file:///" + deck_qr_path;
                using (var www = new WWW(qr_url))
                {
                    yield return www;
                    if (www != null && string.IsNullOrEmpty(www.error))
                    {
                        qr_code = www.texture;
                    }
                }
            }
            TextureQRCode.mainTexture = qr_code;
        }

        public void onClickEnlargeBtn(GameObject btn)
        {
            // Each click flips between the two states.
            if (qrCodeState == QRCodeEnlargeType.ZoomOut)
            {
                setqrcodeState(QRCodeEnlargeType.ZoomIn);
            }
            else
            {
                setqrcodeState(QRCodeEnlargeType.ZoomOut);
            }
        }

        public void setqrcodeState(QRCodeEnlargeType state, bool isImmediately = false)
        {
            // Asking for the current state skips the animation but still refreshes the button
            // sprite below.
            if (state != qrCodeState)
            {
                var time = 0.1f;
                // Running tweens are stopped first; then a 0.1 s linear move and easeOutQuad scale
                // run, or with isImmediately the transform is set directly.
                iTween.Stop(TextureQRCode.gameObject);
                if (state == QRCodeEnlargeType.ZoomIn)
                {
                    if (!isImmediately)
                    {
                        iTween.MoveTo(TextureQRCode.gameObject,
                            iTween.Hash("position", QrCodeVecPosIn, "time", time, "easeType", "linear", "delay", 0d,
                                "islocal", true));
                        iTween.ScaleTo(TextureQRCode.gameObject,
                            iTween.Hash("scale", QrCodeVeSizeIn, "time", time, "easetype", iTween.EaseType.easeOutQuad));
                    }
                    else
                    {
                        TextureQRCode.gameObject.transform.localPosition = QrCodeVecPosIn;
                        TextureQRCode.gameObject.transform.localScale = QrCodeVeSizeIn;
                    }
                }
                else
                {
                    if (!isImmediately)
                    {
                        iTween.MoveTo(TextureQRCode.gameObject,
                            iTween.Hash("position", QrCodeVecPosOut, "time", time, "easeType", "linear", "delay", 0d,
                                "islocal", true));
                        iTween.ScaleTo(TextureQRCode.gameObject,
                            iTween.Hash("scale", QrCodeVeSizeOut, "time", time, "easetype", iTween.EaseType.easeOutQuad));
                    }
                    else
                    {
                        TextureQRCode.gameObject.transform.localPosition = QrCodeVecPosOut;
                        TextureQRCode.gameObject.transform.localScale = QrCodeVeSizeOut;
                    }
                }
            }

            qrCodeState = state;
            // Picks the button sprite by the new state's index into CNEnlargeBtnSprite.
            CNEnlargeBtn.normalSprite = CNEnlargeBtnSprite[(int) qrCodeState];
        }
        #endregion

    }
}
