/*
 * Shows the two pick ticket, rupy and crystal balances with their entry costs, and turns each of
 * the three pay buttons on or off by whether the balance covers the cost. OnEnable does all of
 * this and rebinds the button clicks, and UpdateUI reruns it when needed. Each button opens a
 * confirmation dialog holding an ArenaBuyDialog built from BuyDialogObject and records the mode
 * and pay type in TwoPickUI. Confirming switches to the two pick scene. A static instance set in
 * Start gives other code access.
 */
using UnityEngine;
using Wizard;

/// <summary>
/// ２ピックのヘッドライン
/// </summary>
public class TwoPickHeadLine : MonoBehaviour
{
	const int CHECK_DIALOG_DEPTH = 10;		// ダイアログ表示深度

	private string _ticketSpriteName = "icon_2pick_s";
	private string _arenaNameTextId = "Arena_0042";

	[SerializeField]
	private UILabel TicketName;
	[SerializeField]
	private UILabel TicketNumTitle;
	[SerializeField]
	private UILabel TicketNum;
	[SerializeField]
	private UILabel TicketCost;
	[SerializeField]
	private UILabel RupyName;
	[SerializeField]
	private UILabel RupyNumTitle;
	[SerializeField]
	private UILabel RupyNum;
	[SerializeField]
	private UILabel RupyCost;
	[SerializeField]
	private UILabel CrystalName;
	[SerializeField]
	private UILabel CrystalNumTitle;
	[SerializeField]
	private UILabel CrystalNum;
	[SerializeField]
	private UILabel CrystalCost;

	[SerializeField]
	private GameObject TicketButton;
	[SerializeField]
	private GameObject RupyButton;
	[SerializeField]
	private GameObject CrystalButton;

	[SerializeField]
	private GameObject BuyDialogObject;
	
	/// <summary>
	/// Set in Start, so GetInstance returns null until the first headline has started, and after
	/// that returns the most recently started one.
	/// </summary>
	static TwoPickHeadLine instance = null;

	public static TwoPickHeadLine GetInstance() { return instance; }

	private void Start()
	{
		instance = this;
	}

	/// <summary>
	/// ヘッドラインを更新
	/// </summary>
	public void UpdateUI()
	{
		OnEnable();
	}

    private void OnEnable()
    {
		int ticketCost = Data.ArenaData.TwoPickData.ticketCost;
		int rupyCost = Data.ArenaData.TwoPickData.rupyCost;
		int crystalCost = Data.ArenaData.TwoPickData.crystalCost;
		SystemText Text = Data.SystemText;

		TicketName.text = Text.Get("Common_0114");
		TicketName.fontSize = 22;
		// Only the y position changes, to 42; x and z keep their laid-out values.
		TicketName.transform.localPosition = new Vector3( TicketName.transform.localPosition.x, 42f, TicketName.transform.localPosition.z );
		TicketNumTitle.text = Text.Get("Shop_0044");
		TicketNum.text = PlayerStaticData.UserTwoPickTicketNum.ToString();
		TicketCost.text = Text.Get("Arena_0045", ticketCost.ToString() );

		RupyName.text = Text.Get("Common_0115");
		RupyNumTitle.text = Text.Get("Shop_0044");
		RupyNum.text = PlayerStaticData.UserRupyCount.ToString();
		RupyCost.text = Text.Get("Arena_0047", rupyCost.ToString() );

		CrystalName.text = Text.Get("Common_0201");
		CrystalNumTitle.text = Text.Get("Shop_0044");
		CrystalNum.text = PlayerStaticData.UserCrystalCount.ToString();
		CrystalCost.text = Text.Get("Arena_0046", crystalCost.ToString() );

		
		// チケット足りない
		if( Data.ArenaData.TwoPickData.ticketCost > PlayerStaticData.UserTwoPickTicketNum )
		{
			_SetButtonDisable( TicketButton.GetComponent<UIButton>(), TicketButton.GetComponentsInChildren<UILabel>(), false );
		}
		else
		{
			_SetButtonDisable( TicketButton.GetComponent<UIButton>(), TicketButton.GetComponentsInChildren<UILabel>(), true );
		}

		// ルピー足りない
		if( Data.ArenaData.TwoPickData.rupyCost > PlayerStaticData.UserRupyCount )
		{
			_SetButtonDisable( RupyButton.GetComponent<UIButton>(), RupyButton.GetComponentsInChildren<UILabel>(), false );
		}
		else
		{
			_SetButtonDisable( RupyButton.GetComponent<UIButton>(), RupyButton.GetComponentsInChildren<UILabel>(), true );
		}

		// クリスタル足りない
		if( Data.ArenaData.TwoPickData.crystalCost > PlayerStaticData.UserCrystalCount )
		{
			_SetButtonDisable( CrystalButton.GetComponent<UIButton>(), CrystalButton.GetComponentsInChildren<UILabel>(), false );
		}
		else
		{
			_SetButtonDisable( CrystalButton.GetComponent<UIButton>(), CrystalButton.GetComponentsInChildren<UILabel>(), true );	
		}

		// Plain assignment replaces the previous handler, so running OnEnable again through
		// UpdateUI does not stack click handlers.
		UIEventListener.Get( TicketButton ).onClick = (GameObject go)=>{ TicketInButtonCallBack(); };
		UIEventListener.Get( RupyButton ).onClick = (GameObject go) => { RupyInButtonCallBack(); };
		UIEventListener.Get( CrystalButton ).onClick = (GameObject go) => { CrystalInButtonCallBack(); };
	}

	protected void _SetButtonDisable(UIButton in_Button, UILabel[] in_Label, bool isEnable)
	{
		var button = in_Button.GetComponent<UIButton>();
		// isEnabled and the tween change only when the state actually changes, but the label
		// colors below are reset on every call.
		if (button.isEnabled != isEnable)
		{
			button.isEnabled = isEnable;
		
			// The button must carry a TweenColor component for this line to run.
			in_Button.GetComponent<TweenColor>().duration = 0;	// Buttonの無効化処理で、Tween動作したらおかしくなっちゃう。
		}

		// Every UILabel under the button, found with GetComponentsInChildren, is recolored to
		// match the enabled state.
		for( int i = 0; i < in_Label.Length; ++i )
		{
			if( isEnable )
			{
				in_Label[i].color = LabelDefine.TEXT_COLOR_BUTTON_ENABLE;
			}
			else
			{
				in_Label[i].color = LabelDefine.TEXT_COLOR_BUTTON_DISABLE;
			}
		}


	}

	/// <summary>
	/// チケットで参加ボタン押した場合
	/// </summary>
    public void TicketInButtonCallBack()
    {
		// The balance is read when the dialog opens and passed to ArenaBuyDialog for display.
		int my_ticket_num = PlayerStaticData.UserTwoPickTicketNum;

		SystemText Text = Data.SystemText;		// テキスト用

		// 確認ダイアログ作成
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		DialogBase confirmDialog = UIManager.GetInstance().CreateDialogClose(false);

		confirmDialog.SetTitleLabel(Text.Get("Arena_0005"));
		confirmDialog.SetPanelDepth(CHECK_DIALOG_DEPTH);

		// チケットで参加時の参加ダイアログを作成
		ArenaBuyDialog dialog = Instantiate(BuyDialogObject).GetComponent<ArenaBuyDialog>();
		confirmDialog.SetObj(dialog.gameObject);
		dialog.SetTicketConfirmDialog(Data.ArenaData.TwoPickData.ticketCost, my_ticket_num, _arenaNameTextId, _ticketSpriteName);

		// Confirming runs _InTwoPick, which only changes the scene; the payment choice travels in
		// TwoPickUI.payType, set below.
		confirmDialog.onPushButton1 = _InTwoPick;
		confirmDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		confirmDialog.SetButtonText(Text.Get("Dia_Arena_003_Button"));
		confirmDialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;

		// アリーナ参加済みのアリーナモード設定
		TwoPickUI.mode = TwoPickUI.eARENA_MODE.TWOPICK;
		// These values are written as soon as the dialog opens, before the player confirms, so
		// opening it again with another currency overwrites them.
		TwoPickUI.payType = ArenaData.eARENA_PAY.Ticket;
	}

	/// <summary>
	/// クリスタルで参加ボタン押した場合
	/// </summary>
	public void CrystalInButtonCallBack()
	{
		// クリスタルが足りない場合のダイアログ
		if (Data.ArenaData.TwoPickData.crystalCost > PlayerStaticData.UserCrystalCount)
		{
			// Only the crystal path checks the balance here. It opens the shortage popup and
			// returns before any dialog is built or TwoPickUI is touched.
			ShopCommonUtility.CreateCrystalShortagePopup();
			return;
		}

		int my_crystal_num = PlayerStaticData.UserCrystalCount;

		SystemText Text = Data.SystemText;		// テキスト用

		// 確認ダイアログ作成
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		DialogBase confirmDialog = UIManager.GetInstance().CreateDialogClose(false);

		confirmDialog.SetTitleLabel(Text.Get("Arena_0005"));
		confirmDialog.SetPanelDepth(CHECK_DIALOG_DEPTH);

		// クリスタルで参加ダイアログを作成
		ArenaBuyDialog dialog = Instantiate(BuyDialogObject).GetComponent<ArenaBuyDialog>();
		confirmDialog.SetObj(dialog.gameObject);
		// The crystal confirmation takes no ticket sprite, unlike the ticket path.
		dialog.SetClystalConfirmDialog(Data.ArenaData.TwoPickData.crystalCost, my_crystal_num, _arenaNameTextId);

		confirmDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		confirmDialog.SetButtonText(Text.Get("Dia_Arena_004_Button"));
		confirmDialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;

		confirmDialog.onPushButton1 = _InTwoPick;

		// アリーナ参加済みのアリーナモード設定
		TwoPickUI.mode = TwoPickUI.eARENA_MODE.TWOPICK;
		TwoPickUI.payType = ArenaData.eARENA_PAY.Crystal;
	}

	/// <summary>
	/// ルピーで参加ボタン押した場合
	/// </summary>
	public void RupyInButtonCallBack()
	{
		int my_rupy_num = PlayerStaticData.UserRupyCount;

		SystemText Text = Data.SystemText;		// テキスト用

		// 確認ダイアログ作成
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		DialogBase confirmDialog = UIManager.GetInstance().CreateDialogClose(false);

		confirmDialog.SetTitleLabel(Text.Get("Arena_0005"));
		confirmDialog.SetPanelDepth(CHECK_DIALOG_DEPTH);

		// ルピーで参加時の参加ダイアログを作成
		ArenaBuyDialog dialog = Instantiate(BuyDialogObject).GetComponent<ArenaBuyDialog>();
		confirmDialog.SetObj(dialog.gameObject);
		// Rupy follows the same dialog flow as tickets, with its own cost, balance and button
		// text.
		dialog.SetRupyConfirmDialog(Data.ArenaData.TwoPickData.rupyCost, my_rupy_num, _arenaNameTextId);

		confirmDialog.onPushButton1 = _InTwoPick;
		confirmDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		confirmDialog.SetButtonText(Text.Get("Dia_Arena_005_Button"));
		confirmDialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;

		// アリーナ参加済みのアリーナモード設定
		TwoPickUI.mode = TwoPickUI.eARENA_MODE.TWOPICK;
		TwoPickUI.payType = ArenaData.eARENA_PAY.Rupy;
	}

	protected void _InTwoPick()
	{
		// No server request is made here; the chosen mode and pay type stay in TwoPickUI's static
		// fields.
		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.TwoPick, null, null);
	}
}
