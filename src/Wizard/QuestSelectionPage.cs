using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The quest page. Choosing a quest's deck opens the deck list with the decks of a bonus
	/// format or class marked; a chosen deck starts the quest's battle.
	/// </summary>
	public class QuestSelectionPage : UIBase
	{
		public override void onFirstStart()
		{
			IsShowFooterMenu = true;
			base.onFirstStart();
		}

		/// <summary>The page shows with its header, whose back button returns to my page.</summary>
		protected override void onOpen()
		{
			base.onOpen();
			TopBar topBar = UIManager.GetInstance().CreateTopBar(gameObject, "", UIManager.ViewScene.MyPage);
			topBar.gameObject.layer = LayerMask.NameToLayer("MyPage");
			UIManager.GetInstance().OnReadyViewScene(true);
		}

		/// <summary>
		/// The deck list for the quest of the player's quest battle data. Decks of a bonus format
		/// or of a bonus class carry the point-up text.
		/// </summary>
		public static DialogBase CreateQuestDeckDialog(DisplayDeckListParamData displayDeckListParamData, List<Format> bonusFormatList, List<CardBasePrm.ClanType> bonusClassList, bool isVisibleCreateNew)
		{
			var deckList = DeckListDialog.CreateDeckDialogDeckList_FormatHead(
				Data.SystemText.Get("Story_0017"),
				displayDeckListParamData,
				isVisibleCreateNew,
				deckSelectEnd.OnSelectDeck,
				false,
				null,
				deck => GetBonusFrame(deck, bonusFormatList, bonusClassList),
				true,
				(Format)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_SELECT_DECK_FORMAT));
			return deckList.Dialog;
		}

		private static DeckListMenuUI.DeckFrameCustomise GetBonusFrame(DeckData deck, List<Format> bonusFormatList, List<CardBasePrm.ClanType> bonusClassList)
		{
			bool isBonusFormat = bonusFormatList != null && bonusFormatList.Contains(deck.Format);
			bool isBonusClass = bonusClassList != null && bonusClassList.Contains((CardBasePrm.ClanType)deck.GetDeckClassID());
			if (!isBonusFormat && !isBonusClass)
			{
				return null;
			}
			var frame = new DeckListMenuUI.DeckFrameCustomise();
			frame.SetText(Data.SystemText.Get("Quest_0029"), Color.yellow);
			return frame;
		}
	}
}
