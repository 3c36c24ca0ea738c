/*
 * One friend row in the list built by NtHandleFriendDialog, which attaches the tap handler through
 * ButtonObject and toggles UnderLineObject per row. SetPlayerData forwards the row data and the
 * loaded-asset list to FriendDataBase.
 */
using System.Collections.Generic;

using UnityEngine;

using Wizard.UIFriend;

public class NtHandleFriendColum : FriendDataBase
{
	//タイムのテキスト
	[SerializeField]
	protected UILabel TimeText;
	//タップされた時のボタン
	[SerializeField]
	public UIButton ButtonObject;
	//ボタン内のラベル
	[SerializeField]
	private UILabel ButtonLabel;
	//カラムの間の線のオブジェクト
	[SerializeField]
	public GameObject UnderLineObject;
	//エンブレムの画像のID
	protected int EmblemId;
	//エンブレムの画像のID
	protected int DegreeId;
	//エンブレムの画像のランク
	protected int RankId;


	public override void SetPlayerData(Friend.PlayerData inPlayerData, List<string> inLoadList)
	{
		base.SetPlayerData(inPlayerData, inLoadList);

		var SystemText = Wizard.Data.SystemText;
	}
}
