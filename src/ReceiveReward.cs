using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;

/// <summary>
/// The dialog of the rewards just received: one row (a copy of the row given) for each reward,
/// with its image, name and count; and the image and text of one reward for other lists.
/// </summary>
public class ReceiveReward : MonoBehaviour
{
	// reward_type of the item tickets of the item master and of the exchange tickets
	private const int REWARD_TYPE_TICKET = 4;
	private const int REWARD_TYPE_EXCHANGE_TICKET = 254;

	/// <summary>
	/// Shows the rewards in dialog, or in a new dialog of its own when none is given. Each row is
	/// a copy of receiveObject, whose NguiObjs holds the image (textures[0]) and the text
	/// (labels[0]); its images load through resourceHandler.
	/// </summary>
	public DialogBase ShowReadDialog(List<ReceivedReward> rewards, GameObject receiveObject, GameObject parent, ResourceHandler resourceHandler, DialogBase dialog = null)
	{
		if (dialog == null)
		{
			SystemText systemText = Data.SystemText;
			dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetTitleLabel(systemText.Get("Mail_0021"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
			dialog.SetButtonText(systemText.Get("System_0010"));
			dialog.SetScrollViewActive(true);
		}

		GameObject root = new GameObject("RewardList");
		dialog.AttachToScrollView(root.transform);
		UITable table = root.AddComponent<UITable>();
		table.columns = 1;
		table.pivot = UIWidget.Pivot.Top;

		if (rewards != null)
		{
			foreach (ReceivedReward reward in rewards)
			{
				GameObject row = NGUITools.AddChild(root, receiveObject);
				row.SetActive(true);
				NguiObjs objs = row.GetComponent<NguiObjs>();
				if (objs != null)
				{
					SetReward(reward.reward_type, reward.rewardUserGoodsId, reward.reward_count, objs.textures[0], objs.labels[0], resourceHandler);
				}
			}
		}
		table.Reposition();
		dialog.ScrollView.ResetPosition();
		return dialog;
	}

	/// <summary>The image and text of one reward, by the kind of reward it is.</summary>
	public static void SetReward(int rewardType, long id, int num, UITexture texture, UILabel label, ResourceHandler resourceHandler)
	{
		if (rewardType == REWARD_TYPE_TICKET)
		{
			SetTicket(id, num, texture, label, resourceHandler);
		}
		else if (rewardType == REWARD_TYPE_EXCHANGE_TICKET)
		{
			SetExchangeTicketTexture(id, num, texture, label, resourceHandler);
		}
		else
		{
			SetTexture((UserGoods.Type)rewardType, texture, resourceHandler);
			label.text = getTitle((UserGoods.Type)rewardType, id, num);
		}
	}

	/// <summary>An item ticket of the item master: its image, and its name and count.</summary>
	public static void SetTicket(long itemId, int num, UITexture texture, UILabel label, ResourceHandler resourceHandler)
	{
		Item item = Data.Master.ItemList.Find(d => d.UserGoodsId == itemId);
		if (item == null)
		{
			return;
		}
		label.text = item.name + "x" + num;
		LoadTexture(item.thumbnail, ResourcesManager.AssetLoadPathType.Item, texture, resourceHandler);
	}

	/// <summary>An exchange ticket: the image the exchange shows for it, and its name and count.</summary>
	public static void SetExchangeTicketTexture(long ticketId, long num, UITexture texture, UILabel label, ResourceHandler resourceHandler)
	{
		ZenvalorItemData item = ShopCommonUtility.GetItemDataByType(REWARD_TYPE_EXCHANGE_TICKET, ticketId);
		if (item == null)
		{
			return;
		}
		label.text = Data.SystemText.Get(item.item_name) + "x" + num;
		LoadTexture(item.thumbnail_path, ResourcesManager.AssetLoadPathType.ExchangeTicketItem, texture, resourceHandler);
	}

	/// <summary>The image of a kind of goods.</summary>
	public static void SetTexture(UserGoods.Type type, UITexture texture, ResourceHandler resourceHandler)
	{
		LoadTexture(UserGoods.GetUserGoodsImageName(type, 0, false), ResourcesManager.AssetLoadPathType.Item, texture, resourceHandler);
	}

	/// <summary>The name of goods followed by "x" and the count.</summary>
	public static string getTitle(UserGoods.Type type, long id, int num)
	{
		return UserGoods.getUserGoodsName(type, id) + "x" + num;
	}

	private static void LoadTexture(string name, ResourcesManager.AssetLoadPathType type, UITexture texture, ResourceHandler resourceHandler)
	{
		if (string.IsNullOrEmpty(name) || texture == null)
		{
			return;
		}
		string loadPath = Toolbox.ResourcesManager.GetAssetTypePath(name, type, false);
		resourceHandler.Add(loadPath, () =>
		{
			if (texture != null)
			{
				texture.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(name, type, true));
			}
		});
	}
}
