/*
 * Shows one reward slot. It hides every visual, then shows a card object, a sleeve texture, an
 * emblem texture or a generic thumbnail by goods type, and always shows the count. A card reward
 * borrows a preloaded card object from the shared list and pool instead of loading a texture.
 */
using static Cute.Toolbox;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	public class BattlePassAppealRewardItem : MonoBehaviour
	{
		readonly Quaternion CARDOBJECT_ROTATION_QUATERNION = new Quaternion(0, 0, 0, 0);

		[SerializeField]
		private GameObject _objCardRoot;
		[SerializeField]
		private UITexture _textureThumbnail;
		[SerializeField]
		private UITexture _textureSleeve;
		[SerializeField]
		private UITexture _textureEmblem;
		[SerializeField]
		private UILabel _labelCount;

		private GameObject _cardObj;

		public void SetReward(ReceivedReward reward, List<UIBase_CardManager.CardObjData> cardList, GameObject cardPool)
		{
			// Everything is hidden first, so a reused item never keeps visuals from the reward it
			// showed before.
			_objCardRoot.gameObject.SetActive(false);
			_textureThumbnail.gameObject.SetActive(false);
			_textureSleeve.gameObject.SetActive(false);
			_textureEmblem.gameObject.SetActive(false);
			_labelCount.gameObject.SetActive(false);
			switch ((UserGoods.Type)reward.reward_type)
			{
			case UserGoods.Type.Card:
				SetCardObject(reward.rewardUserGoodsId, cardList, cardPool);
				_objCardRoot.SetActive(true);
				break;
			case UserGoods.Type.Sleeve:
				SetRewardTexture(new UserGoods((UserGoods.Type)reward.reward_type, reward.rewardUserGoodsId), _textureSleeve);
				break;
			case UserGoods.Type.Emblem:
				SetRewardTexture(new UserGoods((UserGoods.Type)reward.reward_type, reward.rewardUserGoodsId), _textureEmblem);
				break;
			default:
				SetRewardTexture(new UserGoods((UserGoods.Type)reward.reward_type, reward.rewardUserGoodsId), _textureThumbnail);
				break;
			}
			_labelCount.gameObject.SetActive(true);
			// The count label is shown for every goods type, as "×" followed by the count.
			_labelCount.text = "×" + reward.reward_count;
		}

		void SetRewardTexture(UserGoods rewardUserGoods, UITexture uiTexture)
		{
			var texture = ResourcesManager.LoadObject<Texture>(BattlePass.GetRewardResourcePath(rewardUserGoods, true), true);
			uiTexture.gameObject.SetActive(true);
			uiTexture.mainTexture = texture;
			// Clearing the material makes the widget draw the assigned texture directly.
			uiTexture.material = null;
		}

		/// <summary>
		/// The card this item held before goes back to the pool hidden. The first object in
		/// cardList whose ids matches is then moved under this item; if none matches, the card root
		/// stays empty.
		/// </summary>
		void SetCardObject(long cardId, List<UIBase_CardManager.CardObjData> cardList, GameObject cardPool)
		{
			if (_cardObj != null)
			{
				_cardObj.SetActive(false);
				_cardObj.transform.parent = cardPool.transform;
			}

			for (int i = 0; i < cardList.Count; i++)
			{
				var cardObjData = cardList[i];
				if (cardObjData.ids == cardId)
				{
					var cardObj = cardObjData.CardObj;
					cardObj.transform.parent = _objCardRoot.transform;
					cardObj.transform.localPosition = Vector3.zero;
					cardObj.transform.rotation = CARDOBJECT_ROTATION_QUATERNION;
					cardObj.transform.localScale = Vector3.one;
					// Lets drags that start on the card move the enclosing scroll view.
					NGUITools.AddMissingComponent<UIDragScrollView>(cardObj);
					cardObj.SetActive(true);
					_cardObj = cardObj;
					break;
				}
			}
		}
	}
}
