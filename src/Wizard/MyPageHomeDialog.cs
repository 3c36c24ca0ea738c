/*
 * Shows a home-page dialog holding a downloaded image and up to three buttons that change scene.
 * Create builds a hidden close dialog, instantiates the prefab, gives its script the dialog and
 * data, and shows a centre loading indicator. Start then loads the image asset group. Only after
 * that does it attach the object to the dialog, reveal the dialog, set up its buttons and close
 * the loading indicator. Closing the dialog clears the data and calls onFinish, and OnDestroy
 * releases the loaded asset group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cute;

namespace Wizard {
	public class MyPageHomeDialog : MonoBehaviour {
		[SerializeField]
		private UITexture	_image;

		private DialogBase _dialog;
		private MyPageHomeDialogData _homeDialogData;

		public static void Create (GameObject prefab, MyPageHomeDialogData data, System.Action onFinish = null) {
			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			var dialogObj = Object.Instantiate(prefab);

			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(data.DialogTitle);

			// The dialog stays hidden until Start has finished loading the image, so it never
			// appears empty.
			dialog.gameObject.SetActive(false);
			dialog.OnClose = () => {
				data.Clear();
				onFinish.Call();
			};

			var script = dialogObj.GetComponent<MyPageHomeDialog>();
			script._dialog = dialog;
			script._homeDialogData = data;

			UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
		}

		private void Start () {
			StartCoroutine(LoadResource(() => {
				_dialog.SetObj(gameObject);
				_dialog.gameObject.SetActive(true);

				InitializeButtonAction();

				UIManager.GetInstance().closeInSceneCenterLoading(true, false);
			}));
		}

		private void InitializeButtonAction () {
			var transitionList = _homeDialogData.TransitionList;
			//Button反映
			switch (transitionList.Count) {
				case 0:
					_dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
					break;
				case 1:
					_dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueButton);
					_dialog.SetButtonText(transitionList[0].ButtonText);
					break;
				case 2:
					_dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueButton_BlueButton);
					_dialog.SetButtonText(transitionList[0].ButtonText, transitionList[1].ButtonText);
					break;
				case 3:
					_dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueButton_BlueButton_BlueButton);
					_dialog.SetButtonText(transitionList[0].ButtonText, transitionList[1].ButtonText, transitionList[2].ButtonText);
					break;
			}

			//Button Action
			if (_homeDialogData.TransitionList.Count >= 1) {
				// A handler is bound only when a transition exists at that position, so each
				// button maps to the entry with the same index.
				_dialog.onPushButton1 = () => {
					OnClickButton(_homeDialogData.TransitionList[0]);
				};
			} 
			if (_homeDialogData.TransitionList.Count >= 2) {
				_dialog.onPushButton2 = () => {
					OnClickButton(_homeDialogData.TransitionList[1]);
				};
			} 
			if (_homeDialogData.TransitionList.Count >= 3) {
				_dialog.onPushButton3 = () => {
					OnClickButton(_homeDialogData.TransitionList[2]);
				};
			} 
		}

		private void OnDestroy () {
			Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadPath);
			_loadPath.Clear();
		}

		/// <summary>
		/// The same FilePath is resolved twice: with isFetch false for the group download and with
		/// isFetch true for loading the texture.
		/// </summary>
		string GetImageFilePath (bool isFetch) {
			return Cute.Toolbox.ResourcesManager.GetAssetTypePath(_homeDialogData.FilePath, Cute.ResourcesManager.AssetLoadPathType.UiDownLoad, isFetch);
		}

		/// <summary>
		/// Holds the paths loaded in LoadResource, and OnDestroy releases them as one group.
		/// </summary>
		private List<string>	_loadPath = new List<string> ();

		private IEnumerator LoadResource (System.Action onFinish) {
			//画像の読み込み入れとく
			_loadPath.Add(GetImageFilePath(false));

			// The texture is loaded only after this group load has completed.
			yield return UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(_loadPath, null, true));

			_image.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(GetImageFilePath(true), true, false);

			onFinish.Call();
		}

		private void OnClickButton (MyPageHomeDialogData.TransitionData transitionData) {
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			MyPageBannerBase.SceneChangeBySetting(transitionData.TransitionTarget, transitionData.Status);
		}
	}
}
