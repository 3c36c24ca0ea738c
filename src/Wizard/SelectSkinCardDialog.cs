/*
 * Lets the player pick, class by class, which skin cards are included, and hands the choice back
 * through the OK callback. Create instantiates the prefab and calls Initialize. Initialize stores
 * the per-class lists, configures the dialog and the card detail view, and builds a card-id to
 * selected map from every class. It also hooks the exclude button, then loads the profile atlas
 * before building the class tabs. Choosing a tab loads that class's card objects and fills a
 * scroll view of SelectSkinCardPlate, pairing plate i with card object i. The shared map is
 * changed by plate toggles and by the exclude button, and each change re-greys the OK and exclude
 * buttons; OnDestroy releases the loaded assets and card objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;

namespace Wizard
{
	using static Cute.Toolbox;
	public class SelectSkinCardDialog : MonoBehaviour
	{
		/// <summary>
		/// Sorting order and depth applied to the dialog panel in InitDialog.
		/// </summary>
		private const int DIALOG_DEPTH = 900;
		private const int DIALOG_SORTING_ORDER = 37;
		
		/// <summary>
		/// Depth offset, scale and collider scale applied to every card object in InitCardObject.
		/// </summary>
		private const int CARD_OBJECT_DEPTH = 20;
		
		private const float CARD_OBJECT_SCALE = 0.36f;
		
		private const float CARD_OBJECT_COLLIDER_SCALE = 0.9f;
		
		/// <summary>
		/// カード一覧のスクロールビュー 
		/// </summary>
		[SerializeField] private SimpleScrollViewUI _cardListScrollView;
		
		[SerializeField]
		private Wizard.UI.Common.TabList _tabListClass = null;

		[SerializeField]
		private UISprite _spriteClassTab = null;
		
		/// <summary>
		/// 読み込んだプロファイルアトラス
		/// </summary>
		private UIAtlas _atlasProfile = null;
		
		/// <summary>
		/// Card objects for the class currently shown, in the same order as that class's
		/// SelectSkinCardInfo list. It is null until the first load and is replaced on each tab
		/// switch.
		/// </summary>
		private List<UIBase_CardManager.CardObjData> _cardObjectList = null;
		
		[SerializeField]
		private GameObject _cardObjectRoot = null;
		
		[SerializeField]
		private GameObject _cardDetailRoot = null;

		private CardDetailUI _cardDetail = null;
		
		/// <summary>
		/// Index into _cardObjectList of the card in the detail view; set by a card click and moved
		/// by swipes.
		/// </summary>
		private int _cardDetailIndex = 0;
		
		/// <summary>
		/// 除外ボタン
		/// </summary>
		[SerializeField] private UIButton _btnExclude;
		
		/// <summary>
		/// ロードしたリソース
		/// </summary>
		private List<string> _loadedResourceList = new List<string>();
		
		/// <summary>
		/// ロードしたカードリソース
		/// </summary>
		private List<string> _loadedCardResourceList = new List<string>();

		/// <summary>
		/// 現在選択中のクラスタイプ
		/// </summary>
		private CardBasePrm.ClanType _displayClassType = CardBasePrm.ClanType.MAX;

		/// <summary>
		/// The loops read this with every ClanType from MIN up to but not including MAX as a key,
		/// so each of those keys must be present or the lookup throws.
		/// </summary>
		private Dictionary<CardBasePrm.ClanType, List<SelectSkinCardInfo>> _selectSkinCardListInClassDic = new Dictionary<CardBasePrm.ClanType, List<SelectSkinCardInfo>>();
		
		private DialogBase _dialog;

		/// <summary>
		/// Card id to selected, where true means included. The same instance is shared with every
		/// plate and is the one passed to the OK callback. Because it is filled with Add, a card id
		/// repeated across classes would throw.
		/// </summary>
		private Dictionary<int, bool> _selectCardStateDict = null;
		
		/// <summary>
		/// スキン付きカード選択ダイアログを生成
		/// </summary>
		/// <param name="selectSkinCardListInClassDic"></param>
		/// <param name="onClickOk"></param>
		/// <param name="isDefaultExclude"></param>
		public static void Create(
			Dictionary<CardBasePrm.ClanType, List<SelectSkinCardInfo>> selectSkinCardListInClassDic,
			System.Action<Dictionary<int, bool>> onClickOk, bool isDefaultExclude)
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			GameObject dialogObj = Instantiate(Resources.Load("UI/layoutParts/Dialog/SelectSkinCardDialog")) as GameObject;
			dialogObj.GetComponent<SelectSkinCardDialog>().Initialize(dialog, selectSkinCardListInClassDic, onClickOk, isDefaultExclude);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="dialog"></param>
		/// <param name="selectSkinCardListInClassDic"></param>
		/// <param name="onClickOk"></param>
		/// <param name="isDefaultExclude"></param>
		public void Initialize(DialogBase dialog, Dictionary<CardBasePrm.ClanType, List<SelectSkinCardInfo>> selectSkinCardListInClassDic, System.Action<Dictionary<int, bool>> onClickOk, bool isDefaultExclude)
		{
			_dialog = dialog;
			_selectSkinCardListInClassDic = selectSkinCardListInClassDic;
			
			// InitDialog must run before InitializeSelectSkinCardState, because that method's
			// UpdateDialogOkBtn reads _dialog.button1.
			InitDialog(onClickOk);
			
			InitCardDetail();
			
			// 選択状態を初期化
			InitializeSelectSkinCardState(isDefaultExclude);

			_btnExclude.onClick.Add(new EventDelegate(() =>
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
				this.ExcludeSkinCardAlreadyHave();
			}));
			
			// Tabs are built only after the atlas finishes loading, since InitClassTab assigns
			// _atlasProfile to the tab sprite.
			StartCoroutine(LoadInitialResources(() =>
			{
				InitClassTab();
			}));
		}
		
		/// <summary>
		/// ダイアログを初期化
		/// </summary>
		/// <param name="onClickOk"></param>
		private void InitDialog(System.Action<Dictionary<int, bool>> onClickOk)
		{
			_dialog.SetSize(DialogBase.Size.XL);
			_dialog.SetTitleLabel(Data.SystemText.Get("Shop_0194"));
			_dialog.SetLayer("MyPage");
			_dialog.SetPanelSortingOrder(DIALOG_SORTING_ORDER);
			_dialog.SetPanelDepth(DIALOG_DEPTH);
			_dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

			// OKボタン押下
			_dialog.SetButtonDelegate(
				method_btn1:() => {
					// Passes the live selection map, not a snapshot.
					onClickOk.Call(_selectCardStateDict);
				});
			
			_dialog.SetObj(gameObject);
		}

		/// <summary>
		/// このダイアログ表示に必要なリソースをロード
		/// </summary>
		private IEnumerator LoadInitialResources(System.Action onFinish)
		{
			UIManager uiMgr = UIManager.GetInstance();
			uiMgr.createInSceneCenterLoading();
			yield return StartCoroutine(LoadProfileAtlas());
			uiMgr.closeInSceneCenterLoading();
			onFinish.Call();
		}

		/// <summary>
		/// プロファイルのアトラスをロード
		/// </summary>
		private IEnumerator LoadProfileAtlas()
		{
			string profileAtlasName = UIManager.GetInstance().GetSceneAssetPath(UIAtlasManager.AssetBundleNames.Profile);
			// The bundle path is loaded asynchronously and recorded so UnloadResources can release
			// it. A second path for the same bundle, built with extra arguments, is then used to
			// fetch the atlas object.
			yield return StartCoroutine(ResourcesManager.LoadAssetAsync(profileAtlasName));
			_loadedResourceList.Add(profileAtlasName);
				
			profileAtlasName = UIManager.GetInstance().GetSceneAssetPath(UIAtlasManager.AssetBundleNames.Profile, null, true);
			_atlasProfile = ResourcesManager.LoadObject<GameObject>(profileAtlasName).GetComponent<UIAtlas>();
		}
		
		/// <summary>
		/// ロードしたリソースを破棄
		/// </summary>
		private void UnloadResources()
		{
			// リソースの解放
			ResourcesManager.RemoveAssetGroup(_loadedResourceList);
			_loadedResourceList.Clear();
		}

		private void OnDestroy()
		{
			// ロードしたリソースを破棄
			UnloadResources();
			// Releases both the atlas group and the current class's card objects and their assets.
			UnloadCardObject();
		}

		private void InitCardDetail()
		{
			_cardDetail = DialogCreator.CreateCardDetailDialog(_cardDetailRoot, "Detail");
			_cardDetail.OnDragCard = this.CardDetailDragCallback;
			// Any change of the detailed card refreshes the left and right arrow visibility.
			_cardDetail.OnDetailCardUpdate = this.UpdateCardDetailArrowButtonVisible;
			_cardDetail.gameObject.SetActive(false);
		}

		/// <summary>
		/// カード詳細をドラッグした際のコールバック
		/// </summary>
		/// <param name="vec"></param>
		private void CardDetailDragCallback(Vector2 vec)
		{
			if (!_cardDetail.IsEnableShowDetail) return;
			
			float x = vec.x;

			// Drags shorter than 70 units are ignored. A rightward drag goes to the previous card
			// and a leftward drag to the next. For example, at index 2, x = 120 gives index 1; at
			// index 0 the same drag gives -1 and is rejected.
			if (Mathf.Abs(x) < 70f) return;
			int newCardDetailIndex = _cardDetailIndex + (x > 0f ? -1 : 1);
			if(newCardDetailIndex < 0 || _cardObjectList.Count <= newCardDetailIndex)return;

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

			// The current detail is closed before the neighbouring card is shown.
			_cardDetail.CloseDefault(false);

			GameObject data = _cardObjectList[newCardDetailIndex].CardObj;
			_cardDetail.ShowCardDetail(data);
			_cardDetailIndex = newCardDetailIndex;
			
			UpdateCardDetailArrowButtonVisible();
		}
       
		/// <summary>
		/// カード詳細の左右ボタンの表示を更新
		/// </summary>
		private void UpdateCardDetailArrowButtonVisible()
		{
			_cardDetail.LeftButtonVisible = 0 < _cardDetailIndex;
			// With 5 cards, index 0 shows only the right arrow and index 4 only the left.
			_cardDetail.RightButtonVisible = _cardDetailIndex < _cardObjectList.Count - 1;
		}

		private IEnumerator LoadCardObject(List<int> cardIdList, System.Action onFinish)
		{
			// An empty list calls onFinish at once and returns before UnloadCardObject, so the
			// previous class's card objects stay loaded.
			if (cardIdList.Count == 0)
			{
				onFinish.Call();
				yield break;
			}
			
			// 読み込んでいるのをいったん解除
			UnloadCardObject();
			
			UIManager uiMgr = UIManager.GetInstance();
			uiMgr.createInSceneCenterLoading();

			bool isLoaded = false;
			// CardLoadSelect reports completion through its callback, and the loop below polls
			// once per frame until that callback has fired.
			uiMgr.CardLoadSelect(null,
				cardIdList,
				gameObject.layer,
				true,														
				() => isLoaded = true);
			while (!isLoaded) yield return null;

			InitCardObject();
			
			uiMgr.closeInSceneCenterLoading();
			onFinish.Call();
		}

		private void InitCardObject()
		{
			// The manager's list is copied and then cleared, so the next load starts from an empty
			// list. The asset paths are handled the same way and are remembered so
			// UnloadCardObject can release them.
			var list = UIManager.GetInstance().getCardList2DObjs();
			_cardObjectList = new List<UIBase_CardManager.CardObjData>(list);
			list.Clear();
			
			List<string> path = ResourcesManager.CardListAssetPathList;            
			_loadedCardResourceList.AddRange(new List<string>(path));
			path.Clear();
           
			if(_cardObjectList == null) return;
			for (int i = 0; i < _cardObjectList.Count; i++)
			{
				GameObject cardObject = _cardObjectList[i].CardObj;
				cardObject.SetActive(false);
				
				foreach (UITexture obj in cardObject.GetComponentsInChildren<UITexture>())
				{

					// For children named with CardTexture, the material's texture becomes the
					// widget's mainTexture and the material is removed.
					if (obj.name.Contains("CardTexture"))
					{
						var cardTexture = obj.GetComponent<UITexture>();
						var cardMaterial = cardTexture.material;
						cardTexture.mainTexture = cardMaterial.mainTexture;
						cardTexture.material = null;
					}
				}
				// Cards are parked hidden under this root; plates later take them while visible
				// and return them here.
				cardObject.transform.parent = _cardObjectRoot.transform;
				
				var newCard = cardObject.GetComponent<CardListTemplate>();
				newCard.HideNum();
				newCard._newLabel.gameObject.SetActive(false);
				newCard.SetId(_cardObjectList[i].ids);
				newCard.SetScale(CARD_OBJECT_SCALE);
				newCard.AddDepth(CARD_OBJECT_DEPTH);
				// A per-iteration copy of i, so each click handler keeps its own card's index.
				int tempIndex = i;
				newCard.AddColliderToFrame(CARD_OBJECT_COLLIDER_SCALE).onClick = delegate(GameObject g)
				{
					_cardDetailIndex = tempIndex;
					_cardDetail.OnPushCardDetailOn(cardObject);
				};
			}
		}

		private void UnloadCardObject()
		{
			// 読み込んでいるカードを解除
			ResourcesManager.RemoveAssetGroup(_loadedCardResourceList);
			_loadedCardResourceList.Clear();
			
			if(_cardObjectList != null)
			{
				for(int i = 0 ; i < _cardObjectList.Count ; i ++)
				{
					Destroy(_cardObjectList[i].CardObj.gameObject);
				}
				_cardObjectList.Clear();
			}
		}
        
		/// <summary>
		/// クラスのタブの初期化
		/// </summary>
		private void InitClassTab()
		{
			_spriteClassTab.atlas = _atlasProfile;

			int defaultSelectedIndex = 0;
			
			// プレイヤーが使用可能なクラスは1～8
			for (int i = (int)CardBasePrm.ClanType.MIN; i < (int)CardBasePrm.ClanType.MAX; i++)
			{
				CardBasePrm.ClanType clanType = (CardBasePrm.ClanType)i;
				// The index is zero-padded to two digits, so i = 3 gives class_tab_03.
				string spriteName = "class_tab_" + i.ToString("00");
				var uiTab = _tabListClass.AddTab(delegate (GameObject g)
				{
					// Tapping the class already shown does nothing, which avoids reloading its
					// cards.
					if (clanType == _displayClassType) return;
					ShowCardList(clanType);
				}, spriteName);
				uiTab.name = $"Class_{i.ToString()}(Clone)";

				// カードがないクラスを判別
				if (_selectSkinCardListInClassDic[clanType].Count == 0)
				{
					// _selectSkinCardListInClassDicのindexと合わせるために-1する
					int tabIndex = i - 1;
					_tabListClass.SetTabToGrayByIndex(tabIndex);
					
					if (defaultSelectedIndex == tabIndex)
					{
						defaultSelectedIndex++;
					}
				}
			}

			_tabListClass.Reset();
			_tabListClass.SelectTabByIndex(defaultSelectedIndex);
		}

		private void ShowCardList(CardBasePrm.ClanType classType)
		{
			_displayClassType = classType;
			
			List<SelectSkinCardInfo> cardList = _selectSkinCardListInClassDic[_displayClassType];

			_cardListScrollView.SetVisiable(false);
			// InitializePlate pairs cardList[i] with _cardObjectList[i], so the resource ids are
			// collected in cardList order.
			List<int> reserveCardIdList = new List<int>(cardList.Count);
			CardMaster cardMaster = CardMaster.GetInstance(CardMaster.CardMasterId.Default);
			foreach (var skinCardInfo in cardList)
			{
				CardParameter cardParameter = cardMaster.GetCardParameterFromId(skinCardInfo.CardId);
				reserveCardIdList.Add(cardParameter.ResourceCardId);
			}
			
			StartCoroutine(LoadCardObject(reserveCardIdList, () =>
			{
				_cardListScrollView.SetVisiable(true);
				_cardListScrollView.CreateScrollView(cardList.Count, InitializePlate);
			}));
		}

		private void InitializePlate(int index, GameObject plate)
		{
			List<SelectSkinCardInfo> skinCardList = _selectSkinCardListInClassDic[_displayClassType];
			// Indexes beyond the class's list hide the plate instead of filling it.
			if (index >= skinCardList.Count)
			{
				plate.SetActive(false);
				return;
			}

			plate.GetComponent<SelectSkinCardPlate>().SetData(
				skinCardList[index],
				this.OnClickSelectCardToggle,
				_selectCardStateDict,
				_cardObjectList[index].CardObj,
				_cardObjectRoot);
		}

		/// <summary>
		/// スキンカードの選択状態を初期化
		/// </summary>
		/// <param name="isDefaultExclude">デフォルト状態で交換対象外かどうか</param>
		private void InitializeSelectSkinCardState(bool isDefaultExclude)
		{
			_selectCardStateDict = new Dictionary<int, bool>();
			
			// 選択状態を初期化
			for (CardBasePrm.ClanType cardClanType = CardBasePrm.ClanType.MIN; cardClanType < CardBasePrm.ClanType.MAX; cardClanType++)
			{
				List<SelectSkinCardInfo> skinCardList = _selectSkinCardListInClassDic[cardClanType];
				for (int i = 0; i < skinCardList.Count; i++)
				{
					// Every card starts selected. With isDefaultExclude, only cards whose skin is
					// not yet owned start selected.
					bool isSelectCard = true;
					if (isDefaultExclude)
					{
						// スキンを持っていない方がデフォルトでチェックが入る
						isSelectCard = !skinCardList[i].HasSkin;
					}
					_selectCardStateDict.Add(skinCardList[i].CardId, isSelectCard);
				}
			}
			
			UpdateDialogOkBtn();
			UpdateExcludeBtn();
		}

		/// <summary>
		/// スキンカードを保有しているカードを交換対象から除外
		/// ※リストされている表示だけ
		/// </summary>
		private void ExcludeSkinCardAlreadyHave()
		{
			// スキン保有カードの選択を解除
			for (CardBasePrm.ClanType cardClanType = CardBasePrm.ClanType.MIN; cardClanType < CardBasePrm.ClanType.MAX; cardClanType++)
			{
				List<SelectSkinCardInfo> skinCardList = _selectSkinCardListInClassDic[cardClanType];
				for (int i = 0; i < skinCardList.Count; i++)
				{
					// Applies to every class, not just the one shown, and overrides manual
					// choices: cards with a skin are deselected and all others are selected.
					_selectCardStateDict[skinCardList[i].CardId] = !skinCardList[i].HasSkin;
				}
			}
			
			// Only the plates currently active are refreshed here; other plates read the shared
			// map when InitializePlate fills them next.
			var nowSelectCardPlateList = _cardListScrollView.ActivePlateList
				.Select(p => p.GetComponent<SelectSkinCardPlate>())
				.ToList();
			for (int i = 0; i < nowSelectCardPlateList.Count; i++)
			{
				nowSelectCardPlateList[i].SetSelectStatus(_selectCardStateDict, false);
			}
			
			UpdateDialogOkBtn();
			UpdateExcludeBtn();
		}

		/// <summary>
		/// プレートの選択状態切り替えコールバック
		/// </summary>
		/// <param name="cardId"></param>
		/// <param name="isSelect"></param>
		/// <param name="plate"></param>
		private void OnClickSelectCardToggle(int cardId, bool isSelect, SelectSkinCardPlate plate)
		{
			_selectCardStateDict[cardId] = isSelect;
			// true makes the plate play the check sound for its new state.
			plate.SetSelectStatus(_selectCardStateDict, true);
			UpdateDialogOkBtn();
			UpdateExcludeBtn();
		}

		private void UpdateDialogOkBtn()
		{
			// The OK button is greyed when no card is selected. It is also greyed when the map is
			// empty, since All on an empty set is true.
			UIManager.SetObjectToGrey(_dialog.button1.gameObject, _selectCardStateDict.All(x => !x.Value));
		}

		private void UpdateExcludeBtn()
		{
			bool allExcludeSkinCardHaveAlready = true;
			for (CardBasePrm.ClanType cardClanType = CardBasePrm.ClanType.MIN; cardClanType < CardBasePrm.ClanType.MAX; cardClanType++)
			{
				// The exclude button stays active while any card that has a skin is still
				// selected. Once every such card is deselected, or no card has a skin, it is
				// greyed.
				if (_selectSkinCardListInClassDic[cardClanType]
						.Any(x => x.HasSkin && _selectCardStateDict[x.CardId]))
				{
					allExcludeSkinCardHaveAlready = false;
					break;
				}
			}
			
			UIManager.SetObjectToGrey(_btnExclude.gameObject, allExcludeSkinCardHaveAlready);
		}
	}
}
