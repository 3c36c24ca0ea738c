/*
 * Drives one row of a guild member list: a name, a time label, up to two buttons and four images.
 * SetUserInfo stores the user and starts a coroutine that clears the images. The coroutine then
 * waits until every path from GetUserAssetPathList appears in the loadedList passed in, and only
 * then applies the textures. If SetUserInfo is called again with a different viewer meanwhile, the
 * older coroutine stops.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Wizard
{
	public class GuildUserListPlate : MonoBehaviour
	{
		[SerializeField]
		private UITexture _textureEmblem;
		[SerializeField]
		private UITexture _textureCountry;
		[SerializeField]
		private UITexture _textureRank;
		[SerializeField]
		private UILabel _labelMemberName;
		[SerializeField]
		private UILabel _labelTime;
		[SerializeField]
		private UITexture _textureDegree;
		[SerializeField]
		private UIButton _btnLeft;
		[SerializeField]
		private UILabel _labelLeftButton;
		[SerializeField]
		private UIButton _btnRight;
		[SerializeField]
		private UILabel _labelRightButton;

		/// <summary>
		/// The latest user set on this plate. The texture coroutine compares this ViewerId with its
		/// own user's to detect that it has been superseded.
		/// </summary>
		private GuildUserInfo _userInfo;

		/// <summary>
		/// ONE_BUTTON hides only the left button; the right button is shown in both layouts.
		/// </summary>
		public void SetLayout(PlateLayout layout)
		{
			switch (layout)
			{
				case PlateLayout.ONE_BUTTON:
					_btnLeft.gameObject.SetActive(false);
					_btnRight.gameObject.SetActive(true);
					break;
				case PlateLayout.TWO_BUTTON:
					_btnLeft.gameObject.SetActive(true);
					_btnRight.gameObject.SetActive(true);
					break;
			}
		}

		public void SetUserInfo(GuildUserInfo userInfo, List<string> loadedList)
		{
			_userInfo = userInfo;
			StartCoroutine(SetUserTexture(userInfo,loadedList));
			_labelMemberName.text = userInfo.Name;
		}

		public void SetTimeLabel(string timeText)
		{
			_labelTime.text = timeText;
		}

		/// <summary>
		/// Clearing first makes a repeated call replace the handler instead of adding another.
		/// isDisable goes to SetObjectToGrey, and the handler is added either way.
		/// </summary>
		public void SetLeftButton(string labelText, Action onClick, bool isDisable = false)
		{
			_btnLeft.onClick.Clear();
			_labelLeftButton.text = labelText;
			_btnLeft.onClick.Add(new EventDelegate(() => onClick.Call()));
			UIManager.SetObjectToGrey(_btnLeft.gameObject, isDisable, true);
		}

		public void SetRightButton(string labelText, Action onClick, bool isDisable = false)
		{
			_btnRight.onClick.Clear();
			_labelRightButton.text = labelText;
			_btnRight.onClick.Add(new EventDelegate(() => onClick.Call()));
			UIManager.SetObjectToGrey(_btnRight.gameObject, isDisable, true);
		}

		private IEnumerator SetUserTexture(GuildUserInfo userData,List<string> loadedList)
		{
			// Clears the previous images so that, on a second SetUserInfo, the earlier user's art
			// is not shown while loading.
			_textureEmblem.mainTexture = null;
			_textureRank.mainTexture = null;
			_textureDegree.mainTexture = null;
			_textureCountry.mainTexture = null;

			var pathList = userData.GetUserAssetPathList();

			for (var i = 0; i < pathList.Count; i++)
			{
				// Checks the paths in order and waits a frame while one is missing. The ViewerId
				// check runs only after a yield, so a superseded coroutine exits within one frame
				// of its next check.
				while (!loadedList.Contains(pathList[i]))
				{
					yield return null;
					if (userData.ViewerId != _userInfo.ViewerId)
						yield break;
				}
			}

			Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(_textureEmblem, userData.EmblemId, PlayerStaticData.EmblemTexSize.S);
			_textureRank.mainTexture = userData.GetUserRankTexture();
			Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(_textureDegree, userData.DegreeId, PlayerStaticData.DegreeTexSize.S);
			_textureCountry.mainTexture = userData.GetUserCountryTexture();
		}

		public enum PlateLayout
		{
			ONE_BUTTON,
			TWO_BUTTON
		}
	}
}
