using UnityEngine;

namespace Wizard.Dialog.Setting
{
	/// <summary>
	/// The settings the other page's setting button opens: the sound (on/off and the BGM, SE and
	/// voice volumes) and the movie subtitles, each kept in the player's preferences.
	/// </summary>
	public class OptionSetting : SettingBase
	{
		/// <summary>The items' parent (a scroll view).</summary>
		[SerializeField] private GameObject _itemRoot;

		public override void Create()
		{
			CreateSoundItem(_itemRoot);
			CreateToggle_MovieSubtitles(true, _itemRoot);
		}
	}
}
