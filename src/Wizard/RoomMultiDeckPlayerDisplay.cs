/*
 * Drives one player's panel in a multi-deck room: the deck buttons, the selection cursor, the
 * win-class marks and, for the opponent panel, a QR code image with a zoom toggle. Initialize must
 * run first, because it stores the owning RoomMultiDeckUI used by the deck-change handlers and
 * creates the deck buttons wired to OnBattleSelectDeckButton. UpdateUI refreshes everything from a
 * Player, and a deck click writes the chosen deck back into that player before calling UpdateUI
 * again. The QR code is produced asynchronously: the generator callback stores a file path in
 * shared Data, then a coroutine loads that file into the texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Wizard
{
    namespace RoomMatch
    {
        public class RoomMultiDeckPlayerDisplay : RoomMultiDeckPlayerDisplayBase
        {
            public enum QRCodeEnlargeType
            {
                ZoomIn,
                ZoomOut,
            }

            /// <summary>
            /// Indexed by (int)QRCodeEnlargeType, so ZoomIn (0) shows the ZoomOut sprite and
            /// ZoomOut (1) shows the ZoomIn sprite. The button always shows the other state.
            /// </summary>
            private string[] CNEnlargeBtnSprite = new string[2]
            {
                "nt_btn_QRcode_ZoomOut",
                "nt_btn_QRcode_ZoomIn"
            };
            /// <summary>
            /// Starts zoomed out, which matches the out position and unit scale. setqrcodeState
            /// compares against this value to decide whether to animate.
            /// </summary>
            private QRCodeEnlargeType qrCodeState = QRCodeEnlargeType.ZoomOut;
            private Vector3 QrCodeVecPosOut = new Vector3(315, -109, 0);
            private Vector3 QrCodeVecPosIn = new Vector3(315, -115, 0);
            private Vector3 QrCodeVeSizeOut = new Vector3(1, 1, 1);
            /// <summary>
            /// When zoomed in, the texture is scaled 2.1 times and sits 6 units lower in local
            /// space than when zoomed out.
            /// </summary>
            private Vector3 QrCodeVeSizeIn = new Vector3(2.1f, 2.1f, 1);

            private RoomMultiDeckUI _multiDeckUI;
            [SerializeField] private UITexture TextureQRCode = null;
            [SerializeField] private UIButton CNEnlargeBtn;

            public void Initialize(RoomMultiDeckUI room, Player player)
            {
                _multiDeckUI = room;
                InitializeBase(room, player);

                // Creates one button per deck in the room. Clicking a button calls
                // OnBattleSelectDeckButton with that button's index.
                CreateDeckButton(
                    room.DeckCount,
                    OnBattleSelectDeckButton,
                    null,
                    room);

                // 対戦部屋での対戦者用デッキ枠のQRコードをintのみから作成
                if (this.IsEnemy)
                {
                    // A failed generation stores an empty path, which makes LoadQRCodeTexture
                    // clear the texture instead of loading one.
                    Zenvalor.QRCodeMgr.GenerateFromRoomBattle(RoomBase.ConnectController.RoomID, delegate (bool result, string filePath)
                    {
                        Data.GenerateDeckCode.deck_qr_path = result ? filePath : "";
                        OnGenerateRoomBattleCode();
                    });
                }
            }

            private void OnGenerateRoomBattleCode()
            {
                // The coroutine runs on the UIManager instance rather than on this component.
                UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture());
            }

            // texture生成
            IEnumerator LoadQRCodeTexture()
            {
                Texture2D qr_code = null;
                var deck_qr_path = Data.GenerateDeckCode.deck_qr_path;
                // If the path is empty, or the WWW request reports an error, qr_code stays null.
                // The texture below is then set to null, which removes any earlier QR image.
                if (!string.IsNullOrEmpty(deck_qr_path))
                {
                    // The stored path is turned into a file URL so WWW reads the local file.
                    string resPath = "file:///" + deck_qr_path;
                    using (WWW www = new WWW(resPath))
                    {
                        yield return www;
                        if (null != www && string.IsNullOrEmpty(www.error))
                        {
                            qr_code = www.texture;
                        }
                    }
                }

                if (TextureQRCode != null)
                {
                    //QRコードのテクスチャを差し替え
                    TextureQRCode.mainTexture = qr_code;
                }
            }

            public void onClickEnlargeBtn(GameObject btn)
            {
                // Each click flips between the two states with the animated transition.
                if (qrCodeState == QRCodeEnlargeType.ZoomOut)
                {
                    setqrcodeState(QRCodeEnlargeType.ZoomIn);
                }
                else
                {
                    setqrcodeState(QRCodeEnlargeType.ZoomOut);
                }
            }

            /// <summary>
            /// Animates only when the state actually changes. iTween.Stop first cancels any running
            /// tween on the texture, so a quick second click starts from wherever the first one
            /// stopped. isImmediately sets position and scale directly instead of animating. State
            /// and sprite are written even when the state is unchanged, so calling this with the
            /// current state just refreshes the button sprite.
            /// </summary>
            public void setqrcodeState(QRCodeEnlargeType state, bool isImmediately = false)
            {
                if (state != qrCodeState)
                {
                    float movetiem = 0.1f;
                    iTween.Stop(TextureQRCode.gameObject);
                    if (state == QRCodeEnlargeType.ZoomIn)
                    {
                        if (!isImmediately)
                        {
                            // Both tweens take 0.1 seconds. The move is in local space so it
                            // matches the local positions used by the immediate branch.
                            iTween.MoveTo(TextureQRCode.gameObject, iTween.Hash("position", QrCodeVecPosIn, "time", movetiem, "easeType", "linear", "delay", 0d, "islocal",true));
                            iTween.ScaleTo(TextureQRCode.gameObject, iTween.Hash("scale", QrCodeVeSizeIn, "time", movetiem, "easetype", iTween.EaseType.easeOutQuad));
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
                            iTween.MoveTo(TextureQRCode.gameObject, iTween.Hash("position", QrCodeVecPosOut, "time", movetiem, "easeType", "linear", "delay", 0d, "islocal", true));
                            iTween.ScaleTo(TextureQRCode.gameObject, iTween.Hash("scale", QrCodeVeSizeOut, "time", movetiem, "easetype", iTween.EaseType.easeOutQuad));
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

            public void UpdateUI(Player player, bool isEnableDeckSelect)
            {
                // The base display and win marks are reset before the validity check, so an empty
                // player slot is left with reset visuals only.
                UpdateDisplayBase(player);
                ClearWinDisplay();

                // 空のプレイヤーなら見た目だけ初期化しておく
                if (!player.IsValid)
                {
                    return;
                }

                SetPlayerData(player);
                UpdateDeckList(player);
                UpdateSelectCursor(player, isEnableDeckSelect);
            }

            public override void SetInviteDisplay(Player player)
            {
                // An invite shows no win marks, so they are cleared after the base invite display
                // is set.
                base.SetInviteDisplay(player);
                ClearWinDisplay();
            }

            private void UpdateDeckList(Player player)
            {
                // A null DeckList means the player has not picked decks yet, which shows the
                // not-selected state. The winner mark appears once the win-class count reaches
                // BattleUseDeckCount; for example, 2 wins out of 2 decks shows it.
                if (player.DeckList != null)
                {
                    SetupDeck(player.DeckList);
                    SetDeckSelectedDisplay(true);

                    if (player.MultiDeckWinClassExist)
                    {
                        // 表示更新
                        UpdateWinClass(player.MultiDeckWinClassList);

                        // 既に解答済みなら決着演出
                        SetWinnerMarkVisible(player.MultiDeckWinClassList.Count == RoomBase.ConnectController.BattleUseDeckCount);
                    }
                }
                else
                {
                    SetDeckSelectedDisplay(false);
                }
            }

            private void UpdateSelectCursor(Player player, bool isEnableDeckSelect)
            {
                // The frame is hidden first so it stays hidden on every early return.
                HideSelectFrame();
                if (!isEnableDeckSelect)
                {
                    // 選択を行なう状態ではないので表示を消す
                    return;
                }

                // 未選択かつ選択可能なら事前に設定しておいたデフォルト値を選択しておく
                if (isEnableDeckSelect && player.DeckList != null && player.SelectedDeck == null)
                {
                    // This writes into the Player object itself, so the default choice carries
                    // over to later updates.
                    player.SelectedDeck = ChoiceDefaultDeck();
                }

                // 設定済みなら選択枠を合わせる
                if (player.DeckList != null && player.SelectedDeck != null)
                {
                    SetSelectDeck(player.SelectedDeck);
                }
            }
            public void ClearDeck()
            {
                foreach (RoomDeckDisplay deck in _deckButtonList)
                {
                    // Resets every deck button created by CreateDeckButton to its empty look.
                    deck.SetEmpty();
                }
            }

            // デッキボタンが押されたときの再生ボタン押下の代わりに動作
            public void SetDeckButtonOpenDeckSelectUIEnable(bool isOpenDeckSelectUI)
            {
                // The change button always opens deck changing. The select callback either does
                // the same or selects a deck for battle, depending on the flag.
                foreach (RoomDeckDisplay deck in _deckButtonList)
                {
                    deck.OnDeckChangeButton = OnClickDeckChangeButton;
                    if (isOpenDeckSelectUI)
                    {
                        deck.OnDeckSelect = OnClickDeckChangeButton;
                    }
                    else
                    {
                        deck.OnDeckSelect = OnBattleSelectDeckButton;
                    }
                }
            }

            private void OnClickDeckChangeButton()
            {
                _multiDeckUI.OnPushChangeDeckButton();
            }

            /// <summary>
            /// This overload matches the int signature of OnDeckSelect, and the index is ignored.
            /// </summary>
            private void OnClickDeckChangeButton(int dummy)
            {
                _multiDeckUI.OnPushChangeDeckButton();
            }

            public void SetReadyLabelEnableForWatch()
            {
                // In a spectator view this shows the deck-not-selected state.
                SetDeckSelectedDisplay(false);
            }

            private void OnBattleSelectDeckButton(int index)
            {
                // Clicks do nothing without an active connection controller.
                if (!RoomBase.IsConnectControllerActive())
                {
                    return;
                }
                Player my = RoomBase.ConnectController.OwnCtrl.Target;
                Player player = RoomBase.ConnectController.OppoCtrl.Target;
                // このタイミングで既に決着がいているならカーソル操作を挟まない
                if (my.IsMultiDeckWinner(RoomBase.ConnectController) ||
                    player.IsMultiDeckWinner(RoomBase.ConnectController))
                {
                    return;
                }

                // The decide sound plays whenever neither side has won yet, even when the parent
                // is already ready and no selection follows.
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

                // まだ決着が着いていないなら選択モード
                if (!parent.IsReady)
                {
                    // Stores the clicked deck in the attached player and redraws with selection
                    // enabled, which moves the cursor through UpdateSelectCursor.
                    AttachPlayer.SelectedDeck = AttachPlayer.DeckList[index];
                    UpdateUI(AttachPlayer, true);
                }
            }
        }
    } //namespace RoomMatch
} //namespace Wizard
