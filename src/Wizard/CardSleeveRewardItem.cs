/*
 * One reward cell in a sleeve reward list. SetReward stores the reward info, loads its image
 * according to the goods type and sets its wrapped name. SetArleadyGetVisible toggles an acquired
 * marker and greys the image to match. Any serialized field may be left unassigned, so each step
 * checks its field for null first.
 */
namespace Wizard
{
    using static Cute.Toolbox;
    using UnityEngine;

    public class CardSleeveRewardItem : MonoBehaviour
    {
        [SerializeField]
        private UITexture _rewardTexture;

        [SerializeField]
        private UILabel _rewardLabel;

        [SerializeField]
        private UILabel _alreadyGetLabel;

        public UITexture RewardTexture
        {
            get { return this._rewardTexture; }
        }

        public ShopCommonRewardInfo Info { get; private set; }

        public void SetReward(ShopCommonRewardInfo rewardInfo)
        {
            this.Info = rewardInfo;
            if (this.RewardTexture != null)
            {
                // Only sleeve and emblem types get an image; for any other type the texture is
                // left as it was.
                if ((UserGoods.Type)rewardInfo.Type == UserGoods.Type.Sleeve)
                {
                    var sleeve = Data.Master.SleeveMgr.Get(rewardInfo.UserGoodsId);
                    UIManager.GetInstance().getUIBase_CardManager().SetSleeveTexture(this.RewardTexture, sleeve.sleeve_id);
                }
                else if ((UserGoods.Type)rewardInfo.Type == UserGoods.Type.Emblem)
                {
                    var imagePath = ShopCommonUtility.GetRewardImagePath(rewardInfo, true);
                    this.RewardTexture.mainTexture = ResourcesManager.LoadObject<Texture>(imagePath, true);
                    // The material is cleared after the texture is assigned, so no earlier
                    // material stays on this texture.
                    this.RewardTexture.material = null;
                }
            }
            if (this._rewardLabel != null)
            {
                this._rewardLabel.SetWrapText(ShopCommonUtility.GetRewardDetailName(rewardInfo));
            }
        }

        public void SetArleadyGetVisible(bool visible)
        {
            // Without the marker label the call does nothing at all, so the image is not greyed
            // either.
            if (this._alreadyGetLabel == null)
            {
                return;
            }
            this._alreadyGetLabel.gameObject.SetActive(visible);
            if (RewardTexture != null)
            {
                UIManager.SetObjectToGrey(RewardTexture.gameObject, visible);
            }
        }
    }
}
