using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard
{
	/// <summary>
	/// The content of a reward dialog: the rewards added, each with its image, name and count,
	/// laid out in a grid once EndCreate is called. A card reward opens the card's details
	/// when tapped, given a card detail view.
	/// </summary>
	public class RewardBase : MonoBehaviour
	{
		public const string PREFAB_NAME = "RewardDialog";

		private class RewardEntry
		{
			public UserGoods.Type Type;
			public long Id;
			public int Num;
		}

		[SerializeField]
		private UIGrid _grid;
		[SerializeField]
		private NguiObjs _itemPrefab;
		[SerializeField]
		private UILabel _titleLabel;
		[SerializeField]
		private GameObject _specialTitleObj;
		[SerializeField]
		private UILabel _rewardLabel;
		[SerializeField]
		private GameObject _myPageLayerCamera;

		private readonly List<RewardEntry> _rewardList = new List<RewardEntry>();
		private readonly List<string> _loadPathList = new List<string>();
		private CardDetailUI _cardDetailUI;

		public void AddReward(UserGoods.Type type, long id, int num)
		{
			_rewardList.Add(new RewardEntry { Type = type, Id = id, Num = num });
		}

		public void AddReward(ReceivedReward reward)
		{
			AddReward((UserGoods.Type)reward.reward_type, reward.rewardUserGoodsId, reward.reward_count);
		}

		public void AddReward(Reward reward)
		{
			AddReward(reward.UserGoodsData.GoodsType, reward.UserGoodsData.Id, reward.num);
		}

		/// <summary>
		/// The rewards of the story chapter being played.
		/// </summary>
		public void AddStoryReward()
		{
			StoryInfoData story = AreaSelectUI.SelectStoryInfoData;
			if (story == null || story.reward == null)
			{
				return;
			}
			foreach (StoryInfoData.StoryReward reward in story.reward)
			{
				AddReward((UserGoods.Type)reward.reward_type, reward.RewardUserGoodsId, reward.reward_number);
			}
		}

		/// <summary>
		/// Adds the rewards and shows them.
		/// </summary>
		public void SetRewardList(List<ReceivedReward> rewards)
		{
			if (rewards != null)
			{
				foreach (ReceivedReward reward in rewards)
				{
					AddReward(reward);
				}
			}
			EndCreate();
		}

		public void SetTitleLabel(bool isSpecial, string text)
		{
			_titleLabel.text = text;
			_specialTitleObj.SetActive(isSpecial);
		}

		/// <summary>
		/// Shows or hides the text that the rewards were added to what the player holds.
		/// </summary>
		public void SetActiveRewardLabel(bool isActive)
		{
			_rewardLabel.gameObject.SetActive(isActive);
		}

		public void SetActiveMyPageLayerCamera(bool isActive)
		{
			_myPageLayerCamera.SetActive(isActive);
		}

		public void SetCardDetailUI(CardDetailUI cardDetailUI)
		{
			_cardDetailUI = cardDetailUI;
		}

		/// <summary>
		/// Builds an item for every reward added, then loads their images.
		/// </summary>
		public void EndCreate()
		{
			_itemPrefab.gameObject.SetActive(false);
			foreach (RewardEntry reward in _rewardList)
			{
				NguiObjs item = NGUITools.AddChild(_grid.gameObject, _itemPrefab.gameObject).GetComponent<NguiObjs>();
				item.gameObject.SetActive(true);
				item.labels[0].text = UserGoods.getUserGoodsName(reward.Type, reward.Id);
				item.labels[1].text = "x" + reward.Num;
				if (reward.Type == UserGoods.Type.Card && _cardDetailUI != null)
				{
					int cardId = (int)reward.Id;
					UIEventListener.Get(item.gameObject).onClick = _ => _cardDetailUI.ShowCardDetail(cardId);
				}
			}
			_grid.Reposition();
			StartCoroutine(LoadTextures());
		}

		private string GetTexturePath(RewardEntry reward)
		{
			if (reward.Type == UserGoods.Type.Sleeve)
			{
				return Toolbox.ResourcesManager.GetAssetTypePath(reward.Id.ToString(), ResourcesManager.AssetLoadPathType.SleeveTexture);
			}
			return Toolbox.ResourcesManager.GetAssetTypePath(UserGoods.GetUserGoodsImageName(reward.Type, reward.Id, false), ResourcesManager.AssetLoadPathType.Item);
		}

		private IEnumerator LoadTextures()
		{
			List<string> paths = new List<string>();
			foreach (RewardEntry reward in _rewardList)
			{
				paths.Add(GetTexturePath(reward));
			}
			_loadPathList.AddRange(paths);
			yield return Toolbox.ResourcesManager.LoadAssetGroupAsync(paths);
			List<Transform> items = _grid.GetChildList();
			for (int i = 0; i < items.Count && i < paths.Count; i++)
			{
				NguiObjs item = items[i].GetComponent<NguiObjs>();
				item.textures[0].mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(paths[i], false, false);
			}
		}

		private void OnDestroy()
		{
			if (_loadPathList.Count > 0 && Toolbox.ResourcesManager != null)
			{
				Toolbox.ResourcesManager.RemoveAssetGroup(_loadPathList);
				_loadPathList.Clear();
			}
		}

		/// <summary>
		/// The plainest prefab: a panel with the grid, the item to copy (image, name, count),
		/// the titles, the added text and the camera of the my page layer.
		/// </summary>
		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject(PREFAB_NAME);
			root.AddComponent<UIPanel>();
			RewardBase reward = root.AddComponent<RewardBase>();
			UIGrid grid = PrefabBuilder.Child<UIGrid>(root, "Grid");
			NguiObjs item = PrefabBuilder.Child<NguiObjs>(root, "Item");
			item.gameObject.AddComponent<BoxCollider>();
			item.textures = new UITexture[] { PrefabBuilder.Texture(item.gameObject, "Icon") };
			item.labels = new UILabel[] { PrefabBuilder.Label(item.gameObject, "Name"), PrefabBuilder.Label(item.gameObject, "Num") };
			item.gameObject.SetActive(false);
			GameObject special = PrefabBuilder.Child(root, "SpecialTitle");
			special.SetActive(false);
			GameObject camera = PrefabBuilder.Child(root, "MyPageLayerCamera");
			camera.AddComponent<Camera>();
			camera.SetActive(false);
			PrefabBuilder.Set(reward, "_grid", grid);
			PrefabBuilder.Set(reward, "_itemPrefab", item);
			PrefabBuilder.Set(reward, "_titleLabel", PrefabBuilder.Label(root, "Title"));
			PrefabBuilder.Set(reward, "_specialTitleObj", special);
			PrefabBuilder.Set(reward, "_rewardLabel", PrefabBuilder.Label(root, "RewardLabel"));
			PrefabBuilder.Set(reward, "_myPageLayerCamera", camera);
			return root;
		}
	}
}
