/*
 * Supplies the two-pick card choice step with its data from shared state: the chosen class and
 * skin come from the TwoPickUI instance, and the deck and candidate cards from
 * Wizard.Data.TwoPickInfo. Sending a choice starts the arena card choose task with this object and
 * the string returnPost. Finishing the choice moves TwoPickUI to SCENE_BATTLE_OK.
 */
using Network.ArenaCardChooseResultData;
using Wizard;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;

/// <summary>
/// 画面UIに表示するカード選択画面の確認画面の制御
/// </summary>
public class TwoPickUICardSelect : TwoPickCardSelectBase
{
    protected override CardBasePrm.ClanType GetSelectedClassId()
    {
        return (CardBasePrm.ClanType)TwoPickUI.GetInstance().selectClassId;
    }

    protected override int GetSelectedSkinId()
    {
        return TwoPickUI.GetInstance().selectSkinId;
    }

    protected override Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.Deck GetDeckInfo()
    {
        return Wizard.Data.TwoPickInfo.deckInfo;
    }

    protected override Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick.CandidateCardInfo GetCardInfo()
    {
        return Wizard.Data.TwoPickInfo.candidateCardInfo;
    }

    protected override void CardSelectEndAction()
    {
        TwoPickUI.GetInstance().Step = TwoPickUI.STEP.SCENE_BATTLE_OK;
    }

    protected override void ConnectTask(int selectedCardId)
    {
        TaskManager.GetInstance().StartArenaCardChooseTaskData
            (this.gameObject,
             "returnPost",
             ArenaCardChooseTaskData.TaskPattern.CardChoose,
             selectedCardId);
    }
}
