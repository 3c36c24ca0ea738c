/*
 * Shows one tier of a recharge or consumption reward activity: an icon for the first reward, the
 * joined reward names, the money threshold and a claim button. isPurchase selects both the
 * threshold text and which receive task the button sends. receive_status drives the button: 1
 * makes it clickable, and a successful claim disables it and sets the status to 2.
 */
using UnityEngine;
using Cute;
using Wizard;
using Wizard.Scripts.Network.Data.TaskData.Arena;

//水晶购买充值活动奖励Item
public class NtShopCrystalBuyRewardItem : MonoBehaviour
{
	public UITexture TexItem;
	public UILabel TxtName;
	public UILabel TxtMoney;
	public GameObject BtnGet;
	
	/// <summary>
	/// rewardList must hold at least one entry, since the first one is read for the icon and the
	/// name text; a non-empty reward_img replaces the per-type icon.
	/// </summary>
	public void UpdateUI(int money, PurchaseRewardTask.PurchaseDetail.rewardInfo rewardInfo,
		bool isPurchase = true)
	{
		var rewards = rewardInfo.rewardList;
		var reward_img = rewardInfo.reward_img;
		// Icon size defaults to 172×172; sleeves narrow it to 131 wide, degrees use 200×50 and
		// skins 200×164.
		var width = 172;
		var height = 172;
		// The image name has ".png" removed before the activity asset path is built.
		if (!string.IsNullOrEmpty(reward_img))
		{
			TexItem.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>( 
				Toolbox.ResourcesManager.GetAssetTypePath(reward_img.Replace(".png", ""), ResourcesManager.AssetLoadPathType.NtActivity, true), true, false);
			TexItem.material = null;
		}
		else
		{
			switch (rewards[0].UserGoodsData.GoodsType)
			{
				case UserGoods.Type.Sleeve:
					UIManager.GetInstance().getUIBase_CardManager().SetSleeveTexture(TexItem, rewards[0].UserGoodsData.Id);
					width = 131;
					break;
				case UserGoods.Type.Emblem:
					Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TexItem, rewards[0].UserGoodsData.Id, PlayerStaticData.EmblemTexSize.M);
					break;
				case UserGoods.Type.Degree:
					Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(TexItem, (int)rewards[0].UserGoodsData.Id, PlayerStaticData.DegreeTexSize.M);
					width = 200;
					height = 50;
					break;
				case UserGoods.Type.Skin:
					TexItem.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>( 
						Toolbox.ResourcesManager.GetAssetTypePath(rewards[0].UserGoodsData.Id.ToString(), ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail, true), true, false);
					TexItem.material = null;
					width = 200;
					height = 164;
					break;
				default:
					TexItem.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>( 
						Toolbox.ResourcesManager.GetAssetTypePath(rewards[0].UserGoodsData.ThumbnailNt, ResourcesManager.AssetLoadPathType.Item, true), true, false);
					TexItem.material = null;
					break;
			}
		}

		TexItem.width = width;
		TexItem.height = height;

		var reward = rewards[0];
		// Joins all rewards with "+", e.g. A×1 and B×5 give "A×1+B×5".
		string str = string.Format("{0}×{1}", reward.UserGoodsData.Name, reward.num);
		for (int j = 1; j < rewards.Count; j++)
		{
			reward = rewards[j];
			str = string.Format("{0}+{1}×{2}", str, reward.UserGoodsData.Name, reward.num);
		}
		TxtName.text = str;
		if (isPurchase)
		{
			TxtMoney.text = Data.SystemText.Get("Nt_Shop_064", new[] {money.ToString()});
		}
		else
		{
			TxtMoney.text = Data.SystemText.Get("Nt_consume_004", new[] {money.ToString()});
		}
		
		var btn = BtnGet.GetComponent<UIButton>();
		var txtBtn = BtnGet.transform.GetChild(0).GetComponent<UILabel>();
		// Any status other than 1 disables the button; status 0 keeps the claim label, and every
		// other value shows the received label.
		if (rewardInfo.receive_status == 1)
		{
			btn.enabled = true;
			btn.SetState(UIButtonColor.State.Normal, true);
			btn.defaultColor = Color.white;
			txtBtn.color = Color.white;
			txtBtn.text = Data.SystemText.Get("Nt_Shop_067");
			//领取奖励
			UIEventListener.Get(BtnGet).onClick = (GameObject x) =>
			{
				if (isPurchase)
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
					// The purchase claim uses the activity id from PurchaseRewardTask.DetailData,
					// while the consume claim below uses the one on the shop list singleton; both
					// send this tier's money.
					var task = new PurchaseActivityReceiveTask();
					task.SetParameter(
						PurchaseRewardTask.DetailData.purchaseActivityInfo.activity_id, money);
					StartCoroutine(Toolbox.NetworkManager.Connect(task,
						(code) =>
						{
							// After a successful reply the button is disabled and the shared
							// rewardInfo is marked 2, so a later UpdateUI with the same object
							// draws it as received.
							btn.enabled = false;
							btn.SetState(UIButtonColor.State.Disabled, true);
							UIEventListener.Get(BtnGet).onClick = null;
							rewardInfo.receive_status = 2;
							txtBtn.text = Data.SystemText.Get("Mail_0021");
							txtBtn.color = Color.gray;
						}));
				}
				else
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
					var task = new ConsumeRewardReceiveTask();
					task.SetParameter(
						NtShopCrystalBuy.GetInstance().consumeRewardTask.consumeInfo.activity_id, money);
					StartCoroutine(Toolbox.NetworkManager.Connect(task,
						(code) =>
						{
							btn.enabled = false;
							btn.SetState(UIButtonColor.State.Disabled, true);
							UIEventListener.Get(BtnGet).onClick = null;
							rewardInfo.receive_status = 2;
							txtBtn.text = Data.SystemText.Get("Mail_0021");
							txtBtn.color = Color.gray;
						}, null, (int code) =>
						{
							// Only these three error codes raise an error dialog here; any other
							// code gets no handling in this callback.
							if (code==99600 || code==99601 || code==99602){
								Wizard.ErrorDialog.Dialog.Create(code);
							}
						}));
				}
			};
		}
		else
		{
			btn.enabled = false;
			btn.SetState(UIButtonColor.State.Disabled, true);
			txtBtn.color = Color.gray;
			if (rewardInfo.receive_status == 0)
			{
				txtBtn.text = Data.SystemText.Get("Nt_Shop_067");
			}
			else
			{
				txtBtn.text = Data.SystemText.Get("Mail_0021");
			}
			UIEventListener.Get(BtnGet).onClick = null;
		}
	}
}
