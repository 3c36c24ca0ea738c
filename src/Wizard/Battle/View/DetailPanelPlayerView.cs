using Wizard.Battle.UI;

namespace Wizard.Battle.View
{
    /// <summary>
    /// The player's view where the battle field is not drawn: a card asked about still shows on the
    /// battle's detail panel, whose text opens the card's keywords, and the panel's opening and its
    /// evolve dialogue's are told to the listeners (a tutorial's steps wait for them). The rest is
    /// the null view's.
    /// </summary>
    public class DetailPanelPlayerView : NullPlayerView, IPlayerView
    {
        public new event System.Action OnOpenDetailPanel;
        public new event System.Action OnOpenEvolveDialoguePanel;

        public new void CallOnOpenEvolveDialoguePanel()
        {
            OnOpenEvolveDialoguePanel?.Invoke();
        }

        /// <summary>The card as it is, the panel told whether its text has keywords; the texture option, the robbed buffs and the divergence are not shown.</summary>
        public new void ShowDetailPanel(BattleManagerBase battleMgrBase, OperateMgr operateMgr, BattleCardBase card, DetailPanelControl.ShowRequest showRequest, BattleLogItem.CardTextureOption textureOption = BattleLogItem.CardTextureOption.Null, bool isRobBuff = false, string divergenceId = "")
        {
            OnOpenDetailPanel?.Invoke();
            battleMgrBase.DetailMgr.DetailPanelControl.SetKeyBtnActive(new System.Collections.Generic.List<bool> { BattlePlayerView.HasKeyword(card.BaseParameter) });
            battleMgrBase.DetailMgr.DetailPanelControl.Show(battleMgrBase, operateMgr, card, showRequest);
        }

        /// <summary>The keyword panel of the card's texts, as the field's view opens it from the detail panel.</summary>
        public new DialogBase CreateKeyPanel(BattleCardBase card, UILabel label, CardMaster.CardMasterId cardMasterId)
        {
            return BattlePlayerView.CreateKeyPanel(card.SkillDescription() + card.EvoSkillDescription(), label, cardMasterId);
        }
    }
}
