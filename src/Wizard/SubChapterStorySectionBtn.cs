/*
 * Sets up one story sub-chapter button, either for a single sub-chapter or for an entry that shows
 * them all. Both setup paths load an off and an on texture from the given path and show the off
 * one. They then either grey the button out with a maintenance title, or register a click callback
 * plus a press handler that shows the on texture while the primary mouse button stays held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cute;
using Wizard;

namespace Wizard
{
	public class SubChapterStorySectionBtn : MonoBehaviour
	{
		[SerializeField]
		private UILabel _clearLabel;
		[SerializeField]
		private UILabel _titleLabel;

		[SerializeField]
		private UITexture _btnTexture;

		private UnityEngine.Texture _textureNormalImage;
		private UnityEngine.Texture _texturePressImage;

		public void UnitRead(ScenarioSummary.Data data, StoryInfoData.SubChapterData subChapterData, Action<StoryInfoData.SubChapterData> unitReadAction)
		{
			ResourcesManager resMgr = Toolbox.ResourcesManager;

			_clearLabel.text = Data.SystemText.Get("Common_0138");
			// The clear label is shown only for the Cleared status; its colour is set by status
			// either way.
			_clearLabel.gameObject.SetActive(subChapterData.ClearStatus == AreaSelectUI.ChapterClearStatus.Cleared);
			AreaSelectUtility.SetClearLabelColor(_clearLabel, subChapterData.ClearStatus);

			_textureNormalImage = resMgr.LoadObject<UnityEngine.Texture>(Toolbox.ResourcesManager.GetAssetTypePath(string.Format("{0}_off", subChapterData.BtnLoadPath), ResourcesManager.AssetLoadPathType.StorySubChapterBtnTexture, true));
			_texturePressImage = Toolbox.ResourcesManager.LoadObject<UnityEngine.Texture>(Toolbox.ResourcesManager.GetAssetTypePath(string.Format("{0}_on", subChapterData.BtnLoadPath), ResourcesManager.AssetLoadPathType.StorySubChapterBtnTexture, true));

			_btnTexture.mainTexture = _textureNormalImage;


			//サブチャプタがメンテナンス中かの判定
			if (subChapterData.IsMaintenanceChapter)
			{
				Maintenance();
			}
			else
			{
				_titleLabel.text = data.Title;

				// Handlers are added with +=, so each call of UnitRead or AllRead on the same
				// object adds another click and press handler.
				UIEventListener.Get(this.gameObject).onClick += (GameObject g) =>
				{
					unitReadAction.Invoke(subChapterData);
				};

				UIEventListener.Get(this.gameObject).onPress += (g, b) =>
				{
					StartCoroutine(OnPressImage());
				};
			}
		}

		public void AllRead(Action allAction, string allBtnPath, bool isExistMaintenanceSubChapter)
		{
			ResourcesManager resMgr = Toolbox.ResourcesManager;

			_clearLabel.gameObject.SetActive(false);

			_textureNormalImage = resMgr.LoadObject<UnityEngine.Texture>(resMgr.GetAssetTypePath(string.Format("{0}_off", allBtnPath), ResourcesManager.AssetLoadPathType.StorySubChapterBtnTexture, true));
			_texturePressImage = resMgr.LoadObject<UnityEngine.Texture>(resMgr.GetAssetTypePath(string.Format("{0}_on", allBtnPath), ResourcesManager.AssetLoadPathType.StorySubChapterBtnTexture, true));

			_btnTexture.mainTexture = _textureNormalImage;

			//サブチャプタにメンテナンスが含まれていたら全て表示のボタンを押させない
			if (isExistMaintenanceSubChapter)
			{
				Maintenance();
			}
			else
			{
				_titleLabel.text = Data.SystemText.Get("Story_0075");//すべて表示

				UIEventListener.Get(this.gameObject).onClick += (GameObject g) =>
				{
					allAction.Invoke();
				};

				UIEventListener.Get(this.gameObject).onPress += (g, b) =>
				{
					StartCoroutine(OnPressImage());
				};
			}
		}

		public void Maintenance()
		{
			// Greys the whole button, then restores the title's colour so only the rest stays
			// grey.
			UIManager.SetObjectToGrey(this.gameObject, true);
			UIManager.SetObjectToGrey(_titleLabel.gameObject, false);
			_titleLabel.text = Data.SystemText.Get("System_0022");
		}

		IEnumerator OnPressImage()
		{
			_btnTexture.mainTexture = _texturePressImage;

			// Waits frame by frame until mouse button 0 is released, then restores the normal
			// texture.
			while (Input.GetMouseButton(0))
			{
				yield return null;
			}

			_btnTexture.mainTexture = _textureNormalImage;
		}
	}
}
