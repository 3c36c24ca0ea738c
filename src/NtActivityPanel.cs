/*
 * Shows the cheer event and opens each side's prize exchange. On first start it hooks the two
 * exchange buttons and starts a coroutine that waits on an ActivityCheerInfoTask request. When the
 * request completes, the coroutine fills every label from the task's static ActivityInfo and
 * reports the view scene ready. UpdateUI and OpenExchange both read that shared static result
 * rather than a copy kept by the panel, and both return without doing anything while it is null.
 * OpenExchange puts a fresh exchange instance into a large dialog with only a close button and
 * hands it the camp number, the dialog and this panel.
 */
using System.Collections;
using UnityEngine;
using Wizard;

/// <summary>
/// The cheer event's screen: the event's titles, each side's name and gathered currency, the
/// player's side and currency; a button for each side opens that side's prize exchange.
/// </summary>
public class NtActivityPanel : UIBase
{
	/// <summary>
	/// Panel depth given to every exchange dialog this panel opens.
	/// </summary>
	private const int EXCHANGE_DIALOG_DEPTH = 500;

	[SerializeField]
	private UILabel _labelTitle1;
	[SerializeField]
	private UILabel _labelTitle2;
	[SerializeField]
	private UILabel _labelCamp1Name;
	[SerializeField]
	private UILabel _labelCamp2Name;
	[SerializeField]
	private UILabel _labelCamp1Currency;
	[SerializeField]
	private UILabel _labelCamp2Currency;
	[SerializeField]
	private UILabel _labelMyCurrency;
	[SerializeField]
	private GameObject _camp1Mark;
	[SerializeField]
	private GameObject _camp2Mark;
	[SerializeField]
	private UIButton _camp1ExchangeButton;
	[SerializeField]
	private UIButton _camp2ExchangeButton;
	[SerializeField]
	private NtActivityExchange _exchangePrefab;

	public override void onFirstStart()
	{
		// the footer leads back to my page
		IsShowFooterMenu = true;
		base.onFirstStart();
		// The click handlers ignore the clicked object and pass a fixed camp number, 1 or 2, the
		// same numbers UpdateUI compares with my_camp.
		UIEventListener.Get(_camp1ExchangeButton.gameObject).onClick = g => OpenExchange(1);
		UIEventListener.Get(_camp2ExchangeButton.gameObject).onClick = g => OpenExchange(2);
		// Runs as a coroutine, so the start returns at once and the labels are filled only when
		// the request completes.
		StartCoroutine(LoadInfo());
	}

	private IEnumerator LoadInfo()
	{
		ActivityCheerInfoTask task = new ActivityCheerInfoTask();
		// Waits for the request to finish before UpdateUI reads the task's result; if ActivityInfo
		// is still null, the labels stay as they were and the scene is still marked ready below.
		yield return Cute.Toolbox.NetworkManager.Connect(task);
		UpdateUI();
		UIManager.GetInstance().OnReadyViewScene();
	}

	/// <summary>Shows the event as ActivityCheerInfoTask last read it.</summary>
	public void UpdateUI()
	{
		ActivityCheerInfo info = ActivityCheerInfoTask.ActivityInfo;
		// Before the first load, or when the request gave nothing, every label keeps its current
		// text.
		if (info == null)
		{
			return;
		}
		_labelTitle1.text = info.title_1;
		_labelTitle2.text = info.title_2;
		_labelCamp1Name.text = info.camp_1_info.camp_name;
		_labelCamp2Name.text = info.camp_2_info.camp_name;
		_labelCamp1Currency.text = info.camp_1_all_currency.ToString();
		_labelCamp2Currency.text = info.camp_2_all_currency.ToString();
		_labelMyCurrency.text = info.my_currency_count.ToString();
		// Exactly one mark shows when my_camp is 1 or 2; any other value, such as 0, hides both.
		_camp1Mark.SetActive(info.my_camp == 1);
		_camp2Mark.SetActive(info.my_camp == 2);
	}

	private void OpenExchange(int camp)
	{
		// Checked before the sound and the dialog, so a click before the info arrives does nothing
		// at all.
		if (ActivityCheerInfoTask.ActivityInfo == null)
		{
			return;
		}
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.L);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
		dialog.SetPanelDepth(EXCHANGE_DIALOG_DEPTH);
		// A new clone is made on every click; SetObj places it in the dialog before Init runs.
		NtActivityExchange exchange = Instantiate(_exchangePrefab);
		dialog.SetObj(exchange.gameObject);
		exchange.Init(camp, dialog, this);
	}
}
