/*
 * Fills a guild member profile view with the emblem, rank, degree and country images and the name.
 * Emblem and degree go through their master managers, while rank and country textures come from
 * the user info. The description label is set on its own through SetDiscriptionLabel.
 */
using UnityEngine;

namespace Wizard
{
	public class GuildUserDataDialog : MonoBehaviour
	{
		[SerializeField]
		private UITexture _textureEmblem;
		[SerializeField]
		private UITexture _textureCountry;
		[SerializeField]
		private UITexture _textureRank;
		[SerializeField]
		private UITexture _textureDegree;
		[SerializeField]
		private UILabel _labelName;
		[SerializeField]
		private UILabel _labelDiscription;

		public void SetUserData(UserInfoBase userInfo)
		{
			// 各画像をセットする
			Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(_textureEmblem, userInfo.EmblemId, PlayerStaticData.EmblemTexSize.S);

			_textureRank.mainTexture = userInfo.GetUserRankTexture();

			Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(_textureDegree, userInfo.DegreeId, PlayerStaticData.DegreeTexSize.S);

			_textureCountry.mainTexture = userInfo.GetUserCountryTexture();

			_labelName.text = userInfo.Name;
		}

		public void SetDiscriptionLabel(string text)
		{
			_labelDiscription.text = text;
		}
	}
}
