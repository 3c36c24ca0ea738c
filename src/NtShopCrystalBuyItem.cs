/*
 * Fills one row of the crystal shop list from an NtProduct and wires up its buttons. updateItem
 * takes one of two paths. The product whose id matches the month card goods id gets the
 * open-month-card button and a text built from MonthCardInfoTask data. Every other product gets a
 * buy button, whose click opens either the NS dialog from CreateShopNs or a confirmation dialog.
 * Both paths read the product's goods info in PurchaseRewardTask.DetailData for their reward
 * texts, and both dialogs lead to StartPayment, which pays through UnisdkMgr or, when real pay is
 * off, sends a dummy payment task.
 */
using System;
using UnityEngine;
using BrivoRix.Unity3d;
using Wizard;
using Wizard.Scripts.Network.Data.TaskData.Arena;

//水晶购买列表Item
public class NtShopCrystalBuyItem : MonoBehaviour {
	public UISprite spIcon;
	public UISprite spIconSmall;
	public UILabel txtName;
	public UILabel txtNum;
	public UILabel txtDes;
	public UILabel txtPrice;
	public GameObject btnBuy;
	public GameObject btnOpenMonthCard;
	public UILabel txtOpenMonthCard;
	public UILabel txtActivityDes;
	public GameObject btnGoWebView;
	/// <summary>
	/// Set by updateItem and read later by StartPayment and CreateShopNs's callback, so payment
	/// uses the product last shown in this row.
	/// </summary>
	private NtProduct myProduct;
	private NtShopCrystalBuy mainScript;
	/// <summary>
	/// Prefab that CreateShopNs copies for each NS purchase dialog.
	/// </summary>
	public NtShopNs ntShopNs;

	/// <summary>
	/// Stores the owning list so dialogs can hide and restore its AnimateObj; it must run before
	/// any button in this row is clicked, since every handler uses mainScript.
	/// </summary>
	public void init(NtShopCrystalBuy script){
		mainScript = script;
	}

	public void updateItem (NtProduct product,int index,bool is_ns) {
		myProduct = product;
		// A product counts as the month card only when its id equals the goods id in the shared
		// month card info; that path swaps the buy button for the open button.
		if(MonthCardInfoTask.monthCardInfo.goods_id.Equals(myProduct.id))
		{
			btnBuy.SetActive(false);
			btnOpenMonthCard.SetActive(true);	
			UIEventListener.Get(btnOpenMonthCard).onClick = (GameObject obj) =>
			{
				DialogBase dialog = UIManager.GetInstance().CreateShopMonthCard();
				mainScript.AnimateObj.SetActive(false);
				// Shows the list animation object again, hidden just above, when the month card
				// dialog closes.
				dialog.OnClose = () => {
					mainScript.AnimateObj.SetActive(true);
				};
			};
			txtOpenMonthCard.text = Data.SystemText.Get("Nt_Shop_084");
			MonthCardInfoTask.MonthCardInfo info = MonthCardInfoTask.monthCardInfo;
			var leftDays = info.left_days;
			// A left_days of zero or more shows the remaining days; a negative value falls through
			// to describing what the card grants.
			if (leftDays >= 0)
			{
				txtDes.text = Data.SystemText.Get("Nt_Shop_034",new string[]{"[F9C63D]" + leftDays,});
			}
			else
			{
				var crystal = info.gift_crystal;
				var ether = info.gift_ether;
				var days = info.reward_days;
				var gold = info.gold_per_day;
				var dailyEther = info.ether_per_day;
				var des = Data.SystemText.Get("Nt_Shop_035");
				// Each grant is added only when positive. The ether part always ends in a comma,
				// while the gold part adds one only if daily ether follows, e.g. gold 100 with
				// daily ether 0 leaves no comma after gold.
				if (crystal > 0)
				{
					des += crystal + Data.SystemText.Get("Common_0201");
				}
				if (ether > 0)
				{
					des += ether + Data.SystemText.Get("Common_0205") + "，";
				}
				des += Data.SystemText.Get("Nt_Shop_038",new string[]{days.ToString()});
				if (gold > 0)
				{
					des += gold + Data.SystemText.Get("Common_0115");
					if (dailyEther > 0)
					{
						des += "，";
					}
				}
				if (dailyEther > 0)
				{
					des += dailyEther + Data.SystemText.Get("Common_0205");
				}
				if(info.glow_chip_per_day > 0 ){
					des += info.glow_chip_per_day + Data.SystemText.Get("Nt_Item_101");
				}
				txtDes.text = des;
			}
			// Every path in this block clears the web-view button's collider and click handler;
			// only the sprite and the activity text differ.
			if (PurchaseRewardTask.DetailData != null)
			{
				if(PurchaseRewardTask.DetailData.goodsInfoDic.ContainsKey(product.id))
				{
					var goodsInfo = PurchaseRewardTask.DetailData.goodsInfoDic[product.id];
					var rewardList = goodsInfo.reward;
					// Bonus rewards show while uses remain or when the limit is negative, which is
					// taken as no limit: times_limit 3 and current_times 1 leave 2, so they show;
					// times_limit -1 always shows.
					var canReceive = goodsInfo.times_limit - goodsInfo.current_times;
					if (rewardList.Count > 0 && (canReceive > 0 || goodsInfo.times_limit < 0))
					{
						var reward = rewardList[0];
						// Joins the rewards as name×num with commas, e.g. two entries give
						// "A×2,B×1", then fills Nt_Shop_065 with that list.
						string str = string.Format("{0}×{1}", reward.UserGoodsData.Name, reward.num);
						for (int j = 1; j < rewardList.Count; j++)
						{
							reward = rewardList[j];
							str = string.Format("{0},{1}×{2}", str, reward.UserGoodsData.Name, reward.num);
						}
						txtActivityDes.text = Data.SystemText.Get("Nt_Shop_065", new[] {str});
						// Only a month card with rewards still to give gets the special thumbnail.
						spIcon.spriteName = "thumbnail_monthcard_special";
					btnGoWebView.GetComponent<BoxCollider>().enabled = false;
					UIEventListener.Get(btnGoWebView).onClick = null;
					}
					else
					{
						spIcon.spriteName = "thumbnail_monthcard";
						txtActivityDes.text = "";
						btnGoWebView.GetComponent<BoxCollider>().enabled = false;
                        UIEventListener.Get(btnGoWebView).onClick = null;
                    }
				}
				else
				{
					spIcon.spriteName = "thumbnail_monthcard";
					txtActivityDes.text = "";
					btnGoWebView.GetComponent<BoxCollider>().enabled = false;
                    UIEventListener.Get(btnGoWebView).onClick = null;
                }
			}
			else
			{
				spIcon.spriteName = "thumbnail_monthcard";
				txtActivityDes.text = "";
				btnGoWebView.GetComponent<BoxCollider>().enabled = false;
				UIEventListener.Get(btnGoWebView).onClick = null;
			}
			
			// The month card row's count shows the one-time gift crystals, not a per-day amount.
			txtNum.text = Data.SystemText.Get("Common_0201") + "x" + info.gift_crystal;
		}
		else
		{
			btnGoWebView.GetComponent<BoxCollider>().enabled = false;
			UIEventListener.Get(btnGoWebView).onClick = null;
			if(index>6) index=6;
			string spriteName="thumbnail_crystal_0";
			// The icon suffix comes from the SpriteID column of the loaded shop table, e.g.
			// SpriteID 3 gives "thumbnail_crystal_03"; products missing from the table keep
			// "thumbnail_crystal_0".
			if(NtShopItemInfo.NtShopItemInfoDic.ContainsKey(product.id))
			{
				spriteName= spriteName + NtShopItemInfo.NtShopItemInfoDic[product.id].SpriteID; //用于扩充的管理配置表
			}
			
			spIcon.spriteName= spriteName;
			btnBuy.SetActive(true);
			btnOpenMonthCard.SetActive(false);
			UIEventListener.Get(btnBuy).onClick = (GameObject obj) =>
			{
				// On the NS path nothing opens when the product has no goods info; the dialog that
				// is created is stored on the list singleton.
				if(is_ns)
				{
					if(PurchaseRewardTask.DetailData!=null &&PurchaseRewardTask.DetailData.goodsInfoDic.ContainsKey(product.id))
					{
						var goods_info = PurchaseRewardTask.DetailData.goodsInfoDic[product.id];
						NtShopCrystalBuy.GetInstance().nsDialog = CreateShopNs(goods_info);
					}
				}
				else
				{
					DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
					dialog.SetTitleLabel(Data.SystemText.Get("Dia_BuyCrystal_004_Title"));
					dialog.SetText(Data.SystemText.Get("Shop_0017", new[]{product.name}),false);
					dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
					dialog.SetButtonText(Data.SystemText.Get("Dia_BuyCrystal_004_Button"), null, null, null);
					// The dialog is given StartPayment and CancelPayment by name, so renaming
					// either method means changing these strings too.
					dialog.SetReturnMsg(gameObject, "StartPayment", "CancelPayment", "", "", "");
					dialog.SetPanelDepth(4000);
					mainScript.AnimateObj.SetActive(false);
					dialog.OnClose = () => {
						mainScript.AnimateObj.SetActive(true);
					};
				}
			};

			if (PurchaseRewardTask.DetailData != null)
			{
				if(PurchaseRewardTask.DetailData.goodsInfoDic.ContainsKey(product.id))
				{
					var goodsInfo = PurchaseRewardTask.DetailData.goodsInfoDic[product.id];
					txtNum.text = Data.SystemText.Get("Common_0201") + "×" + goodsInfo.crystal_num;
					var remain = goodsInfo.purchase_reward_repeat;
					var reward = goodsInfo.purchase_reward;
					// The purchase bonus shows only when it is positive and remain is not zero; a
					// positive remain appends its count through Nt_Shop_032, and a negative one
					// shows the bonus without a count.
					if (reward > 0 && remain != 0)
					{
						var des = Data.SystemText.Get("Nt_Shop_031") + "×" + reward;
						if (remain > 0)
						{
							des += " " + Data.SystemText.Get("Nt_Shop_032", new[] {remain.ToString()});
						}
						txtDes.text = des;
					}
					else
					{
						txtDes.text = "";
					}
					
					var rewardList = goodsInfo.reward;
					var canReceive = goodsInfo.times_limit - goodsInfo.current_times;
					if (rewardList.Count > 0 && (canReceive > 0 || goodsInfo.times_limit < 0))
					{
						var rewardEntry = rewardList[0];
						string str = string.Format("{0}×{1}", rewardEntry.UserGoodsData.Name, rewardEntry.num);
						for (int j = 1; j < rewardList.Count; j++)
						{
							rewardEntry = rewardList[j];
							str = string.Format("{0},{1}×{2}", str, rewardEntry.UserGoodsData.Name, rewardEntry.num);
						}
						txtActivityDes.text = Data.SystemText.Get("Nt_Shop_065", new[] {str});
					}
					else
					{
						txtActivityDes.text = "";
					}
					// For NS items this replaces the bonus text set above, so it must stay after
					// that step.
					if(is_ns)
					{
						txtDes.text = Data.SystemText.Get("Nt_Shop_097") + Data.SystemText.Get("Nt_Shop_098") + "，" + Data.SystemText.Get("Nt_Shop_099");
					}
				}
				else
				{
					// Without goods info the row shows no count or descriptions, only name and
					// price.
					txtNum.text = "";
					txtDes.text = "";
					txtActivityDes.text = "";
				}
			}
			else
			{
				txtNum.text = "";
				txtDes.text = "";
				txtActivityDes.text = "";
			}
		}
		
		// Name and price are set on both paths.
		txtName.text = product.name;
		txtPrice.text = product.displayPrice + Data.SystemText.Get("Nt_Shop_033");
	}

	private void StartPayment()
	{
		// Real pay hides the list animation and hands the product id to the SDK; otherwise a dummy
		// payment task is sent.
		if (UnisdkMgr.GetInstance().IsRealPay)
		{
			mainScript.AnimateObj.SetActive(false);
			UnisdkMgr.GetInstance().Pay(myProduct.id);
		}
		else
		{
			UnisdkMgr.GetInstance().Log("发起假支付...");
			
			var task = new PaymentDummyTask();
			var crystalNum = 0;
			// The dummy task sends the product's crystal_num, or 0 when no goods info exists for
			// it.
			if (PurchaseRewardTask.DetailData != null && PurchaseRewardTask.DetailData.goodsInfoDic.ContainsKey(myProduct.id))
			{
				crystalNum = PurchaseRewardTask.DetailData.goodsInfoDic[myProduct.id].crystal_num;
			}
			task.SetParameter(crystalNum);
			
			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (x) =>
			{
				var dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetTitleLabel(Data.SystemText.Get("Dia_BuyCrystal_004_Button"));
				// Looks the product up again through NtOrderInfo by the stored id, to put its name
				// twice into the success message.
				var product = NtOrderInfo.getProduct(myProduct.id);
				String message = Data.SystemText.Get("Nt_Shop_018", new[] {product.name, product.name});
				dialog.SetText(message,false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				dialog.SetPanelDepth(4000);
				mainScript.AnimateObj.SetActive(false);
				dialog.OnClose = () => {
					mainScript.AnimateObj.SetActive(true);
				};
			}));
		}
	}
	
	/// <summary>
	/// Runs when cancel is chosen in the confirmation dialog and restores the animation hidden when
	/// it opened.
	/// </summary>
	private void CancelPayment()
	{
		mainScript.AnimateObj.SetActive(true);
	}

	/// <summary>
	/// Makes a new copy of the ntShopNs prefab, embeds it as the body of a medium close dialog at
	/// depth 2500, and passes a callback so the copy's confirm runs StartPayment for myProduct; the
	/// caller keeps the returned dialog.
	/// </summary>
	public DialogBase CreateShopNs(PurchaseRewardTask.PurchaseDetail.goods_info goodsInfo){
		var shopNs = (NtShopNs)UnityEngine.Object.Instantiate(ntShopNs);
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetTitleLabel(Data.SystemText.Get("Nt_Shop_093"));
		dialog.SetTextAlignment (NGUIText.Alignment.Center);
		dialog.SetSize (DialogBase.Size.M);
		dialog.SetObj (shopNs.gameObject);
		dialog.SetPanelDepth(2500);
		shopNs.Init (goodsInfo, delegate() {
			StartPayment();
		});
		return dialog;
	}
}
