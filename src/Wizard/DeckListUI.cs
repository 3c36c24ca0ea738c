using System;
using System.Collections;
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The player's deck list of one format: the format the deck screens open in, the way to them,
	/// and the reload of the decks after one of them changed.
	/// </summary>
	public class DeckListUI : MonoBehaviour
	{
		/// <summary>The format the deck screens show; set before they open.</summary>
		public static Format CurrentFormat { get; private set; } = Format.Rotation;

		/// <summary>The decks of CurrentFormat as last loaded.</summary>
		public static DisplayDeckListParamData DisplayDeckListParamData { get; private set; }

		/// <summary>On the deck page: the frames the loaded decks show in.</summary>
		[SerializeField]
		private DeckListMenuUI _deckListMenu;
		/// <summary>On the deck page: the detail a deck tapped shows.</summary>
		[SerializeField]
		private NtDeckDetailDialog _deckDetailDialogPrefab;

		public static void ntSetFormat(Format format)
		{
			CurrentFormat = format;
		}

		/// <summary>
		/// Opens the deck screens in the format; a tournament's deck list (or the tournament
		/// itself) bars the classes it lists.
		/// </summary>
		public static void ChangeSceneToDeckList(Format format, ConventionDeckList conventionDeckList = null, ConventionInfo conventionInfo = null)
		{
			ntSetFormat(format);
			Data.CurrentFormat = format;
			if (conventionDeckList == null && conventionInfo != null)
			{
				conventionDeckList = new ConventionDeckList(conventionInfo);
			}
			NtDeckCreatePage.ShowDeckCreatePage(conventionDeckList);
		}

		/// <summary>
		/// The deck page shown: the decks of the format it opens in (its DeckListUIParam), then the
		/// page is ready.
		/// </summary>
		private void OnEnable()
		{
			if (_deckListMenu == null)
			{
				return;
			}
			DeckListUIParam param = UIManager.GetInstance().GetCurrentSceneParam<DeckListUIParam>();
			if (param != null)
			{
				ntSetFormat(param.Format);
			}
			if (GetComponentInChildren<TopBar>() == null)
			{
				// the header: its back button goes to my page's card page
				UIManager.ChangeViewSceneParam back = new UIManager.ChangeViewSceneParam();
				back.MyPageMenuIndex = MyPageMenu.DECK_INDEX;
				back.IsCutCardMotion = true;
				UIManager.GetInstance().CreateTopBar(gameObject, Data.SystemText.Get("MyPage_0014"), UIManager.ViewScene.MyPage, false, back);
			}
			_deckListMenu.OnSelectDeck -= OnSelectDeck;
			_deckListMenu.OnSelectDeck += OnSelectDeck;
			Setup(CurrentFormat, () => UIManager.GetInstance().OnReadyViewScene(true));
		}

		/// <summary>
		/// A deck shows its detail (or opens in the deck editor where the page has none); the empty
		/// frame makes a new deck from a class.
		/// </summary>
		private void OnSelectDeck(DeckData deck)
		{
			if (deck.IsNoCard() && deck.GetDeckClassID() == 0)
			{
				// a new deck: saved in a free place
				DeckCardEdit.DeckCardEditUI.CurrentDeckId = deck.GetDeckID();
				ChangeSceneToDeckList(CurrentFormat);
				return;
			}
			if (_deckDetailDialogPrefab == null)
			{
				EditDeck(deck);
				return;
			}
			ShowDeckDetail(deck);
		}

		private static void EditDeck(DeckData deck)
		{
			DeckCardEdit.DeckCardEditUI.SetDeckEditParameter(deck);
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit);
		}

		/// <summary>The deck's detail in a dialog: its edit button opens the deck in the editor, its delete button deletes it.</summary>
		private void ShowDeckDetail(DeckData deck)
		{
			// the detail's renames and changes are of the deck chosen
			DeckCardEdit.DeckCardEditUI.CurrentDeckId = deck.GetDeckID();
			NtDeckDetailDialog detail = Instantiate(_deckDetailDialogPrefab);
			detail.gameObject.SetActive(true);
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel("");
			dialog.SetObj(detail.gameObject);
			dialog.OnClose += detail.Final;
			detail.Init(this, deck, null);
			detail.UpdateDialogButton(true, false, () =>
			{
				dialog.Close();
				EditDeck(deck);
			}, () =>
			{
				dialog.Close();
				StartCoroutine(DeleteDeck(deck));
			}, null);
		}

		private IEnumerator DeleteDeck(DeckData deck)
		{
			DeckUpdateTask task = new DeckUpdateTask();
			task.SetParameter(deck.GetDeckID(), deck.GetDeckClassID(), 0, false, null, 0, deck.GetDeckName(), true, new int[0], deck.Format, deck.GetDeckType());
			yield return Toolbox.NetworkManager.Connect(task, result => Setup(null, null));
		}

		/// <summary>Loads the decks of the format (CurrentFormat when null) again, shows them, then onFinish.</summary>
		public void Setup(Format? format, Action onFinish)
		{
			StartCoroutine(LoadDeckList(format ?? CurrentFormat, onFinish));
		}

		private IEnumerator LoadDeckList(Format format, Action onFinish)
		{
			DeckMyListTask task = new DeckMyListTask();
			task.SetParameter(format);
			yield return Toolbox.NetworkManager.Connect(task, result =>
			{
				DisplayDeckListParamData = task.DisplayDeckListParamData;
				if (_deckListMenu != null)
				{
					_deckListMenu.Load(format, () => _deckListMenu.SetupDeckList(true, true), DisplayDeckListParamData);
				}
				onFinish.Call();
			});
		}
	}
}
