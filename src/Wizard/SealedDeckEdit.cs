/*
 * Runs the sealed deck-edit screen. On open it waits for a maintenance-card list request to
 * succeed, then shows the obtained-cards dialog and the supply dialog if their data is present,
 * and clears that data. After that it spawns a DeckCardEditUI child loaded with the sealed deck.
 * The insert-all and remove-all buttons act on that child, and its card-count event greys the
 * buttons out when they would do nothing. Maintenance cards are counted once at open and handled
 * apart from the rest when filling the deck.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LPCFramework;
using Cute;
using Wizard.DeckCardEdit;


namespace Wizard {

	/// <summary>
	/// Pairs a coroutine-producing init step with a final action to be run for one step.
	/// </summary>
	public class SealedStepFuncs {
		public Func<IEnumerator> InitFunc { get; private set; }
		public Action FinalFunc { get; private set; }

		public SealedStepFuncs(
			Func<IEnumerator> initFunc,
			Action finalFunc) {
			InitFunc = initFunc;
			FinalFunc = finalFunc;
		}
	}

	public class SealedDeckEdit : UIBase {

		#region UIパーツ

		[SerializeField]
		private DeckCardEditUI _deckEditPrefab;

		[SerializeField]
		private CardGroupDialog _cardGroupDialogPrefab;

		[SerializeField]
		private UIButton _insertAllButton;

		[SerializeField]
		private UIButton _removeAllButton;

		[SerializeField]
		private GameObject _touchMask;

		#endregion

		private DataMgr _dataManager;
		private DeckCardEditUI _deckEdit;
		private int _maintenanceCardNum;
		/// <summary>
		/// Delay passed to SetAllDeckCards for the card rotate animation when every card is
		/// inserted.
		/// </summary>
		private const float CARD_ROTATE_DELAY_TIME_MAX = 0.55f;
		private SealedData SealedData { get { return Data.ArenaData.SealedData; } }

		#region UIBase

		/// <summary>
		/// 初回start
		/// </summary>
		public override void onFirstStart () {
			base.onFirstStart ();
			EventDelegate.Add(_insertAllButton.onClick, OnClickInsertAllButton);
			EventDelegate.Add(_removeAllButton.onClick, OnClickRemoveAllButton);
			_touchMask.SetActive(false);
		}

		/// <summary>
		/// 開く
		/// </summary>
		protected override void onOpen () {
			base.onOpen ();
			StartCoroutine(OpenCoroutine());
		}

		private IEnumerator OpenCoroutine() {
			var task = new SealedGetMaintCardListTask ();
			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task));
			// Polls each frame until the request succeeds; the gacha data read below depends on
			// it.
			while (!task.IsResultSuccess){
				yield return null;
			}
			if (SealedData.GachaCardList != null) {
				// Yielded so the supply dialog is created only after the card dialog reports
				// ready.
				yield return StartCoroutine(OpenGachaResultDialogCoroutine());
			}
			if (SealedData.GachaSupplyList != null) {
				OpenSupplyReceiveDialog();
			}
			// shown once: a later deck edit of the run does not show them again
			SealedData.ClearGachaInfo();
			DeckCardEditUI.SetDeckEditParameter(SealedData.DeckData);
			_deckEdit = NGUITools.AddChild(gameObject, _deckEditPrefab.gameObject).GetComponent<DeckCardEditUI>();
			_deckEdit.OnChangeDeckCardNum += OnChangeDeckCardNum;
			// the editor inside this screen is opened by it, as it is closed by it
			_deckEdit.Open();
			_dataManager = GameMgr.GetIns().GetDataMgr();
			// Counts every maintenance entry in the owned list, duplicates included;
			// OnChangeDeckCardNum subtracts this from the deck maximum.
			_maintenanceCardNum = SealedData.SortedOwnSealedCardList.Count(id => _dataManager.IsMaintenanceCard(id));
			_deckEdit.IsShowShareButton = false;
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		protected override void onClose () {
			UIManager.GetInstance().UpdateFooterMenuTexture(UIManager.ViewScene.Sealed);
			_deckEdit.Close();
			base.onClose ();
		}

		#endregion

		private IEnumerator OpenGachaResultDialogCoroutine() {
			CardMaster.CardMasterId cardMasterId = FormatBehaviorManager.GetDefaultBehaviour(Format.Sealed).CardMasterId;
			List<CardPack> cardList = SealedData.GachaCardList;
			// Keeps one entry per card_id and applies the filter. It sorts by rarity, highest
			// first, then by the card's position in the master id list, and pairs each id with its
			// copy count in the full list. For example, cards A, A, B with equal rarity give
			// (A,2),(B,1).
			Func<Func<CardPack, bool>, List<Tuple<int, int>>> GetCardGroup = predicate => cardList
				.GroupBy(x => x.card_id).Select(x => x.First())
				.Where(predicate)
				.OrderByDescending(x => x.rarity)
				.ThenBy(x => CardMaster.GetInstance(cardMasterId).GetAllCardIds().IndexOf(x.card_id))
				.Select(x => new Tuple<int, int>(x.card_id, cardList.Count(y => x.card_id == y.card_id)))
				.ToList()
			;
			var cardGroupList = new List<CardGroupDialogCardGroup>();
			var cardMaster = CardMaster.GetInstance(cardMasterId);
			// Builds one group per distinct pack id, holding the non-phantom cards whose set id
			// text equals that pack id.
			foreach (string cardPackId in Data.ArenaData.SealedMyPageResponseData.CardPackIdList.Distinct()) {
				cardGroupList.Add(new CardGroupDialogCardGroup(Data.Master.CardSetNameMgr.Get(cardPackId).LongName, GetCardGroup(x => {
					var parameter = cardMaster.GetCardParameterFromId(x.card_id);
					return cardPackId == parameter.CardSetId.ToString() && !parameter.IsPhantomCard;
				})));
			}
			var systemText = Data.SystemText;
			// Phantom cards go into one final group, whatever their set.
			cardGroupList.Add(new CardGroupDialogCardGroup(systemText.Get("PhantomCardPackName_long"), GetCardGroup(x => cardMaster.GetCardParameterFromId(x.card_id).IsPhantomCard)));
			var obj = UIManager.GetInstance().CreateDialogClose(false);
			obj.SetLayer("Loading");
			obj.SetSize(DialogBase.Size.XL);
			obj.SetTitleLabel(systemText.Get("Sealed_ObtainCard_0001"));
			obj.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			obj.OpenSe = Se.TYPE.NONE;
			var dialogObject = NGUITools.AddChild(obj.gameObject, _cardGroupDialogPrefab.gameObject).GetComponent<CardGroupDialog>();
			dialogObject.Init(cardGroupList);
			while (!dialogObject.IsReady) { yield return null; }
		}

		private void OpenSupplyReceiveDialog() {
			var dialog = DialogCreator.CreateSupplyReceiveDialog(SealedData.GachaSupplyList);
			dialog.SetLayer("SystemUI");
			dialog.OpenSe = Se.TYPE.NONE;
		}

		private void OnClickInsertAllButton() {
			// Ignored while the editor is loading or sliding, so a fill is not started over a
			// running transition.
			if (_deckEdit.IsLoading || _deckEdit.IsSliding) {
				return;
			}
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DECK_IN);
			// Blocks touches until the rotate animation finishes; it is released in the completion
			// callback below.
			_touchMask.SetActive(true);
			// Owned non-maintenance cards are all sent to the deck. The maintenance cards already
			// in the selection area are added with each one repeated TotalCardNum times, so those
			// copies are carried into the new deck list.
			var list = SealedData.SortedOwnSealedCardList
				.Where(id => !_dataManager.IsMaintenanceCard(id))
				.ToList();
			var maintenanceCardList = _deckEdit.SelectionAreaList.CardList
				.Where(cardObj => _dataManager.IsMaintenanceCard(cardObj.CardId))
				.SelectMany(cardObj => Enumerable.Repeat(cardObj.CardId, cardObj.TotalCardNum))
				.ToList();
			list.AddRange(maintenanceCardList);
			_deckEdit.SetAllDeckCards(list, () => {
				StartCoroutine(WaitRotateAnimation(() => {
					_touchMask.SetActive(false);
				}));
			}, CARD_ROTATE_DELAY_TIME_MAX);
		}

		private void OnClickRemoveAllButton() {
			// Only acts in edit state and when not sliding.
			if (!_deckEdit.IsEditState || _deckEdit.IsSliding) {
				return;
			}
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DECK_OUT);
			_deckEdit.RemoveAllDeckCards();
		}

		private void OnChangeDeckCardNum(int deckCardNum) {
			int maintCardNumInDeck = _deckEdit.SelectionAreaList.CardList.Sum(cardObj
				=> _dataManager.IsMaintenanceCard(cardObj.CardId) ? cardObj.TotalCardNum : 0);
			UIManager.SetObjectToGrey(_insertAllButton.gameObject,
				deckCardNum - maintCardNumInDeck == SealedData.DeckCardNumMax.Value - _maintenanceCardNum);
			UIManager.SetObjectToGrey(_removeAllButton.gameObject, deckCardNum == 0);
		}

		/// <summary>
		/// Polls the deck bundle each frame and calls onFinish once its rotate animation has ended.
		/// </summary>
		private IEnumerator WaitRotateAnimation(Action onFinish) {
			//delayの待機を問わなくてよいので、ただ単純にアニメーション終了を待つ
			var deckCardBundle = _deckEdit.GetDeckCardBundle();
			while (!deckCardBundle.IsEndRotateAnimation()) {
				yield return null;
			}
			onFinish();
		}
	}
}
