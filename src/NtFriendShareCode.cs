/*
 * Shows the player's own friend-share panel: emblem, name, a formatted viewer ID and a QR code
 * image, with copy and share buttons. The owning dialog calls Init to shift panel depths. Start
 * then wires the buttons and fills the UI. The QR image is written to a file by QRCodeMgr, and its
 * callback starts LoadQRCodeTexture to read that file into Tex2DCode. Share opens the share dialog
 * and, for manual sharing, builds a hidden NtShareFriendCodeUI as the shared image.
 */
using System.Collections;

using UnityEngine;

using Cute;
using Zenvalor;

using Wizard;

public class NtFriendShareCode : MonoBehaviour
{
	// The managers of the master tables, by the names the code uses
	private static Wizard.EmblemMgr EmblemMgr { get { return Wizard.Data.Master.EmblemMgr; } }

	private DialogBase dialogBase;
	//プレイヤー情報
	public UITexture TexHead;
	public UILabel TxtUserName;
	public UILabel TxtUserID;

	//QRコード
	public UITexture Tex2DCode;

	//ボタン
	public GameObject BtnCoppy;
	public GameObject BtnShare;

	//分享IDUI
	public NtShareFriendCodeUI ShareFriendCodeUIPrefab;

	/// <summary>
	/// Adds the parent dialog's depth to every child UIPanel so this content draws above the
	/// dialog; for example, depth 2 under a parent at 10 becomes 12. Calling this again adds the
	/// offset again.
	/// </summary>
	public void Init(DialogBase parent)
	{
		this.dialogBase = parent;

		// Adjust depth
		foreach (UIPanel panel in this.GetComponentsInChildren<UIPanel>())
		{
			panel.depth = panel.depth + parent.GetPanelDepth();
		}
	}

	private void Start()
	{
		initEventListener();
		updateUI();
		requestData();

		UIManager.GetInstance().AttachAtlas(gameObject, true);
	}

	private IEnumerator LoadQRCodeTexture(string path, System.Action callback)
	{
		Texture2D qr_code = null;
		if (!string.IsNullOrEmpty(path))
		{
			string imageFullPath = "file:///" + path;
			using (WWW www = new WWW(imageFullPath))
			{
				// 加载
				yield return www;

				if (null != www)
				{
					// エラーがなければターゲットセット
					if (string.IsNullOrEmpty(www.error))
					{
						qr_code = www.texture;
					}
				}
			}
		}

		//適用
		this.Tex2DCode.mainTexture = qr_code;

		// 完了コールバック
		callback.Call();
	}

	private void requestData()
	{
	}

	private void updateUI()
	{
		if (NgShareMgr.IsOpenShare())
		{
			this.BtnShare.SetActive(true);
		}
		else
		{
			this.BtnShare.SetActive(false);
		}

		EmblemMgr.SetEmblemTextureOrMaterial(this.TexHead, PlayerStaticData.UserEmblemID, PlayerStaticData.EmblemTexSize.M);
		this.TxtUserName.text = PlayerStaticData.UserName;
		// With a culture whose group separator is a comma, 123456789 becomes "123,456,789" and
		// then "123 456 789" before it is passed to GetUserIDHidden.
		this.TxtUserID.text = VideoHostingUtil.GetUserIDHidden(string.Format("{0:#,0}", PlayerStaticData.UserViewerID).Replace(",", " "));
		Zenvalor.QRCodeMgr.GenerateFromFriend(PlayerStaticData.UserViewerID, (bool result, string filePath) =>
		{
			// A failed generation passes an empty path, which LoadQRCodeTexture turns into a null
			// texture. The coroutine is started on UIManager, so its lifetime follows that object
			// rather than this one.
			string path = result ? filePath : "";
			UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture(path, () =>
			{
			}));
		});
	}

	private void OnDestory()
	{
	}

	//----------------------------------
	// リスナー
	//----------------------------------
	private void initEventListener()
	{
		UIEventListener.Get(BtnCoppy).onClick = onCoppyClick;
		UIEventListener.Get(BtnShare).onClick = onShareClick;
	}

	private void onCoppyClick(GameObject btn)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		//クリップボードにコピー
		NativePluginWrapper.SetStringToClipboard( PlayerStaticData.UserViewerID.ToString());
		string coppiedMessage = Wizard.Data.SystemText.Get("Profile_0015");
		UIManager.GetInstance().CreateConfirmationDialog(coppiedMessage, "");
	}

	private void onShareClick(GameObject btn)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

		NgShareParams shareParams = new NgShareParams();

		shareParams.mQrType = QRCodeMgr.QRType.Friend;
		shareParams.qrCodeUrlParams = new object[] { PlayerStaticData.UserViewerID };
		shareParams.ShareConfigId = NgShareConfigTextId.FriendCode;
		shareParams.mOnManualShareing = (channel)=>
		{
			// A new instance is made for each manual share and kept inactive. The share call runs
			// only after its resources finish loading.
			NtShareFriendCodeUI m_ShareFriendCodeUI = Instantiate(this.ShareFriendCodeUIPrefab);
			m_ShareFriendCodeUI.gameObject.SetActive(false);
			m_ShareFriendCodeUI.Init(PlayerStaticData.UserViewerID);
			m_ShareFriendCodeUI.LoadResources(()=> 
			{
				NgShareMgr.getInstance().ShareReplaceBgObj(channel, m_ShareFriendCodeUI.gameObject, shareParams);
			});
		};

		NgShareDialogMgr.getInstance().ShowShareDialog(shareParams);
	}
}
