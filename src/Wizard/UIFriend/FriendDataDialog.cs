using Cute;
using UnityEngine;
using System.Collections.Generic;
using static Wizard.UIFriend.Friend;

namespace Wizard.UIFriend
{
	/// <summary>
	/// フレンド情報ダイアログクラス
	/// </summary>
	public class FriendDataDialog : FriendDataBase
	{
		/// <summary> 解説ラベル </summary>
		[SerializeField]
		protected UILabel ExplanatoryText;

		/// <summary>
		/// プレイヤーデータ設定処理
		/// </summary>
		/// <param name="in_LoadList"> ロードしたリスト </param>
		/// <param name="in_PlayerData"> プレイヤー情報 </param>
		/// <param name="in_StrExplantory"> 解説文字 </param>
		public void SetPlayerData(List<string> in_LoadList, PlayerData in_PlayerData, string in_StrExplantory)
		{
			// The base call starts image loading; the name is set again here, as the base also
			// does.
			base.SetPlayerData(in_PlayerData, in_LoadList);
			this.FriendName.text = in_PlayerData.Name;
			// The argument is a system text key, not display text.
			this.ExplanatoryText.SetWrapText(Data.SystemText.Get(in_StrExplantory));
		}
	}
}
