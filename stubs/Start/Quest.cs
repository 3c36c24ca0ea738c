// The start's quest way: from the solo play page's quest button the quest page, its first
// opponent chosen and the first deck of its deck list played against the computer (the deck's
// confirmation answered by the player); the battle played to its result, the quest's result with
// its points and missions cleared, its missions' list opened and closed, its button back to the
// quest page, and back to my page.
using System;
using System.Collections.Generic;
using System.Linq;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        private void Quest(Player player)
        {
            OpenScreen(player, Footer.Kind.Story, () => UnityEngine.Object.FindObjectOfType<MyPageItemSoroPlay>(), "_questButton", UIManager.ViewScene.QuestSelectionPage, false);
            List<QuestClassSelectionButton> stages = null;
            Add("tap on the first opponent", () => IsAt(UIManager.ViewScene.QuestSelectionPage) && !Cute.Toolbox.NetworkManager.isConnect
                && (stages = PrefabBuilder.Get<List<QuestClassSelectionButton>>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.QuestSelectionPage), "_stageButtons")).Count > 0,
                () => player.Tap(PrefabBuilder.Get<UIButton>(stages[0], "_button")));
            Wizard.DeckListMenuUI menu = null;
            Add("tap on the first deck that may be played", () => UIManager.GetInstance().NowOpenDialog != null && UIManager.GetInstance().NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT
                && (menu = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(menu) != null, () =>
                {
                    DataMgr data = GameMgr.GetIns().GetDataMgr();
                    Console.WriteLine("the quest battle: stage " + data.QuestBattleData.QuestStageId + ", battle type " + data.m_BattleType + ", the computer's logic " + data.QuestBattleData.EnemyAiId);
                    player.Tap(FirstDeck(menu));
                });
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle, () =>
            {
                DataMgr data = GameMgr.GetIns().GetDataMgr();
                Console.WriteLine("against the computer: class " + data.GetEnemyClassId() + ", deck " + data.m_EnemyAIDeckId + " (" + data.GetCurrentEnemyDeckData().Count + " cards)");
                Console.WriteLine("the quest's missions: " + string.Join("; ", Data.QuestMissionInfo.MissionDataList.Select(m => m.Name + " " + m.CurrentNum + "/" + m.TargetNum)));
            });
            PlayBattle(player, UIManager.ViewScene.QuestSelectionPage);
            Add(null, () => IsAt(UIManager.ViewScene.QuestSelectionPage) && !Cute.Toolbox.NetworkManager.isConnect && UIManager.GetInstance().NowOpenDialog == null, () =>
            {
                QuestFinishDetail finish = Data.QuestFinish.data;
                Console.WriteLine("the quest's end: points " + finish.CurrentPoint + " (battle " + finish.AddPoint + ", class bonus " + finish.ClassBonusPoint + ", format bonus " + finish.FormatBonusPoint
                    + "), missions cleared: " + string.Join("; ", finish.CharacterMissionClearInfoList.Select(m => m.MissionText + " +" + m.MissionPoint))
                    + "; rewards to the present box: " + string.Join("; ", finish.Rewards.Select(r => r.reward_type + " x" + r.reward_count)));
                Back(player, UIManager.GetInstance()._Footer);
            });
            Add("my page at last", () => IsAt(UIManager.ViewScene.MyPage));
        }
    }
}
