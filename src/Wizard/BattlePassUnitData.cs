/*
 * Rebuilds the reward grid for one page of one battle pass type. Each page spawns one
 * BattlePassRewardItem per level in its range, whether or not that level has a reward. Old cells
 * are removed first, and new cells are cloned from an inactive template. The view info is assigned
 * to every cell before the grid is repositioned. Each cell is initialized only after that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// BP画面の報酬情報を表示するゲームオブジェクトの操作を担当するclass。
    /// </summary>
    public class BattlePassUnitData : MonoBehaviour
    {
        #region インスペクタからの参照
        // 報酬一覧
        [SerializeField]
        private UIGrid _rewardsGrid;
        // 報酬アイテムのオブジェクト
        [SerializeField]
        private GameObject _rewardItemObject;
        #endregion

        #region プライベート変数
        BattlePassInfoTask _battlePassInfoTask;

        BattlePassType _battlePassType;

        BattlePassCardPool _cardPool;
        #endregion

        #region 初期化処理

        /// <summary>
        /// Must be called before SetViewUI, which reads all three stored values.
        /// </summary>
        public void Initialize(BattlePassInfoTask battlePassInfoTask, BattlePassType battlePassType, BattlePassCardPool cardPool)
        {
            this._battlePassInfoTask = battlePassInfoTask;
            this._battlePassType = battlePassType;
            _cardPool = cardPool;
        }

        public void SetViewUI(int page)
        {
            // The template is kept under this object, not the grid, so the clearing loop below
            // never destroys it.
            _rewardItemObject.transform.parent = this.transform;
            _rewardItemObject.SetActive(false);
            //　ページのタブを変更したときにGridを初期化して新しく表示をする。
            foreach (Transform item in _rewardsGrid.transform.Cast<Transform>().ToList())
            {
                // Destroy is deferred to the end of the frame, so the old children are taken out of
                // the grid first.
                item.gameObject.SetActive(false);
                item.parent = null;
                UnityEngine.Object.Destroy(item.gameObject);
            }

            // ページごとの最底辺・最大レベルを算出する。
            var startLevel = (BattlePassContents.ItemNumPerPage * (page - 1) + BattlePassContents.START_LEVEL);
            var endLevel = startLevel + BattlePassContents.ItemNumPerPage - 1;

            // 　ページの最低・最大レベルにある報酬情報をBPManagerから取得する。
            List<BattlePassReward> pageLevelRewards = this._battlePassInfoTask.BattlePassRewardInfos[this._battlePassType].RewardList.FindAll(rewardInfo => startLevel <= rewardInfo.RewardLevel && endLevel >= rewardInfo.RewardLevel);

            // ページ中のアイテムのリストを作る
            List<BattlePassRewardItem> battlePassRewards = new List<BattlePassRewardItem>();

            // Grid内のアイテム数がページに設定した世数になるまで、プレファブを確保する。
            for (int level = startLevel; level <= endLevel; ++level)
            {
                BattlePassRewardItem battlePassRewardItem = UnityEngine.Object.Instantiate(_rewardItemObject, this._rewardsGrid.transform).GetComponent<BattlePassRewardItem>();
                // Null when the level has no reward; BattlePassRewardItem then hides its reward
                // root.
                BattlePassReward battlePassReward = pageLevelRewards.FirstOrDefault(rewardInfo => rewardInfo.RewardLevel == level);

                // Premium cells are shown locked whenever CanPurchase is true; standard cells
                // never are.
                bool isLvLock = _battlePassInfoTask.CanPurchase && _battlePassType == BattlePassType.Premium;
                // A reward is active only above the current level; for example, with CurrentLevel
                // 5, level 6 is active and level 5 is not.
                bool isRewardActive = battlePassReward != null && !isLvLock && level >= _battlePassInfoTask.BattlePassGaugeInfo.CurrentLevel + 1;
                // The level label is shown only up to MaxLevel, and the separator line is hidden
                // on the page's last cell.
                battlePassRewardItem.SetRewardItemInfo(new BattlePassRewardItemViewInfo(battlePassReward, level, level <= _battlePassInfoTask.MaxLevel, level != endLevel, isLvLock, isRewardActive), _cardPool);
                battlePassRewardItem.name = "Level_" + level;
                battlePassRewardItem.gameObject.SetActive(true);

                battlePassRewards.Add(battlePassRewardItem);
            }

            // Cells are laid out before Initialize runs on each of them.
            _rewardsGrid.Reposition();

            battlePassRewards.ForEach(item =>
            {
                item.Initialize();
            });
        }
        #endregion
    }
}
