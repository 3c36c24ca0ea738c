/*
 * Fills a dialog from a selection item's data: the item view receives the data, then its key is
 * parsed as an id whose master entry supplies the name and achievement condition labels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Wizard
{
    /// <summary>
    /// 称号取得条件ダイアログ
    /// </summary>
    public class DegreeConditionDialog : MonoBehaviour
    {
        /// <summary>
        /// 称号の詳細アイテム
        /// </summary>
        [SerializeField]
        private FilteringImageSelectionItem _item;

        /// <summary>
        /// 称号名ラベル
        /// </summary>
        [SerializeField]
        private UILabel _nameLabel;

        /// <summary>
        /// 取得条件ラベル
        /// </summary>
        [SerializeField]
        private UILabel _conditionLabel;

        /// <summary>
        /// アイテム情報をセットします。
        /// </summary>
        /// <param name="data">アイテム情報</param>
        public void SetItemData(FilteringImageSelection.ItemData data)
        {
            // Null data leaves the dialog unchanged.
            if (data == null)
            {
                return;
            }

            _item.SetItemData(data);

            int degreeId;
            // Keys that are not integers still show the item but leave both labels as they were.
            if (!int.TryParse(data._key, out degreeId))
            {
                return;
            }

            var degree = Data.Master.DegreeMgr.Get(degreeId);
            SetNameLabel(degree);
            SetConditionLabel(degree);
        }

        /// <summary>
        /// 称号名をセットします
        /// </summary>
        /// <param name="degree">称号情報</param>
        private void SetNameLabel(Degree degree)
        {
            // Either label may be unassigned; each setter then skips only its own label.
            if (_nameLabel == null)
            {
                return;
            }
            _nameLabel.text = degree._name;
        }

        /// <summary>
        /// 説明をセットします
        /// </summary>
        /// <param name="degree">称号情報</param>
        private void SetConditionLabel(Degree degree)
        {
            if (_conditionLabel == null)
            {
                return;
            }

            // 達成条件がない称号は、descriptionに表示しているものが取得できなくなるための対処
            var achievementText = Data.Master.GetDegreeAchievementText(degree._achievementText);
            // Empty condition text clears the label instead of showing the prefix alone.
            if (string.IsNullOrEmpty(achievementText))
            {
                _conditionLabel.text = string.Empty;
                return;
            }

            // The condition text is shown after a fixed system text prefix.
            _conditionLabel.SetWrapText(Data.SystemText.Get("Mission_0023") + achievementText);
        }
    }
}
