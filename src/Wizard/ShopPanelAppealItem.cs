/*
 * Drives one shop-panel badge. It toggles the badge root at once or after a delay, and SetAppeal
 * picks one of three displays from a ShopAppealInfo. A campaign notice takes priority over a
 * countdown, and a countdown takes priority over a plain new-mark. The countdown text depends on
 * whether the remaining seconds are under an hour, under a day, or more, and is built from
 * Data.SystemText using the configurable text ids.
 */
using System.Collections;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// ショップPanel の訴求アイテム
    /// </summary>
    public class ShopPanelAppealItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject _rootAppealObj = null;
        [SerializeField]
        private GameObject _objNewMark = null;
        [SerializeField]
        private UILabel _labelRemainTime = null;

        [SerializeField]
        [Tooltip("残り{0}日")]
        private string _remainDayTextId = "MyPage_0062";
        [SerializeField]
        [Tooltip("残り{0}時間")]
        private string _remainHourTextId = "MyPage_0063";
        [SerializeField]
        [Tooltip("残り{0}分")]
        private string _remainMinuteTextId = "MyPage_0064";

        /// <summary>
        /// 訴求オブジェクトの表示を切り替え
        /// </summary>
        public void SetActiveAppealObj(bool isActive)
        {
            _rootAppealObj.SetActive(isActive);
        }

        /// <summary>
        /// 訴求オブジェクトの表示を遅延して切り替え
        /// </summary>
        public void DelaySetActiveAppealObj(bool isActive, float delayTime)
        {
            // A coroutine cannot be started on an inactive object, so the delayed toggle is
            // skipped entirely when this object is inactive in the hierarchy.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DelaySetActiveCoroutin(isActive, delayTime));
            }
        }

        /// <summary>
        /// 訴求オブジェクトの表示を遅延して切り替え(Coroutin)
        /// </summary>
        private IEnumerator DelaySetActiveCoroutin(bool isActive, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            SetActiveAppealObj(isActive);
        }

        /// <summary>
        /// 表示する訴求情報をセットします
        /// </summary>
        public void SetAppeal(ShopNotification.ShopAppealInfo appealInfo)
        {
            // The campaign case reuses the remaining-time label for the campaign text and keeps
            // the given new-mark state. The countdown case always hides the new mark. The fallback
            // hides the label.
            if (appealInfo.NeedsCampaignDisplay)
            {
                SetCampaignDisplay();
                SetActiveNewMark(appealInfo.IsNew);
            }
            else if (appealInfo.RemainTime != null )
            {
                SetRemainTimeLabel(appealInfo.RemainTime.Second);
                SetActiveNewMark(false);
            }
            else
            {
                SetActiveNewMark(appealInfo.IsNew);
                SetActiveRemainTime(false);
            }
        }

        /// <summary>
        /// NewMark表示切替
        /// </summary>
        public void SetActiveNewMark(bool isActive)
        {
            if (_objNewMark != null)
            {
                _objNewMark.SetActive(isActive);
            }
        }

        /// <summary>
        /// 残り時間の表示を切り替え
        /// </summary>
        public void SetActiveRemainTime(bool isActive)
        {
            if (_labelRemainTime != null)
            {
                _labelRemainTime.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// 残り時間表示
        /// </summary>
        private void SetRemainTimeLabel(int limitTime)
        {
            if (_labelRemainTime == null)
            {
                return;
            }
            // Zero or negative seconds hide the label instead of showing a zero count.
            if (limitTime <= 0)
            {
                _labelRemainTime.gameObject.SetActive(false);
                return;
            }
            _labelRemainTime.gameObject.SetActive(true);
            SystemText systemText = Data.SystemText;

            const int BORDER_DAY = 24 * 60 * 60;    //ボーダー：1日（それ以上の表示制限はない）
            const int BORDER_HOUR = 1 * 60 * 60;    //ボーダー：1時間
            // Example: 59 s gives 0+1 = 1 minute and 3599 s gives 60 minutes. 3600 s gives 1 hour
            // and 86399 s gives 23 hours, since hours and days are floored. 172800 s gives 2 days.
            if (limitTime < BORDER_HOUR)
            {
                int remainMinute = (limitTime / 60) + 1;    // 「残り1分未満」を防ぐため最低1分とする
                _labelRemainTime.text = systemText.Get(_remainMinuteTextId, new string[] { remainMinute.ToString() });
            }
            else if (limitTime < BORDER_DAY)
            {
                int remainHour = limitTime / 3600;
                _labelRemainTime.text = systemText.Get(_remainHourTextId, new string[] { remainHour.ToString() });
            }
            else
            {
                int remainDay = limitTime / 86400;
                _labelRemainTime.text = systemText.Get(_remainDayTextId, new string[] { remainDay.ToString() });
            }
        }

        /// <summary>
        /// キャンペーン訴求表示
        /// </summary>
        private void SetCampaignDisplay()
        {
            // Writes the campaign text into the remaining-time label and leaves the label's active
            // state unchanged.
            _labelRemainTime.text = Data.SystemText.Get("MyPage_0076");
        }
    }
}
