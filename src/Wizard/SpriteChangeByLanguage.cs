/*
 * On start, looks up the sprite name mapped to the current text language and applies it to this
 * object's UISprite only if the atlas holds a sprite of that name; otherwise the sprite stays as
 * it was.
 */
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// Sprite change by language.
	/// </summary>
	public class SpriteChangeByLanguage : MonoBehaviour
	{
		[System.Serializable]
		private class SpriteLanguage
		{
			public Global.LANG_TYPE languageType = Global.LANG_TYPE.Chs;
			public string name = "";
		}

		// 多言語対応管理テーブル
		[SerializeField]
		private SpriteLanguage[] _spriteLanguageArray;

		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			var sprite = this.GetComponent<UISprite>();

			string find_name = "";
			string languageName = CustomPreference.GetTextLanguage();
			for (int i = 0; i < _spriteLanguageArray.Length; i++)
			{
				// The enum's name is compared with the stored language string; if several entries
				// match, the last one wins.
				if (_spriteLanguageArray[i].languageType.ToString() == languageName)
				{
					find_name = _spriteLanguageArray[i].name;
				}
			}

			for (int i = 0; i < sprite.atlas.spriteList.Count; i++)
			{
				if (sprite.atlas.spriteList[i].name == find_name)
				{
					sprite.spriteName = find_name;
					break;
				}
			}
		}
	}
}
