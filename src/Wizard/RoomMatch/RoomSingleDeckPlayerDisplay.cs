/*
 * Shows one player's panel in a single-deck room. On the opponent's panel, it also shows a QR code
 * for the room. Initialize asks QRCodeMgr to build the code from the room ID. The callback stores
 * the file path, or an empty string on failure, in Data.GenerateDeckCode.deck_qr_path, then starts
 * a coroutine on UIManager that loads that file into TextureQRCode. The enlarge button toggles
 * between two zoom states, moving and scaling the texture with iTween and swapping the button
 * sprite to match.
 */
using System.Collections;
using UnityEngine;

namespace Wizard.RoomMatch
{

	//===========================================
	//! ルーム影で使うプレイヤー表示UI(RoomSingleDeckScene用)
	//===========================================
	public class RoomSingleDeckPlayerDisplay : RoomPlayerDisplayBase
	{
		[SerializeField]
		private UITexture TextureQRCode;

		[SerializeField]
		private UIButton CNEnlargeBtn;

		/// <summary>
		/// Indexed by (int)QRCodeEnlargeType: ZoomIn (0) takes the first sprite and ZoomOut (1) the
		/// second. Reordering the array or the enum values would swap the icons.
		/// </summary>
		private string[] CNEnlargeBtnSprite = { "nt_btn_QRcode_ZoomOut", "nt_btn_QRcode_ZoomIn" };

		private QRCodeEnlargeType qrCodeState = QRCodeEnlargeType.ZoomOut;

		/// <summary>
		/// Zooming in moves the texture from y = -138 to y = -144 and scales it from 1 to 2.1 on x
		/// and y, leaving z at 1.
		/// </summary>
		private Vector3 QrCodeVecPosOut = new Vector3(0f, -138f, 0f);
		private Vector3 QrCodeVecPosIn = new Vector3(0f, -144f, 0f);

		private Vector3 QrCodeVeSizeOut = new Vector3(1f, 1f, 1f);
		private  Vector3 QrCodeVeSizeIn = new Vector3(2.1f, 2.1f, 1f);

		public enum QRCodeEnlargeType
		{
			ZoomIn = 0,
			ZoomOut = 1
		}

		public void Initialize(RoomBase room, Player player)
		{
			InitializeBase(room, player);
			// Only the enemy-side display with an assigned texture requests a code. Otherwise
			// TextureQRCode is left untouched.
			if (IsEnemy && TextureQRCode != null)
			{
				Zenvalor.QRCodeMgr.GenerateFromRoomBattle(RoomBase.ConnectController.RoomID, delegate(bool result, string filePath)
				{
					Data.GenerateDeckCode.deck_qr_path = (result ? filePath : "");
					OnGenerateRoomBattleCode();
				});
			}
		}

		public virtual void UpdateUI(Player player)
		{
			UpdateDisplayBase(player);
			UpdateReadyLabel(player);
		}

		private void UpdateReadyLabel(Player player)
		{
			UpdateReadyLabelBase(player);
		}


		private void OnGenerateRoomBattleCode()
		{
			UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture());
		}

		private IEnumerator LoadQRCodeTexture()
		{
			Texture2D qr_code = null;
			string qr_path = Data.GenerateDeckCode.deck_qr_path;
			// An empty path or a load error leaves qr_code null, so the texture is cleared instead
			// of keeping an older image.
			if (!string.IsNullOrEmpty(qr_path))
			{
				string uriPath = "file:///" + qr_path;
				using (WWW www = new WWW(uriPath))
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
			if (qrCodeState == QRCodeEnlargeType.ZoomIn)
			{
				setqrcodeState(QRCodeEnlargeType.ZoomOut, false);
			}
			else
			{
				setqrcodeState(QRCodeEnlargeType.ZoomIn, false);
			}
			
		}

		/// <summary>
		/// The transform changes only when the requested state differs from the current one. The
		/// state and the button sprite are written in every case, so passing the current state just
		/// refreshes the sprite. iTween.Stop cancels any running tween first, so a quick second tap
		/// starts from wherever the texture currently is. With isImmediately, the target position
		/// and scale are applied without animation.
		/// </summary>
		public void setqrcodeState(QRCodeEnlargeType state, bool isImmediately = false)
		{
			if (state != qrCodeState)
			{
				float time = 0.1f;
				iTween.Stop(TextureQRCode.gameObject);
				if (state == QRCodeEnlargeType.ZoomIn)
				{
					if (isImmediately)
					{
						TextureQRCode.gameObject.transform.localPosition = QrCodeVecPosIn;
						TextureQRCode.gameObject.transform.localScale = QrCodeVeSizeIn;
					}
					else
					{
						iTween.MoveTo(TextureQRCode.gameObject, iTween.Hash(
							"position", QrCodeVecPosIn,
							"time", time,
							"easeType", "linear",
							"delay", 0.0,
							"islocal", true
						));
						iTween.ScaleTo(TextureQRCode.gameObject, iTween.Hash(
							"scale", QrCodeVeSizeIn,
							"time", time,
							"easetype", iTween.EaseType.easeOutQuad
						));
					}
				}
				else
				{
					if (isImmediately)
					{
						TextureQRCode.gameObject.transform.localPosition = QrCodeVecPosOut;
						TextureQRCode.gameObject.transform.localScale = QrCodeVeSizeOut;
					}
					else
					{
						iTween.MoveTo(TextureQRCode.gameObject, iTween.Hash(
							"position", QrCodeVecPosOut,
							"time", time,
							"easeType", "linear",
							"delay", 0.0,
							"islocal", true
						));
						iTween.ScaleTo(TextureQRCode.gameObject, iTween.Hash(
							"scale", QrCodeVeSizeOut,
							"time", time,
							"easetype", iTween.EaseType.easeOutQuad
						));
					}

				}

			}
			qrCodeState = state;
			CNEnlargeBtn.normalSprite = CNEnlargeBtnSprite[(int)qrCodeState];
		}
	}

}
