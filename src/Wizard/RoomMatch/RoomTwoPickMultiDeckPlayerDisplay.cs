/*
 * Displays one player's panel in a multi-deck 2Pick room. It shows the deck count out of 30, icons
 * for won classes, a winner mark, the ready state and buttons shown only on the enemy panel, all
 * refreshed by UpdateUI from a Player. For the enemy panel, Initialize asks QRCodeMgr for a QR
 * code of the room ID. Its callback stores the file path in Data.GenerateDeckCode, and a coroutine
 * loads that file into TextureQRCode. The enlarge button toggles the QR texture between normal and
 * enlarged size with a short iTween animation, keeping qrCodeState and the button sprite in step.
 */
using System.Collections;
using System.Collections.Generic;
using Zenvalor;
using UnityEngine;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// マルチ2PickのPlayerDisplay
    /// </summary>
    public class RoomTwoPickMultiDeckPlayerDisplay : RoomPlayerDisplayBase
    {
        //デッキ作成数上限を表示するコンテナ
        [SerializeField] private GameObject _deckNumberRoot;

        //デッキ作成数を表示するラベル
        [SerializeField] private UILabel _deckNumberLabel;

        //デッキ作成数上限を表示するラベル
        [SerializeField] private UILabel _deckNumberMaxLabel;

        /// <summary>
        /// _readyLabel width used while the deck count is shown; the INVITE width is used while it
        /// is hidden.
        /// </summary>
        private const int STATE_TEXT_WIDTH_DEFAULT = 217;
        private const int STATE_TEXT_WIDTH_INVITE = 400;

        [SerializeField] private FlexibleGrid _winClassGrid;
        /// <summary>
        /// A fixed pool of icons; SetWinClass fills the first N for N won classes and hides the
        /// rest.
        /// </summary>
        [SerializeField] private UISprite[] _winClassSprites;

        //勝者を表示するオブジェクト
        [SerializeField] private GameObject _winnerObj;

        [SerializeField] private GameObject _readyRoot;

        //Enemyプレイヤーのみのボタンを格納したルート
        [SerializeField] private GameObject _enemyButtonRoot;

        /// <summary>
        /// マルチ2PickサーバにブラグインしたQRコードの管理
        /// </summary>
        [SerializeField] private UITexture TextureQRCode;

        /// <summary>
        /// 二方マルチ2PickのQRコード拡大Buttonの管理
        /// </summary>
        [SerializeField] private UIButton CNEnlargeBtn;

        public enum QRCodeEnlargeType
        {
            ZoomIn,
            ZoomOut,
        }

        /// <summary>
        /// Indexed by (int)qrCodeState, so ZoomIn (0) takes the first entry and ZoomOut (1) takes
        /// the second.
        /// </summary>
        private string[] CNEnlargeBtnSprite = new string[]
        {
            "nt_btn_QRcode_ZoomOut",
            "nt_btn_QRcode_ZoomIn",
        };
        /// <summary>
        /// Starts at ZoomOut, which matches the Out position and scale below.
        /// </summary>
        private QRCodeEnlargeType qrCodeState = QRCodeEnlargeType.ZoomOut;
        private Vector3 QrCodeVecPosOut = new Vector3(315,-109,0);
        /// <summary>
        /// Local position and scale targets of the QR texture for each state; the In scale is 2.1
        /// times on X and Y.
        /// </summary>
        private Vector3 QrCodeVecPosIn = new Vector3(315, -115, 0);
        private Vector3 QrCodeVeSizeOut = new Vector3(1, 1, 1);
        private Vector3 QrCodeVeSizeIn = new Vector3(2.1f, 2.1f, 1);

        private RoomTwoPickMultiDeckUI _parent;

        public void Initialize(RoomTwoPickMultiDeckUI parent, Player player)
        {
            // The base is initialised before _parent is stored; the QR code is generated only for
            // the enemy panel.
            InitializeBase(parent, player);
            this._parent = parent;

            //対戦相手(バトル開始で生成されたサーバルームをQRコード化)
            if(IsEnemy)
            {
                //バックドラフト用QRコードを作成
                QRCodeMgr.GenerateFromRoomBattle(RoomBase.ConnectController.RoomID,
                    (result, filePath) => {
                        // On failure the path becomes empty, which LoadQRCodeTexture treats as
                        // having no image, so the texture is cleared.
                        Data.GenerateDeckCode.deck_qr_path = result ? filePath : "";
                        //バックドラフト用QRコード作成コールバック
                        OnGenerateRoomBattleCode();
                    });
            }
        }

        public void UpdateUI(Player player)
        {
            if (_deckNumberRoot != null)
            {
                _deckNumberRoot.SetActive(true);
            }

            // Refreshes each part from the same Player, then sets the ready root from the parent's
            // deck list button state.
            UpdateDisplayBase(player);
            UpdateStageSelectButton(player);
            UpdateWinnerMark(player);
            SetResultMap(player.MultiDeckWinClassList);
            UpdateEnemyButtonVisible();
            UpdateDeckCreateNumber(player.DeckCreateNumber);
            UpdateReadyLabel(player);
            if (_readyRoot != null)
            {
                // The ready root is hidden while the parent's deck list button is enabled.
                _readyRoot.SetActive(!_parent.IsEnableDeckListButton);
            }
        }

        public override void SetInviteDisplay(Player player)
        {
            base.SetInviteDisplay(player);
            // The invite display hides the winner mark, the deck count and every win icon.
            _winnerObj.SetActive(false);
            _deckNumberRoot.SetActive(false);
            SetWinClass(null);
        }

        private void UpdateReadyLabel(Player player)
        {
            UpdateReadyLabelBase(player);
        }

        private void UpdateWinnerMark(Player player)
        {
            // An invalid player never shows the winner mark.
            if (!player.IsValid)
            {
                _winnerObj.SetActive(false);
                return;
            }

            _winnerObj.SetActive(player.IsMultiDeckWinner(RoomBase.ConnectController));
        }

        private void UpdateStageSelectButton(Player player)
        {
            // Only the own-side panel has the stage button. A watcher sees it while the deck list
            // button is disabled; a player sees it once a deck is selected.
            if (!IsEnemy)
            {
                //観戦モードならボタンが常時表示、かつ相手側が押せないようにする
                if(RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.WATCHER)
                {
                    SetStageSettingButtonVisible(!_parent.IsEnableDeckListButton);
                }
                else
                {
                    SetStageSettingButtonVisible(player.SelectedDeck != null);
                }
            }
        }

        /// <summary>
        /// 過去結果Map更新
        /// </summary>
        private void SetResultMap(List<int> winClassList)
        {
            // A null list hides every icon without repositioning; otherwise the grid is
            // repositioned after the icons are set.
            if (winClassList == null)
            {
                SetWinClass(null);
                return;
            }
            SetWinClass(winClassList);
            _winClassGrid.Reposition();
        }

        private void SetWinClass(List<int> winClassList)
        {
            if (_winClassSprites == null)
            {
                return;
            }

            if (winClassList == null || winClassList.Count == 0)
            {
                foreach (UISprite classImage in this._winClassSprites)
                {
                    classImage.gameObject.SetActive(false);
                }
                return;
            }

            // Each class ID is cast to ClanType for its icon. For example, with 3 wins and 5
            // sprites, sprites 0–2 show icons and the loop below hides sprites 3–4.
            for (int i = 0; i < winClassList.Count; i++)
            {
                UISprite classImage = this._winClassSprites[i];
                classImage.gameObject.SetActive(true);
                classImage.spriteName = ClassCharaPrm.GetIconSpriteName((CardBasePrm.ClanType)winClassList[i]);
            }

            for (int i = winClassList.Count; i < _winClassSprites.Length; i++)
            {
                _winClassSprites[i].gameObject.SetActive(false);
            }
        }

        public void SetReadyVisible(bool isVisible)
        {
            _readyRoot.SetActive(isVisible);
        }

        private void UpdateEnemyButtonVisible()
        {
            if (_enemyButtonRoot == null)
            {
                return;
            }

            var roomCtrl = RoomBase.ConnectController;
            Player owner = roomCtrl.OwnCtrl.Target;
            Player enemy = roomCtrl.OppoCtrl.Target;

            //プレイヤーが取得したらボタンを表示
            if (owner.IsMultiDeckWinner(roomCtrl) || owner.IsMultiDeckWinner(roomCtrl))
            {
                _enemyButtonRoot.SetActive(true);
                return;
            }

            //自分が勝って取得した時にデッキリストボタンが消えるのを防ぐ
            _enemyButtonRoot.SetActive(enemy.GetMultiDeckHistoryCount(owner.ViewerId) == 0);
        }

        private void UpdateDeckCreateNumber(int deckNumber)
        {
            //デッキ作成数が表示できなければ何もしない
            if (_deckNumberLabel == null || _deckNumberMaxLabel == null)
            {
                return;
            }

            //デッキ作成可能数を表示
            _deckNumberLabel.text = deckNumber.ToString();
            // The maximum shown is fixed at 30. For example, a count of 12 reads "12" and "/30",
            // and only a count of exactly 30 greys the whole root.
            _deckNumberMaxLabel.text = "/" + 30.ToString();

            //30であれば、グレーアウト
            if (deckNumber == 30)
            {
                UIManager.SetObjectToGrey(this._deckNumberRoot, true, true);
            }
            else
            {
                UIManager.SetObjectToGrey(this._deckNumberRoot, false, true);
            }
        }

        /// <summary>
        /// デッキ作成数表示のオンオフを切り替え
        /// </summary>
        /// <param name="inDisp"></param>
        private void SetDeckCreateNumberDisp(bool inDisp)
        {
            //デッキ作成可能数を表示
            if (_deckNumberRoot != null)
            {
                _deckNumberRoot.SetActive(inDisp);
            }

            //表示タイプによって、フォントのワードラップを変動
            if (_readyLabel != null && _deckNumberRoot != null)
            {
                // The width follows activeSelf after the root is toggled: wide when hidden,
                // default when shown.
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

        private void OnGenerateRoomBattleCode()
        {
            //QRコードの取得
            UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture());
        }

        private IEnumerator LoadQRCodeTexture(){
            //生成されたバックドラフト用QRコードを使って、テクスチャを作り表示する
            Texture2D qr_code = null;
            string path = Data.GenerateDeckCode.deck_qr_path;
            if (!string.IsNullOrEmpty(path))
            {
                //QRコードの取得
                string filePath = "file:///" + path;
                using (WWW qrCodeLoadWWW = new WWW(filePath))
                {
                    yield return qrCodeLoadWWW;

                    // On a load error qr_code stays null, so the texture below is cleared.
                    if (qrCodeLoadWWW != null && string.IsNullOrEmpty(qrCodeLoadWWW.error))
                    {
                        qr_code = qrCodeLoadWWW.texture;
                    }
                }
            }
            if (TextureQRCode != null)
            {
                TextureQRCode.mainTexture = qr_code;
            }
        }

        /// <summary>
        /// マルチ2PickのQRコード拡大　btnService
        /// </summary>
        /// <param name="btn"></param>
        public void onClickEnlargeBtn(GameObject btn)
        {
            if(qrCodeState == QRCodeEnlargeType.ZoomOut)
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
            // Requesting the current state skips all movement but still resets the button sprite.
            // iTween.Stop cancels any tween in flight, so rapid taps do not stack animations. Each
            // change moves the QR texture linearly in local space and scales it with easeOutQuad
            // over 0.1 s, unless isImmediately is true, in which case the transform is set
            // directly.
            if (qrCodeState != state)
            {
                var act_time = 0.10f;
                iTween.Stop(TextureQRCode.gameObject);
                if (state == QRCodeEnlargeType.ZoomIn)
                {
                    if (!isImmediately)
                    {
                        iTween.MoveTo(TextureQRCode.gameObject, iTween.Hash(
                            "position", QrCodeVecPosIn,
                            "time", act_time,
                            "easeType", "linear", "delay", 0.0,
                            "islocal", true));
                        iTween.ScaleTo(TextureQRCode.gameObject, iTween.Hash(
                            "scale", QrCodeVeSizeIn,
                            "time", act_time,
                            "easetype", iTween.EaseType.easeOutQuad));
                    }
                    else
                    {
                        TextureQRCode.gameObject.transform.localPosition = QrCodeVecPosIn;
                        TextureQRCode.gameObject.transform.localScale = QrCodeVeSizeIn;
                    }
                }
                else {
                    if (!isImmediately)
                    {
                        iTween.MoveTo(TextureQRCode.gameObject, iTween.Hash(
                           "position", QrCodeVecPosOut,
                           "time", act_time,
                           "easeType", "linear", "delay", 0.0,
                           "islocal", true));
                        iTween.ScaleTo(TextureQRCode.gameObject, iTween.Hash(
                            "scale", QrCodeVeSizeOut,
                            "time", act_time,
                            "easetype", iTween.EaseType.easeOutQuad));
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
    }
}
