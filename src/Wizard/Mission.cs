using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// ミッション画面: the player's missions (each with its progress and reward, and a button to
    /// retire it), and the pages of the achievements, the month's score and the battle pass
    /// missions, one tab at a time.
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

        /// <summary>The tab the screen opens on.</summary>
        private static MissionViewTab s_openTab = MissionViewTab.Mission;

        private static Mission s_instance;

        /// <summary>The tabs' buttons and pages, by MissionViewTab.</summary>
        [SerializeField] private UIButton[] _tabButtons;
        [SerializeField] private GameObject[] _tabPages;
        [SerializeField] private MissionBase _missionList;
        [SerializeField] private ResourceHandler _resourceHandler;

        private readonly List<GameObject> _rows = new List<GameObject>();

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
            StartCoroutine(Toolbox.NetworkManager.Connect(task, code => UpdateMissionList()));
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
        }

        /// <summary>One row a mission, copied from the list's row.</summary>
        private void UpdateMissionList()
        {
            foreach (GameObject row in _rows)
            {
                Destroy(row);
            }
            _rows.Clear();
            _missionList.ListItemObjs.gameObject.SetActive(false);

            foreach (UserMission mission in Data.MissionInfo.data.user_mission_list)
            {
                GameObject row = NGUITools.AddChild(_missionList.ListItemObjs.transform.parent.gameObject, _missionList.ListItemObjs.gameObject);
                row.SetActive(true);
                _rows.Add(row);
                NguiObjs objs = row.GetComponent<NguiObjs>();
                objs.labels[LABEL_NAME].text = mission.mission_name;
                objs.labels[LABEL_PROGRESS].text = Mathf.Min(mission.total_count, mission.require_number) + "/" + mission.require_number;
                ReceiveReward.SetReward(mission.reward_type, mission.RewardUserGoodsId, mission.reward_number, objs.textures[0], objs.labels[LABEL_REWARD], _resourceHandler);
                int missionId = mission.id;
                EventDelegate.Set(objs.buttons[BUTTON_RETIRE].onClick, () => Retire(missionId));
            }
            UIGrid grid = _missionList.ListItemObjs.transform.parent.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }
            _missionList.MissionScrollView.ResetPosition();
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
