using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// ミッション画面: the player's missions (each with its progress and reward, a button to
    /// retire it, and one to receive its reward once cleared when rewards are received one by
    /// one), the button switching how cleared missions are received, and the pages of the
    /// achievements (each one's next level, received by its button), the month's score and the
    /// battle pass missions, one tab at a time.
    /// </summary>
    public class Mission : UIBase
    {
        public enum MissionViewTab
        {
            Mission,
            Achievement,
            MonthScore,
            BattlePassMission,
        }

        // NguiObjs of a mission row: the labels and buttons it uses
        private const int LABEL_NAME = 0;
        private const int LABEL_PROGRESS = 1;
        private const int LABEL_REWARD = 2;
        private const int BUTTON_RETIRE = 0;
        private const int BUTTON_RECEIVE = 1;

        /// <summary>The tab the screen opens on.</summary>
        private static MissionViewTab s_openTab = MissionViewTab.Mission;

        private static Mission s_instance;

        /// <summary>The tabs' buttons and pages, by MissionViewTab.</summary>
        [SerializeField] private UIButton[] _tabButtons;
        [SerializeField] private GameObject[] _tabPages;
        [SerializeField] private MissionBase _missionList;
        [SerializeField] private MissionBase _achievementList;
        [SerializeField] private UIButton _receiveSettingButton;
        [SerializeField] private ResourceHandler _resourceHandler;

        private readonly List<GameObject> _rows = new List<GameObject>();
        private readonly List<GameObject> _achievementRows = new List<GameObject>();

        public MissionViewTab CurrentTab { get; private set; }

        /// <summary>Opens the mission screen on the tab, or turns to it when the screen is open.</summary>
        public static void ChangeViewSceneTransitionMissionViewTab(MissionViewTab tab)
        {
            s_openTab = tab;
            UIManager uiManager = UIManager.GetInstance();
            if (uiManager.IsCurrentScene(UIManager.ViewScene.Mission) && s_instance != null)
            {
                s_instance.ChangeTab(tab);
                return;
            }
            uiManager.ChangeViewScene(UIManager.ViewScene.Mission);
        }

        public static void OnJumpMission()
        {
            ChangeViewSceneTransitionMissionViewTab(MissionViewTab.Mission);
        }

        public static void OnJumpAchiviement()
        {
            ChangeViewSceneTransitionMissionViewTab(MissionViewTab.Achievement);
        }

        public static void OnJumpMonthScore()
        {
            ChangeViewSceneTransitionMissionViewTab(MissionViewTab.MonthScore);
        }

        public override void onFirstStart()
        {
            IsShowFooterMenu = true;
            base.onFirstStart();
            for (int i = 0; i < _tabButtons.Length; i++)
            {
                MissionViewTab tab = (MissionViewTab)i;
                EventDelegate.Set(_tabButtons[i].onClick, () =>
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                    ChangeTab(tab);
                });
            }
            EventDelegate.Set(_receiveSettingButton.onClick, ChangeReceiveSetting);
        }

        protected override void onOpen()
        {
            base.onOpen();
            s_instance = this;
            var topBar = UIManager.GetInstance().CreateTopBar(gameObject, Data.SystemText.Get("Mission_0001"), UIManager.ViewScene.MyPage);
            topBar.gameObject.layer = LayerMask.NameToLayer("MyPage");
            ChangeTab(s_openTab);
            // The list shows the missions of the last answer; a fresh one is asked for on opening.
            var task = new MissionInfoTask();
            task.SetParameter();
            StartCoroutine(Toolbox.NetworkManager.Connect(task, code => UpdateLists()));
            UIManager.GetInstance().OnReadyViewScene(true);
        }

        protected override void onClose()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
            s_openTab = MissionViewTab.Mission;
            _resourceHandler.UnloadAll();
            base.onClose();
        }

        public override bool IsUseCommonBackground()
        {
            return true;
        }

        /// <summary>Shows the tab's page alone.</summary>
        public void ChangeTab(MissionViewTab tab)
        {
            CurrentTab = tab;
            for (int i = 0; i < _tabPages.Length; i++)
            {
                _tabPages[i].SetActive(i == (int)tab);
            }
            if (tab == MissionViewTab.Mission)
            {
                UpdateMissionList();
            }
            else if (tab == MissionViewTab.Achievement)
            {
                UpdateAchievementList();
            }
        }

        private void UpdateLists()
        {
            UpdateMissionList();
            UpdateAchievementList();
        }

        /// <summary>One row a mission, copied from the list's row.</summary>
        private void UpdateMissionList()
        {
            bool isManual = Data.MissionInfo.data.mission_receive_type == MissionInfoDetail.eMissionReceiveType.Manual;
            List<UserMission> missions = Data.MissionInfo.data.user_mission_list;
            List<NguiObjs> rows = MakeRows(_missionList, _rows, missions.Count);
            for (int i = 0; i < missions.Count; i++)
            {
                UserMission mission = missions[i];
                NguiObjs objs = rows[i];
                objs.labels[LABEL_NAME].text = mission.mission_name;
                objs.labels[LABEL_PROGRESS].text = Mathf.Min(mission.total_count, mission.require_number) + "/" + mission.require_number;
                ReceiveReward.SetReward(mission.reward_type, mission.RewardUserGoodsId, mission.reward_number, objs.textures[0], objs.labels[LABEL_REWARD], _resourceHandler);
                int missionId = mission.id;
                bool isCleared = mission.total_count >= mission.require_number;
                objs.buttons[BUTTON_RETIRE].gameObject.SetActive(!isCleared);
                EventDelegate.Set(objs.buttons[BUTTON_RETIRE].onClick, () => Retire(missionId));
                objs.buttons[BUTTON_RECEIVE].gameObject.SetActive(isCleared && isManual);
                EventDelegate.Set(objs.buttons[BUTTON_RECEIVE].onClick, () => Receive(missionId));
            }
            RepositionRows(_missionList);
        }

        /// <summary>One row an achievement's next level; its button receives a level reached and not yet received.</summary>
        private void UpdateAchievementList()
        {
            List<UserAchievement> achievements = Data.MissionInfo.data.user_achievement_list;
            List<NguiObjs> rows = MakeRows(_achievementList, _achievementRows, achievements.Count);
            for (int i = 0; i < achievements.Count; i++)
            {
                UserAchievement achievement = achievements[i];
                NguiObjs objs = rows[i];
                objs.labels[LABEL_NAME].text = achievement.name;
                objs.labels[LABEL_PROGRESS].text = Mathf.Min(achievement.total_count, achievement.require_number) + "/" + achievement.require_number;
                ReceiveReward.SetReward(achievement.reward_type, achievement.RewardUserGoodsId, achievement.reward_number, objs.textures[0], objs.labels[LABEL_REWARD], _resourceHandler);
                int achievementType = achievement.achievement_type;
                int level = achievement.level;
                objs.buttons[0].gameObject.SetActive(!achievement.is_received && achievement.total_count >= achievement.require_number);
                EventDelegate.Set(objs.buttons[0].onClick, () => ReceiveAchievement(achievementType, level));
            }
            RepositionRows(_achievementList);
        }

        /// <summary>The list's rows made anew: count copies of its hidden row.</summary>
        private static List<NguiObjs> MakeRows(MissionBase list, List<GameObject> made, int count)
        {
            foreach (GameObject row in made)
            {
                Destroy(row);
            }
            made.Clear();
            list.ListItemObjs.gameObject.SetActive(false);
            List<NguiObjs> rows = new List<NguiObjs>();
            for (int i = 0; i < count; i++)
            {
                GameObject row = NGUITools.AddChild(list.ListItemObjs.transform.parent.gameObject, list.ListItemObjs.gameObject);
                row.SetActive(true);
                made.Add(row);
                rows.Add(row.GetComponent<NguiObjs>());
            }
            return rows;
        }

        private static void RepositionRows(MissionBase list)
        {
            UIGrid grid = list.ListItemObjs.transform.parent.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }
            list.MissionScrollView.ResetPosition();
        }

        /// <summary>The cleared mission's reward to the present box; the answer brings the missions with the next in its place.</summary>
        private void Receive(int missionId)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            var task = new MissionReceiveRewardTask();
            task.SetParameter(missionId);
            StartCoroutine(Toolbox.NetworkManager.Connect(task, code => UpdateMissionList()));
        }

        /// <summary>
        /// Switches between receiving cleared missions one by one and at once (which receives
        /// those cleared already); the missions are asked for again after.
        /// </summary>
        private void ChangeReceiveSetting()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            bool isManual = Data.MissionInfo.data.mission_receive_type == MissionInfoDetail.eMissionReceiveType.Manual;
            var task = new MissionChangeReceiveSettingTask();
            task.SetParameter(isManual ? MissionInfoDetail.eMissionReceiveType.Auto : MissionInfoDetail.eMissionReceiveType.Manual);
            StartCoroutine(Toolbox.NetworkManager.Connect(task, code =>
            {
                var info = new MissionInfoTask();
                info.SetParameter();
                StartCoroutine(Toolbox.NetworkManager.Connect(info, infoCode => UpdateLists()));
            }));
        }

        /// <summary>The achievement level's reward to the player's goods.</summary>
        private void ReceiveAchievement(int achievementType, int level)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            var task = new AchievementReceiveRewardTask();
            task.SetParameter(achievementType, level);
            StartCoroutine(Toolbox.NetworkManager.Connect(task, code => UpdateLists()));
        }

        /// <summary>Gives up the mission; the answer brings the missions with the next in its place.</summary>
        private void Retire(int missionId)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            var task = new MissionRetireTask();
            task.SetParameter(missionId);
            StartCoroutine(Toolbox.NetworkManager.Connect(task, code => UpdateMissionList()));
        }
    }
}
