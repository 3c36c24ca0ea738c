/*
 * Supplies the colosseum two-pick class selection with its candidate classes and assets, wires the
 * back button to My Page, and sends the chosen class to the server.
 */
using System.Collections.Generic;
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using Wizard;
using Wizard.Scripts.Network.Data.TableData;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;

public class ColosseumTwoPickClassSelect : TwoPickClassSelectBase {
	protected override GameObject GetUIBaseGameObject () {
		return ParentObject;
	}

	protected override List<string> GetLoadAssetList () {
		return LoadAssetList;
	}

	protected override CandidateClass GetClassInfo () {
		return Data.ArenaData.ColosseumData.TwoPickData.CandidateClass;
	}

	protected override void SetBackButton() {
		// The back button is wired only when a top bar exists.
		if (_topBar != null) {
			_topBar.SetBackButtonEvent(GetUIBaseGameObject(), UIManager.ViewScene.MyPage, null);
		}
	}

	/// <summary>
	/// The chaos flag picks which parameter setter stores the id; the given message is sent to
	/// sendObj once the request finishes, whatever the result.
	/// </summary>
	protected override void ConnectTask (GameObject sendObj, string msg, int id) {
		var task = new ColosseumTwoPickClassSetTask();
		if (_isChaos) {
			task.SetParameterForChaos(id);
		} else {
			task.SetParameter(id);
		}
		StartCoroutine(Toolbox.NetworkManager.Connect(task, (result) => {
			sendObj.SendMessage(msg);
		}));
	}

	protected override string GetChaosDeckDesc(int chaosId) {
		return ChaosUtil.GetDeckDesc(chaosId);
	}
}
