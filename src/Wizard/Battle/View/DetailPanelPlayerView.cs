using Wizard.Battle.UI;
using Wizard.Dialog.Setting;

namespace Wizard.Battle.View
{
    /// <summary>
    /// The player's view where the battle field is not drawn: a card asked about still shows on the
    /// battle's detail panel, whose text opens the card's keywords, and the panel's opening and its
    /// evolve dialogue's are told to the listeners (a tutorial's steps wait for them); the battle
    /// menu's retire confirmation and settings are dialogs as on the field. The rest is the null view's.
    /// </summary>
    public class DetailPanelPlayerView : NullPlayerView, IPlayerView
    {
        public new event System.Action OnOpenDetailPanel;
        public new event System.Action OnOpenEvolveDialoguePanel;

        private UnityEngine.GameObject _statusParentPanel;

        /// <summary>The player's status panel, made under the UI container the first time it is asked for (a tutorial raises its PP panel).</summary>
        public new UnityEngine.GameObject StatusParentPanel
        {
            get
            {
                if (_statusParentPanel == null)
                {
                    _statusParentPanel = NGUITools.AddChild(GameMgr.GetIns().GetGameObjMgr().GetUIContainer(), GameMgr.GetIns().GetPrefabMgr().Get("Prefab/UI/StatusPanelP"));
                }
                return _statusParentPanel;
            }
        }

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

        /// <summary>Asks whether to give the battle up; the dialog's first button does.</summary>
        public new DialogBase ShowRetireConfirmPanel()
        {
            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(Data.SystemText.Get("Battle_0099"));
            dialog.SetText(Data.SystemText.Get("Battle_0100"), false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn);
            dialog.SetButtonText(Data.SystemText.Get("Dia_Battle_003_Button"), null, null, null);
            return dialog;
        }

        public new DialogBase CreateBattleSetting()
        {
            UIManager.GetInstance().dialogAllClear();
            return SettingBase.CreateDialog(SettingBase.Type.NORMAL, "OtherTop_0003");
        }

        /// <summary>The keyword panel of the card's texts, as the field's view opens it from the detail panel.</summary>
        public new DialogBase CreateKeyPanel(BattleCardBase card, UILabel label, CardMaster.CardMasterId cardMasterId)
        {
            return BattlePlayerView.CreateKeyPanel(card.SkillDescription() + card.EvoSkillDescription(), label, cardMasterId);
        }
    }
}
