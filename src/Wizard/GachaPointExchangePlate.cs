/*
 * Fills one reused scroll-view plate for an exchange entry. It shows the card name, owned copies
 * plus spot cards, and a line naming the kinds of extra rewards, an already-received note, and an
 * exchange button that is wired and enabled only when exchanging is allowed. SetCardObject lends
 * the plate one of the card objects owned by GachaPointExchange and parks the previous one under
 * the given parent, so the same objects move between plates as the list scrolls.
 */
using Cute;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard
{
    /// <summary>
    /// ガチャポイント交換プレートの中から見えているもの(SimpleScrollViewで共有)
    /// </summary>
    public class GachaPointExchangePlate : MonoBehaviour
    {
        /// <summary>
        /// NGUI color markup around the spot-card count; for example, 3 gives "[fcd24a]+3[-]".
        /// </summary>
        private const string SPOT_CARD_NUM_FORMAT = "[fcd24a]+{0}[-]";

        [SerializeField]
        private GameObject _objCardRoot = null;
        [SerializeField]
        private UILabel _labelCardName = null;
        [SerializeField]
        private UILabel _labelCardPossessionNum = null;
        [SerializeField]
        private UIButton _btnExchangeCard = null;
        [SerializeField]
        private UILabel _labelReward = null;
        [SerializeField]
        private UILabel _labelOwnedReward = null;

        /// <summary>
        /// Card currently shown on this plate; it is parked elsewhere when another card replaces
        /// it.
        /// </summary>
        private GameObject _cardObject = null;
        private readonly Quaternion CARDOBJECT_ROTATION_QUATERNION = new Quaternion(0,0,0,0);

        public void SetData(GachaPointExchangeInfo gachaPointInfo, Action<GachaPointExchangeInfo> onClickExchangButton, bool isExchangeable)
        {
            _labelCardName.text = gachaPointInfo.GetExchangeCardText();

            DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
            int holdingCardNum = dataMgr.GetPossessionCardNum(gachaPointInfo.CardId);
            int holdingSpotCardNum = dataMgr.SpotCardData.GetSpotCardNum(gachaPointInfo.CardId);
            // The second format argument is empty when no spot cards are held, so only the owned
            // count shows.
            _labelCardPossessionNum.text = string.Format(Data.SystemText.Get("Shop_0159"), holdingCardNum.ToString(), holdingSpotCardNum > 0 ? string.Format(SPOT_CARD_NUM_FORMAT, holdingSpotCardNum) : string.Empty);

            // Cleared first because plates are reused; otherwise a handler from an earlier entry
            // would stay attached.
            _btnExchangeCard.onClick.Clear();
            if (isExchangeable)
            {
                _btnExchangeCard.onClick.Add(new EventDelegate(delegate { onClickExchangButton(gachaPointInfo); }));
                _btnExchangeCard.isEnabled = true;
                UIManager.SetObjectToGrey(_btnExchangeCard.gameObject, false, true);
            }
            else
            {
                // This branch disables the button; the exchangeable branch enables it again.
                _btnExchangeCard.isEnabled = false;
                UIManager.SetObjectToGrey(_btnExchangeCard.gameObject, true, true);
            }

            // GetRewardListText reads element 0 unconditionally, so it is called only when the
            // list is not empty.
            if (gachaPointInfo.RewardList.Count > 0)
            {
                _labelReward.text = GetRewardListText(gachaPointInfo.RewardList);
            }
            else
            {
                _labelReward.text = string.Empty;
            }
            
            if (gachaPointInfo.IsReceived)
            {
                _labelOwnedReward.gameObject.SetActive(true);
                _labelOwnedReward.text = Data.SystemText.Get("Shop_0163");
            }
            else
            {
                _labelOwnedReward.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// カードオブジェクトを擁護場所から指定箇所に移し、その場所のゲームオブジェクトをactiveにする
        /// ScrollView中に移し替えながら表示するので交換先、退避場所どちらも固定ではない
        /// </summary>
        public void SetCardObject(GameObject cardObject, GameObject evacuationParent)
        {
            // Hides the previous card and returns it to the parking parent, so a plate holds at
            // most one visible card.
            if (_cardObject != null)
            {
                _cardObject.SetActive(false);
                _cardObject.transform.parent = evacuationParent.transform;
            }

            cardObject.transform.parent = _objCardRoot.transform;
            cardObject.transform.localPosition = Vector3.zero;
            // The rotation is set in world space, after the card has been reparented and centered
            // on the plate's root.
            cardObject.transform.rotation = CARDOBJECT_ROTATION_QUATERNION;
            cardObject.SetActive(true);
            _cardObject = cardObject;
        }

        private static string GetRewardListText(List<Reward> rewardList)
        {
            // Lists each goods type once, sorted Skin, Emblem, Sleeve. For example, rewards
            // Sleeve, Skin, Sleeve give Skin then Sleeve.
            string[] rewardNameArray = rewardList
                .Select(reward => reward.UserGoodsData.GoodsType)
                .Distinct()
                .OrderBy(GetSortIndex)
                .Select(GetGoodsTypeName)
                .ToArray();

            StringBuilder rewardText = UIUtil.GetTempStringBuilder();
            rewardText.Append(Data.SystemText.Get("Shop_0225"));
            // The first name follows the prefix directly; each later name is preceded by the
            // separator text.
            rewardText.Append(rewardNameArray[0]);
            for (int i = 1; i < rewardNameArray.Length; i++)
            {
                rewardText.Append(Data.SystemText.Get("Shop_0226"));
                rewardText.Append(rewardNameArray[i]);
            }

            return rewardText.ToString();
        }

        private static string GetGoodsTypeName(UserGoods.Type type)
        {
            switch (type)
            {
                case UserGoods.Type.Sleeve:
                    return Data.SystemText.Get("Shop_0227");
                case UserGoods.Type.Emblem:
                    return Data.SystemText.Get("Shop_0228");
                case UserGoods.Type.Skin:
                    return Data.SystemText.Get("Shop_0229");
                default:
                    // Unsupported types are logged and add an empty name to the list.
                    Debug.LogError(string.Format("unsupported UserGoods.Type : {0}", type));
                    return String.Empty;
            }
        }

        private static int GetSortIndex(UserGoods.Type type)
        {
            switch (type)
            {
                case UserGoods.Type.Sleeve:
                    return 2;
                case UserGoods.Type.Emblem:
                    return 1;
                case UserGoods.Type.Skin:
                    return 0;
                default:
                    Debug.LogError(string.Format("unsupported UserGoods.Type : {0}", type));
                    // Unsupported types sort after every known type.
                    return Int32.MaxValue;
            }
        }
    }
}
