/*
 * Shows a dialog of premium-track battle pass rewards the player has already reached, with a
 * button that opens the purchase dialog. Create builds the dialog shell, instantiates this prefab
 * into it and calls Initalize. Initalize filters and merges the rewards, then Load runs a chain of
 * callbacks: loading spinner, poster asset, card objects, and finally Show. Show fills the
 * description, poster and reward grid. The reward list, the card id list, the loaded card objects
 * and the list of loaded asset paths are shared across these steps, and OnDestroy releases the
 * card objects and asset paths recorded during loading.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
	using static Cute.Toolbox;
	public class BattlePassAppealDialog : MonoBehaviour
	{
		/// <summary>
		/// Number of rewards per plate row; SetRewardScrollView and InitializePlate both divide by
		/// it, so the plate count and the per-plate slices stay consistent.
		/// </summary>
		const int REWARD_GRID_COLUMN_SIZE = 4;
		/// <summary>
		/// Collider given to each card object so it can receive the click that opens the card
		/// detail dialog.
		/// </summary>
		readonly Vector3 CARDOBJECT_COLLIDER_SIZE = new Vector3(175, 230, 1);

		[SerializeField]
		private UILabel _labelDescription;
		[SerializeField]
		private UITexture _textureAppealPoster;
		[SerializeField]
		private SimpleScrollViewUI _rewardScrollView;
		[SerializeField]
		private GameObject _objCardDetailRoot;
		[SerializeField]
		private GameObject _objCardPool;

		private List<ReceivedReward> _appealRewardsList;
		private List<int> _cardIdList;
		private List<UIBase_CardManager.CardObjData> _cardList;
		private List<string> _loadedResourceList = new List<string>();
		private int _scrollPlateNum;

		public static void Create(BattlePassInfoTask task, Action battlePassViewUpdate)
		{
			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(Data.SystemText.Get("BattlePass_0019"));
			dialog.AddButton(DialogBase.ButtonType.Blue);
			dialog.SetButtonText(Data.SystemText.Get("BattlePass_0020"));
			dialog.SetLayer("MyPage");
			dialog.SetPanelDepth(50);
			// The update callback is passed on to the purchase dialog, not called here.
			dialog.onPushButton1 = () => BattlePassPurchaseDialog.Create(battlePassViewUpdate);

			var origin = Resources.Load("UI/layoutParts/BattlePass/BattlePassAppealDialog") as GameObject;
			var obj = Instantiate(origin) as GameObject;
			dialog.SetObj(obj);
			obj.GetComponent<BattlePassAppealDialog>().Initalize(task);
		}

		public void Initalize(BattlePassInfoTask task)
		{
			// Only the premium track is read; the player's current level bounds which rewards
			// count as earned.
			InitRewardList(task.BattlePassRewardInfos[BattlePassType.Premium].RewardList, task.BattlePassGaugeInfo.CurrentLevel);

			var dialog = DialogCreator.CreateCardDetailDialog(_objCardDetailRoot, "Detail");
			dialog.gameObject.SetActive(false);

			Load(task, dialog, () => Show(task));
		}

		/// <summary>
		/// Builds _appealRewardsList and _cardIdList; both must exist before Load and Show run,
		/// since LoadCardObj and SetRewardScrollView read them.
		/// </summary>
		void InitRewardList(List<BattlePassReward> premiumRewards, int currentLevel)
		{
			// Keeps rewards at or below the current level that are not flagged for exclusion; at
			// level 10, rewards at levels 1 to 10 remain.
			var rewardList = premiumRewards.Where(x => x.RewardLevel <= currentLevel && !x.IsAppealExclusion).ToList();
			_appealRewardsList = new List<ReceivedReward>();
			_cardIdList = new List<int>();
			// Stackable goods are keyed by (RewardType, RewardDetailId) so repeated rewards of the
			// same item merge into one entry.
			var receiveRewardDictionary = new Dictionary<Tuple<int, long>, int>();

			for (int i = 0; i < rewardList.Count(); i++)
			{
				var reward = rewardList[i];
				switch (reward.UserGoodsData.GoodsType)
				{
				// Card, sleeve and emblem rewards each keep their own entry; cards also record
				// their id so a card object can be loaded for them.
				case UserGoods.Type.Card:
					_cardIdList.Add((int)reward.UserGoodsData.Id);
					_appealRewardsList.Add(new ReceivedReward(reward.RewardType, reward.RewardDetailId, reward.RewardNumber));
					break;
				case UserGoods.Type.Sleeve:
				case UserGoods.Type.Emblem:
					_appealRewardsList.Add(new ReceivedReward(reward.RewardType, reward.RewardDetailId, reward.RewardNumber));
					break;
				// Any other goods are summed: two rewards with the same type and detail id, worth
				// 100 and 50, become a single entry of 150.
				default:
					var rewardKey = new Tuple<int, long>(reward.RewardType, reward.RewardDetailId);
					if (receiveRewardDictionary.ContainsKey(rewardKey))
					{
						receiveRewardDictionary[rewardKey] += reward.RewardNumber;
					}
					else
					{
						receiveRewardDictionary.Add(rewardKey, reward.RewardNumber);
					}
					break;
				}
			}

			// Merged entries are appended after all card, sleeve and emblem entries, so they fill
			// the last grid slots.
			_appealRewardsList.AddRange(receiveRewardDictionary.Select(x => new ReceivedReward(x.Key.first, x.Key.second, x.Value)).ToList());
		}

		void Load(BattlePassInfoTask task, CardDetailUI cardDetailDialog, Action onFinish)
		{
			// The spinner is closed only in the innermost callback, after both the poster and the
			// cards have loaded.
			UIManager.GetInstance().createInSceneCenterLoading();
			_loadedResourceList.Clear();

			LoadResources(task, () => LoadCard(cardDetailDialog, () =>
			{
				UIManager.GetInstance().closeInSceneCenterLoading();
				onFinish.Call();
			}));
		}

		void LoadResources(BattlePassInfoTask task, Action onFinish)
		{
			var loadList = new List<string>
			{
				GetAppealPosterTexturePath(task.SeasonId, false),	
			};
			StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadList, () =>
			{
				// Recording the paths lets UnloadResources remove these asset groups when the
				// dialog is destroyed.
				_loadedResourceList.AddRange(loadList);
				onFinish.Call();
			}, true));
		}

		void LoadCard(CardDetailUI cardDetailDialog, Action onFinish)
		{
			StartCoroutine(LoadCardObj(() =>
			{
				InitCardObj(cardDetailDialog);
				onFinish.Call();
			}));
		}

		/// <summary>
		/// With no card rewards this finishes at once and leaves _cardList null; InitCardObj and
		/// UnloadResources both check for that.
		/// </summary>
		IEnumerator LoadCardObj(Action onFinish)
		{
			if (_cardIdList.Count == 0)
			{
				onFinish.Call();
				yield break;
			}

			var defaultLayerIndex = LayerMask.NameToLayer("MyPage");
			UIManager.GetInstance().CardLoadSelect(gameObject, _cardIdList, defaultLayerIndex, true);

			var uiCardMgr = UIManager.GetInstance().getUIBase_CardManager();
			// Polls every frame until the card manager reports that creation has ended and all
			// assets are ready.
			while (!uiCardMgr.getCreateEndFlag() || !uiCardMgr.isAssetAllReady)
			{
				yield return null;
			}

			// Copies the manager's card object list and asset path list, then clears both, so
			// these objects and paths are owned and released by this dialog.
			var cardObjData = UIManager.GetInstance().getCardList2DObjs();
			_cardList = new List<UIBase_CardManager.CardObjData>(cardObjData);
			cardObjData.Clear();
			_loadedResourceList.AddRange(ResourcesManager.CardListAssetPathList);
			ResourcesManager.CardListAssetPathList.Clear();

			onFinish.Call();
		}

		/// <summary>
		/// Prepares each loaded card: hidden, count and new label hidden, depth raised by 20,
		/// parked in the pool at zero position, and wired so a click opens the detail dialog.
		/// </summary>
		void InitCardObj(CardDetailUI cardDetailDialog)
		{
			if (null == _cardList)
			{
				return;
			}

			foreach (var data in _cardList)
			{
				var cardObj = data.CardObj;
				if (null == cardObj)
				{
					continue;
				}

				cardObj.SetActive(false);
				var template = cardObj.GetComponent<CardListTemplate>();
				template.HideNum();
				template.ReplaceMaterialToTexture();
				template._newLabel.gameObject.SetActive(false);
				cardObj.AddComponent<BoxCollider>().size = CARDOBJECT_COLLIDER_SIZE;
				template.AddDepth(20);
				cardObj.transform.parent = _objCardPool.transform;
				cardObj.transform.localPosition = Vector3.zero;
				UIEventListener.Get(cardObj).onClick = cardDetailDialog.OnPushCardDetailOn;
			}
		}

		void UnloadResources()
		{
			if (null != _cardList)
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

			ResourcesManager.RemoveAssetGroup(_loadedResourceList);
			_loadedResourceList.Clear();
		}

		void OnDestroy()
		{
			UnloadResources();
		}

		void Show(BattlePassInfoTask task)
		{
			SetDescription(task.BattlePassGaugeInfo.CurrentLevel);
			SetAppealPoster(task.SeasonId);
			SetRewardScrollView();
		}

		void SetDescription(int level)
		{
			_labelDescription.text = Data.SystemText.Get("BattlePass_0021", new string[] { level.ToString() });
			_labelDescription.gameObject.SetActive(true);
		}

		void SetAppealPoster(int seasonId)
		{
			_textureAppealPoster.mainTexture = ResourcesManager.LoadObject(GetAppealPosterTexturePath(seasonId, true), true) as Texture;
			_textureAppealPoster.gameObject.SetActive(true);
		}

		string GetAppealPosterTexturePath(int seasonId, bool isFetch)
		{
			var assetName = string.Format("{0}_premium_pass_appeal", seasonId);
			return ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.BattlePass, isFetch);
		}

		void SetRewardScrollView()
		{
			// Ceiling division by the column size: 9 rewards give 1 + 8/4 = 3 plates, 8 give 1 +
			// 7/4 = 2; with 0 rewards, integer division gives 1 + (-1)/4 = 1 plate.
			_scrollPlateNum = 1 + (_appealRewardsList.Count - 1) / REWARD_GRID_COLUMN_SIZE;
			_rewardScrollView.SetVisiable(true);
			_rewardScrollView.CreateScrollView(_scrollPlateNum, InitializePlate);
			// Plates are centred only when they all fit inside the panel.
			if (_rewardScrollView.IsAllPlateWithinPanel())
			{
				_rewardScrollView.CenteringPlate();
			}
		}

		/// <summary>
		/// Called by the scroll view for each plate; a plate whose index is at or beyond the plate
		/// count is hidden.
		/// </summary>
		void InitializePlate(int index, GameObject plate)
		{
			if (index >= _scrollPlateNum)
			{
				plate.SetActive(false);
				return;
			}

			var script = plate.GetComponent<BattlePassAppealItemPlate>();
			// Plate index 2 takes rewards 8 to 11, and the last plate may take fewer than four.
			var rewardList = _appealRewardsList.Skip(index * REWARD_GRID_COLUMN_SIZE).Take(REWARD_GRID_COLUMN_SIZE).ToList();
			script.SetData(REWARD_GRID_COLUMN_SIZE, rewardList, _cardList, _objCardPool);
		}
	}
}
