/*
 * Fills one reusable row of the ticket list from an ItemColumn: icon, name with count,
 * description, optional expiry text and a button. SetData first resets the button to active,
 * ungreyed and without handlers. A switch on the goods ID then picks the label and scene
 * transition, greying the button under maintenance or when no transition applies. Finally the
 * caller's onClick is appended unless AddNoUseItem lists the ID.
 */
using UnityEngine;
using System.Collections.Generic;

using Data = Wizard.Data;
using SceneTransition = Wizard.SceneTransition;
using GiftTransition = Wizard.GiftTransition;


public class UserTicketCountContents : MonoBehaviour
{
	/// <summary>
	/// Row data built by UserTicketCountDialog.Init; TimeLimit stays null when the item has no
	/// expiry entry.
	/// </summary>
	public struct ItemColumn
	{
		public int UserGoodsId;
        public string TimeLimit { get; set; }

        public string IconTextureName;
		
		public int PossetionNumber;

		public string unitFormat;
	}
	
	[SerializeField]
	private UIButton ButtonChangeScene;
	
	[SerializeField]
	private UILabel ButtonLabel;
	
	[SerializeField]
	private UILabel ItemNameLabel;
	
	[SerializeField]
	private UILabel InfoLabel;
	
	[SerializeField]
	private UITexture IconTexture;

    [SerializeField]
	private UILabel _timeLimitLabel;

    private const int _rainbowCardID = 79999;


    public void SetData(ItemColumn item, System.Action onClick)
	{
		int  userGoodsId = item.UserGoodsId;
		
		IconTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(item.IconTextureName, Cute.ResourcesManager.AssetLoadPathType.Item, true), true, false);    // 共通のやつが使われる想定なので、cleanup=trueだと怖い

		// unitFormat receives the goods name as {0} and the count as {1}; a format such as "{0}
		// x{1}" with 3 owned would read "Name x3".
		ItemNameLabel.text = string.Format(item.unitFormat, Wizard.UserGoods.getUserGoodsName(Wizard.UserGoods.Type.Item, item.UserGoodsId) , item.PossetionNumber.ToString());
		
		// The text key is the prefix plus the ID, so ID 5 looks up "ITI_5".
		InfoLabel.text     = Data.Master.GetItemText("ITI_" + userGoodsId);


		if (string.IsNullOrEmpty(item.TimeLimit))
		{
			_timeLimitLabel.gameObject.SetActive(false);
		}else
		{
			_timeLimitLabel.gameObject.SetActive(true);
			_timeLimitLabel.text = Data.SystemText.Get("Shop_0193", new string[] { item.TimeLimit });
		}
		
		// ボタン押下時遷移処理を登録
		UIManager.SetObjectToGrey(ButtonChangeScene.gameObject, false, true);
		// Rows are recycled by the scrolling list, so the grey state, visibility and handlers left
		// by the previous item are reset before new ones are added.
		ButtonChangeScene.gameObject.SetActive(true);
		
		ButtonChangeScene.onClick.Clear();
		switch(userGoodsId)
		{
			case 1:
				// ID 1 goes to the 2pick scene. When IsReleased is true the button always gets the
				// handler; maintenance greys it only while the mode is not released.
				bool isPermittedSealed = Data.ArenaData.SealedMyPageResponseData.IsReleased;
				if (isPermittedSealed)
				{
					ButtonLabel.text = Data.SystemText.Get("Arena_NewMode");
				}
				else
				{
					ButtonLabel.text = Data.SystemText.Get("Arena_0002");
				}

				if (
					!isPermittedSealed &&
					Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.ARENA_TWOPICK_MAINTENANCE) == true
				)
				{
					// メンテ中はボタンが出ないようする
					UIManager.SetObjectToGrey(ButtonChangeScene.gameObject, true, true);
				}
				else
				{
					ButtonChangeScene.onClick.Add(new EventDelegate(() => {
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
						var obj = new SceneTransition.TransitionData("2pick");
						SceneTransition.ChangeScene(obj, null);
					}));
				}
				break;
			// ID 2 gets the colosseum handler only outside maintenance and inside the colosseum
			// period; otherwise it is greyed.
			case 2:
				ButtonLabel.text = Data.SystemText.Get("Colosseum_0001");
				if(Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.COLOSSEUM) == true ){
					// メンテ中はボタンが出ないようする
					UIManager.SetObjectToGrey(ButtonChangeScene.gameObject, true, true);
				}
				else if(Data.ArenaData.ColosseumData.IsColosseumPeriod == true ){
					ButtonChangeScene.onClick.Add(new EventDelegate(() => {
						var obj = new SceneTransition.TransitionData("colosseum");
						SceneTransition.ChangeScene(obj, null);
					}));
				}else{
					UIManager.SetObjectToGrey(ButtonChangeScene.gameObject, true, true);
				}
				break;
			default:
				// Items in the not-started list are hidden here, and nothing later in this method
				// shows them again.
				if( Data.Load.data.UserItemNotStartList.Contains( userGoodsId ) )
				{
					ButtonChangeScene.gameObject.SetActive( false );
				}

				if (Wizard.Item.IsSpotCardBuildDeckTicket(userGoodsId))
				{
					ButtonLabel.text = Data.SystemText.Get("Shop_0200");
					// Finds the gift transition for this user item. Its first button's Status is
					// read at click time, so that entry needs at least one button.
					var buildDeckTransitionData = Data.Master.GiftTransitionList.Find(data => data._rewardType == Wizard.RewardType.USER_ITEM && data._rewardDetailId == userGoodsId);
					if (buildDeckTransitionData != null)
					{
						ButtonChangeScene.onClick.Add(new EventDelegate(() => {
							var data = new SceneTransition.TransitionData("deck_pack");
							data.Status = buildDeckTransitionData._buttons[0]._transitionData.Status;
							SceneTransition.ChangeScene(data, null);
						}));
					}
				}
				else if (Wizard.Item.IsLeaderSkinTicket(userGoodsId))
				{
					ButtonLabel.text = Data.SystemText.Get("Shop_0192");
					var leaderSkinTransitionData = Data.Master.GiftTransitionList.Find(data => data._rewardType == Wizard.RewardType.USER_ITEM && data._rewardDetailId == userGoodsId);
					if (leaderSkinTransitionData != null)
					{
						ButtonChangeScene.onClick.Add(new EventDelegate(() => {
							var data = new SceneTransition.TransitionData("leader_skin");
							data.Status = leaderSkinTransitionData._buttons[0]._transitionData.Status;
							SceneTransition.ChangeScene(data, null);
						}));
					}
				}
				else
				if (userGoodsId >= 10001)
				{
					// IDs from 10001 up open card_pack with the ID as Status, but only when a gift
					// transition exists for them. With none the button is hidden, and shop
					// maintenance greys it.
					ButtonLabel.text = Data.SystemText.Get("Mail_0022");
					if (Data.Master.GiftTransitionList.Find(data => data._rewardType == Wizard.RewardType.USER_ITEM && data._rewardDetailId == userGoodsId) != null)
					{
						if (Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.SHOP_CARDPACK_MAINTENANCE) == true )
						{
							// メンテ中はボタンが出ないようする
							UIManager.SetObjectToGrey(ButtonChangeScene.gameObject, true, true);
						}
						else
						{
							ButtonChangeScene.onClick.Add(new EventDelegate(() => {
								var data = new SceneTransition.TransitionData("card_pack");
								data.Status = userGoodsId;
								SceneTransition.ChangeScene(data, null);
							}));
						}
					}
					else
					{
						ButtonChangeScene.gameObject.SetActive(false);
					}
				}
				break;
		}

		// ID 79999 passes the card_pack branch above but is in this list, so it is greyed and
		// never gets the caller's onClick.
		List<int> noUseGoodsId = new List<int>();

		AddNoUseItem(ref noUseGoodsId);

		if(noUseGoodsId.Contains(userGoodsId) == true)
		{
			UIManager.SetObjectToGrey(ButtonChangeScene.gameObject, true, true);

		}
		else
		{
			// Added after any scene-change delegate. A tap changes scene first, then runs the
			// caller's action, which in the dialog closes it.
			ButtonChangeScene.onClick.Add(new EventDelegate(() => {

				Cute.EventExtension.Call(onClick);
			}));

		}


	}

	/// <summary>
	/// 使わないものを書いたIDをここにも記入すれば使えないそうです。
	/// </summary>
	private void AddNoUseItem(ref List<int> noUseGoodsId)
	{
		
		noUseGoodsId.Add(_rainbowCardID);
	}
}
