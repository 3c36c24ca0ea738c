/*
 * One side's panel in a multi-deck ban room match, listing the player's decks as buttons built by
 * the base class. UpdateUI redraws it from a Player. It clears the ban, win and cursor marks, then
 * shows one of three views: the deck list with the banned deck moved to the last slot and locked,
 * the plain deck list, or the not-selected view. Clicks are filtered by IsDeckSelectEnable and
 * raised through OnClickSelectedDeck and OnClickEmptyDeck for the owner of this panel to handle.
 * On the enemy side, a QR code for the room is generated and can be toggled between two sizes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard.RoomMatch
{
	public class RoomMultiDeckBanPlayerDisplay : RoomMultiDeckPlayerDisplayBase
	{
		[SerializeField]
		private UITexture TextureQRCode;
		[SerializeField]
		private UIButton CNEnlargeBtn;

		/// <summary>
		/// Indexed by QRCodeEnlargeType. While ZoomIn (0) is set, the button shows the zoom-out
		/// sprite, and while ZoomOut (1) is set, it shows the zoom-in sprite.
		/// </summary>
		private string[] CNEnlargeBtnSprite = { "nt_btn_QRcode_ZoomOut", "nt_btn_QRcode_ZoomIn" };
		private QRCodeEnlargeType qrCodeState = QRCodeEnlargeType.ZoomOut;

		/// <summary>
		/// Local position and scale targets for the QR texture. Zoomed in, it is 2.1 times larger
		/// and sits 6 units lower.
		/// </summary>
		private Vector3 QrCodeVecPosOut = new Vector3(315.0f, -109.0f, 0.0f);
		private Vector3 QrCodeVecPosIn = new Vector3(315.0f, -115.0f, 0.0f);
		private Vector3 QrCodeVeSizeOut = new Vector3(1.0f, 1.0f, 1.0f);
		private Vector3 QrCodeVeSizeIn = new Vector3(2.1f, 2.1f, 1.0f);
		public enum QRCodeEnlargeType{
			ZoomIn,
			ZoomOut,
		}

		public bool IsDeckSelectEnable { get; set; }
		public Action OnClickEmptyDeck { get; set; }
		public Action<DeckData> OnClickSelectedDeck { get; set; }

		public new void Initialize(RoomMultiDeckBanUI ui, Player player)
		{
			parent = ui; //万が一このクラスで表示物をいじるときのために保持しておく
			InitializeBase(ui, player); //RoomPlayerDisplayBaseの初期化
			InitializeDeckButton(ui); //5つのデッキ表示物を作成、初期化

			//中国用QRコード
			if (IsEnemy && TextureQRCode != null)
			{
				// 新しいデッキコードの生成
				Zenvalor.QRCodeMgr.GenerateFromRoomBattle(RoomBase.ConnectController.RoomID, (bool result, string filePath) => {

					// 表示
					Data.GenerateDeckCode.deck_qr_path = result ? filePath : "";
					// The path is stored in shared data before loading. On failure the path is
					// empty, which makes the load step clear the texture.
					OnGenerateRoomBattleCode();

				});
			}
		}

		private void OnGenerateRoomBattleCode()
		{
			// The coroutine runs on the UIManager instance, so it is tied to that object rather
			// than to this panel.
			UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture());
		}

		private IEnumerator LoadQRCodeTexture()
		{
			// QRコード画像の読み込み
			Texture2D qr_code = null;
			var path = Data.GenerateDeckCode.deck_qr_path;

			if (!string.IsNullOrEmpty(path))
			{
				// The image is read from local storage through a file URL. Any load error leaves
				// qr_code null, which blanks the texture.
				var url = "file:///" + path;
				using (WWW www = new WWW(url))
				{
					yield return www;
					if (www != null && string.IsNullOrEmpty(www.error))
					{
						qr_code = www.texture;
					}
				}
			}

			// 表示データの更新
			TextureQRCode.mainTexture = qr_code;
		}

		/// <summary>
		/// 拡大縮小ボタンが押された
		/// </summary>
		/// <param name="btn"></param>
		public void onClickEnlargeBtn(GameObject btn)
		{
			// Each click flips to the other size, with animation.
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
		/// 表示の拡大縮小
		/// </summary>
		public void setqrcodeState(QRCodeEnlargeType state, bool isImmediately = false)
		{
			// Requesting the current state skips the animation but still refreshes the button
			// sprite below.
			if (state != qrCodeState)
			{
				//0.1秒の時間で表示を拡大縮小する
				var viewTime = 0.1f;
				// Stopping first keeps a running tween from fighting the new target when the
				// button is clicked repeatedly.
				iTween.Stop(TextureQRCode.gameObject);//ITweenの動きを初期化しておく
				if (state == QRCodeEnlargeType.ZoomOut)//QRCode縮小
				{
					if (isImmediately == false)
					{
						iTween.MoveTo(TextureQRCode.gameObject, iTween.Hash(
						"position", QrCodeVecPosOut,
						"time", viewTime,
						"easeType", "linear",
						"delay", 0.0,
						"islocal", true));
						iTween.ScaleTo(TextureQRCode.gameObject, iTween.Hash(
							"scale", QrCodeVeSizeOut,
							"time", viewTime,
							"easetype", iTween.EaseType.easeOutQuad));
					}
					else
					{
						// With isImmediately set, the texture snaps straight to the target instead
						// of tweening.
						TextureQRCode.gameObject.transform.localPosition = QrCodeVecPosOut;
						TextureQRCode.gameObject.transform.localScale = QrCodeVeSizeOut;
					}
				}
				else//QRCode拡大
				{
					if (isImmediately == false)
					{
						iTween.MoveTo(TextureQRCode.gameObject, iTween.Hash(
						"position", QrCodeVecPosIn,
						"time", viewTime,
						"easeType", "linear",
						"delay", 0.0,
						"islocal", true));
						iTween.ScaleTo(TextureQRCode.gameObject, iTween.Hash(
							"scale", QrCodeVeSizeIn,
							"time", viewTime,
							"easetype", iTween.EaseType.easeOutQuad));
					}
					else
					{
						TextureQRCode.gameObject.transform.localPosition = QrCodeVecPosIn;
						TextureQRCode.gameObject.transform.localScale = QrCodeVeSizeIn;
					}
				}
			}
			qrCodeState = state;
			CNEnlargeBtn.normalSprite = CNEnlargeBtnSprite[(int)qrCodeState];
		}

		private void InitializeDeckButton(RoomMultiDeckBanUI ui)
		{
			//デッキアイテムの生成
			CreateDeckButton(
				ui.SelectDeckCount,
				ClickSelectedDeck,
				OnClickDeckSelectButton,
				ui
			);
		}

		private void OnClickDeckSelectButton()
		{
			// SE デッキを選択しなおすときのSEを変更
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			OnClickEmptyDeck.Call();
		}

		private void ClickSelectedDeck(int index)
		{
			// Clicks are ignored until the owner enables deck selection.
			if (!IsDeckSelectEnable)
				return;

			// SE デッキを選択しなおすときのSEを変更
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// The index is the button's slot, so the deck reported is whatever SetupDeck last
			// placed in that slot.
			OnClickSelectedDeck.Call(_deckButtonList[index].DeckData);
		}

		/// <summary>
		/// カーソルを動かせる状態かどうか
		/// </summary>
		/// <param name="player"></param>
		/// <param name="isEnableDeckSelect"></param>
		private void UpdateSelectCursor(Player player, bool isEnableDeckSelect)
		{
			HideSelectFrame();

			if (!isEnableDeckSelect)
				return;

			// On the enemy panel the frame marks the deck this player banned. On the own panel it
			// marks the deck this player selected.
			var deck = IsEnemy  ? player.BanDeck : player.SelectedDeck;
			if (deck == null)
				return;

			//あとはデッキを探して、そのデッキのカーソルを表示する
			foreach (var displayObject in _deckButtonList)
			{
				// Matching is by deck ID, so every slot holding that ID gets the frame.
				if (displayObject.DeckData != null && displayObject.DeckData.GetDeckID() == deck.GetDeckID())
				{
					displayObject.SetDeckSelectFrameVisible(true);
				}
			}
		}

		public void UpdateUI(Player player, bool isEnableDeckSelect)
		{
			//BaseのUIも更新
			UpdateDisplayBase(player);
			// Marks are cleared before the validity check, so an invalid player ends up with no
			// ban, win or cursor marks.
			ClearAllBan(); //ブアンアイコンをすべて非表示に
            ClearWinDisplay();
			UpdateSelectCursor(player, isEnableDeckSelect);

			if (!player.IsValid)
			{
				return;
			}

			//禁止デッキが存在する場合
			if (player.BanDeck != null)
			{
				SetupBanDeckAndDeckList(player.DeckList, player.BanDeck);

				//勝利情報もあれば更新する
				if (player.MultiDeckWinClassExist)
				{
					UpdateWinClass(player.MultiDeckWinClassList);
					// The overall winner mark appears only when the number of winning classes
					// equals the match's deck count, for example 2 wins with 2 decks.
					SetWinnerMarkVisible(player.MultiDeckWinClassList.Count == RoomBase.ConnectController.BattleUseDeckCount);
				}

				//自分で、ホストで、デッキ決定済みで、禁止デッキが 0 以下、代表デッキを自動で選択する
				if (isEnableDeckSelect && player.SelectedDeck == null && !IsEnemy)
				{
					// By this point the banned slot is disabled, so the default becomes the first
					// remaining selectable deck.
					player.SelectedDeck = ChoiceDefaultDeck();
				}
			}
			//デッキリストだけ存在する
			else if (player.DeckList != null)
			{
				SetupDeck(player.DeckList);
				SetDeckSelectedDisplay(true);

				//自分で、ゲストで、デッキ決定済み、同じく代表デッキを自動で選択する
				if (isEnableDeckSelect && player.BanDeck == null && IsEnemy)
				{
					ChoiceDefaultDeck();
				}
			}
			else
			{
				SetDeckSelectedDisplay(false);
			}
		}

        public override void SetInviteDisplay(Player player)
        {
            base.SetInviteDisplay(player);
            ClearWinDisplay();
        }

		/// <summary>
		/// どのデッキからも禁止しているかのアイコンを削除
		/// </summary>
		public void ClearAllBan()
		{
			foreach (var component in _deckButtonList)
			{
				component.BanVisible = false;
			}
		}

		/// <summary>
		/// Requires banDeck to be one of originalDeckList, so that the rebuilt list has the same
		/// count that SetupDeck checks.
		/// </summary>
		private void SetupBanDeckAndDeckList(List<DeckData> originalDeckList, DeckData banDeck)
		{
			//禁止デッキの場所をこの変数で反映
			int banDeckReplacedIndex = -1;
			//禁止デッキを取り除いたデッキリストを作成
			List<DeckData> deckListWithOutBan = new List<DeckData>();
			for (int i = 0; i < originalDeckList.Count; i++)
			{
				var deck = originalDeckList[i];
				if (banDeck.GetDeckID() != deck.GetDeckID())
				{
					deckListWithOutBan.Add(deck);
					if (banDeckReplacedIndex < 0)
					{
						banDeckReplacedIndex = i;
					}
				}
			}

			//禁止デッキを挿入
			deckListWithOutBan.Add(banDeck);

			//デッキの表示物にデータをセット
			SetDeckSelectedDisplay(true);
			SetupDeck(deckListWithOutBan);

			for (int i = 0; i < deckListWithOutBan.Count; i++)
			{
				if (deckListWithOutBan[i].GetDeckID() == banDeck.GetDeckID())
				{
					// Shows the ban icon and disables the slot for both battle selection and
					// clicks.
					_deckButtonList[i].BanVisible = true;
					_deckButtonList[i].BattleDeckSelectEnable = false;
					_deckButtonList[i].ButtonColliderEnable = false;
				}
			}
		}
	}
}
