/*
 * Fills a purchase dialog for the friend-recruit gift bundle. It shows the player's crystal
 * balance and the bundle cost, and enables the purchase button only when the balance covers the
 * cost. It then adds one grid entry for each reward. Each entry's icon loads asynchronously and is
 * applied in a callback once loading ends. Every icon path requested is appended to the caller's
 * list without duplicates.
 */
using System;
using System.Collections.Generic;
using static Cute.Toolbox;
using Zenvalor;
using UnityEngine;
using Wizard;
using Wizard.Scripts.Network.Data;

public class DialogSelectBuyRecruitGift : MonoBehaviour
{
    [SerializeField]
	private UILabel _haveNum;
    [SerializeField]
	private UILabel _costNum;
    [SerializeField]
	private UILabel _btnLabel;
    [SerializeField]
	private GameObject _purchaseBtn;
    [SerializeField]
	private UIGrid _scrollView;
    [SerializeField]
	private GameObject _giftItem;

	/// <summary>
	/// loadedList belongs to the caller and is only added to here. purchaseCall runs on each click
	/// of the purchase button, and only when the button was enabled.
	/// </summary>
	public void Init(List<string> loadedList, Action purchaseCall)
	{
		_haveNum.text = PlayerStaticData.UserCrystalCount.ToString();
		_costNum.text = global::Wizard.Data.NtFriendRecruitActivityInfo.recruitGiftData.Cost.ToString();
		_btnLabel.text = SystemText.Get("Nt_Shop_051");
		// A balance strictly less than the cost greys the button and leaves its click handler
		// unset. A balance equal to the cost, e.g. 300 against 300, takes the else branch and can
		// buy.
		if (PlayerStaticData.UserCrystalCount < global::Wizard.Data.NtFriendRecruitActivityInfo.recruitGiftData.Cost)
		{
			UIManager.SetObjectToGrey(_purchaseBtn, true, true);
		}
		else
		{
			UIEventListener.Get(_purchaseBtn).onClick = delegate
			{
				purchaseCall();
			};
		}
		List<Wizard.Scripts.Network.Data.TaskData.Arena.Reward> reward_list = global::Wizard.Data.NtFriendRecruitActivityInfo.recruitGiftData.reward_list;
		for (int i = 0; i < reward_list.Count; i++)
		{
			// The load callbacks run after the loop has moved on, so they read this per-iteration
			// copy. If they read i instead, they would all see its final value.
			int index = i;
			GameObject gameObject = NGUITools.AddChild(_scrollView.gameObject, _giftItem);
			gameObject.SetActive(value: true);
			NguiObjs item = gameObject.GetComponent<NguiObjs>();
			item.labels[0].text = reward_list[i].UserGoodsData.Name;
			item.labels[1].text = "x" + reward_list[i].num;
			string iconPath;
			// Emblems, degrees and sleeves pass the id to their own texture setters. Lottery
			// tickets and all other types assign a texture loaded from the built path directly.
			switch (reward_list[i].UserGoodsData.GoodsType)
			{
			case Wizard.UserGoods.Type.Emblem:
				iconPath = ResourcesManager.GetAssetTypePath(reward_list[i].UserGoodsData.Id.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M, false);
				StartCoroutine(ResourcesManager.LoadAssetAsync(iconPath, delegate
				{
					global::Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(item.textures[0], reward_list[index].UserGoodsData.Id, PlayerStaticData.EmblemTexSize.M, null);
				}));
				break;
			case Wizard.UserGoods.Type.Degree:
				iconPath = ResourcesManager.GetAssetTypePath(reward_list[i].UserGoodsData.Id.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_M, false);
				StartCoroutine(ResourcesManager.LoadAssetAsync(iconPath, delegate
				{
					global::Wizard.Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(item.textures[0], (int)reward_list[index].UserGoodsData.Id, PlayerStaticData.DegreeTexSize.M, null);
				}));
				break;
			case Wizard.UserGoods.Type.Sleeve:
				iconPath = ResourcesManager.GetAssetTypePath(reward_list[i].UserGoodsData.Id.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture, false);
				StartCoroutine(ResourcesManager.LoadAssetAsync(iconPath, delegate
				{
					UIManager.GetInstance().getUIBase_CardManager().SetSleeveTexture(item.textures[0], reward_list[index].UserGoodsData.Id);
				}));
				break;
			case Wizard.UserGoods.Type.LotteryTicket:
			{
				string combinedName = ShopCommonUtility.GetExchangeTexName(ExchangeListTable.ListType.EventTab, reward_list[i].UserGoodsData.Id, ShopCommonUtility.TexType.thumbnail);
				iconPath = ResourcesManager.GetAssetTypePath(combinedName, Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem, false);
				StartCoroutine(ResourcesManager.LoadAssetAsync(iconPath, delegate
				{
					item.textures[0].mainTexture = ResourcesManager.LoadObject<Texture>(ResourcesManager.GetAssetTypePath(combinedName, Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem));
				}));
				break;
			}
			default:
			{
				string filename = reward_list[i].UserGoodsData.Thumbnail;
				iconPath = ResourcesManager.GetAssetTypePath(filename, Cute.ResourcesManager.AssetLoadPathType.Item, false);
				StartCoroutine(ResourcesManager.LoadAssetAsync(iconPath, delegate
				{
					item.textures[0].mainTexture = ResourcesManager.LoadObject<Texture>(ResourcesManager.GetAssetTypePath(filename, Cute.ResourcesManager.AssetLoadPathType.Item));
				}));
				break;
			}
			}
			// One asset can back several rewards, so its path is recorded only once.
			if (!loadedList.Contains(iconPath))
			{
				loadedList.Add(iconPath);
			}
		}
	}
}
