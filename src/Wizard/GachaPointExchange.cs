/*
 * Builds and runs the body of the card-for-points exchange dialog. It loads the profile atlas,
 * builds the class tabs, asks the server for the exchange list grouped by clan type, and shows one
 * scroll-view plate per card. Each time a tab is picked, the card objects for that class are
 * loaded and taken over from UIManager into _cardObjectList. They are then lent to the plates by
 * position, and the same list drives swipe navigation in the card detail view through
 * _cardDetailIndex. Pressing a plate's button opens a confirm dialog whose layout depends on the
 * extra rewards, sends the exchange, reports success and then runs the callbacks given to
 * SetCallBack.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.SpotCardExchange;

namespace Wizard
{
    /// <summary>
    /// カードダイヤからの交換ダイアログ本体
    /// </summary>
    public class GachaPointExchange : MonoBehaviour
    {
        /// <summary>
        /// Sprite for the ALL tab; every other tab uses "class_tab_" plus its two-digit index.
        /// </summary>
        private const string SPRITE_CLASS_TAB_NEUTRAL = "class_tab_neutral";
        /// <summary>
        /// Panel depth of the confirm and success dialogs; the inner depth of 610 keeps the reward
        /// panel drawn above its 600 parent.
        /// </summary>
        private const int CONFIRM_DIALOG_DEPTH = 600;
        private const int CONFIRM_DIALOG_INNER_DEPTH = 610;
        /// <summary>
        /// Sorting order shared by the confirm dialog and the reward panel inside it.
        /// </summary>
        private const int SORTING_ORDER_REWARD_DIALOG = 2;
        private const int CARD_OBJECT_DEPTH = 20; // カード情報(タイトル/数字など)はこの深度より背面に来る
        /// <summary>
        /// Scale applied to each listed card object; the click collider on its frame is 0.9 of that
        /// frame.
        /// </summary>
        private const float CARD_OBJECT_SCALE = 0.36f;
        private const float CARD_OBJECT_COLLIDER_SCALE = 0.9f;

        [SerializeField]
        private SimpleScrollViewUI _gachaPointScrollView = null;
        [SerializeField]
        private Wizard.UI.Common.TabList _tabListClass = null;
        [SerializeField]
        private UISprite _spriteClassTab = null;
        /// <summary>
        /// Set by LoadProfileAtlas; InitClassTab needs it, which is why the tabs are built only
        /// after that load finishes.
        /// </summary>
        private UIAtlas _atlasProfile = null;
        /// <summary>
        /// Asset paths of the atlas bundle, released in UnloadResources.
        /// </summary>
        private List<string> _loadedResourceList = new List<string>();

        /// <summary>
        /// Card objects for the shown tab, in load order. A position in this list matches the same
        /// position in the exchange list, the plate index and _cardDetailIndex.
        /// </summary>
        private List<UIBase_CardManager.CardObjData> _cardObjectList = null;
        /// <summary>
        /// Asset paths taken over in InitCardObject and released on each reload and on destroy.
        /// </summary>
        private List<string> _loadedCardResourceList = new List<string>();
        [SerializeField]
        private GameObject _cardObjectRoot = null;
        [SerializeField]
        private GameObject _cardDetailRoot = null;
        private CardDetailUI _cardDetail = null;
        /// <summary>
        /// Position in _cardObjectList of the card shown in the detail view; set by a card click
        /// and moved by a drag.
        /// </summary>
        private int _cardDetailIndex = 0;

        /// <summary>
        /// Tab whose list is shown; the tab callback compares against it to skip reloading the same
        /// class.
        /// </summary>
        private CardBasePrm.ClanType _displayClassType = CardBasePrm.ClanType.ALL;
        // 各ClanTypeに交換可能なカードのリスト
        private Dictionary<CardBasePrm.ClanType, List<GachaPointExchangeInfo>> _exchangableRewardListInClassDict = new Dictionary<CardBasePrm.ClanType, List<GachaPointExchangeInfo>>();

        [SerializeField]
        private GameObject _prefabRewardConfirmDialog = null;
        [SerializeField]
        private GameObject _prefabExchangeConfirmDialog = null;

        /// <summary>
        /// Pack id is sent with both the list request and the exchange request; the point value is
        /// only shown in the confirm text; the flag is passed to each plate.
        /// </summary>
        private int _cardPackId = 0;
        private int _exchangeableGachaPoint = 0;
        private bool _isExchangeable = false;

        /// <summary>
        /// Called when the success dialog closes; GachaPointExchangeDialog passes its
        /// CloseExchangeDialog here.
        /// </summary>
        private Action _closeDialogCallBack = null;
        private Action _packInfoCallBack = null;

        /// <summary>
        /// 交換ボタンを押した際から派生するダイアログでの
        /// 呼び出し元ダイアログを確実に閉じるための呼び出し元メソッドを受け取る
        /// </summary>
        public void SetCallBack(Action closeDialogCallBack, Action packInfoCallBack)
        {
            // Both are invoked only after a successful exchange, so they must be set before the
            // user can press a confirm button.
            _closeDialogCallBack = closeDialogCallBack;
            _packInfoCallBack = packInfoCallBack;
        }

        /// <summary>
        /// カードパックの交換可能カードリストを作成
        /// </summary>
        public void CreateCardList(int cardPackId, int exchangeableGachaPoint, bool isExchangeable)
        {
            _cardPackId = cardPackId;
            _exchangeableGachaPoint = exchangeableGachaPoint;
            _isExchangeable = isExchangeable;

            // Created synchronously before the async load, so the click and drag handlers have a
            // detail view to use once cards appear.
            InitCardDetail();

            // Tabs are built only after the atlas has loaded, and the first list request then
            // shows the ALL class.
            StartCoroutine(LoadInitialResources(() =>
            {
                InitClassTab();
                UpdateExchangeableCardList(CardBasePrm.ClanType.ALL);
            }));
        }

        private IEnumerator LoadInitialResources(Action onFinish)
        {
            UIManager manager = UIManager.GetInstance();
            // The loading indicator covers the atlas load and is closed before onFinish runs.
            manager.createInSceneCenterLoading(false, false, true);

            yield return StartCoroutine(LoadProfileAtlas());

            manager.closeInSceneCenterLoading(true, false);

            onFinish.Call();
        }

        private IEnumerator LoadProfileAtlas()
        {
            // The first path is the bundle that gets loaded and recorded for unloading; the
            // second, built with the extra true argument, is the path the atlas object itself is
            // read from.
            string profileAtlasName = UIManager.GetInstance().GetSceneAssetPath(UIAtlasManager.AssetBundleNames.Profile);
            yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetAsync(profileAtlasName));
            _loadedResourceList.Add(profileAtlasName);
            profileAtlasName = UIManager.GetInstance().GetSceneAssetPath(UIAtlasManager.AssetBundleNames.Profile, null, true);
            _atlasProfile = Toolbox.ResourcesManager.LoadObject<GameObject>(profileAtlasName, true).GetComponent<UIAtlas>();
        }

        private void UnloadResources()
        {
            Toolbox.ResourcesManager.RemoveAssetGroup(_loadedResourceList);
            _loadedResourceList.Clear();
        }

        /// <summary>
        /// Frees the atlas group and the card asset group, and destroys the card objects this
        /// component took over.
        /// </summary>
        private void OnDestroy()
        {
            UnloadResources();
            UnloadCardObject();
        }

        private void InitCardDetail()
        {
            _cardDetail = DialogCreator.CreateCardDetailDialog(_cardDetailRoot, "Detail");
            // A drag moves between cards, and each detail update refreshes the arrow buttons.
            _cardDetail.OnDragCard = CardDetailDragCallback;
            _cardDetail.OnDetailCardUpdate = UpdateCardDetailArrowButtonVisible;
            _cardDetail.gameObject.SetActive(false);
        }

        private IEnumerator LoadCardObject(List<int> cardIdList, Action onFinish)
        {
            // With an empty id list, onFinish runs at once without unloading, so card objects from
            // the previous tab stay in _cardObjectList.
            if (cardIdList.Count == 0)
            {
                onFinish.Call();
                yield break;
            }

            // 前のカードを削除
            UnloadCardObject();

            // カードリストと表示用のクラスは作成ごとに別物なので作るたびに読み込む
            UIManager uiMgr = UIManager.GetInstance();
            // CardLoadSelect reports through a callback, so the loop below polls a flag once per
            // frame until loading ends.
            uiMgr.createInSceneCenterLoading(false, false, true);
            bool isLoaded = false;
            uiMgr.CardLoadSelect(null, cardIdList, gameObject.layer, true, () =>
            {
                isLoaded = true;
            });
            while (!isLoaded)
            {
                yield return null;
            }

            // Takes over the freshly loaded objects before the loading indicator closes and before
            // the plates are built in onFinish.
            InitCardObject();

            uiMgr.closeInSceneCenterLoading(true, false);

            onFinish.Call();
        }

        private void InitCardObject()
        {
            // Copies the manager's shared list and then clears it, so this component alone owns
            // and destroys these objects and the next load starts empty.
            List<UIBase_CardManager.CardObjData> cardObjDatas = UIManager.GetInstance().getCardList2DObjs();
            _cardObjectList = new List<UIBase_CardManager.CardObjData>(cardObjDatas);
            cardObjDatas.Clear();
            // The asset paths are taken over and cleared in the same way, so UnloadCardObject can
            // release exactly this load.
            List<string> cardAssetPathList = Toolbox.ResourcesManager.CardListAssetPathList;
            _loadedCardResourceList.AddRange(new List<string>(cardAssetPathList));
            cardAssetPathList.Clear();

            if (_cardObjectList == null)
            {
                return;
            }

            for (int i = 0; i < _cardObjectList.Count; i++)
            {
                GameObject cardObject = _cardObjectList[i].CardObj;
                // Each card stays hidden and parked under _cardObjectRoot until a plate adopts it
                // through SetCardObject.
                cardObject.SetActive(false);

                // マテリアルがついていると画像を差し替えた時にテクスチャが更新されないので
                // パーツの画像からマテリアルを取る
                foreach(UITexture texture in cardObject.GetComponentsInChildren<UITexture>())
                {
                    // Only the card picture part, matched by name, loses its material; other
                    // textures keep theirs.
                    if (texture.name.Contains("CardTexture"))
                    {
                        UITexture cardImage = texture.GetComponent<UITexture>();
                        Material cardImageMat = cardImage.material;
                        cardImage.mainTexture = cardImageMat.mainTexture;
                        cardImage.material = null;
                    }
                }

                cardObject.transform.parent = _cardObjectRoot.transform;
                CardListTemplate cardListTemplate = cardObject.GetComponent<CardListTemplate>();
                cardListTemplate.HideNum();
                cardListTemplate._newLabel.gameObject.SetActive(false);
                cardListTemplate.SetId(_cardObjectList[i].ids);
                cardListTemplate.SetScale(CARD_OBJECT_SCALE);
                cardListTemplate.AddDepth(CARD_OBJECT_DEPTH);
                // A fresh copy of i per pass; a for-loop variable is shared by all closures, so
                // without it every click handler would see the final count.
                int tempIndex = i;
                // A click records the card's position first, so dragging in the detail view starts
                // from the clicked card.
                cardListTemplate.AddColliderToFrame(CARD_OBJECT_COLLIDER_SCALE).onClick = g =>
                {
                    _cardDetailIndex = tempIndex;
                    _cardDetail.OnPushCardDetailOn(cardObject);
                };
            }
        }

        private void CardDetailDragCallback(Vector2 vec)
        {
            // Drags are ignored while the detail view cannot show a card.
            if (!_cardDetail.IsEnableShowDetail)
            {
                return;
            }
            float value = vec.x;

            // Horizontal drags shorter than 70 units do nothing.
            if (Mathf.Abs(value) < 70)
            {
                return;
            }

            // A drag to the right moves back and a drag to the left moves forward. For example, at
            // index 2 a drag with x = 120 gives 1, and x = -120 gives 3.
            int nextIndex = _cardDetailIndex +
                            (value > 0 ? -1 : 1); // ドラッグを反転させない

            // There is no wrap-around: past either end the drag is dropped with no sound and no
            // change.
            if (nextIndex < 0 || _cardObjectList.Count <= nextIndex)
            {
                return;
            }

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

            _cardDetail.CloseDefault(false);
            _cardDetail.ShowCardDetail(_cardObjectList[nextIndex].CardObj);
            _cardDetailIndex = nextIndex;
            UpdateCardDetailArrowButtonVisible();
        }

        private void UpdateCardDetailArrowButtonVisible()
        {
            // With 5 cards, index 0 hides only the left arrow, index 4 hides only the right arrow,
            // and 1 to 3 show both.
            _cardDetail.LeftButtonVisible = _cardDetailIndex > 0;
            _cardDetail.RightButtonVisible = _cardDetailIndex < _cardObjectList.Count - 1;
        }

        private void UnloadCardObject()
        {
            // Releases the asset group before destroying the objects built from it; the list
            // itself is kept and only emptied.
            Toolbox.ResourcesManager.RemoveAssetGroup(_loadedCardResourceList);
            _loadedCardResourceList.Clear();
            if (_cardObjectList != null)
            {
                for (int i = 0; i < _cardObjectList.Count; i++)
                {
                    Destroy(_cardObjectList[i].CardObj.gameObject);
                }
                _cardObjectList.Clear();
            }
        }

        private void InitClassTab()
        {
            _spriteClassTab.atlas = _atlasProfile;

            // Creates nine tabs whose index equals the integer value of the clan type;
            // GrayOutUnnecessaryTab greys by that same index.
            for (int i = 0; i < 9; i++)
            {
                CardBasePrm.ClanType classType = (CardBasePrm.ClanType)i;
                // For example, i = 3 gives "class_tab_03" (unless 3 is ALL), and the tab is named
                // "Class_3(Clone)".
                string spriteName = classType == CardBasePrm.ClanType.ALL
                ? SPRITE_CLASS_TAB_NEUTRAL
                : "class_tab_" + i.ToString("00");

                UI.Common.Tab tab = _tabListClass.AddTab(g =>
                {
                    // Picking the tab already shown does not reload its cards.
                    if (classType == _displayClassType)
                    {
                        return;
                    }

                    ShowExchangeableCardList(classType);
                }, spriteName);
                tab.name = "Class_" + i.ToString() + "(Clone)";
            }

            // 一番左のタブにあわせるようリセット
            _tabListClass.Reset();
        }

        private void GrayOutUnnecessaryTab()
        {
            // Greys tabs whose list is empty and never ungreys any. Every one of the nine clan
            // values must be a key in the dictionary, or indexing throws KeyNotFoundException.
            for (CardBasePrm.ClanType classType = CardBasePrm.ClanType.ALL; (int)classType < 9; classType++)
            {
                bool isUnnecessary = _exchangableRewardListInClassDict[classType].Count == 0 ;
                if (isUnnecessary)
                {
                    // 不要なタブをグレーアウト
                    _tabListClass.SetTabToGrayByIndex((int)classType, true);
                }
            }
        }

        private void UpdateExchangeableCardList(CardBasePrm.ClanType displayClassType)
        {
            GachaPointExchangeInfoTask task = new GachaPointExchangeInfoTask();
            task.SetParameter(_cardPackId);

            // The response code is not checked here. The dictionary is replaced as a whole before
            // greying, and then the requested class is shown.
            StartCoroutine(Toolbox.NetworkManager.Connect(task, code =>
            {
                // タブごとに分けられた交換リストのディクショナリを受け取る
                _exchangableRewardListInClassDict = task.ExchangeableRewardListInClassDict;
                GrayOutUnnecessaryTab();
                ShowExchangeableCardList(displayClassType);
            }));
        }

        private void ShowExchangeableCardList(CardBasePrm.ClanType classType)
        {
            // Set before loading so that InitializePlate, called later by the scroll view, reads
            // this same class's list.
            _displayClassType = classType;

            List<GachaPointExchangeInfo> cardList = _exchangableRewardListInClassDict[_displayClassType];

            // The scroll view stays hidden while the card objects for the new list load.
            _gachaPointScrollView.SetVisiable(false);
            List<int> cardIdList = new List<int>(capacity: cardList.Count);
            CardMaster cardMaster = CardMaster.GetInstance();
            for (int i = 0; i < cardList.Count; i++)
            {
                // Loads each card by its ResourceCardId from the card master, not by the CardId in
                // the exchange entry.
                CardParameter cardParameter = cardMaster.GetCardParameterFromId(cardList[i].CardId);
                cardIdList.Add(cardParameter.ResourceCardId);
            }

            StartCoroutine(LoadCardObject(cardIdList, () =>
            {
                _gachaPointScrollView.SetVisiable(true);
                // One plate per exchange entry; each plate gets the card object at its own
                // position.
                _gachaPointScrollView.CreateScrollView(cardList.Count, InitializePlate);
            }));
        }

        // UISimpleScrollViewの初期化イベント
        private void InitializePlate(int index, GameObject plate)
        {
            List<GachaPointExchangeInfo> DisplayGachaPointInfoList = _exchangableRewardListInClassDict[_displayClassType];
            // Plates beyond the list length are hidden instead of filled.
            if (index >= DisplayGachaPointInfoList.Count)
            {
                plate.SetActive(false);
                return;
            }

            GachaPointExchangePlate exchangePlate = plate.GetComponent<GachaPointExchangePlate>();
            exchangePlate.SetData(DisplayGachaPointInfoList[index], OnClickConfirmExchangeButton, _isExchangeable);
            // Pairs the entry and the card object by the same index, relying on both lists being
            // in the same order.
            exchangePlate.SetCardObject(_cardObjectList[index].CardObj, _cardObjectRoot);
        }

        // 交換ボタン押下時
        private void OnClickConfirmExchangeButton(GachaPointExchangeInfo gachaPointExchangeInfo)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            ShowConfirmExchangeDialog(gachaPointExchangeInfo);
        }

        // 交換確認ダイアログの作成
        // 交換リストにステッカー等の報酬が含まれているかで、文言が異なるタイプのダイアログ作成を呼び分ける
        private void ShowConfirmExchangeDialog(GachaPointExchangeInfo gachaPointExchangeInfo)
        {
            SystemText systemText = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(Data.SystemText.Get("Shop_0173"));

            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(systemText.Get("Shop_0154"));
            dialog.SetPanelSortingOrder(SORTING_ORDER_REWARD_DIALOG);
            dialog.SetPanelDepth(CONFIRM_DIALOG_DEPTH);
            // Only the blue confirm button starts the exchange request.
            dialog.onPushButton1 += () =>
            {
                OnClickExchangeButton(gachaPointExchangeInfo);
            };

            // The held-points line and the card line are shared by all three layouts below; only
            // the detail line and the dialog type differ.
            string holdGachaPoint = systemText.Get("Shop_0164", _exchangeableGachaPoint.ToString());
            string exchangedCardName = systemText.Get("Shop_0174", gachaPointExchangeInfo.GetExchangeCardText());

            // With no extra rewards, a small dialog is built with an empty detail line and the
            // method stops here.
            if (gachaPointExchangeInfo.RewardList.Count == 0)
            {
                dialog.SetSize(DialogBase.Size.S);
                ExchangeConfirmDialog exchangeConfirmDialog = NGUITools.AddChild(dialog.gameObject, _prefabExchangeConfirmDialog).GetComponent<ExchangeConfirmDialog>();

                // カード以外の報酬がついていない場合の表記
                string emptyDetail = string.Empty;

                exchangeConfirmDialog.SetText(holdGachaPoint, exchangedCardName, emptyDetail);

                return;
            }

            // Rewards already received: a small dialog with a note instead of the reward list.
            if (gachaPointExchangeInfo.IsReceived)
            {
                dialog.SetSize(DialogBase.Size.S);
                ExchangeConfirmDialog exchangeConfirmDialog = NGUITools.AddChild(dialog.gameObject, _prefabExchangeConfirmDialog).GetComponent<ExchangeConfirmDialog>();

                // カード以外の報酬を既に受け取っている場合の表記
                string receivedDetail = systemText.Get("Shop_0166");
                exchangeConfirmDialog.SetText(holdGachaPoint, exchangedCardName, receivedDetail);
            }
            else
            {
                // Rewards not yet received: a medium dialog that lists each reward in its own
                // panel.
                dialog.SetSize(DialogBase.Size.M);
                RewardConfirmDialog rewardConfirmDialog = NGUITools.AddChild(dialog.gameObject, _prefabRewardConfirmDialog).GetComponent<RewardConfirmDialog>();

                // カード以外の報酬がついている場合の表記
                string rewardDetail = systemText.Get("Shop_0165");

                rewardConfirmDialog.CreateRewardConfirmDialog(gachaPointExchangeInfo, CONFIRM_DIALOG_INNER_DEPTH, SORTING_ORDER_REWARD_DIALOG);
                rewardConfirmDialog.SetText(holdGachaPoint, exchangedCardName, rewardDetail);
            }
        }

        private void OnClickExchangeButton(GachaPointExchangeInfo gachaPointExchangeInfo)
        {
            GachaPointExchangeTask task = new GachaPointExchangeTask();
            task.SetParameter(gachaPointExchangeInfo.CardId, _cardPackId);

            StartCoroutine(Toolbox.NetworkManager.Connect(task, code =>
            {
                // On response, records this pack as the last purchased pack in PlayerPrefs before
                // refreshing the caller.
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_PACK_ID, _cardPackId);

                // 交換リストでは交換前後でカードの数しか変化しないので、パックを表すDictionaryのみ呼び出し元で作り直して表示し直す
                _packInfoCallBack.Call();

                // The success dialog is shown after the caller has been asked to rebuild its pack
                // info.
                ShowSuccessExchangeDialog(gachaPointExchangeInfo.GetExchangeCardText());
            }));
        }

        // 交換成功を伝えるダイアログを作成
        private void ShowSuccessExchangeDialog(string exchangedCardName)
        {
            SystemText systemText = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(systemText.Get("Common_0021"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

            dialog.SetText(systemText.Get("Shop_0155", exchangedCardName));

            dialog.SetPanelDepth(CONFIRM_DIALOG_DEPTH);
            // Closing the success dialog runs the close callback, which in
            // GachaPointExchangeDialog closes the whole exchange dialog.
            dialog.OnClose = () =>
            {
                _closeDialogCallBack.Call();
            };
        }
    }
}
