using UnityEngine;

namespace Wizard.Dialog.Setting
{
	/// <summary>
	/// ゲーム設定（その他画面の設定ボタン）
	/// The settings the other page's setting button opens: the sound (on/off and the BGM, SE and
	/// voice volumes) and the movie subtitles, each kept in the player's preferences.
	/// </summary>
	public class OptionSetting : SettingBase
	{
		/// <summary>項目の親（スクロールビュー）</summary>
		[SerializeField] private GameObject _itemRoot;

		public override void Create()
		{
			CreateSoundItem(_itemRoot);
			CreateToggle_MovieSubtitles(true, _itemRoot);
		}
	}
}
