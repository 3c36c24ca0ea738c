/*
 * Fills the sealed entry confirmation dialog. Init shows the icon set for the pay type and writes
 * the cost message, the held count before and after, and the item name from system text. It then
 * lists the entry's card packs. For crystal payment it chooses between paying directly and
 * exchanging the shortfall, which changes the texts and the icon.
 */
using System.Linq;
using LPCFramework;
using UnityEngine;

namespace Wizard {
#pragma warning disable CS0169
	public class SealedEntryConfirmDialog : MonoBehaviour {
		[SerializeField]
		private UISprite[] _ticketIcons;

		[SerializeField]
		private UISprite[] _rupyIcons;

		[SerializeField]
		private UISprite[] _crystalIcons;

		[SerializeField]
		private UILabel _confirmationLabel; //「チケットは 1 枚 消費します」

		[SerializeField]
		private UILabel _itemNameLabel; //「チケット」

		[SerializeField]
		private UILabel _beforeItemNumLabel; //消費前: 所持数の数字

		[SerializeField]
		private UILabel _afterItemNumLabel; //消費後: 所持数の数字

		[SerializeField]
		private UILabel _cardPackListLabel;

		[SerializeField]
		private UISprite _icon;

		private const string crystalName = "icon_crystal_s";
		private const string Nt_CaiQuan = "icon_caiquan_s";

		private bool needExchangeCaiquan;

		public void Init(SealedMyPageResponseData myPageResponseData, ArenaData.eARENA_PAY payType) {
			SetConfirmationParts(myPageResponseData.EntryData, payType);
			SetCardPackListLabel(myPageResponseData.CardPackIdList.ToArray());
		}

		private void SetConfirmationParts(ArenaEntryDataBase entryData, ArenaData.eARENA_PAY payType) {
			//各PayTypeに応じて表示の有無
			SetActiveSprites(_ticketIcons, payType == ArenaData.eARENA_PAY.Ticket);
			SetActiveSprites(_rupyIcons, payType == ArenaData.eARENA_PAY.Rupy);
			// Crystal icons serve both the Crystal and CaiQuan pay types.
			SetActiveSprites(_crystalIcons,payType == ArenaData.eARENA_PAY.Crystal || payType == ArenaData.eARENA_PAY.CaiQuan);

			int beforeItemNum = 0;
			int itemCost = 0;
			string consumeKey = string.Empty;
			string itemNameKey = string.Empty;
			string afterItemKey = string.Empty;
			int dialyKey = 0;
			// Any other pay type keeps the defaults of zero counts and empty keys.
			switch ( payType ) {
				case ArenaData.eARENA_PAY.Ticket:
					beforeItemNum = PlayerStaticData.UserTwoPickTicketNum;
					itemCost = entryData.ticketCost;
					consumeKey = "Sealed_Entry_0004_Ticket";
					itemNameKey = "Common_0114";
					afterItemKey = "Shop_0054";
					break;
				case ArenaData.eARENA_PAY.Rupy:
					beforeItemNum = PlayerStaticData.UserRupyCount;
					itemCost = entryData.rupyCost;
					consumeKey = "Sealed_Entry_0004_Rupy";
					itemNameKey = "Common_0115";
					afterItemKey = "Shop_0056";
					break;
				case ArenaData.eARENA_PAY.Crystal:
				case ArenaData.eARENA_PAY.CaiQuan:
					// True only when gacha crystals alone fall short but together with the other
					// crystals they cover the cost. For example, with a cost of 100, 30 gacha
					// crystals and 80 crystals, 110 >= 100 and 30 < 100 give true, and dialyKey
					// becomes 70.
					needExchangeCaiquan = PlayerStaticData.UserCrystalCount + PlayerStaticData.UserGachaCrystalCount >= entryData.crystalCost
						&& PlayerStaticData.UserGachaCrystalCount < entryData.crystalCost;
					itemCost = entryData.crystalCost;
					
					if(needExchangeCaiquan){
						// In the exchange case the shown counts are the other crystals. In the
						// example, before is 80 and after is 80 - 70 = 10.
						beforeItemNum = PlayerStaticData.UserCrystalCount;
						consumeKey = "Nt_Shop_089";
						dialyKey = entryData.crystalCost - PlayerStaticData.UserGachaCrystalCount;
						afterItemKey = "Shop_0055";
						itemNameKey = "Common_0201";
						_icon.spriteName = crystalName;
					}else{
						beforeItemNum = PlayerStaticData.UserGachaCrystalCount;
						consumeKey = "Nt_Shop_087";
						afterItemKey = "Shop_0054";
						itemNameKey = "Nt_Common_001";
						_icon.spriteName =Nt_CaiQuan; 
					}
					break;
			}
			SystemText systemText = Data.SystemText;
			_beforeItemNumLabel.text = beforeItemNum.ToString();
			if(needExchangeCaiquan){
				// The shortfall is passed as both format arguments of the message.
				_confirmationLabel.text = systemText.Get(consumeKey, dialyKey.ToString (), dialyKey.ToString());
				_afterItemNumLabel.text = systemText.Get(afterItemKey, (beforeItemNum - dialyKey).ToString());
			}else{
				_confirmationLabel.text = systemText.Get(consumeKey, itemCost.ToString ());
				_afterItemNumLabel.text = systemText.Get(afterItemKey, (beforeItemNum - itemCost).ToString());
			}
			_itemNameLabel.text = systemText.Get(itemNameKey);
		}

		/// <summary>
		/// Lists each distinct pack once in first-seen order. A pack seen more than once is shown
		/// with its count via Sealed_Entry_0006. For example, A, A, B gives A with 2, then B by
		/// name alone.
		/// </summary>
		private void SetCardPackListLabel(string[] cardPackIdList) {
			string[] distinctCardPackIdList = cardPackIdList.Distinct().ToArray();
			var systemText = Data.SystemText;
			_cardPackListLabel.text = systemText.Get("Sealed_Entry_0005") + "\n";
			for (int i = 0; i < distinctCardPackIdList.Length; i++) {
				string cardPackId = distinctCardPackIdList[i];
				int cardPackNum = cardPackIdList.Count(id => id == cardPackId);
				string cardPackName = Data.Master.CardSetNameMgr.Get(cardPackId).LongName;
				_cardPackListLabel.text += cardPackNum <= 1 ? cardPackName : systemText.Get("Sealed_Entry_0006", cardPackName, cardPackNum.ToString());
				_cardPackListLabel.text += "\n";
			}
			// The phantom pack name is always added last, after every listed pack.
			_cardPackListLabel.text += systemText.Get("PhantomCardPackName_long");
		}

		private static void SetActiveSprites(UISprite[] sprites, bool isActive) {
			for (int i = 0; i < sprites.Length; i++) {
				sprites[i].gameObject.SetActive(isActive);
			}
		}
	}
#pragma warning restore CS0169
}
