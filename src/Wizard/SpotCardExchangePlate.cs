/*
 * Holds one exchangeable spot card parsed from a JSON entry and renders it on a list plate.
 * SpotCardExchangeInfo reads the id, class, status, point cost and prerelease flag, takes the pack
 * id from the caller, and fixes the exchange count at 1. SpotCardExchangePlate fills the name,
 * possession, cost and button state from that info, the player's points and the prerelease limits.
 * Each plate hosts one pooled card object and returns the previous one to a holding parent when it
 * is reused.
 */
using System;
using LitJson;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.SpotCardExchange;

namespace Wizard
{
	/// <summary>
	/// 交換可能スポットカード情報
	/// </summary>
	public class SpotCardExchangeInfo
	{
		public enum ExchangeStatus
		{
			//交換可能
			EnableExchange,
			//他のロビーで一度だけ交換可能なスポットカードを交換してしまった
			AlreadyExchange,
			//制限上限に達したため交換不可
			LimitOver,
		}

		//カードID
		public int CardId { get; private set; }
		//クラス
		public CardBasePrm.ClanType Class { get; private set; }
		//由来の限定ガチャのPackID
		public int PackId { get; private set; }
		//スポットカード交換ステータス
		public ExchangeStatus SpotCardExchangeStatus { get; private set; }
		//スポットカード交換に必要なスポットカードポイント
		public int ExchangePoint { get; private set; }
		//交換枚数
		public int ExchangeNum { get; private set; }
        //限定カードか
        public bool IsPrereleaseCard { get; private set; }

		/// <summary>
		/// The class and status integers are cast directly to their enums by value, so status 0, 1
		/// and 2 map to EnableExchange, AlreadyExchange and LimitOver.
		/// </summary>
		public SpotCardExchangeInfo(JsonData data, int packId)
		{
			CardId = data["card_id"].ToInt();
			Class = (CardBasePrm.ClanType)data["class"].ToInt();
			PackId = packId;
			SpotCardExchangeStatus = (ExchangeStatus)data["exchange_status"].ToInt();
			ExchangePoint = data["exchange_point"].ToInt();
			IsPrereleaseCard = data["is_pre_release"].ToBoolean();

			// 現状はnum(1)固定で実装いたします。
			ExchangeNum = 1;
		}

		// 交換カード表示文言
		public string GetExchangeCardText()
		{
			String cardName = UserGoods.getUserGoodsName(UserGoods.Type.SpotCard, CardId);
			// The template is filled with the card name and the exchange count, which is always
			// "1" here.
			return Data.SystemText.Get("Shop_0150", new string[] { cardName, ExchangeNum.ToString() });
		}
	}

	/// <summary>
	/// スポットカード交換可能情報を表示するプレート
	/// </summary>
	public class SpotCardExchangePlate : MonoBehaviour
	{
		readonly UnityEngine.Quaternion CARDOBJECT_ROTATION_QUATERNION = new UnityEngine.Quaternion(0, 0, 0, 0);

		/// <summary>
		/// NGUI colour markup around a "+count" suffix, so 3 becomes "[fcd24a]+3[-]".
		/// </summary>
		private const string SPOT_CARD_NUM_FORMAT = "[fcd24a]+{0}[-]";

		[SerializeField]
		private GameObject _objCardRoot = null;
		[SerializeField]
		private UILabel _labelSpotCardName = null;
		[SerializeField]
		private UILabel _labelCardPossessionNum = null;
		[SerializeField]
		private UILabel _labelCostSpotCardPoint = null;
		[SerializeField]
		private UIButton _btnExchangeSpotCard = null;
		[SerializeField]
		private UILabel _labelExchanged = null;

		private GameObject _cardObject;

		//引数で渡された情報を各ObjectにSetします。
		public void SetData(SpotCardExchangeInfo spotCardInfo, int haveSpotCardPoint, SpotCardExchangeInfoTask.PrereleaseExchangeInfo prereleaseInfo, Action<SpotCardExchangeInfo> onClickExchangButton)
		{
			//交換カード名
			SystemText systemText = Data.SystemText;
			string cardName = spotCardInfo.GetExchangeCardText();
            // A prerelease card has its name wrapped in one more text template.
            if (spotCardInfo.IsPrereleaseCard)
            {
                cardName = systemText.Get("Shop_0183", new string[] { cardName });
            }
            _labelSpotCardName.text = cardName;

			//カードの所持枚数/保持しているスポットカード枚数
			DataMgr data = GameMgr.GetIns().GetDataMgr();
			int cardPossessionNum = data.GetPossessionCardNum(spotCardInfo.CardId, false);
			int haveSpotCardNum = data.SpotCardData.GetSpotCardNum(spotCardInfo.CardId);
			// The suffix is an empty string when no spot cards of this id are held.
			_labelCardPossessionNum.text = string.Format(systemText.Get("Shop_0159"), cardPossessionNum.ToString(), (haveSpotCardNum > 0) ? string.Format(SPOT_CARD_NUM_FORMAT, haveSpotCardNum) : string.Empty);

			// 交換に必要なスポットカードポイント
			string costImageText = "";
			string costText = "";
			// Produces an icon text and an amount text for the point cost, which the Shop_0129
			// template then combines.
			ShopCommonUtility.GetRewardNames((int)RewardMaster.RewardType.SPOT_CARD, 0, spotCardInfo.ExchangePoint, out costImageText, out costText, false);
			_labelCostSpotCardPoint.text = systemText.Get("Shop_0129", new string[] { costImageText, costText });

			switch (spotCardInfo.SpotCardExchangeStatus)
			{
				case SpotCardExchangeInfo.ExchangeStatus.AlreadyExchange:
					{
						_btnExchangeSpotCard.gameObject.SetActive(false);
						_labelExchanged.gameObject.SetActive(true);
						break;
					}

				case SpotCardExchangeInfo.ExchangeStatus.EnableExchange:
					{
						//交換押下時の処理
						_btnExchangeSpotCard.onClick.Clear();
						_btnExchangeSpotCard.onClick.Add(new EventDelegate(() =>
						{
							onClickExchangButton.Invoke(spotCardInfo);
						}));
						_btnExchangeSpotCard.gameObject.SetActive(true);
						_labelExchanged.gameObject.SetActive(false);
                        // Example: 80 points against a cost of 100 greys the button. During a
                        // prerelease period a prerelease card is also greyed when the remaining
                        // count is 0 or below, even with enough points.
                        bool isGrey = haveSpotCardPoint < spotCardInfo.ExchangePoint;
                        if (prereleaseInfo.IsPrerelease && spotCardInfo.IsPrereleaseCard)
                        {
                            // 更に、限定スポットカードであった場合は、限定カード交換がリミットに達しているかどうかも影響する
                            isGrey |= prereleaseInfo.RemainingExchangeableCount <= 0;
                        }
						UIManager.SetObjectToGrey(_btnExchangeSpotCard.gameObject, isGrey);
						break;
					}

				case SpotCardExchangeInfo.ExchangeStatus.LimitOver:
					{
						//上限突破は交換できなくする
						_btnExchangeSpotCard.gameObject.SetActive(true);
						_labelExchanged.gameObject.SetActive(false);
						UIManager.SetObjectToGrey(_btnExchangeSpotCard.gameObject, true);
						break;
					}

				default:
					{
						// Any other status leaves the button and the label as they were.
						return;
					}
			}
		}

		//CaroObjectをCardObjectRootの子にする
		public void SetCardObject(GameObject cardObject, GameObject evacuationParent)
		{
			// A plate reused by the scroll view hands its previous card back, hidden, to
			// evacuationParent before taking the new one.
			if (_cardObject != null)
			{
				_cardObject.SetActive(false);
				_cardObject.transform.parent = evacuationParent.transform;
			}

			cardObject.transform.parent = _objCardRoot.transform;
			// Position and rotation are reset so the card sits centred in this plate's root.
			cardObject.transform.localPosition = UnityEngine.Vector3.zero;
			cardObject.transform.rotation = CARDOBJECT_ROTATION_QUATERNION;
			cardObject.SetActive(true);
			_cardObject = cardObject;
		}
	}
}
