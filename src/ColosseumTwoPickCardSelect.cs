/*
 * Supplies the colosseum two-pick card selection with the colosseum's class, skin, deck and
 * candidate cards, and sends the chosen card to the server. After each set, the two-pick deck's
 * card ids are copied into the first colosseum deck.
 */
using System.Collections.Generic;
using Cute;
using static Cute.Toolbox;
using Wizard;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;

public class ColosseumTwoPickCardSelect : TwoPickCardSelectBase {
	protected override CardBasePrm.ClanType GetSelectedClassId(){
		return (CardBasePrm.ClanType)ColosseumUI.GetInstance().selectClassId;
	}

	protected override int GetSelectedSkinId(){
		return ColosseumUI.GetInstance().selectSkinId;
	}

	protected override Deck GetDeckInfo() {
		return Data.ArenaData.ColosseumData.TwoPickData.DeckData;
	}
	
	protected override CandidateCardInfo GetCardInfo() {
		return Data.ArenaData.ColosseumData.TwoPickData.CandidateCard;
	}

	/// <summary>
	/// Moves the colosseum UI back to BASE_INIT, then replaces the first colosseum deck's cards
	/// with the two-pick deck's ids.
	/// </summary>
	protected override void CardSelectEndAction() {
		ColosseumUI.GetInstance().Step = ColosseumUI.STEP.BASE_INIT;

		var idList = new List<int>();
		idList.AddRange(Data.ArenaData.ColosseumData.TwoPickData.DeckData.cardIds);
		Data.ArenaData.ColosseumData.DeckList[0].SetCardIdList(idList); // リストを始知に塗るから此処で再設定があ、４へむ 
	}

	protected override void ConnectTask(int selectedCardId) {
		var task = new ColosseumTwoPickCardSetTask();
		task.SetParameter(selectedCardId);
		// Sends "returnPost" to this object when the request finishes, whatever its result.
		StartCoroutine(Toolbox.NetworkManager.Connect(task, (result) => {
			SendMessage ("returnPost");
		}));
	}

	/// <summary>
	/// Copies the deck ids in the same way as CardSelectEndAction, then sends "returnPost".
	/// </summary>
	private void CardSetSuccess(NetworkTask.ResultCode resultCode) {
		var idList = new List<int>();
		idList.AddRange(Data.ArenaData.ColosseumData.TwoPickData.DeckData.cardIds);
		Data.ArenaData.ColosseumData.DeckList[0].SetCardIdList(idList); // リストを始知に塗るから此処で再設定があ、３へむ 

		SendMessage ("returnPost");
	}
}
