/*
 * Builds a friend-code share image from a background, the player's emblem, name and masked id, and
 * a QR code generated from the viewer id given to Init. LoadResources runs QR generation, the
 * background asset load and the QR file read in sequence, then UpdateUI and the callback. Init
 * must come first so the QR code uses the right id.
 */
using UnityEngine;
using Cute;

using System.Collections;
using System.Collections.Generic;

	public class NtShareFriendCodeUI : MonoBehaviour
	{
		public UITexture BackGroud;
		public UITexture TexHead;
		public UILabel TxtUserName;
		public UILabel TxtUserID;
		public UITexture Tex2DCode;
		private int viewer_id;

		public void Init(int viewer_id)
		{
			this.viewer_id = viewer_id;
		}
		// Use this for initialization
		void Start () {
		}

		private IEnumerator LoadQRCodeTexture(string path,System.Action callback)
		{
			Texture2D qr_code = null;
			if(!string.IsNullOrEmpty(path))
			{
				string url = "file:///" + path;
				using (var www = new WWW(url))
				{
					yield return www;

					if(www != null && string.IsNullOrEmpty(www.error))
					{
						qr_code = www.texture;
					}
				}
			}
			
			Tex2DCode.mainTexture = qr_code;
			EventExtension.Call(callback);
		}

		private List<string> GetResourcePaths()
		{
			return new List<string>()
			{
				Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_friend_code_bg", ResourcesManager.AssetLoadPathType.NgShare, false),
			};
		}

		public void LoadResources(System.Action callback)
		{
			Zenvalor.QRCodeMgr.GenerateFromFriend(viewer_id,(result,filePath)=>{
				string qr_path = result?filePath:"";
				
				UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(GetResourcePaths(),()=>{
					UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture(qr_path,()=>{
						UpdateUI();
						EventExtension.Call(callback);
					}));			
				},true));
			});
		}

		private void UpdateUI()
		{
			BackGroud.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_friend_code_bg", ResourcesManager.AssetLoadPathType.NgShare, true));
			Wizard.PlayerStaticData.AttachUserEmblemTexture(TexHead, Wizard.PlayerStaticData.EmblemTexSize.M);
			TxtUserName.text = Wizard.PlayerStaticData.UserName;
			// Shows the local player's id, not the viewer_id used for the QR code. The number is
			// grouped by the format and the commas are swapped for spaces, so 123456789 becomes
			// 123 456 789 under a comma-grouping culture, before GetUserIDHidden processes it.
			TxtUserID.text = VideoHostingUtil.GetUserIDHidden(string.Format("{0:#,0}", Wizard.PlayerStaticData.UserViewerID).Replace(",", " "));
		}

		private void OnDestory()
		{

		}

		private void initEventListener()
		{

		}
	}
