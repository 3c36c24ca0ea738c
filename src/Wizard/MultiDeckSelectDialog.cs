/*
 * Lets the player pick a fixed number of decks, in order, from a deck list dialog. Create adds
 * this component to a new GameObject. Initialize fetches deck info over the network and then opens
 * the list dialog, passing OnSelectDeck as the pick callback and DeckSelectHandler to label each
 * deck frame. Picks fill _deckList slots from the front, and picking a chosen deck again removes
 * it. Once every slot is filled a confirmation opens: deciding hands the list to OnDecide and
 * destroys the object, while cancelling empties all slots.
 */
using Cute;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{

public class MultiDeckSelectDialog : MonoBehaviour
{
	private int _deckCount;
	private List<DeckData> _deckList;
	private DeckListDialog _deckSelectDialog;
	/// <summary>
	/// Index of the next empty slot. Because removals shift entries forward, this is also the
	/// number of filled slots.
	/// </summary>
	private int _deckIndex;
	private const int CARD_VIEW_DEPTH_OFFSET = 800;

	public Action<List<DeckData>> OnDecide { get; set; }
	public Action OnClose;
	public bool NeedSimpleStageOption { get; set; }

	public static MultiDeckSelectDialog Create
	(
		int deckCount,
		Format format,
		string deckListHeader
	)
	{
		GameObject obj = new GameObject();
		MultiDeckSelectDialog inst = obj.AddComponent<MultiDeckSelectDialog>();
		inst.Initialize(deckCount, format, deckListHeader);

		return inst;
	}

	private void Initialize(int deckCount, Format format, string deckListHeader)
	{
		_deckCount = deckCount;
		_deckList = new List<DeckData>();
		// Filled with nulls so Count equals deckCount and the slots can be assigned by index.
		for (int i = 0; i < deckCount; i++)
		{
			_deckList.Add(null);
		}

		Action<DeckListMenuUI> customize
			= (deckList) => deckList.SetDeckListTitleLabel(deckListHeader);

		DeckInfoTask task = new DeckInfoTask();
		task.SetParameter(format);
		UIManager.GetInstance().StartCoroutine(
			Toolbox.NetworkManager.Connect(task,
				(NetworkTask.ResultCode result) =>
				{
					// The dialog is only created inside the network callback, so it does not exist
					// until the request returns. The result code is not checked here.
					_deckSelectDialog = DeckListDialog.CreateDeckDialogSingleFormat(task.DisplayDeckListParamData, null, false, null,
						OnSelectDeck, DeckSelectHandler, null, format, customize, true, false, false, true);
				}
			)
		);
	}

	private void OnSelectDeck(DialogBase dialogDeckList, DeckData deck)
	{
		int deckIndex = SearchDeckIndex(deck);
		if(-1 < deckIndex)
		{
			_deckList[deckIndex] = null;
			// Shifts later picks forward to keep filled slots packed. Example: removing A from
			// [A,B,C] gives [B,C,null] and _deckIndex goes from 3 to 2.
			for (int i = deckIndex + 1; i < _deckList.Count; i++)
			{
				_deckList[i - 1] = _deckList[i];
				_deckList[i] = null;
			}
			_deckIndex--;
            return;
		}

		_deckList[_deckIndex] = deck;
		++_deckIndex;

		// The confirmation opens only on the pick that fills the last slot.
		if (_deckIndex >= _deckCount)
		{
			// 詳細表示をカバーして見えないので
			// 深度をオフセットする
			Action<UICardList> cardViewCustomize = (uiCardList) =>
			{
				uiCardList.SetPanelDepthOffset(CARD_VIEW_DEPTH_OFFSET);
				var comps = uiCardList.CardDetail.gameObject.GetComponentsInChildren<UIPanel>(true);
				foreach (var panel in comps)
				{
					panel.depth += CARD_VIEW_DEPTH_OFFSET;
				}
			};
			
			Action<DialogBase, DeckDecisionUI> customize =
				(DialogBase dialog, DeckDecisionUI decisionUI) =>
				{
					// With a single deck, the confirmation's second button builds that deck's card
					// list instead of closing the window.
					if (_deckCount == 1)
					{
						dialog.SetButtonText(null, SystemText.Get("Card_0083"), null, null);
						dialog.onPushButton2 = decisionUI.OnClickCreateCardList;
						dialog.ClickSe_Btn2 = Se.TYPE.SYS_BTN_DECIDE;
						dialog.isNotCloseWindowButton2 = true;

						decisionUI.Initialize(deck, null);

						//デッキ名変更
						decisionUI.DeckName = deck.GetDeckName();

						//カードビュー帯設定
						decisionUI.CardListCustomize = cardViewCustomize;
					}
					decisionUI.OptionLabel.text = SystemText.Get("Gathering_0027"); // 戻って選択する
				};

			string message = SystemText.Get("RoomBattle_0091");
			message += "\n\n";

			deckSelectEnd.OnSelectDeckInMultiDeckRoom(dialogDeckList, OnDecideDeckList, OnCancelDeckList, NeedSimpleStageOption, message, customize);
		}
	}

	private void OnDecideDeckList()
	{
		// OnDecide receives the list before the object is destroyed, and OnClose runs last.
		OnDecide.Call(_deckList);
		Destroy(this.gameObject);
		OnClose.Call();
	}

	private void OnCancelDeckList()
	{
		for (int i = 0; i < _deckList.Count; i++)
		{
			_deckList[i] = null;
		}
		_deckIndex = 0;
		// The refresh makes the list re-run DeckSelectHandler, so the order labels and locks are
		// cleared.
		_deckSelectDialog.DeckDialogCustomHandlerRefresh();
	}

	private static bool IsSameDeck(DeckData deck1, DeckData deck2)
	{
		// Decks match only when both their default-deck flag and id agree, so a default deck and a
		// user deck with the same id count as different.
		if (deck1.IsDefaultDeck() != deck2.IsDefaultDeck())
		{
			return false;
		}

		return deck1.GetDeckID() == deck2.GetDeckID();
	}

	private int SearchDeckIndex(DeckData deck)
	{
		return _deckList.FindIndex(tempDeck => tempDeck == null ? false : IsSameDeck(tempDeck, deck));
	}

	public DeckListMenuUI.DeckFrameCustomise DeckSelectHandler(DeckData deck)
	{
		DeckListMenuUI.DeckFrameCustomise res;
		res = new DeckListMenuUI.DeckFrameCustomise();

		// With one slot or none, frames get no label and no lock.
		if (1 >= _deckCount)
		{
			return res;
		}

		int deckIndex = SearchDeckIndex(deck);

		if (0 <= deckIndex)
		{
			// Chosen decks show their 1-based slot number and can be picked again to remove them.
			res.SetText(SystemText.Get("RoomBattle_0084", (deckIndex + 1).ToString()), LabelDefine.TEXT_COLOR_NORMAL);
			res._graySelectable = true;

			return res;
		}

		if(!AddableCheck(deck))
		{
			res.SetText(SystemText.Get("RoomBattle_0085"), LabelDefine.TEXT_COLOR_NORMAL);
			res._notSelect = true;

			return res;
		}

		// When every slot is full, decks that are not chosen cannot be picked.
		if (_deckIndex >= _deckCount)
		{
			res._notSelect = true;
			return res;
		}

		return res;
	}

	private bool AddableCheck(DeckData deck)
	{
		// Finds a different chosen deck with the same class; the deck itself is skipped by
		// IsSameDeck. This keeps every chosen deck in a distinct class.
		if (-1 < _deckList.FindIndex(tempDeck => tempDeck == null ? false : IsSameDeck(tempDeck, deck)? false: tempDeck.GetDeckClassID() == deck.GetDeckClassID() ))
		{
			return false;
		}
		return true;
	}
}
}
