/*
 * Builds a small two-button dialog that hosts this prefab instance and shows a user's details in a
 * nested view once that user's assets have loaded. Loading runs as a coroutine on the UI manager.
 * Closing the dialog starts another coroutine that waits for loading to finish, releases the
 * loaded asset paths and destroys this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// ユーザーデータ確認ダイアログ
	/// </summary>
	public class UserDataDialog : MonoBehaviour {
		/// <summary>
		/// factory
		/// </summary>
		/// <param name="prefab"></param>
		/// <param name="user"></param>
		/// <param name="dialogTitle"></param>
		/// <returns></returns>
		public static UserDataDialog Create(GameObject prefab, UserInfoBase user, string dialogTitle)
		{
			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetTitleLabel(dialogTitle);
			dialog.SetSize(DialogBase.Size.S);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			// The prefab needs a UserDataDialog component on its root; it is instantiated without
			// a parent and then handed to the dialog through SetObj.
			UserDataDialog userDataDialog = UnityEngine.Object.Instantiate(prefab).GetComponent<UserDataDialog>();
			dialog.SetObj(userDataDialog.gameObject);
			userDataDialog.Dialog = dialog;
			userDataDialog.Initialize(user, dialog);
			return userDataDialog;
		}
		/// <summary>
		/// ダイアログ
		/// </summary>
		public DialogBase Dialog { get; private set; }

		/// <summary>
		/// リソースの読み込みが完了するまで待機するためのフィールド
		/// </summary>
		private bool _isFinishLoadResource = false;

		/// <summary>
		/// 読み込んだリソースを格納する
		/// </summary>
		private List<string> _loadedResourceList = new List<string>();

		/// <summary>
		/// ギルド招待情報を表示するView
		/// </summary>
		[SerializeField]
		GuildUserDataDialog _inviteView;

		/// <summary>
		/// 初期化
		/// </summary>
		void Initialize(UserInfoBase user, DialogBase dialog)
		{
			var ui = UIManager.GetInstance();
			// リソースを先読みしておく
			ui.StartCoroutine(this.LoadResource(user, () =>
			{
				// うまく依存関係が切れない事がままあるので、nullチェック
				if (this.gameObject != null)
				{
					this._inviteView.SetUserData(user);
				}
			}));

			// 閉じた後リソースを解放するように登録しておく
			dialog.OnClose += () =>
			{
				// Coroutines run on the UI manager rather than on this object, so they are not
				// tied to this object's lifetime.
				ui.StartCoroutine(
					this.UnloadImages(() =>
					{
						// Guards against this object having been destroyed by other means before
						// the unload finished.
						if (this != null)
						{
							GameObject.Destroy(this.gameObject);
						}
					})
				);
			};
		}

		/// <summary>
		/// リソースをロード
		/// </summary>
		/// <returns>The original image.</returns>
		private IEnumerator LoadResource(UserInfoBase userData, Action callBack)
		{
			// Cleared before loading, so an early close waits in UnloadImages instead of releasing
			// paths that are not yet recorded.
			this._isFinishLoadResource = false;
			var resourcePathList = userData.GetUserAssetPathList();

			yield return UIManager.GetInstance().StartCoroutine(
				Toolbox.ResourcesManager.LoadAssetGroupAsync(resourcePathList, () =>
			{
				this._isFinishLoadResource = true;
			}, true));

			//---- Unloadする時に使うので登録
			this._loadedResourceList.AddRange(resourcePathList);

			//---- ロードが完了したら呼ばれる
			callBack.Call();
		}

		/// <summary>
		/// 画像の解放処理
		/// </summary>
		/// <returns>The original image.</returns>
		private IEnumerator UnloadImages(Action callBack)
		{
			// Polls once per frame; if the load never signals completion, the unload and destroy
			// never happen.
			while (!this._isFinishLoadResource)
			{
				yield return null;
			}

			//---- 読み込みが完了したらアンロード
			Toolbox.ResourcesManager.RemoveAssetGroup(this._loadedResourceList);
			//---- 消しておく
			this._loadedResourceList.Clear();

			callBack.Call();
		}

		/// <summary>
		/// 一言テキストを設定する
		/// </summary>
		/// <param name="text"></param>
		public void SetDiscriptionLabel(string text)
		{
			this._inviteView.SetDiscriptionLabel(text);
		}
	}
}
