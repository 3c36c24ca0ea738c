/*
 * Decides at title time whether to show a notice that push notifications are unavailable, and
 * reports completion through IsFinished. When notifications are unavailable and the check process
 * records a new occurrence, a centered dialog is shown, the record is cleared, and finishing waits
 * for the dialog to close; otherwise the process finishes at once.
 */
using UnityEngine;
using Wizard.Title;

public class NgPushTitleProc : ITitleProc
{
	private NgPushLoginCheckProc _checkProc;

	public bool IsFinished { get; private set; }

	public bool IsCanceled { get; private set; }

	public void Start()
	{
		_checkProc = new NgPushLoginCheckProc();
		_checkProc.Init();
		if (!NgPushMgr.instance.IsPushNotificationAccesable())
		{
			if (_checkProc.RecordNow())
			{
				_ = Wizard.Data.SystemText;
				DialogBase dialogBase = UIManager.GetInstance().CreateConfirmationDialog(Wizard.Data.SystemText.Get("Nt_Setting_021"), "", null, "");
				dialogBase.SetTitleLabel(string.Empty);
				dialogBase.SetTextAlignment(NGUIText.Alignment.Center);
				dialogBase.OnClose = delegate
				{
					IsFinished = true;
				};
				dialogBase.SetBackViewLayer(LayerMask.NameToLayer("SystemUI"));
				dialogBase.SetDepthAndSortingOrder(25, 0);
				_checkProc.ClearRecord();
			}
			else
			{
				IsFinished = true;
			}
		}
		else
		{
			_checkProc.ClearRecord();
			IsFinished = true;
		}
	}
}
