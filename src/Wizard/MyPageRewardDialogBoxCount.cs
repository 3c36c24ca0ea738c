/*
 * Instantiates a prefab and sets its label to a fixed heading text, four spaces and a status text
 * picked from the campaign win's box status. Create runs Initialize on the first matching
 * component found in the new instance or its children, so the label is filled before the object is
 * returned.
 */
using UnityEngine;

namespace Wizard {
    public class MyPageRewardDialogBoxCount : MonoBehaviour {
        [SerializeField] private UILabel _label;

        public static GameObject Create(GameObject prefab, CampaignBattleWin info) {
            GameObject obj = UnityEngine.Object.Instantiate(prefab);

            obj.GetComponentInChildren<MyPageRewardDialogBoxCount>().Initialize(info);

            return obj;
        }

        private void Initialize(CampaignBattleWin info) {
            string stateText = "";
            switch (info.BoxStatus) {
                case CampaignBattleWin.eBoxStatus.NO_GET:
                    stateText = Data.SystemText.Get("MyPage_0078");
                    break;
                case CampaignBattleWin.eBoxStatus.ACTIVE:
                    stateText = Data.SystemText.Get("MyPage_0079");
                    break;
                case CampaignBattleWin.eBoxStatus.ALREADY_GET:
                    stateText = Data.SystemText.Get("MyPage_0080");
                    break;
                // Any status other than the three handled leaves stateText empty, so the label
                // shows only the heading followed by the spacing.
                default:
                    break;
            }

            _label.text = Data.SystemText.Get("MyPage_0077") + "    " + stateText;
        }
    }
}
