/*
 * Sets up the two pick arena entry on top of ArenaEntryBase. Awake runs EntryBaseInit, which sets
 * the dialog title and gives the base its init, resume and joined-check delegates.
 * EntryDialogCreate attaches TwoPickEntryDialog to the dialog object the base creates.
 */
using UnityEngine;
using Cute;
using Wizard;

public class TwoPickEntry : ArenaEntryBase
{
	[SerializeField]
	protected UILabel[] labels;

	/// <summary>
	/// MonoBehaviour - Awake
	/// </summary>
	private void Awake()
	{
		EntryBaseInit( HeadLineObject );
	}

	/// <summary>
	/// 初期化（継承先で必要に応じてオーバーライド）
	/// </summary>
	protected override void EntryBaseInit(GameObject costRootObject)
	{
		base.EntryBaseInit( costRootObject );

		SystemText Text = Data.SystemText;
		_entryDialogTitleText = Text.Get( "Dia_Arena_001_Title" );

		_initFunc			= Init;
		_resumeFunc			= Resume;
		_isJoinFunc			= IsJoin;
	}


	/// <summary>
	/// エントリーダイアログ生成
	/// </summary>
	protected override void EntryDialogCreate(GameObject inDialogObject)
	{
		inDialogObject.AddComponent<TwoPickEntryDialog>();
	}

	/// <summary>
	/// アリーナ参加中の場合に押された場合の処理
	/// </summary>
	private void Resume()
	{
		 TwoPickUI.mode = TwoPickUI.eARENA_MODE.TWOPICK;
		 TwoPickUI.payType = ArenaData.eARENA_PAY.None;

		 UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.TwoPick, null, null);
	}

	/// <summary>
	/// 参加中かどうかを取得
	/// </summary>
	private bool IsJoin()
	{
		return Data.ArenaData.TwoPickData.isJoin;
	}

	private void Init()
	{
		// labels must hold at least three entries, and each one is filled in order with the master
		// arena text for its key.
		string[] Name = {"Arena_Load_0001","Arena_Load_0002","Arena_Load_0003"};
		for( int i = 0; i < Name.Length; ++i )
		{
			labels[i].text = Data.Master.GetArenaText( Name[i] );
		}
	}
}
