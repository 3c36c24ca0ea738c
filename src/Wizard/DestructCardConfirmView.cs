/*
 * Shows a confirmation for dismantling a set of cards. Init keeps only the cards whose master data
 * allows dismantling, fills the pager and wires the dialog's first button to the dismantle
 * request. When the pager reports it is ready, the labels show the red ether gain and the balance
 * before and after. The dismantle runs through CardMake, whose sell callback closes the loading
 * overlay and then fires the caller's completion action.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	public class DestructCardConfirmView : MonoBehaviour
	{
		[SerializeField] private CardSelectListConfirmPagerView _cardListView = null;
		[SerializeField] private UILabel _labelExplain_1 = null;
		[SerializeField] private UILabel _labelExplain_2 = null;
        [SerializeField] protected UILabel _labelBeforeRedetherNum = null;
        [SerializeField] protected UILabel _labelAfterRedetherNum = null;

		private System.Action _onDestructCardAllCallback = null;
		protected DialogBase _dialog = null;

		/// <summary>
		/// Maps card id to copy count and holds only dismantlable cards; both the gain total and
		/// the dismantle request read this map.
		/// </summary>
		private Dictionary<int, int> _dictDestructCardIdNum = new Dictionary<int, int>();

		private CardMake _cardMake;
		private IFormatBehavior _formatBehavior;

		public void Init(CardMake cardMake, Dictionary<int, int> cardIdDict, CardDetailUI cardDetailUI, DialogBase dialog, System.Action callback, System.Action onDestructALL, IFormatBehavior formatBehavior)
		{
			_cardMake = cardMake;
			_dialog = dialog;
			_formatBehavior = formatBehavior;
			_dialog.SetButtonDelegate(StartDestructAllCard, null, null, null, null);
			_onDestructCardAllCallback = onDestructALL;

			foreach (KeyValuePair<int, int> pair in cardIdDict)
			{
                // Cards flagged IsNotCraftDestruct are left out here, so they add no red ether and
                // are never sent to be dismantled.
                if (CardMaster.GetInstance(_formatBehavior.CardMasterId).GetCardParameterFromId(pair.Key).IsNotCraftDestruct != true)
				{
					_dictDestructCardIdNum.Add(pair.Key, pair.Value);
				}
			}

			// The pager receives the unfiltered map. The labels, close handler and caller callback
			// are set only after it finishes initializing.
			_cardListView.Init(cardIdDict, cardDetailUI, () =>
			{
				UpdateExplainText();
				_dialog.OnClose = _cardListView.OnCloseView;
				Cute.EventExtension.Call(callback);
			}, CardMaster.CardMasterId.Default);
		}

		private void UpdateExplainText()
		{
			int giftRedetherNum = CalculateTotalGetRedetherNum();
			int beforeRedetherNum = PlayerStaticData.UserRedEtherCount;
			Wizard.SystemText sysText = Data.SystemText;

			_labelExplain_1.text = sysText.Get("Dia_DestructMode_002_Body1", new string[] { giftRedetherNum.ToString() });
			_labelExplain_2.text = sysText.Get("Dia_DestructMode_002_Body2");

			_labelBeforeRedetherNum.text = beforeRedetherNum.ToString();
			_labelAfterRedetherNum.text = sysText.Get("Shop_0045", new string[] { (beforeRedetherNum + giftRedetherNum).ToString() });
		}

		private int CalculateTotalGetRedetherNum()
		{
			int total = 0;
			foreach (KeyValuePair<int, int> data in _dictDestructCardIdNum)
			{
				int cardId = data.Key;
				int copyCount = data.Value;
				int redetherNum = CardMaster.GetInstance(_formatBehavior.CardMasterId).GetCardParameterFromId(cardId).GetRedEther;
				// The gain is the per-copy value times the copy count, summed over all cards; e.g.
				// cards worth 50 with 3 copies and 20 with 1 copy give 150 + 20 = 170.
				total += redetherNum * copyCount;
			}
			return total;
		}

		private void StartDestructAllCard()
		{
			UIManager.GetInstance().createInSceneCenterLoading();
			// The handler is set before the request starts, so the completion callback and the
			// loader close run when CardMake reports the sale.
			_cardMake.OnCardSell = () =>
			{
				Cute.EventExtension.Call(_onDestructCardAllCallback);
				UIManager.GetInstance().closeInSceneCenterLoading(true);
			};
			_cardMake.StartDestructAll(_dictDestructCardIdNum, null);
		}
	}
}
