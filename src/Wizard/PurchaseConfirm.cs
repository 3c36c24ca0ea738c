/*
 * Fills the body of a purchase confirm dialog. Every public dialog setter goes through SetPay.
 * SetPay writes the message, currency name, price and held amount, stores AfterNum as held minus
 * price, and shows only the sprite of the chosen Currency. Some setters then adjust the result:
 * item dialogs put in an icon, free dialogs hide the cost block, and card selling rewrites the
 * used amount with a plus sign. The point methods are coroutines the caller must run: they reveal
 * the point blocks and count the after value up over half a second. Any serialized reference may
 * be null, and it is then skipped.
 */
using System.Collections;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The body of a purchase confirm dialog: what is bought, its price in one currency, what the
	/// player holds of it before and after, and the card pack points the purchase adds.
	/// </summary>
	public class PurchaseConfirm : MonoBehaviour
	{
		/// <summary>
		/// Seconds the after-point label takes to count from the before value to the after value.
		/// </summary>
		private const float POINT_COUNT_UP_TIME = 0.5f;

		[SerializeField]
		private UILabel _labelMessage = null;
		[SerializeField]
		private UILabel _labelCurrencyName = null;
		[SerializeField]
		private UILabel _labelUseNum = null;
		[SerializeField]
		private UILabel _labelHaveNum = null;
		[SerializeField]
		private UILabel _labelAfterNum = null;
		[SerializeField]
		private UILabel _labelWarning = null;
		[SerializeField]
		private UISprite _spriteCrystal = null;
		[SerializeField]
		private UISprite _spriteRupy = null;
		[SerializeField]
		private UISprite _spriteRedEther = null;
		[SerializeField]
		private UISprite _spriteSpotCardPoint = null;
		[SerializeField]
		private UITexture _textureItemIcon = null;
		[SerializeField]
		private GameObject _pointRoot = null;
		[SerializeField]
		private UILabel _labelPointBefore = null;
		[SerializeField]
		private UILabel _labelPointAfter = null;
		[SerializeField]
		private GameObject _preReleasePointRoot = null;
		[SerializeField]
		private UILabel _labelPreReleasePointBefore = null;
		[SerializeField]
		private UILabel _labelPreReleasePointAfter = null;
		[SerializeField]
		private UILabel _labelPreReleasePointReset = null;
		[SerializeField]
		private GameObject _costRoot = null;
		[SerializeField]
		private GameObject _free10PacksRoot = null;

		/// <summary>The number the player holds after paying, as shown.</summary>
		public int AfterNum { get; private set; }

		/// <summary>
		/// Decides which currency sprite SetPay shows; Item shows the item texture, and None shows
		/// no sprite and no texture.
		/// </summary>
		private enum Currency
		{
			Crystal,
			Rupy,
			RedEther,
			SpotCardPoint,
			Item,
			None
		}

		/// <summary>
		/// Differs from SetGachaClystalConfirmDialog only in the text key used for the currency
		/// name.
		/// </summary>
		public void SetClystalConfirmDialog(int price, string message, int haveNum)
		{
			SetPay(Currency.Crystal, SystemText.Get("Common_0201"), message, price, haveNum);
		}

		public void SetGachaClystalConfirmDialog(int price, string message, int haveNum)
		{
			SetPay(Currency.Crystal, SystemText.Get("Nt_Common_001"), message, price, haveNum);
		}

		/// <summary>Crystals exchanged to pay the part of a pack's price the pack crystals lack.</summary>
		public void ExchangeGachaCrystalDialog(int exchangeNum, string message, int haveCrystal)
		{
			// The exchanged amount stands as the price, so AfterNum is the crystals left after the
			// exchange.
			SetPay(Currency.Crystal, SystemText.Get("Common_0201"), message, exchangeNum, haveCrystal);
			// SetPay leaves the warning label alone, so the warning set here stays.
			SetWarningText(SystemText.Get("Nt_Shop_089", exchangeNum.ToString()));
		}

		public void SetRupyConfirmDialog(int price, string message, int haveNum)
		{
			SetPay(Currency.Rupy, SystemText.Get("Common_0202"), message, price, haveNum);
		}

		public void SetTicketConfirmDialog(int price, string message, int haveNum, Texture icon)
		{
			SetPay(Currency.Item, SystemText.Get("Common_0207"), message, price, haveNum);
			SetItemIcon(icon);
		}

		/// <summary>A card set's exchange points spent for a card of the set.</summary>
		public void SetNtCardExchangeConfirmDialog(int cardSetId, int point, string message, int haveNum, Texture icon)
		{
			// The currency name is the card set's short name from master data.
			SetPay(Currency.Item, Data.Master.CardSetNameMgr.Get(cardSetId).ShortName, message, point, haveNum);
			SetItemIcon(icon);
		}

		public void SetSpotCardPointConfirmDialog(int point, string message, int haveNum)
		{
			SetPay(Currency.SpotCardPoint, SystemText.Get("Common_0206"), message, point, haveNum);
		}

		/// <summary>A price in any goods: its name comes from the goods, its icon if given.</summary>
		public void SetConfirmDialog(int price, string message, int haveNum, UserGoods.Type type, long goodsId, Texture icon = null)
		{
			// Crystal and CrystalFree both show the crystal sprite; any goods type not named here
			// falls to Item.
			Currency currency = type == UserGoods.Type.Crystal || type == UserGoods.Type.CrystalFree ? Currency.Crystal
				: type == UserGoods.Type.Rupy ? Currency.Rupy
				: type == UserGoods.Type.RedEther ? Currency.RedEther
				: type == UserGoods.Type.SpotCardPoint ? Currency.SpotCardPoint
				: Currency.Item;
			SetPay(currency, UserGoods.getUserGoodsName(type, goodsId), message, price, haveNum);
			// With a null icon SetItemIcon does nothing, so an Item currency shows whatever
			// texture the item icon already had.
			SetItemIcon(icon);
		}

		/// <summary>Crafting a card: red ether spent for it.</summary>
		public void SetCardBuy(string currencyName, int haveNum, int cost, CardParameter card)
		{
			SetPay(Currency.RedEther, currencyName, SystemText.Get("Card_0082", card.CardName), cost, haveNum);
		}

		/// <summary>Destructing a card: red ether gained from it.</summary>
		public void SetCardSell(string currencyName, int haveNum, int gain, string cardName, bool isFoil)
		{
			// The gain goes in as a negative price, so AfterNum = haveNum + gain; for example 100
			// held and 50 gained gives a price of -50 and an AfterNum of 150.
			SetPay(Currency.RedEther, currencyName, SystemText.Get(isFoil ? "Card_0084" : "Card_0083", cardName), -gain, haveNum);
			// Replaces the "-50" that SetPay wrote with "+50".
			SetLabel(_labelUseNum, "+" + gain);
		}

		public void SetFreeConfirmDialog(string message)
		{
			// Zeros give an AfterNum of 0 and no sprite, and the whole cost block is hidden in any
			// case.
			SetPay(Currency.None, string.Empty, message, 0, 0);
			if (_costRoot != null)
			{
				_costRoot.SetActive(false);
			}
		}

		public void SetFree10PacksConfirmDialog(string message, int packNum, int availableCount)
		{
			// The pack number fills the price slot and the available count fills the held slot.
			// The layout is changed only by SetFree10PacksLayout.
			SetPay(Currency.None, string.Empty, message, packNum, availableCount);
		}

		/// <summary>The free packs show how many free openings are left instead of a price.</summary>
		public void SetFree10PacksLayout()
		{
			// SetFree10PacksConfirmDialog does not touch the layout, so this call is separate.
			if (_costRoot != null)
			{
				_costRoot.SetActive(false);
			}
			if (_free10PacksRoot != null)
			{
				_free10PacksRoot.SetActive(true);
			}
		}

		public void SetWarningText(string text)
		{
			if (_labelWarning == null)
			{
				return;
			}
			// Null or empty text hides the label, so passing null clears an earlier warning.
			_labelWarning.gameObject.SetActive(!string.IsNullOrEmpty(text));
			_labelWarning.text = text;
		}

		/// <summary>The card pack points before and after the purchase, counted up.</summary>
		public IEnumerator SetCardPackPoint(int before, int after)
		{
			if (_pointRoot != null)
			{
				_pointRoot.SetActive(true);
			}
			SetLabel(_labelPointBefore, before.ToString());
			// The before value shows at once; the after label starts at before and counts up to
			// after.
			yield return CountUp(_labelPointAfter, before, after);
		}

		/// <summary>The card pack points and the prerelease points, which stop at their limit.</summary>
		public IEnumerator SetCardPackPointWithPreRelease(int before, int after, int preReleaseBefore, int preReleaseAfter, bool isReset)
		{
			if (_preReleasePointRoot != null)
			{
				_preReleasePointRoot.SetActive(true);
			}
			SetLabel(_labelPreReleasePointBefore, preReleaseBefore.ToString());
			SetLabel(_labelPreReleasePointAfter, preReleaseAfter.ToString());
			// The reset note is visible only when isReset is true.
			if (_labelPreReleasePointReset != null)
			{
				_labelPreReleasePointReset.gameObject.SetActive(isReset);
			}
			// The prerelease labels are set at once; only the card pack points count up, through
			// SetCardPackPoint.
			yield return SetCardPackPoint(before, after);
		}

		private IEnumerator CountUp(UILabel label, int from, int to)
		{
			float time = 0f;
			while (time < POINT_COUNT_UP_TIME)
			{
				time += Time.deltaTime;
				// The value grows linearly with elapsed time and is truncated. From 100 to 200
				// after 0.2 s it is 100 + (int)(100 * 0.4) = 140. Clamp01 keeps the last frame
				// from passing the target.
				int value = from + (int)((to - from) * Mathf.Clamp01(time / POINT_COUNT_UP_TIME));
				SetLabel(label, value.ToString());
				yield return null;
			}
			// Truncation can stop the loop short of the target, so the exact final value is
			// written after it.
			SetLabel(label, to.ToString());
		}

		private void SetPay(Currency currency, string currencyName, string message, int price, int haveNum)
		{
			// AfterNum goes negative when the price is above the held amount; nothing here limits
			// it.
			AfterNum = haveNum - price;
			SetLabel(_labelMessage, message);
			SetLabel(_labelCurrencyName, currencyName);
			SetLabel(_labelUseNum, price.ToString());
			SetLabel(_labelHaveNum, haveNum.ToString());
			SetLabel(_labelAfterNum, AfterNum.ToString());
			// Exactly one currency sprite stays active per call, so a dialog reused with another
			// currency hides the old sprite.
			SetActive(_spriteCrystal, currency == Currency.Crystal);
			SetActive(_spriteRupy, currency == Currency.Rupy);
			SetActive(_spriteRedEther, currency == Currency.RedEther);
			SetActive(_spriteSpotCardPoint, currency == Currency.SpotCardPoint);
			if (_textureItemIcon != null)
			{
				// For any currency other than Item this hides the item texture, even if an icon
				// was set before.
				_textureItemIcon.gameObject.SetActive(currency == Currency.Item);
			}
		}

		private void SetItemIcon(Texture icon)
		{
			// A null icon leaves the texture's state as it was, neither shown nor hidden.
			if (_textureItemIcon != null && icon != null)
			{
				_textureItemIcon.mainTexture = icon;
				_textureItemIcon.gameObject.SetActive(true);
			}
		}

		private static void SetLabel(UILabel label, string text)
		{
			if (label != null)
			{
				label.text = text;
			}
		}

		private static void SetActive(UISprite sprite, bool active)
		{
			if (sprite != null)
			{
				sprite.gameObject.SetActive(active);
			}
		}
	}
}
