// The start's missions way: from my page's mission screen, cleared missions set to be received one
// by one, the first mission swapped twice (the practice mission comes), a practice battle played,
// its mission's reward received by its row's button, receiving set back to at once; the
// achievements' tab and one achievement's reward received into the goods; the present box with
// the mission's reward, all received; and the quest page from the solo play page, its opponents
// listed and the first one's deck list opened and closed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        private void Missions(Player player)
        {
            MissionScreen(player, "missions shown");
            SetMissionReceiving(player, MissionInfoDetail.eMissionReceiveType.Manual);
            RetireFirstMission(player);
            RetireFirstMission(player);
            Add(null, () => true, () => Back(player, UIManager.GetInstance()._Footer));
            Add(null, () => IsAt(UIManager.ViewScene.MyPage));
            Practice(player);
            Add(null, () => IsAt(UIManager.ViewScene.MyPage), () => Console.WriteLine("the mission button's count of rewards to receive: "
                + PrefabBuilder.Get<UILabel>(UnityEngine.Object.FindObjectOfType<MyPageItemHome>(), "_missionNumberLabel").text));
            MissionScreen(player, "missions after the practice");
            ReceiveClearedMission(player);
            SetMissionReceiving(player, MissionInfoDetail.eMissionReceiveType.Auto);
            Achievements(player);
            Add(null, () => true, () => Back(player, UIManager.GetInstance()._Footer));
            PresentBox(player);
            QuestPage(player);
            Add("my page at last", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>
        /// The quest page from the solo play page: its opponents listed, the first one's button
        /// tapped, its deck list shown with the bonus decks marked and closed, then back.
        /// </summary>
        private void QuestPage(Player player)
        {
            OpenScreen(player, Footer.Kind.Story, () => UnityEngine.Object.FindObjectOfType<MyPageItemSoroPlay>(), "_questButton", UIManager.ViewScene.QuestSelectionPage, false);
            List<QuestClassSelectionButton> stages = null;
            Add("tap on the first opponent", () => IsAt(UIManager.ViewScene.QuestSelectionPage) && !Cute.Toolbox.NetworkManager.isConnect
                && (stages = PrefabBuilder.Get<List<QuestClassSelectionButton>>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.QuestSelectionPage), "_stageButtons")).Count > 0, () =>
                {
                    Console.WriteLine("the quest's opponents: " + string.Join("; ", stages.Select(stage => PrefabBuilder.Get<UILabel>(stage, "_charaNameLabel").text + ", "
                        + PrefabBuilder.Get<UILabel>(stage, "_difficultyLabel").text)));
                    player.Tap(PrefabBuilder.Get<UIButton>(stages[0], "_button"));
                });
            DialogBase decks = null;
            Wizard.DeckListMenuUI menu = null;
            Add("the opponent's deck list: close", () => (decks = UIManager.GetInstance().NowOpenDialog) != null && decks.GetNowScene() == DialogBase.DialogScene.WAIT
                && (menu = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(menu) != null, () =>
                {
                    Console.WriteLine("the quest's decks (" + GameMgr.GetIns().GetDataMgr().QuestBattleData.QuestStageId + "): "
                        + string.Join("; ", menu.GetComponentsInChildren<UILabel>().Where(label => label.gameObject.activeInHierarchy && label.text != "").Select(label => label.text).Distinct()));
                    player.Tap(PrefabBuilder.Get<UIButton>(decks, "CloseButton"));
                });
            Add(null, () => IsAt(UIManager.ViewScene.QuestSelectionPage) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
        }

        private static Mission MissionView()
        {
            return UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Mission) as Mission;
        }

        /// <summary>The mission screen shown, no answer awaited.</summary>
        private static bool MissionsIdle()
        {
            return IsAt(UIManager.ViewScene.Mission) && !Cute.Toolbox.NetworkManager.isConnect && UIManager.GetInstance().NowOpenDialog == null;
        }

        /// <summary>The rows a list of the mission screen shows.</summary>
        private static List<NguiObjs> MissionRows(string list)
        {
            return PrefabBuilder.Get<List<GameObject>>(MissionView(), list).Where(row => row != null && row.activeInHierarchy).Select(row => row.GetComponent<NguiObjs>()).ToList();
        }

        private static string RowsText(string list)
        {
            return string.Join("; ", MissionRows(list).Select(row => row.labels[0].text + " " + row.labels[1].text + " (" + row.labels[2].text + ")"));
        }

        /// <summary>My page's mission button, the screen with its missions listed.</summary>
        private void MissionScreen(Player player, string shown)
        {
            OpenScreen(player, Footer.Kind.Home, () => MyPageMenu.Instance.HomeMenu, "_missionButton", UIManager.ViewScene.Mission, false);
            Add(null, () => MissionsIdle() && MissionRows("_rows").Count == Data.MissionInfo.data.user_mission_list.Count && MissionRows("_rows").Count > 0,
                () => Console.WriteLine(shown + ": " + RowsText("_rows")));
        }

        /// <summary>The screen's receive setting button, until missions are received as asked.</summary>
        private void SetMissionReceiving(Player player, MissionInfoDetail.eMissionReceiveType type)
        {
            Add("tap on the receive setting", () => MissionsIdle(), () => player.Tap(MissionView(), "_receiveSettingButton"));
            Add(null, () => MissionsIdle() && Data.MissionInfo.data.mission_receive_type == type,
                () => Console.WriteLine("cleared missions are received " + (type == MissionInfoDetail.eMissionReceiveType.Manual ? "one by one" : "at once") + "; missions: " + RowsText("_rows")));
        }

        /// <summary>The first mission's retire button; another takes its place.</summary>
        private void RetireFirstMission(Player player)
        {
            int retired = 0;
            Add("tap on the first mission's retire", () => MissionsIdle(), () =>
            {
                retired = Data.MissionInfo.data.user_mission_list[0].id;
                player.Tap(MissionRows("_rows")[0].buttons[0]);
            });
            Add(null, () => MissionsIdle() && Data.MissionInfo.data.user_mission_list.All(m => m.id != retired),
                () => Console.WriteLine("retired; missions: " + RowsText("_rows")));
        }

        /// <summary>The cleared mission's receive button; its reward goes to the present box and the next mission takes its place.</summary>
        private void ReceiveClearedMission(Player player)
        {
            UIButton receive = null;
            int received = 0;
            Add("tap on the cleared mission's receive", () => MissionsIdle()
                && (receive = MissionRows("_rows").Select(row => row.buttons[1]).FirstOrDefault(button => button.gameObject.activeInHierarchy)) != null, () =>
                {
                    received = Data.MissionInfo.data.user_mission_list[MissionRows("_rows").FindIndex(row => row.buttons[1] == receive)].id;
                    player.Tap(receive);
                });
            Add(null, () => MissionsIdle() && Data.MissionInfo.data.user_mission_list.All(m => m.id != received),
                () => Console.WriteLine("received; missions: " + RowsText("_rows")));
        }

        /// <summary>The achievements' tab: their next levels listed, the first reached one's reward received into the goods.</summary>
        private void Achievements(Player player)
        {
            Add("tap on the achievements' tab", () => MissionsIdle(), () => player.Tap(PrefabBuilder.Get<UIButton[]>(MissionView(), "_tabButtons")[(int)Mission.MissionViewTab.Achievement]));
            UIButton receive = null;
            int rupies = 0;
            int redEther = 0;
            Add("tap on a reached achievement's receive", () => MissionsIdle() && MissionRows("_achievementRows").Count > 0
                && (receive = MissionRows("_achievementRows").Select(row => row.buttons[0]).FirstOrDefault(button => button.gameObject.activeInHierarchy)) != null, () =>
                {
                    Console.WriteLine("achievements: " + RowsText("_achievementRows"));
                    rupies = PlayerStaticData.UserRupyCount;
                    redEther = PlayerStaticData.UserRedEtherCount;
                    player.Tap(receive);
                });
            Add(null, () => MissionsIdle() && (PlayerStaticData.UserRupyCount != rupies || PlayerStaticData.UserRedEtherCount != redEther), () =>
            {
                Console.WriteLine("rupies " + rupies + " -> " + PlayerStaticData.UserRupyCount + ", red ether " + redEther + " -> " + PlayerStaticData.UserRedEtherCount);
                Console.WriteLine("achievements: " + RowsText("_achievementRows"));
            });
        }

        /// <summary>My page's present box: the presents listed (the mission's reward among them), all received, then back.</summary>
        private void PresentBox(Player player)
        {
            OpenScreen(player, Footer.Kind.Home, () => MyPageMenu.Instance.HomeMenu, "_giftButton", UIManager.ViewScene.Mail, false);
            int rupies = 0;
            Add("tap on receive all", () => IsAt(UIManager.ViewScene.Mail) && Data.MailTop.data.mail_data_list.Count > 0, () =>
            {
                Console.WriteLine("presents: " + string.Join("; ", Data.MailTop.data.mail_data_list.Select(p => p.message + " (" + p.reward_count + ")")));
                rupies = PlayerStaticData.UserRupyCount;
                player.Tap(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Mail), "_receiveAllButton");
            });
            // the player closes the list of the presents received (Player's answers)
            Add(null, () => IsAt(UIManager.ViewScene.Mail) && !Cute.Toolbox.NetworkManager.isConnect && UIManager.GetInstance().NowOpenDialog == null
                && PlayerStaticData.UserRupyCount != rupies, () =>
            {
                Console.WriteLine("rupies " + rupies + " -> " + PlayerStaticData.UserRupyCount + "; presents left " + Data.MailTop.data.mail_data_list.Count);
                Back(player, UIManager.GetInstance()._Footer);
            });
        }
    }
}
