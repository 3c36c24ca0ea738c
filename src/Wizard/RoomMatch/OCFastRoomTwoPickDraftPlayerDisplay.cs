/*
 * Shows one side of the room's two-pick draft screen: empty and active roots, the deck select and
 * rebuild buttons, the card count, a deck view, and a QR code for the room on the display flagged
 * as enemy. Start hides the player section and the buttons and attaches the click handlers.
 * Initialize must then be called to supply the room UI and the draft UI that the deck select
 * handler and the deck view use. For the enemy-flagged display, Initialize requests a QR image for
 * the room ID, stores its file path in Data.GenerateDeckCode and loads it into TextureQRCode
 * through a coroutine. The enlarge button toggles the QR texture between two position and scale
 * presets.
 */
using UnityEngine;
using System.Collections;

namespace Wizard.RoomMatch
{
    public class OCFastRoomTwoPickDraftPlayerDisplay : RoomPlayerDisplayBase
    {
		public enum QRCodeEnlargeType
		{
			ZoomIn = 0,
			ZoomOut,
		}

		/// <summary>
		/// Indexed by the QRCodeEnlargeType value, so ZoomIn (0) picks the first entry and ZoomOut
		/// (1) the second.
		/// </summary>
		private string[] CNEnlargeBtnSprite = { "nt_btn_QRcode_ZoomOut", "nt_btn_QRcode_ZoomIn" };
		private QRCodeEnlargeType qrCodeState = QRCodeEnlargeType.ZoomOut;
		/// <summary>
		/// Local position and scale presets for the QR texture; the zoomed-in state scales it by
		/// 2.1 and shifts it 6 units down.
		/// </summary>
		private Vector3 QrCodeVecPosOut = new Vector3(315, -109, 0);
		private Vector3 QrCodeVecPosIn = new Vector3(315, -115, 0);
		private Vector3 QrCodeVeSizeOut = new Vector3(1, 1, 1);
		private Vector3 QrCodeVeSizeIn = new Vector3(2.1f, 2.1f, 1);

        /// <summary> 待機状態のオブジェクト </summary>
        [SerializeField]
        private GameObject _emptyRoot;

        /// <summary> プレイヤーが存在する状態のオブジェクト </summary>
        [SerializeField]
        private GameObject _activeRoot;

        // 2pick
        /// <summary> 2Pickデッキ表示開始ボタンを表示、非表示を切り替えるオブジェクト </summary>
        [SerializeField]
        private UIButton _deckSelectButton;

        /// <summary> 2Pickデッキのカウントを表示、非表示を切り替えるオブジェクト </summary>
        [SerializeField]
        private GameObject _cardCountRoot;

        /// <summary> 2Pickデッキのカウントを非アクティブを切り替えるオブジェクト </summary>
        [SerializeField]
        private GameObject _cardCountGreyRoot;

        /// <summary> 2Pickデッキの現在のカード数を示すラベル </summary>
        [SerializeField]
        private UILabel _cardCountLabel;

        /// <summary> 表示するデッキ </summary>
        [SerializeField]
        private RoomDeckDisplay _deckView;

        /// <summary> デッキビュー表示時のけしくんの表示位置オブジェクト </summary>
        [SerializeField]
        private GameObject _readyLabelPositionNormal;
        /// <summary> 招待ビュー表示時のけしくんの表示位置オブジェクト </summary>
        [SerializeField]
        private GameObject _readyLabelPositionInviting;

        /// <summary> デッキを再構築ボタン </summary>
        [SerializeField]
        private UIButton _deckReCreateButton;

        private OCFastRoomTwoPickDraftUI _twoPickDraftUI;

        private OCFastRoomTwoPickUI _roomUI;

		[SerializeField]
		private UITexture TextureQRCode;

		[SerializeField]
		private UIButton CNEnlargeBtn;

        /// <summary>
        /// Moves the ready label to the world position of one of two anchor objects; nothing
        /// happens unless both anchors are set.
        /// </summary>
        protected override void SetInvitingDisplay(bool inviting)
        {
            if (_readyLabelPositionNormal == null ||
                _readyLabelPositionInviting == null)
            {
                return;
            }

            if (inviting == true)
            {
                SetReadyLabelPosition(_readyLabelPositionInviting.transform.position);
            }
            else
            {
                SetReadyLabelPosition(_readyLabelPositionNormal.transform.position);
            }
        }

        private void Awake()
        {
        }

        /// <summary>
        /// Handlers are attached here, so clicks are routed only after Start has run; the deck
        /// select handler also needs the references set in Initialize.
        /// </summary>
        private void Start()
        {
            // 相手情報表示オブジェクトは初期状態では非表示
            this._activeRoot.SetActive(false);

            // フェース決定ボタンと2Pickデッキのカウントは初期状態では非表示
            this.SetEnableDeckSelectButton(false);
            this.SetStageSettingButtonVisible(false);
            this.SetEnableDeckReCreateButton(false);

            // デッキ表示は無効化
            this.SetDeckViewDisable();

            if (_deckSelectButton != null) {
                _deckSelectButton.onClick.Add(new EventDelegate(() => { this.OnClickDeckCreateStartButton(); }));
            }

            if (_deckReCreateButton != null)
            {
                _deckReCreateButton.onClick.Add(new EventDelegate(() => { this.OnClickDeckReCreateButton(); }));
            }
        }

        private void OnClickDeckReCreateButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        }

        public void SetEnableDeckReCreateButton(bool enable)
        {
            if (_deckReCreateButton != null)
            {
                _deckReCreateButton.gameObject.SetActive(enable);
            }
        }

        // フェース決定ボタンを使用可能にする
        public void SetEnableDeckSelectButton(bool enable)
        {
            if (_deckSelectButton != null) {
                _deckSelectButton.gameObject.SetActive(enable);
            }
        }

        public void SetTwoPickDeckReCreateButtonToGrey(bool grey)
        {
            if (_deckReCreateButton != null)
            {
                UIManager.SetObjectToGrey(_deckReCreateButton.gameObject, grey, true);
            }
        }

        // デッキ枚数表示を有効にする
        public void SetCardCountVisible(bool visible)
        {
            _cardCountRoot.SetActive(visible);
        }

        // 現在のデッキ枚数を設定する
        public void SetCardCount(int count)
        {
            // Example: a count of 29 passes false and a count of 30 passes true as the grey flag
            // for the count's grey root; no other value passes true.
            _cardCountLabel.text = count.ToString();

            bool IsActive = count == 30;

            UIManager.SetObjectToGrey( _cardCountGreyRoot, IsActive, true );
        }

        public void Initialize(OCFastRoomTwoPickUI room, OCFastRoomTwoPickDraftUI draft)
        {
            _roomUI = room;
            _twoPickDraftUI = draft;

            if (_deckView != null)
            {
                _deckView.Initialize(room, 0);
            }

            // Only the display marked as enemy generates a QR code; on failure the stored path
            // becomes empty, and the texture load then assigns no texture.
            if (this.IsEnemy)
            {
                Zenvalor.QRCodeMgr.GenerateFromRoomBattle(RoomBase.ConnectController.RoomID, (isSucceed, qrpath) => {
                    Data.GenerateDeckCode.deck_qr_path = (isSucceed ? qrpath : "");
                    OnGenerateRoomBattleCode();
                });
            }
        }

        private void OnGenerateRoomBattleCode()
        {
            //生成后的加载操作
            UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture());
        }

        /// <summary>
        /// Runs on the UIManager instance rather than on this component, so it continues if this
        /// object is deactivated. The texture is read from the stored local path as a file URI; an
        /// empty path or a load error leaves qr_code null, and that null is still assigned to the
        /// texture.
        /// </summary>
        private IEnumerator LoadQRCodeTexture()
        {
            Texture2D qr_code = null;
            string path = Data.GenerateDeckCode.deck_qr_path;
            if (!string.IsNullOrEmpty(path))
            {
                string uri = "file:///" + path;
                using (WWW www = new WWW(uri))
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


        /// <summary>
        /// Toggles between the two states; the GameObject argument is not read.
        /// </summary>
        public void onClickEnlargeBtn(GameObject btn)
        {
            //播放放大缩小动画
            if (qrCodeState == QRCodeEnlargeType.ZoomIn)
            {
                this.setqrcodeState(QRCodeEnlargeType.ZoomOut);
            }
            else
            {
                this.setqrcodeState(QRCodeEnlargeType.ZoomIn);
            }
        }

        /// <summary>
        /// When the state changes, any running tween on the QR texture is stopped, and the texture
        /// either tweens to the new preset over 0.1 seconds or, with isImmediately, jumps there.
        /// The sprite swap at the end runs even when the state is unchanged, so calling with the
        /// current state refreshes the button.
        /// </summary>
        public void setqrcodeState(QRCodeEnlargeType state, bool isImmediately = false)
        {
            if (state != qrCodeState)
            {
                float time = 0.1f;
                iTween.Stop(TextureQRCode.gameObject);
                if (state == QRCodeEnlargeType.ZoomIn)
                {
                    if (isImmediately == false)
                    {
                        iTween.MoveTo(TextureQRCode.gameObject, iTween.Hash("position", QrCodeVecPosIn, "time", time, "easeType", "linear",
                            "delay", 0d, "islocal", true));
                        iTween.ScaleTo(TextureQRCode.gameObject, iTween.Hash("scale", QrCodeVeSizeIn, "time", time, "easetype", iTween.EaseType.easeOutQuad));
                    }
                    else
                    {
                        TextureQRCode.gameObject.transform.localPosition = QrCodeVecPosIn;
                        TextureQRCode.gameObject.transform.localScale = QrCodeVeSizeIn;
                    }
                }
                else
                {
                    if (isImmediately == false)
                    {
                        iTween.MoveTo(TextureQRCode.gameObject, iTween.Hash("position", QrCodeVecPosOut, "time", time, "easeType", "linear", "delay", 0d, "islocal", true));
                        iTween.ScaleTo(TextureQRCode.gameObject, iTween.Hash("scale", QrCodeVeSizeOut, "time", time, "easetype", iTween.EaseType.easeOutQuad));
                    }
                    else
                    {
                        TextureQRCode.gameObject.transform.localPosition = QrCodeVecPosOut;
                        TextureQRCode.gameObject.transform.localScale = QrCodeVeSizeOut;
                    }
                }
            }
            qrCodeState = state;
            CNEnlargeBtn.normalSprite = CNEnlargeBtnSprite[(int)qrCodeState];
        }

        /// <summary>
        /// Order matters: SetDeckViewDisable turns the count root back on, so the count is hidden
        /// only after that call.
        /// </summary>
        public void OnLeaveOpponent()
        {
            //数据重置
            this.SetDeckViewDisable();
            this.SetStageSettingButtonVisible(false);
            this.SetEnableDeckReCreateButton(false);
            this.SetCardCount(0);
            this.SetCardCountVisible(false);
        }
        public void SetDeck(DeckData deck)
        {
        }

        /// <summary>
        /// Hides the deck view and shows the card count in its place.
        /// </summary>
        public void SetDeckViewDisable()
        {
            // デッキビューの表示を無効にする
            if (_deckView != null)
            {
                _deckView.gameObject.SetActive(false);
            }

            // 2Pickデッキのカウント
            if (_cardCountRoot != null)
            {
                _cardCountRoot.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the deck select button and resets the count to 0, which also clears its grey
        /// state.
        /// </summary>
        public void OnEnterOpponent()
        {
            this.SetEnableDeckSelectButton(true);
            this.SetCardCount(0);
        }
        /// <summary>
        /// Starts class selection through the room UI, then hides the deck select button through
        /// the draft UI, which forwards the call to its own-side display rather than to this
        /// instance.
        /// </summary>
        private void OnClickDeckCreateStartButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // クラス選択へ状態遷移
            _roomUI.RoomTwoPickDeckSelect.MoveFromRoomToClassSelect();

            // フェース決定ボタンを非表示に
            _twoPickDraftUI.SetEnableDeckSelectButton(false);
        }
    }
}
