/*
 * Builds the confirm-dialog body for exchanges that carry extra rewards not yet received. It
 * instantiates the RewardBase prefab under its root and sets that panel's depth and sorting order
 * from the caller (610 and 2 in GachaPointExchange). It then adds every reward and finishes
 * creation, while SetText fills the held-points, card and detail lines.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// 交換確認ダイアログのうち、カード以外の報酬がついている場合のダイアログ
    /// </summary>
    public class RewardConfirmDialog : MonoBehaviour
    {
        [SerializeField]
        private UILabel _rewardConfirmLabelMainFirst = null;
        [SerializeField]
        private UILabel _rewardConfirmLabelMainSecond = null;
        [SerializeField]
        private UILabel _rewardConfirmLabelSub = null;
        [SerializeField]
        private GameObject _rewardDialogRoot = null;

        [SerializeField]
        private RewardBase _rewardDialog = null;

        /// <summary>
        /// メダル交換リストでケースの獲得確認ダイアログを作成(カードのみではダイアログが立ち上がらないように分離)
        /// </summary>
        public void CreateRewardConfirmDialog(GachaPointExchangeInfo gachaPointExchangeInfo, int dialogInnerDepth, int dialogInnerSortingOrder)
        {
            GameObject rewardDialogObg = NGUITools.AddChild(_rewardDialogRoot, _rewardDialog.gameObject);
            RewardBase rewardDialog = rewardDialogObg.GetComponent<RewardBase>();
            // The child gets its own panel settings so it is layered against the confirm dialog
            // around it, which uses depth 600.
            rewardDialog.gameObject.GetComponent<UIPanel>().depth = dialogInnerDepth;
            rewardDialog.gameObject.GetComponent<UIPanel>().sortingOrder = dialogInnerSortingOrder;

            //　未受け取りの報酬に加算文をつけない
            rewardDialog.SetActiveRewardLabel(false);

            // Rewards are added in list order, one entry per Reward, duplicates included.
            for (int i = 0; i < gachaPointExchangeInfo.RewardList.Count; i++)
            {
                rewardDialog.AddReward(gachaPointExchangeInfo.RewardList[i]);
            }
            // Called once, after all rewards have been added.
            rewardDialog.EndCreate();
        }

        public void SetText(string mainTextFirst, string mainTextSecond, string subText)
        {
            _rewardConfirmLabelMainFirst.text = mainTextFirst;
            _rewardConfirmLabelMainSecond.text = mainTextSecond;
            _rewardConfirmLabelSub.text = subText;
        }
    }
}
