/*
 * Shows a received gathering's details with join and reject buttons. Create requests the gathering
 * by id. When that request returns, it hands the finished task to CreateDialog, which opens a
 * close-style dialog, instantiates the prefab and calls Initialize to fill the dialog and the rule
 * view. Joining a deck-only or tournament gathering first shows a deck-selection notice; other
 * gatherings enter at once. Rejecting runs the caller's callback.
 */
using Cute;
using SimpleJSON;
using System;
using UnityEngine;

namespace Wizard
{
	public class GatheringReceiveInfoDialog : MonoBehaviour
	{
		[SerializeField]
		private GatheringRuleView _ruleView;

		private const int ADDITIONAL_DIALOG_DEPTH = 10;

		private Action _onReject;

		public static void Create(GameObject prefab, string id, Action onReject)
		{
			GatheringGetInfoTask gatheringGetInfoTask = new GatheringGetInfoTask();
			gatheringGetInfoTask.SetParameter(id);
			// The result code is not inspected, so the dialog is built from whatever Info the task
			// holds once the request finishes.
			UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(gatheringGetInfoTask, delegate(NetworkTask.ResultCode code)
			{
				GatheringReceiveInfoDialog.CreateDialog(prefab, gatheringGetInfoTask, onReject);
			}, null, null, true, false, true, true));
		}

		public static void CreateDialog(GameObject prefab, GatheringGetInfoTask task, Action onReject)
		{
			GatheringInfo info = task.Info;
			DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
			UnityEngine.Object.Instantiate<GameObject>(prefab).GetComponent<GatheringReceiveInfoDialog>().Initialize(info, dialogBase, onReject);
		}

		private void Initialize(GatheringInfo info, DialogBase dialog, Action onReject)
		{
			this._onReject = onReject;
			SystemText systemText = Data.SystemText;
			dialog.SetObj(base.gameObject);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_RedBtn);
			dialog.SetTitleLabel(systemText.Get("Gathering_Menu_0002"));
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetButtonText(systemText.Get("Gathering_Join_0003"), systemText.Get("Gathering_Join_0004"), null, null);
			// Button 1 joins and button 2 rejects, matching the order of the two texts passed to
			// SetButtonText above.
			dialog.onPushButton1 = delegate
			{
				GatheringReceiveInfoDialog.OnClickJoinButton(info);
			};
			dialog.onPushButton2 = delegate
			{
				Cute.EventExtension.Call(this._onReject);
			};
			this._ruleView.SetGatheringInfo(info);
		}

		private static void OnClickJoinButton(GatheringInfo info)
		{
			// Deck-only and tournament gatherings need a deck chosen first, so a notice opens
			// whose blue button leads to the deck list. Other gatherings enter at once, with null
			// passed where a deck would go.
			if (info.Rule.IsEntryDeckOnly || info.Rule.IsTournament)
			{
				DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
				dialogBase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
				dialogBase.SetButtonText(Data.SystemText.Get("Gathering_0022"), null, null, null);
				dialogBase.SetTitleLabel(Data.SystemText.Get("Gathering_0025"));
				dialogBase.SetText(Data.SystemText.Get("Gathering_Join_0007"), false);
				dialogBase.onPushButton1 = delegate
				{
					GatheringEntryConfirm.ShowDeckListDialog(info);
				};
				return;
			}
			GatheringEntryConfirm.EntryGathering(null, info);
		}
	}
}
