/*
 * Claims the monthly card rewards and reports them in a dialog, then overwrites the cached
 * currency totals. Parse acts only when base.Parse returns 1. It walks total_receive_count_list
 * and builds one message from a lead text followed by each reward's amount and name. After that it
 * stores the crystal, red ether and rupy totals from the response and refreshes the crystal count
 * on my-page.
 */
using Cute;
using LitJson;
using Wizard.UI;

namespace Wizard
{
	public class MonthCardRecieveTask : NetworkTask
	{
		private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.MonthCardRecieve;

		public override string Url
		{
			get
			{
				return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
			}
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}
			JsonData jsonData = ResponseData["data"]["total_receive_count_list"];
			// The dialog is built only when rewards were returned; the totals below are updated
			// either way.
			if (jsonData.Count > 0)
			{
				string text = Data.SystemText.Get("Nt_Shop_053");
				for (int i = 0; i < jsonData.Count; i++)
				{
					ReceivedReward receivedReward = new ReceivedReward(jsonData[i]);
					UserGoods.Type reward_type = (UserGoods.Type)receivedReward.reward_type;
					// A full-width comma goes before every entry except the first, so entries read
					// as amount-name pairs joined by commas.
					if (i > 0)
					{
						text += "，";
					}
					// The amount comes first, then the name text for its type. For example, 50 of
					// type Crystal appends "50" followed by the Common_0201 text.
					text += receivedReward.reward_count;
					// Types not listed in this switch append only their amount, with no name.
					switch (reward_type)
					{
					case UserGoods.Type.RedEther:
						text += Data.SystemText.Get("Common_0205");
						break;
					case UserGoods.Type.Crystal:
						text += Data.SystemText.Get("Common_0201");
						break;
					case UserGoods.Type.Rupy:
						text += Data.SystemText.Get("Common_0115");
						break;
					case UserGoods.Type.Skin:
					{
						int skinId = (int)receivedReward.rewardUserGoodsId;
						ClassCharacterMasterData charaPrmBySkinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(skinId);
						// Skin rewards are named by the character that owns the skin.
						text += charaPrmBySkinId.chara_name;
						break;
					}
					case UserGoods.Type.LotteryTicket:
					{
                        // Only a LotteryTicket whose goods id equals glowChipItemId also raises
                        // the cached glow chip count; other tickets are just named in the text.
                        int glowChipItemId = 101;
						text += UserGoods.getUserGoodsName(reward_type, receivedReward.rewardUserGoodsId);
						if (receivedReward.rewardUserGoodsId == glowChipItemId)
						{
							Data.MyPage.data.userGlowChipNum += receivedReward.reward_count;
						}
						break;
					}
					}
				}
				DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
				dialogBase.SetSize(DialogBase.Size.M);
				dialogBase.SetTitleLabel(Data.SystemText.Get("Nt_Shop_037"));
				dialogBase.SetText(text, false);
				dialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				dialogBase.SetPanelDepth(4000);
				dialogBase.onPushButton1 = delegate
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				};
			}
			// These totals replace the cached values, and only the crystal label on my-page is
			// refreshed here.
			JsonData userCrystalCount = ResponseData["data"]["user_crystal_count"];
			Data.Load.data._userCrystalCount.total_crystal = userCrystalCount["total_crystal"].ToInt();
			Data.Load.data._userCrystalCount.red_ether = userCrystalCount["red_ether"].ToInt();
			Data.Load.data._userCrystalCount.rupy = userCrystalCount["rupy"].ToInt();
			MyPageMenu.Instance.UpdateCrystalCount();
			return result;
		}

		private void Log(string msg)
		{
		}
	}
}
