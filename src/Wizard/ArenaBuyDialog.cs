/*
 * Fills a purchase-confirmation panel that shows an arena entry cost paid in crystals, rupies or
 * tickets. Each public Set method shows the confirm/have sprite pair for its currency and hides
 * the other two pairs. It computes the balance left after paying, formats localized texts, and
 * hands everything to SetLabelText, which writes all five labels. One Set call is enough to fully
 * prepare an instance, and the serialized fields are used without null checks, so the prefab must
 * assign them all.
 */
using UnityEngine;

namespace Wizard
{
	public class ArenaBuyDialog : MonoBehaviour
	{
		/// <summary>
		/// Sprites come in confirm/have pairs, one pair per currency; after any Set call exactly
		/// one pair is active.
		/// </summary>
		[SerializeField]
		private UISprite	m_SpriteConfirmClystal;
		[SerializeField]
		private UISprite	m_SpriteHaveClystal;
		[SerializeField]
		private UISprite	m_SpriteConfirmRupy;
		[SerializeField]
		private UISprite	m_SpriteHaveRupy;
		[SerializeField]
		private UISprite	m_SpriteConfirmTicket;
		[SerializeField]
		private UISprite	m_SpriteHaveTicket;
		[SerializeField]
		private UILabel		m_LabelUseItemCnt;
		[SerializeField]
		private UILabel		m_LabelBuyPack;
		[SerializeField]
		private UILabel		m_LabelItemName;
		[SerializeField]
		private UILabel		m_LabelBeforeItemCnt;
		[SerializeField]
		private UILabel		m_LabelAfterItemCnt;

		public void SetClystalConfirmDialog( int useItemNum, int haveItemCnt, string arenaModeNameId )
		{
			m_SpriteConfirmClystal.gameObject.SetActive(true);
			m_SpriteHaveClystal.gameObject.SetActive(true);
			m_SpriteConfirmRupy.gameObject.SetActive(false);
			m_SpriteHaveRupy.gameObject.SetActive(false);
			m_SpriteConfirmTicket.gameObject.SetActive(false);
			m_SpriteHaveTicket.gameObject.SetActive(false);

			// Balance after paying is held minus cost, for example 500 held and 250 used gives
			// 250; nothing clamps it, so a cost above the balance gives a negative count.
			int afterItemCnt	= haveItemCnt - useItemNum;
			string useItemText = Data.SystemText.Get("Shop_0091", new string[]{useItemNum.ToString()});
			string afterItemText = Data.SystemText.Get("Shop_0055", new string[]{afterItemCnt.ToString()});

			// The item name label gets the crystal name text, while the cost and remaining texts
			// are preformatted with their numbers.
			SetLabelText(Data.SystemText.Get("Common_0201"),	useItemText, afterItemText, haveItemCnt, arenaModeNameId);
		}

		public void SetTicketConfirmDialog( int useItemNum, int haveItemCnt, string arenaModeNameId, string ticketSpriteName )
		{
			m_SpriteConfirmClystal.gameObject.SetActive(false);
			m_SpriteHaveClystal.gameObject.SetActive(false);
			m_SpriteConfirmRupy.gameObject.SetActive(false);
			m_SpriteHaveRupy.gameObject.SetActive(false);
			m_SpriteConfirmTicket.gameObject.SetActive(true);
			m_SpriteHaveTicket.gameObject.SetActive(true);

			//確認ダイアログで使用するチケットのスプライト名を指定する
			m_SpriteConfirmTicket.spriteName = ticketSpriteName;
			m_SpriteHaveTicket.spriteName = ticketSpriteName;

			// Same held-minus-cost balance as the other currencies, formatted with the
			// ticket-specific text key.
			int afterItemCnt	= haveItemCnt - useItemNum;
			string afterItemText = Data.SystemText.Get("Shop_0054", new string[]{afterItemCnt.ToString()});
			string useItemText = "";

			// The check is a case-sensitive substring test on the mode key; a match switches both
			// the item name and the cost text to the colosseum key, otherwise the common ticket
			// key is used for both.
			if(arenaModeNameId.Contains("Colosseum"))
			{
				useItemText = Data.SystemText.Get("Nt_colosseum_001", new string[]{useItemNum.ToString()});
				SetLabelText(Data.SystemText.Get("Nt_colosseum_001"), useItemText, afterItemText, haveItemCnt, arenaModeNameId);
			}
			else
			{
				useItemText = Data.SystemText.Get("Common_0114", new string[]{useItemNum.ToString()});
				SetLabelText(Data.SystemText.Get("Common_0114"), useItemText, afterItemText, haveItemCnt, arenaModeNameId);
			}

		}

		public void SetRupyConfirmDialog( int useItemNum, int haveItemCnt, string arenaModeNameId )
		{
			m_SpriteConfirmClystal.gameObject.SetActive(false);
			m_SpriteHaveClystal.gameObject.SetActive(false);
			m_SpriteConfirmRupy.gameObject.SetActive(true);
			m_SpriteHaveRupy.gameObject.SetActive(true);
			m_SpriteConfirmTicket.gameObject.SetActive(false);
			m_SpriteHaveTicket.gameObject.SetActive(false);

			int afterItemCnt	= haveItemCnt - useItemNum;
			string useItemText = Data.SystemText.Get("Shop_0090", new string[]{useItemNum.ToString()});
			string afterItemText = Data.SystemText.Get("Shop_0056", new string[]{afterItemCnt.ToString()});

			SetLabelText(Data.SystemText.Get("Common_0115"),	useItemText, afterItemText, haveItemCnt, arenaModeNameId);
		}

		/// <summary>
		/// The mode key is resolved here through the system text for the pack label; the held count
		/// is written as a raw integer, while the other labels take text formatted by the caller.
		/// </summary>
		private void SetLabelText(string itemName, string useItemNumText, string afterItemNum, int haveItemCnt, string arenaModeNameId)
		{
			SystemText systemText			= Data.SystemText;

			m_LabelUseItemCnt.text			= useItemNumText;
			m_LabelBuyPack.text				= systemText.Get(arenaModeNameId);
			m_LabelItemName.text			= itemName;
			m_LabelBeforeItemCnt.text		= haveItemCnt.ToString();
			m_LabelAfterItemCnt.text		= afterItemNum;
		}
	}
}
