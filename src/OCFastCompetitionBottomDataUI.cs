/*
 * Shows the bottom strip of a fast-competition room: a deck format badge and label, a description,
 * an owner button that opens a room-info dialog, and a QR code panel that a button opens and a
 * mask closes. Init fills these from the shared competition manager, wires the click handlers and
 * can run QR generation. Generation waits for the generator's callback, then loads the saved file
 * as a texture. That texture is kept in a field that both the on-screen QR image and the room-info
 * popup read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Wizard;
using Cute;
using Zenvalor;

public class OCFastCompetitionBottomDataUI : MonoBehaviour
{
	[SerializeField]
	private UIPanel m_QRCodeNode;
	[SerializeField]
	private UIButton m_QRCodeMask;
	[SerializeField]
	private UIButton m_QRCodeBtn;
	[SerializeField]
	private UITexture m_QRCodeTex;
	[SerializeField]
	private UIButton m_OwnerBtn;
	[SerializeField]
	private UILabel m_DescLabel;
	[SerializeField]
	private OCFastCompetitionRoomInfoPopup m_RoomInfoPrefab;
	[SerializeField]
	private UISprite m_DeckFormat;
	[SerializeField]
	private UILabel m_DeckFormatLabel;

	private Texture m_QrCodeTexSrc = null;

	public IEnumerator Init(bool isCreateQrCode = false)
	{
		m_DeckFormat.spriteName = OCFastCompetitionManager.GetInstance().getDeckFormatSpriteName(Format.All);
		m_DeckFormatLabel.text = FormatBehaviorManager.GetFormatName(OCFastCompetitionManager.GetInstance().OCFastRoomDeckFormat);
		// Rotation is shown in blue and every other format in orange.
		m_DeckFormatLabel.color = OCFastCompetitionManager.GetInstance().OCFastRoomDeckFormat == Format.Rotation ? LabelDefine.NT_TEXT_COLOR_BLUE2 : LabelDefine.TEXT_COLOR_ORANGE;
		m_DescLabel.text = Data.SystemText.Get("Nt_Offline_252");
		m_QRCodeNode.gameObject.SetActive(false);

		// EventDelegate.Set replaces any handlers already on the list, so calling Init again does
		// not stack duplicate handlers.
		EventDelegate.Set(m_OwnerBtn.onClick, OnClickHeadIcon);
		EventDelegate.Set(m_QRCodeBtn.onClick, OnClickQrCode);
		EventDelegate.Set(m_QRCodeMask.onClick, OnClickQrCodeMask);

		UIManager.GetInstance().AttachAtlas(gameObject, true);

		if (isCreateQrCode)
		{
			// Awaiting here lets a caller that yields on Init know the QR texture is already
			// assigned.
			yield return StartCoroutine(CreateQrCode());
		}
	}

	// 房主模型
	private IEnumerator ShowRoomOwnerHead()
	{
		var instance = OCFastCompetitionManager.GetInstance();
		var ownerID = instance.OwnerViewID;
		var competitor = instance.GetCompetitor(ownerID);
		// This default emblem is used when no competitor matches the owner's view ID.
		long emblemID = 100000000L;
		if (competitor != null)
		{
			emblemID = competitor.UserEmblemID;
		}
		var resourcesMgr = Toolbox.ResourcesManager;
		var path = resourcesMgr.GetAssetTypePath(emblemID.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S);
		// The path is recorded so OnDestroy can release the same asset group.
		assetList.Add(path);

		yield return StartCoroutine(resourcesMgr.LoadAssetGroupAsync(assetList));
	}

	void OnDestroy()
	{
		Toolbox.ResourcesManager.RemoveAssetGroup(assetList);
	}

	private List<string> assetList = new List<string>();

	// 生成qr图片
	private IEnumerator CreateQrCode()
	{
		bool isCreating = true;
		QRCodeMgr.GenerateFromOfflineFast(OCFastCompetitionManager.GetInstance().OCFastRoomId, (result, filePath) => {
			// On failure an empty path is stored, which LoadQRCodeTexture treats as no file and
			// leaves the texture null.
			Data.GenerateDeckCode.deck_qr_path = result ? filePath : "";
			isCreating = false;
		});
		// Checks the flag every frame, so the coroutine does not finish until the callback has
		// run.
		yield return new WaitWhile(() => isCreating);

		yield return StartCoroutine(LoadQRCodeTexture());
		m_QRCodeTex.mainTexture = m_QrCodeTexSrc;
	}

	// 加载图片
	private IEnumerator LoadQRCodeTexture()
	{
		Texture2D qr_code = null;
		var filePath = Data.GenerateDeckCode.deck_qr_path;
		if (!string.IsNullOrEmpty(filePath))
		{
			var url = "file:///" + filePath;
			using (WWW www = new WWW(url)) {
				yield return www;
				if (www != null && string.IsNullOrEmpty(www.error))
				{
					qr_code = www.texture;
				}
			}
		}
		// Assigned even on a failed or skipped load, so an earlier texture is replaced by null.
		m_QrCodeTexSrc = qr_code;
	}

	private void OnClickHeadIcon()
	{
		var dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.M);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
		dialog.SetTitleLabel(Data.SystemText.Get("Nt_Offline_057"));

		var page = UnityEngine.Object.Instantiate(m_RoomInfoPrefab);
		// Until CreateQrCode has finished, the popup receives null here.
		page.Init(m_QrCodeTexSrc);
		dialog.SetObj(page.gameObject);
	}

	private void OnClickQrCode()
	{
		m_QRCodeNode.gameObject.SetActive(true);
	}

	private void OnClickQrCodeMask()
	{
		m_QRCodeNode.gameObject.SetActive(false);
	}
}
