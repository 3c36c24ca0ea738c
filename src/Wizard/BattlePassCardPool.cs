/*
 * Loads one card object per card reward across all battle pass types, prepares those objects, and
 * moves them between a hidden pool and the slots where rewards are shown. Initialize creates a
 * hidden card detail dialog and starts a coroutine that requests the cards and waits for the card
 * manager. It then takes ownership of the created objects and asset paths and attaches each object
 * to its reward. CardSetting prepares the objects before the caller's callback runs. Dispose
 * destroys the objects and removes the asset groups; the caller is responsible for calling it.
 */
using Cute;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
	using static Cute.Toolbox;
	public class BattlePassCardPool : MonoBehaviour
	{
		readonly Vector3 CARDOBJECT_COLLIDER_SIZE = new Vector3(175f, 230f, 1f);

		[SerializeField]
		private Transform _poolTransform;
		[SerializeField]
		private GameObject _cardDetailRoot;

		private List<UIBase_CardManager.CardObjData> _cardList;
		private List<string> _loadedCardAssetList;

		public void Initialize(Dictionary<BattlePassType, BattlePassRewardInfo> rewardInfos, System.Action onFinish)
		{
			var dialog = DialogCreator.CreateCardDetailDialog(_cardDetailRoot, "Detail");
			dialog.gameObject.SetActive(false);
			CreateCardObject(rewardInfos, dialog, onFinish);
		}

		public void Dispose()
		{
			if (_cardList != null)
			{
				foreach (var data in _cardList)
				{
					if (null != data.CardObj)
					{
						Destroy(data.CardObj.gameObject);
					}
				}
				_cardList.Clear();
			}

			if (_loadedCardAssetList != null)
			{
				ResourcesManager.RemoveAssetGroup(_loadedCardAssetList);
				_loadedCardAssetList.Clear();
			}
		}

		/// <summary>
		/// Sets the same drag and scroll handlers on every card object, so gestures that start on a
		/// card can be forwarded.
		/// </summary>
		public void SetUIEvent(UIEventListener.VectorDelegate onDrag, UIEventListener.FloatDelegate onScroll)
		{
			if (_cardList != null)
			{
				foreach (var data in _cardList)
				{
					var listener = UIEventListener.Get(data.CardObj);
					listener.onDrag = onDrag;
					listener.onScroll = onScroll;
				}
			}
		}

		/// <summary>
		/// Shows the card object attached to a reward under the given parent. When isActive is
		/// false, it greys the card and switches the label outlines to their dark colours. It
		/// returns silently if the reward has no card data.
		/// </summary>
		public void SetViewCard(BattlePassReward reward, Transform parentTransform, bool isActive)
		{
			var cardObjData = reward.CardData;
			if (cardObjData == null || cardObjData.CardObj == null)
			{
				return;
			}
			var obj = cardObjData.CardObj;
			obj.transform.parent = parentTransform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.SetActive(true);
			UIManager.SetObjectToGrey(obj, !isActive, true);

			var script = obj.GetComponent<CardListTemplate>();
			if (isActive)
			{
				script._costLabel.effectColor = CardListTemplate.NORMAL_COLOR_COST_LABEL_OUTLINE;
				script._atkLabel.effectColor = CardListTemplate.NORMAL_COLOR_ATK_LABEL_OUTLINE;
				script._lifeLabel.effectColor = CardListTemplate.NORMAL_COLOR_LIFE_LABEL_OUTLINE;
			}
			else
			{
				script._costLabel.effectColor = CardListTemplate.DARK_COLOR_COST_LABEL_OUTLINE;
				script._atkLabel.effectColor = CardListTemplate.DARK_COLOR_ATK_LABEL_OUTLINE;
				script._lifeLabel.effectColor = CardListTemplate.DARK_COLOR_LIFE_LABEL_OUTLINE;
			}

			if (cardObjData.isPremiere)
			{
				var color = isActive ? CardListTemplate.NORMAL_COLOR_PREMIRE_CARD_NAME_OUTLINE : CardListTemplate.DARK_COLOR_PREMIRE_CARD_NAME_OUTLINE;
				script._nameLabel.effectColor = color;
			}

			// The collider is explicitly enabled on greyed cards; on active cards it is left as it
			// is.
			if (!isActive)
			{
				obj.GetComponent<BoxCollider>().enabled = true;
			}
		}

		/// <summary>
		/// Returns every card object to the pool transform and hides it, ready to be placed again.
		/// </summary>
		public void AllCardEscapeAndHide()
		{
			if (_cardList == null)
			{
				return;
			}

			foreach (var data in _cardList)
			{
				var cardObj = data.CardObj;
				if (cardObj == null)
				{
					continue;
				}

				cardObj.transform.parent = _poolTransform;
				cardObj.transform.localPosition = Vector3.zero;
				cardObj.SetActive(false);
			}
		}

		/// <summary>
		/// Each card reward claims the first unclaimed object with a matching id. Removing claimed
		/// objects from a working copy means two rewards for the same card get different objects;
		/// rewards left without a match keep no card data.
		/// </summary>
		public void SetRewardCardObject(Dictionary<BattlePassType, BattlePassRewardInfo> rewardInfos)
		{
			if (_cardList == null)
			{
				return;
			}

			var dataValues = rewardInfos.Values;
			var cardObjDataList = new List<UIBase_CardManager.CardObjData>(_cardList);
			foreach (var data in dataValues)
			{
				foreach (var reward in data.RewardList)
				{
					if (reward.UserGoodsData.GoodsType == UserGoods.Type.Card)
					{
						var cardObjData = cardObjDataList.FirstOrDefault(card => card.ids == reward.UserGoodsData.Id);
						if (cardObjData != null)
						{
							reward.SetCardData(cardObjData);
							cardObjDataList.Remove(cardObjData);
						}
					}
				}
			}
		}

		void CreateCardObject(Dictionary<BattlePassType, BattlePassRewardInfo> rewardInfos, CardDetailUI cardDetailDialog, System.Action onFinish)
		{
			StartCoroutine(LoadCardObject(rewardInfos, () =>
			{
				CardSetting(cardDetailDialog);
				onFinish.Call();
			}));
		}

		/// <summary>
		/// Card ids are gathered from every pass type, and duplicates are kept.
		/// </summary>
		IEnumerator LoadCardObject(Dictionary<BattlePassType, BattlePassRewardInfo> rewardInfos, System.Action onFinish)
		{
			var cardList = new List<int>();
			foreach (var reward in rewardInfos.Values)
			{
				cardList.AddRange(reward.RewardList.Where(reward1 => reward1.UserGoodsData.GoodsType == UserGoods.Type.Card).Select(reward1 => (int)reward1.UserGoodsData.Id).ToList());
			}

			if (cardList.Count == 0)
			{
				onFinish.Call();
				yield break;
			}
			
			var defaultLayerIndex = LayerMask.NameToLayer("MyPage");
			UIManager.GetInstance().CardLoadSelect(gameObject, cardList, defaultLayerIndex, true);

			var uiCardMgr = UIManager.GetInstance().getUIBase_CardManager();
			while (!uiCardMgr.getCreateEndFlag() || !uiCardMgr.isAssetAllReady)
			{
				yield return null;
			}

			var cardObjData = UIManager.GetInstance().getCardList2DObjs();
			_cardList = new List<UIBase_CardManager.CardObjData>(cardObjData);
			cardObjData.Clear();
			// The manager's shared path list is copied and then cleared, so Dispose removes
			// exactly the assets loaded here.
			_loadedCardAssetList = new List<string>(ResourcesManager.CardListAssetPathList);
			ResourcesManager.CardListAssetPathList.Clear();

			// Rewards are linked to objects before CardSetting runs and before the caller is
			// notified.
			SetRewardCardObject(rewardInfos);
			onFinish.Call();
		}

		void CardSetting(CardDetailUI cardDetailDialog)
		{
			if (_cardList == null)
			{
				return;
			}

			for (int i = 0; i < _cardList.Count; i++)
			{
				var cardObj = _cardList[i].CardObj;
				if (null == cardObj)
				{
					continue;
				}

				cardObj.SetActive(false);

				// For textures whose name contains "CardTexture", the material's texture becomes
				// the main texture and the material is cleared, so the texture is drawn directly.
				var childUITextures = cardObj.GetComponentsInChildren<UITexture>();
				foreach (var uiTexture in childUITextures)
				{
					if (uiTexture.name.Contains("CardTexture"))
					{
						var material = uiTexture.material;
						uiTexture.mainTexture = material.mainTexture;
						uiTexture.material = null;
					}
				}

				var template = cardObj.GetComponent<CardListTemplate>();
				template.HideNum();
				template._newLabel.gameObject.SetActive(false);
				// The collider and click handler make tapping a card open the shared card detail
				// dialog.
				cardObj.AddComponent<BoxCollider>().size = CARDOBJECT_COLLIDER_SIZE;
				UIEventListener.Get(cardObj).onClick = cardDetailDialog.OnPushCardDetailOn;

			}
		}
	}
}
