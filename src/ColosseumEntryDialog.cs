/*
 * Fills in the shared arena entry dialog for the colosseum and sends the entry request to the
 * server. Init sets the text, icon and sound values the base dialog reads. GetTicketNum and
 * GetEntryData supply the colosseum ticket count and entry data. Entry runs base.Entry, then posts
 * a ColosseumEntryTask carrying the chosen _payType. On success the parent dialog closes and the
 * result goes to ColosseumEntryClass, which must be assigned by then.
 */
using UnityEngine;
using Cute;
using Wizard;

public class ColosseumEntryDialog : ArenaEntryDialogBase
{
	public ColosseumEntry ColosseumEntryClass { get; set; }

	/// <summary>
	/// コロ専用ダイアログ初期化
	/// </summary>
	protected override void Init()
	{
		_mainTextId				= "Colosseum_0004";
		_ticketSpriteName		= "icon_colosseum_s";
		_arenaNameTextId		= "Colosseum_0006";
		_entryButtonSe			= Se.TYPE.SYS_BTN_DECIDE;
		_ticketButtonTitleId	= "Nt_colosseum_002";
	}

	/// <summary>
	/// アリーナ用チケット数を取得
	/// </summary>
	protected override int GetTicketNum()
	{
		return PlayerStaticData.UserColosseumTicketNum;
	}

	protected override ArenaEntryDataBase GetEntryData()
	{
		return Data.ArenaData.ColosseumData;
	}

	/// <summary>
	/// 参戦処理
	/// </summary>
	protected override void Entry()
	{
		base.Entry();

		ColosseumEntryTask EntryTask = new ColosseumEntryTask();

		// Paramaterセット
		EntryTask.SetParameter( _payType );

		// 起動... 
		StartCoroutine(Toolbox.NetworkManager.Connect(EntryTask,
			resultCode => EntryTaskSuccess(resultCode),
			null, null, true, false, true // リトライしながらエラーダイアログもだしゃう
			));
	}


	/// <summary>
	/// エントリー成功時
	/// </summary>
	private void EntryTaskSuccess(NetworkTask.ResultCode inResult)
	{
		ParentDialog.CloseWithoutSelect();

		ColosseumEntryClass.EntryTaskSuccess(inResult);
	}

	/// <summary>
	/// 山札を決めて、コロシアムに移動
	/// </summary>
	/// <param name="IsBattleEnd">バトルが終わった場合</param>
	private void DeckSetAndMoveColosseum(DeckData inDeckData, bool isBattleEnd)
	{
		Data.ArenaData.ColosseumData.DeckList.Clear();
		Data.ArenaData.ColosseumData.DeckList.Add( inDeckData );

		ColosseumDeckEntryTask Task = new ColosseumDeckEntryTask();
		bool isPublish = false;
		// Publishing is read from the saved setting only at the final stage; at every other stage
		// the deck is sent with isPublish false.
		if ( Data.ArenaData.ColosseumData.GetStageNoFromRoundId( Data.ArenaData.ColosseumData.Round) == ArenaColosseum.eStageNo.FinalStage )
		{
			// 決勝トーナメントかつ
			isPublish = PlayerPrefsWrapper.GetBool( PlayerPrefsWrapper.COLOSSEUM_PUBLISHED_SETTING );
		}

		Task.SetParameter( Data.ArenaData.ColosseumData.DeckList, isPublish );

		// The coroutine runs on UIManager rather than on this component, so deactivating or
		// destroying this dialog does not stop the request or the scene change.
		UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(Task,
			resultCode =>
			{
				// コロに移動
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Colosseum, null, null);
			},
			null, null, true, false, true // リトライしながらエクセプションダイアログもだしゃう
			));
	}
}
