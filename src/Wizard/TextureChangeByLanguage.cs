/*
 * On start, replaces this object's UITexture main texture with the one mapped to the current text
 * language, leaving it untouched when no entry matches or the matched texture is unset.
 */
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// Texture change by language.
	/// </summary>
	public class TextureChangeByLanguage : MonoBehaviour
	{
		[System.Serializable]
		private class TextureLanguage
		{
			public Texture texture;
			public Global.LANG_TYPE languageType = Global.LANG_TYPE.Chs;
		}

		// 多言語対応管理テーブル
		[SerializeField]
		private TextureLanguage[] _textureLanguageArray;

		private void Start()
		{
			var tex = this.GetComponent<UITexture>();

			Texture find_texture = null;
			string languageName = CustomPreference.GetTextLanguage();
			for (int i = 0; i < _textureLanguageArray.Length; i++)
			{
				// Same enum-name comparison as the sprite variant; the last matching entry wins.
				if (_textureLanguageArray[i].languageType.ToString() == languageName)
				{
					find_texture = _textureLanguageArray[i].texture;
				}
			}

			// 言語に対応するテクスチャが一つも無ければ抜ける
			if (find_texture == null) return;

			tex.mainTexture = find_texture;
		}
	}
}
