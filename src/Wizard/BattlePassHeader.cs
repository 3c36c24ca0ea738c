/*
 * Fills the battle pass header with the season name and period, weekly point progress, the level,
 * the gauge and the points still needed, and binds the mission button. Pressing that button
 * refreshes mission info over the network and then switches to the battle pass tab of the mission
 * view.
 */
using UnityEngine;

namespace Wizard
{
    public class BattlePassHeader : MonoBehaviour
    {
        [SerializeField]
        private UILabel _seasonTime;

        [SerializeField]
        private UILabel _seasonName;

        [SerializeField]
        private UILabel _labelWeeklyPoint;

        [SerializeField]
        private UIButton _battlePassMissionButton;


        [SerializeField]
        UIGauge _uIGauge;

        /// <summary>
        /// ネクストレベルに必要なポイント数表記
        /// </summary>
        [SerializeField]
        UILabel _nextLevelTitleLabel;

        /// <summary>
        /// ネクストレベルに必要なポイント数の値
        /// </summary>
        [SerializeField]
        UILabel _nextLevelPoint;

        [SerializeField]
        UILabel _level;

        [SerializeField]
        UISprite _battlePassIcon;

        public void Initialize(BattlePassInfoTask battlePassInfoTask)
        {
            _seasonName.text = battlePassInfoTask.SeasonName;
            
            _seasonTime.text = Data.SystemText.Get("BattlePass_0001", ConvertTime.ToLocal(battlePassInfoTask.StartDate, battlePassInfoTask.EndDate, ConvertTime.FORMAT.TIME_DATE_LONG));
            
            // The normal icon is shown while the pass can still be bought, and the premium icon
            // otherwise.
            _battlePassIcon.spriteName = battlePassInfoTask.CanPurchase ? "icon_battlepass_normal" : "icon_battlepass_premium";

            var point = battlePassInfoTask.BattlePassGaugeInfo;
            // Shown as earned/limit, for example 300/500.
            _labelWeeklyPoint.text = point.WeeklyBattlePassPoint.ToString() + "/" + point.WeeklyLimitPoint.ToString();
            

            _uIGauge.Value = point.CurrentGaugeValue();
            _nextLevelTitleLabel.text = Data.SystemText.Get("BattlePass_0009");
            _nextLevelPoint.text = point.NextLevelRequiredPoint.ToString();
            _level.text = point.CurrentLevel.ToString();

            // Clearing first keeps repeated Initialize calls from stacking click handlers.
            _battlePassMissionButton.onClick.Clear();
            _battlePassMissionButton.onClick.Add(new EventDelegate(()=>
            {
                OnPushMissionButton();
            }));
        }

        public void OnPushMissionButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            var task = GameMgr.GetIns().GetMissionInfoTask();
            task.SetParameter();

            // The view change runs inside the Connect callback, so it waits for the mission info
            // request.
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task,
            (error) =>
            {
                Mission.ChangeViewSceneTransitionMissionViewTab(Mission.MissionViewTab.BattlePassMission);
            }));
        }   
    }
}
