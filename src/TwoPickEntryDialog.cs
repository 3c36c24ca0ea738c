/*
 * Fits the shared arena entry dialog to two pick by supplying its text, icon, ticket count and
 * entry data. Entry stores the mode and the chosen _payType in TwoPickUI's static fields, then
 * switches scenes without any server request.
 */
using UnityEngine;
using Wizard;
using Cute;

public class TwoPickEntryDialog : ArenaEntryDialogBase
{
	/// <summary>
	/// 2ピック専用のダイアログ初期化
	/// </summary>
	protected override void Init()
	{
		_mainTextId						= "Arena_0035";
		_ticketSpriteName				= "icon_2pick_s";
		_arenaNameTextId				= "Arena_0042";
	}

	/// <summary>
	/// アリーナ用チケット数を取得
	/// </summary>
	protected override int GetTicketNum()
	{
		return PlayerStaticData.UserTwoPickTicketNum;
	}

	protected override ArenaEntryDataBase GetEntryData()
	{
		return Data.ArenaData.TwoPickData;
	}

	/// <summary>
	/// 参戦処理
	/// </summary>
	protected override void Entry()
	{
		base.Entry();

		TwoPickUI.mode = TwoPickUI.eARENA_MODE.TWOPICK;
		TwoPickUI.payType = _payType;

		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.TwoPick, null, null);
	}
}
