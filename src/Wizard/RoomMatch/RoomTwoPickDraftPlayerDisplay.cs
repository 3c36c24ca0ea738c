/*
 * Shows one side of a two-pick room: the player's base info, the deck-create, deck re-create and
 * stage buttons, the opponent's pick count and the opponent's deck view. UpdateUI refreshes all of
 * it from the player and the opponent, and each element is hidden first and shown only once the
 * opponent is valid. Initialize must run before UpdateUI because _roomUI is read there. The
 * enemy-side display also generates a room QR code, loads the image file into TextureQRCode and
 * lets a button toggle its zoom with iTween tweens.
 */
using Zenvalor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Wizard.Scripts.Network.Data;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;

namespace Wizard.RoomMatch {

	public class RoomTwoPickDraftPlayerDisplay : RoomPlayerDisplayBase {

		[SerializeField]
		private UIButton _deckSelectButton;

		[SerializeField]
		private GameObject _cardCountRoot;

		[SerializeField]
		private GameObject _cardCountGreyRoot;

		[SerializeField]
		private UILabel _cardCountLabel;

		[SerializeField]
		private RoomDeckDisplay _deckView;

		[SerializeField]
		private GameObject _readyLabelPositionNormal;

		[SerializeField]
		private GameObject _readyLabelPositionInviting;

		[SerializeField]
		private UIButton _deckReCreateButton;

		private RoomTwoPickDraftUI _roomUI;

		[SerializeField]
		private UITexture TextureQRCode;

		[SerializeField]
		private UIButton CNEnlargeBtn;

		/// <summary>
		/// Indexed by (int)qrCodeState: ZoomIn (0) selects the first sprite, ZoomOut (1) the
		/// second.
		/// </summary>
		private string[] CNEnlargeBtnSprite = new string[2]{ "nt_btn_QRcode_ZoomOut", "nt_btn_QRcode_ZoomIn" };

		/// <summary>
		/// Starts zoomed out; calling setqrcodeState with the current state only refreshes the
		/// button sprite.
		/// </summary>
		private QRCodeEnlargeType qrCodeState = QRCodeEnlargeType.ZoomOut;

		public enum QRCodeEnlargeType
		{
			ZoomIn = 0,
			ZoomOut
		}

		/// <summary>
		/// The zoomed-in target is 6 units lower and 2.1 times larger than the zoomed-out one.
		/// </summary>
		private Vector3 QrCodeVecPosOut = new Vector3(315f, -109f, 0f);

		private Vector3 QrCodeVecPosIn = new Vector3(315f, -115f, 0f);

		private Vector3 QrCodeVeSizeOut = new Vector3(1f, 1f, 1f);

		private Vector3 QrCodeVeSizeIn = new Vector3(2.1f, 2.1f, 1f);



	/// <summary>
	/// Moves the ready label to the world position of one of two marker objects; without both
	/// markers the label stays where it is.
	/// </summary>
	protected override void SetInvitingDisplay(bool inviting) {
			if (_readyLabelPositionNormal == null || _readyLabelPositionInviting == null) {
				return;
			}

			if (inviting) {
				SetReadyLabelPosition(_readyLabelPositionInviting.transform.position);
			} else {
				SetReadyLabelPosition(_readyLabelPositionNormal.transform.position);
			}
		}


		void Awake() {
		}


		/// <summary>
		/// Only buttons assigned in the inspector get click handlers.
		/// </summary>
		void Start() {
			if (_deckSelectButton != null) {
				_deckSelectButton.onClick.Add(new EventDelegate(() => {
					OnClickDeckCreateStartButton();
				}));
			}

			if (_deckReCreateButton != null) {
				_deckReCreateButton.onClick.Add(new EventDelegate(() => {
					OnClickDeckReCreateButton();
				}));
			}
		}

		/// <summary>
		/// The card count and deck view show the opponent's deck, while the buttons and ready label
		/// reflect this player.
		/// </summary>
		public void UpdateUI(Player player, Player enemy) {
			UpdateDisplayBase(player);
			UpdateCardSelectRoot();
			UpdateDeckView(enemy);
			// Only the own-side display ties count visibility to the opponent; the enemy side
			// keeps what UpdateCardSelectRoot set.
			if(!IsEnemy)
				SetCardCountVisible(enemy.IsValid);
			SetCardCount(enemy.DeckCreateNumber);
			UpdateDeckCreateButton(player, enemy);
			UpdateStageSelectButton(player, enemy);
			UpdateDeckReCreateButton(player, enemy);
			UpdateReadyLabel(player);
		}

		public override void SetInviteDisplay(Player player) {
			base.SetInviteDisplay(player);
			if (_deckReCreateButton != null) {
				_deckReCreateButton.gameObject.SetActive(false);
			}
			if (_deckView != null) {
				_deckView.gameObject.SetActive(false);
			}
		}

		private void UpdateReadyLabel(Player player) {
			UpdateReadyLabelBase(player);
		}

		private void UpdateDeckReCreateButton(Player player, Player enemy) {
			if (_deckReCreateButton == null) {
				return;
			}
			// Hidden by default; shown only when both players are valid and the opponent's target
			// allows two-pick deck creation.
			_deckReCreateButton.gameObject.SetActive(false);

			if (!player.IsValid || !enemy.IsValid) {
				return;
			}

			_deckReCreateButton.gameObject.SetActive(RoomBase.ConnectController.OppoCtrl.Target.IsTwoPickDeckCreateEnable);
		}

		private void UpdateStageSelectButton(Player player, Player enemy) {
			// Stage settings appear once the opponent is valid and this player has a selected
			// deck.
			SetStageSettingButtonVisible(false);

			if(!enemy.IsValid) {
				return;
			}

			SetStageSettingButtonVisible(player.SelectedDeck != null);
		}

		private void UpdateDeckCreateButton(Player player, Player enemy) {
			if (_deckSelectButton == null) {
				return;
			}
			// E.g. with a valid opponent and SelectedDeck null the button shows; after a deck is
			// chosen it hides.
			_deckSelectButton.gameObject.SetActive(false);

			if (!enemy.IsValid) {
				return;
			}
			_deckSelectButton.gameObject.SetActive(player.SelectedDeck == null);
		}

		/// <summary>
		/// The own-side display also collects the opponent's deck textures, since its deck view
		/// shows the opponent's deck.
		/// </summary>
		override public List<string> GetResourcePathList(Player player) {
			List<string> resourcePathList = base.GetResourcePathList(player);

			if (!IsEnemy) {
				Player enemy = RoomBase.ConnectController.OppoCtrl.Target;
				if (enemy.SelectedDeck != null) {
					resourcePathList.AddRange(RoomDeckDisplay.GetDeckTexturePath(enemy.SelectedDeck, true));
				}
			}

			return resourcePathList;
		}

		private void UpdateDeckView(Player enemy) {
			if (_deckView == null) {
				return;
			}
			_deckView.gameObject.SetActive(false);

			if (!enemy.IsValid) {
				return;
			}

			_deckView.gameObject.SetActive(enemy.SelectedDeck != null);
			if (enemy.SelectedDeck != null) {
				_deckView.SetupWithoutLoad(enemy.SelectedDeck, !IsEnemy);
			}
		}

		public void UpdateCardSelectRoot() {
			if (_cardCountRoot == null) {
				return;
			}
			// Visible only while the room reports an opponent.
			_cardCountRoot.SetActive(_roomUI.IsExistOppo);
		}



		/// <summary>デッキ再作成ボタン押下時の処理</summary>
		private void OnClickDeckReCreateButton() {
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			_roomUI.DeckCreateCheckDialog();
		}
		public void SetTwoPickDeckReCreateButtonToGrey(bool grey) {
			if(_deckReCreateButton!=null)
				UIManager.SetObjectToGrey(_deckReCreateButton.gameObject, grey, true);
		}

		private void SetCardCountVisible(bool visible) {
			_cardCountRoot.SetActive(visible);
		}

		private void SetCardCount(int count) {
			if (_cardCountLabel == null) {
				return;
			}

			_cardCountLabel.text = count.ToString();

			// Greys the counter at 30 picks, the deck size set in RoomTwoPickDeckSelect; e.g. 29
			// stays normal, 30 greys.
			bool isGrey = (count == 30);
			UIManager.SetObjectToGrey(_cardCountGreyRoot, isGrey, true);
		}




		/// <summary>
		/// Stores the room UI for later updates and sets up the base display and deck view.
		/// </summary>
		public void Initialize(RoomTwoPickDraftUI room) {
			_roomUI = room;
			InitializeBase(room, null);


			if (_deckView != null) {
				_deckView.Initialize(room, 0);
			}

			// Only the enemy side makes the QR code; on failure the stored path is empty, so
			// LoadQRCodeTexture clears the texture.
			if (this.IsEnemy) {
				//ルームバトル用のQRコード作成をする
				QRCodeMgr.GenerateFromRoomBattle(RoomBase.ConnectController.RoomID,(result,filePath)=> {
					Data.GenerateDeckCode.deck_qr_path = result ? filePath : "";
					OnGenerateRoomBattleCode();
				});
			}
		}

		/// <summary>ルームバトル向けのQRコードを作った後の処理</summary>
		private void OnGenerateRoomBattleCode() {
			// Runs on the UIManager instance, so deactivating this object does not stop the load.
			UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture());
		}

		/// <summary>デッキ編成画面に、QRコード画像テクスチャを設定する処理</summary>
		private IEnumerator LoadQRCodeTexture() {
			Texture2D qr_code = null;

			// Reads the path from shared Data, written by the QR generation callback.
			string desk_qr = Data.GenerateDeckCode.deck_qr_path;
			if (!System.String.IsNullOrEmpty(desk_qr)) {
				//QRコード画像ファイルを読み込む
				string url = "file:///" + desk_qr;

				// Loads the local image through a file URL; on error qr_code stays null and the
				// texture is cleared.
				using (WWW www = new WWW(url)) {
					yield return www;

					if (www != null && string.IsNullOrEmpty(www.error)) {
						// Load succeeded
						qr_code = www.texture;
					}
				}
			}

			TextureQRCode.mainTexture = qr_code;
		}

		public void	onClickEnlargeBtn(  GameObject btn ) {
			if (qrCodeState == QRCodeEnlargeType.ZoomIn) {
				setqrcodeState(QRCodeEnlargeType.ZoomOut);
			} else {
				setqrcodeState(QRCodeEnlargeType.ZoomIn);
			}
		}

		public void setqrcodeState(QRCodeEnlargeType state, bool isImmediately = false) {

			// Tweens run only on a real change; iTween.Stop cancels any running tween first, the
			// move is local and linear, the scale eases out over 0.1 s, and isImmediately sets
			// both values directly.
			if (state != this.qrCodeState) {

				float speed = 0.1f;
				iTween.Stop(this.TextureQRCode.gameObject);
				if (state == RoomTwoPickDraftPlayerDisplay.QRCodeEnlargeType.ZoomIn) {
					if (!isImmediately) {
						iTween.MoveTo(this.TextureQRCode.gameObject, iTween.Hash(new object[]{
							"position", QrCodeVecPosIn,
							"time", speed,
							"easeType", "linear",
							"delay", 0.0,
							"islocal", true
						}));
						iTween.ScaleTo(this.TextureQRCode.gameObject, iTween.Hash(new object[]{
							"scale", QrCodeVeSizeIn,
							"time", speed,
							"easetype", iTween.EaseType.easeOutQuad
						}));
					} else {
						TextureQRCode.gameObject.transform.localPosition = QrCodeVecPosIn;
						TextureQRCode.gameObject.transform.localScale = QrCodeVeSizeIn;
					}
				} else {
					if (!isImmediately) {
						iTween.MoveTo(this.TextureQRCode.gameObject, iTween.Hash(new object[]{
							"position", QrCodeVecPosOut,
							"time", speed,
							"easeType", "linear",
							"delay", 0.0,
							"islocal", true
						}));
						iTween.ScaleTo(this.TextureQRCode.gameObject, iTween.Hash(new object[]{
							"scale", QrCodeVeSizeOut,
							"time", speed,
							"easetype", iTween.EaseType.easeOutQuad
						}));
					} else {
						TextureQRCode.gameObject.transform.localPosition = QrCodeVecPosOut;
						TextureQRCode.gameObject.transform.localScale = QrCodeVeSizeOut;
					}
				}
			}

			this.qrCodeState = state;
			// The button sprite always follows the state, even when no tween ran.
			this.CNEnlargeBtn.normalSprite = this.CNEnlargeBtnSprite[(int)this.qrCodeState];
		}

		/// <summary>Twopickクラス選択へ移動処理</summary>
		private void OnClickDeckCreateStartButton() {

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			// Enters the same class-select flow as the deck select's own button, including the
			// server deck reset.
			_roomUI.RoomTwoPickDeckSelect.MoveFromRoomToClassSelect();
		}
	}
}
