/*
 * Opens a medium dialog with a close button that lists each lottery mission as an
 * AchievementWindowBase row, created from a prefab under a UIGrid.
 */
using LitJson;
using UnityEngine;


namespace Wizard.Lottery
{
    public class LotteryMissionDialog : MonoBehaviour
    {
        [SerializeField] GameObject _lotteryMissionItemPrefab;

        [SerializeField] UIGrid _grid;

        /// <summary>
        /// lotteryData.LotteryMissionList must be non-null. The content is attached to the dialog
        /// before Initialize fills it.
        /// </summary>
        public static void Create(GameObject prefab, LotteryInfoTask.LotteryInfoData lotteryData)
        {
            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            var content = GameObject.Instantiate(prefab).GetComponent<LotteryMissionDialog>();

            dialog.SetObj(content.gameObject);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(Data.SystemText.Get("Mission_0075"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

            content.Initialize(lotteryData);
        }

        void Initialize(LotteryInfoTask.LotteryInfoData lotteryData)
        {
            for(int i = 0; i < lotteryData.LotteryMissionList.Count; i++)
            {
                var data = lotteryData.LotteryMissionList[i];

                // advanced is true only for the last mission, so SetLottery gets true for every
                // row but the last. With three missions, rows 0 and 1 get true and row 2 gets
                // false.
                var advanced = i + 1 == lotteryData.LotteryMissionList.Count;

                var missionItem = NGUITools.AddChild(_grid.gameObject, _lotteryMissionItemPrefab).GetComponent<AchievementWindowBase>();
                missionItem.gameObject.SetActive(true);
                missionItem.SetLottery(data,!advanced);
            }

            // Runs once after all rows are added, so the grid lays them out together.
            _grid.Reposition();            
        }

    }
}
