using Wizard.Battle.UI;

namespace Wizard.Battle.View
{
    /// <summary>
    /// The player's view where the battle field is not drawn: a card asked about still shows on the
    /// battle's detail panel, and the panel's opening and its evolve dialogue's are told to the
    /// listeners (a tutorial's steps wait for them); its status panel is the player's. The rest is the null view's.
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

        /// <summary>The card as it is; the texture option, the robbed buffs and the divergence are not shown.</summary>
        public new void ShowDetailPanel(BattleManagerBase battleMgrBase, OperateMgr operateMgr, BattleCardBase card, DetailPanelControl.ShowRequest showRequest, BattleLogItem.CardTextureOption textureOption = BattleLogItem.CardTextureOption.Null, bool isRobBuff = false, string divergenceId = "")
        {
            OnOpenDetailPanel?.Invoke();
            battleMgrBase.DetailMgr.DetailPanelControl.Show(battleMgrBase, operateMgr, card, showRequest);
        }
    }
}
