/*
 * Runs the spot-card exchange screen. Init hides the point label, builds the card-detail dialog
 * and loads the profile atlas under a loading indicator, then builds the class tabs and requests
 * the exchangeable list for ALL classes. The server response fills a per-class dictionary plus the
 * prerelease limits. Choosing a class loads 2D card objects for that class's cards and then fills
 * a scroll view whose plates are matched to those objects by index. Card clicks and swipes page
 * through the same object list in the detail dialog. An exchange goes through a confirm dialog, a
 * network task, a success dialog and a full list refresh, and loaded assets and card objects are
 * released on reload and on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.SpotCardExchange;
using Wizard.UI.Common;

namespace Wizard
{
    using static Cute.Toolbox;
    /// <summary>
    /// スポットカード交換所
    /// </summary>
    public class SpotCardExchange : MonoBehaviour
    {
        // カードの詳細表示ダイアログの中に設定するカードの深度
        private const int CARD_OBJECT_DEPTH = 20;
        // カード画像部分の拡大率
        private const float CARD_OBJECT_SCALE = 0.36f;
        // カード画像部分のコライダーの拡大率
        private const float CARD_OBJECT_COLLIDER_SCALE = 0.9f;
        // 確認ダイアログの深度
        private const int CONFIRM_DIALOG_DEPTH = 100;

        [SerializeField]
        private UILabel _labelSpotCardPoint = null; // スポットカードポイント表示Label
        [SerializeField]
        private SimpleScrollViewUI _spotCardScrollView = null; // スポットカード交換リスト用のスクロールビュー
        [SerializeField]
        private UILabel _labelNoSpotCardList = null; // 該当スポットカードなしの表示Label
        [SerializeField]
        private TabList _tabListClass = null; // クラス毎のTabオブジェクト
        [SerializeField]
        private UISprite _spriteClassTab = null; // クラスTabのスプライト
        [SerializeField]
        private PurchaseConfirm _purchaseConfirmDialog = null; // スポットカード交換確認ダイアログのオリジナル

        /// <summary>
        /// Asset paths loaded for the profile atlas, released together by UnloadResources.
        /// </summary>
        private List<string> _loadedResourceList = new List<string>();
        /// <summary>
        /// Atlas for the class tab sprite; it must be loaded before InitClassTab runs.
        /// </summary>
        private UIAtlas _atlasProfile = null;

        // Atlasに登録するスプライト(atlas名) *NOTE: Atlasに未登録のスプライト名を指定すると正しく表示されないので注意
        const string SPRITE_CLASS_TAB_NEUTRAL = "class_tab_neutral";

        /// <summary>
        /// Exchangeable cards keyed by class, replaced as a whole on every list fetch.
        /// ShowExchangeableSpotCardList and InitializePlate index it with the displayed class, so
        /// that class must have an entry.
        /// </summary>
        private Dictionary<CardBasePrm.ClanType, List<SpotCardExchangeInfo>> _spotCardListInClassDict = new Dictionary<CardBasePrm.ClanType, List<SpotCardExchangeInfo>>();
        /// <summary>
        /// Asset paths of the currently loaded card objects, taken over from ResourcesManager so
        /// that UnloadCardObject can release them.
        /// </summary>
        private List<string> _loadedCardResourceList = new List<string>();
        /// <summary>
        /// Card objects for the displayed class, in the same order as that class's exchange list,
        /// so plate index i uses object i. Null until the first load.
        /// </summary>
        private List<UIBase_CardManager.CardObjData> _cardObjectList = null;
        [SerializeField]
        private GameObject _cardObjectRoot = null; // カードオブジェクトを生成するRoot
        [SerializeField]
        private GameObject _cardDetailRoot = null; //カード詳細
        private CardDetailUI _cardDetail = null;
        private int _cardDetailIndex; // 現在カード詳細画面を開いているカードのindex
        private CardBasePrm.ClanType _displayClassType; // 現在表示しているクラスの種類

        /// <summary>
        /// Replaced on every fetch; read by the plates and the confirm dialog to apply the
        /// prerelease exchange cap.
        /// </summary>
        private SpotCardExchangeInfoTask.PrereleaseExchangeInfo _prereleaseExchangeInfo; // 限定スポットカードの交換情報

        public void Init()
        {
            // The point label stays hidden until the first list response supplies a value.
            _labelSpotCardPoint.gameObject.SetActive(false);
            InitCardDetail();
            // The class tabs need _atlasProfile, so they are built only after the atlas coroutine
            // finishes.
            StartCoroutine(LoadInitialResources(() =>
            {
                InitClassTab();
                UpdateExchangeableSpotCardList(CardBasePrm.ClanType.ALL);
            }));
        }

        private IEnumerator LoadInitialResources(System.Action onFinish)
        {
            UIManager uiMgr = UIManager.GetInstance();
            // The loading indicator covers only the atlas load and is closed before onFinish runs.
            uiMgr.createInSceneCenterLoading(false, false, true, null);
            yield return StartCoroutine(LoadProfileAtlas());
            uiMgr.closeInSceneCenterLoading(true, false);

            onFinish.Call();
        }

        private IEnumerator LoadProfileAtlas()
        {
            string assetPath = UIManager.GetInstance().GetSceneAssetPath(UIAtlasManager.AssetBundleNames.Profile);
            yield return StartCoroutine(ResourcesManager.LoadAssetAsync(assetPath));
            // The bundle path is recorded for release; the atlas object itself is then fetched
            // with a second path built from the same bundle name.
            _loadedResourceList.Add(assetPath);

            assetPath = UIManager.GetInstance().GetSceneAssetPath(UIAtlasManager.AssetBundleNames.Profile, null, true);
            _atlasProfile = ResourcesManager.LoadObject<GameObject>(assetPath).GetComponent<UIAtlas>();
        }

        private void UnloadResources()
        {
            ResourcesManager.RemoveAssetGroup(_loadedResourceList);
            _loadedResourceList.Clear();
        }

        private void OnDestroy()
        {
            // Both the atlas bundle and the card objects are released when the exchange screen is
            // destroyed.
            UnloadResources();
            UnloadCardObject();
        }

        // カードの詳細表示に表示する内容の初期化を行います
        private void InitCardDetail()
        {
            // Swipes and detail updates are routed back here, so paging works on _cardObjectList
            // and _cardDetailIndex.
            _cardDetail = DialogCreator.CreateCardDetailDialog(_cardDetailRoot, "Detail");
            _cardDetail.OnDragCard = CardDetailDragCallback;
            _cardDetail.OnDetailCardUpdate = UpdateCardDetailArrowButtonVisible;
            _cardDetail.gameObject.SetActive(false);
        }

        //カードアセットのロード
        private IEnumerator LoadCardObject(List<int> cardIdList, System.Action onFinish)
        {
            // An empty id list skips unloading and loading and only reports completion; the only
            // caller passes non-empty lists.
            if (cardIdList.Count == 0)
            {
                onFinish.Call();
                yield break;
            }
            // Objects from the previously shown class are destroyed, and their assets released,
            // before the new set is created.
            UnloadCardObject();

            UIManager uiMgr = UIManager.GetInstance();
            uiMgr.createInSceneCenterLoading(false, false, true, null);

            //生成
            bool isLoaded = false;
            // The completion callback only sets a flag; the loop below polls it once per frame so
            // the rest of the work stays inside this coroutine.
            uiMgr.CardLoadSelect(null, cardIdList, this.gameObject.layer, true, () =>
            {
                isLoaded = true;
            }, false, CardMaster.CardMasterId.Default);
            while (!isLoaded)
            {
                yield return null;
            }

            // InitCardObject runs before the indicator closes and before onFinish, so plates built
            // in onFinish find the new objects.
            InitCardObject();
            uiMgr.closeInSceneCenterLoading(true, false);
            onFinish.Call();
        }

        // シーン上に生成したCardObjをUnloadし、リスト解放を行います
        private void UnloadCardObject()
        {
            ResourcesManager.RemoveAssetGroup(_loadedCardResourceList);
            _loadedCardResourceList.Clear();

            // Each card GameObject is destroyed and the list is emptied, but the list instance is
            // kept.
            if (_cardObjectList != null)
            {
                for (int i = 0; i < _cardObjectList.Count; i++)
                {
                    Destroy(_cardObjectList[i].CardObj.gameObject);
                }
                _cardObjectList.Clear();
            }
        }

        private void InitCardObject()
        {
            // UIManager hands over the newly created objects in a shared list; copying and then
            // clearing it takes them over, so a later load starts from an empty list.
            List<UIBase_CardManager.CardObjData> cardData = UIManager.GetInstance().getCardList2DObjs();
            _cardObjectList = new List<UIBase_CardManager.CardObjData>(cardData);
            cardData.Clear();
            // The asset paths are taken over the same way, so they are released together with
            // these objects.
            List<string> assetList = ResourcesManager.CardListAssetPathList;
            _loadedCardResourceList.AddRange(new List<string>(assetList));
            assetList.Clear();

            if (_cardObjectList == null)
            {
                return;
            }

            for (int i = 0; i < _cardObjectList.Count; i++)
            {
                GameObject cardObject = _cardObjectList[i].CardObj;
                cardObject.SetActive(false);

                foreach (UITexture texture in cardObject.GetComponentsInChildren<UITexture>())
                {
                    // For the illustration texture, the material's main texture is moved onto the
                    // UITexture and the material is cleared, so the image is drawn from
                    // mainTexture alone.
                    if (texture.name.Contains("CardTexture"))
                    {
                        UITexture target = texture.GetComponent<UITexture>();   //カードイラスト
                        Material tempMaterial = target.material;
                        target.mainTexture = tempMaterial.mainTexture;
                        target.material = null;
                    }
                }

                // Objects wait hidden under _cardObjectRoot until a plate claims one through
                // SetCardObject.
                cardObject.transform.parent = _cardObjectRoot.transform;

                CardListTemplate template = cardObject.GetComponent<CardListTemplate>();
                template.HideNum();
                template._newLabel.gameObject.SetActive(false);
                template.SetId(_cardObjectList[i].ids);
                template.SetScale(CARD_OBJECT_SCALE);
                template.AddDepth(CARD_OBJECT_DEPTH);

                // A C# for loop shares one i across iterations, so a lambda capturing i would see
                // its final value, the list count.
                int tempIndex = i; // クリック時にdelegateが参照しているindexを使うと、クリック時間によってズレるため
                template.AddColliderToFrame(CARD_OBJECT_COLLIDER_SCALE).onClick = (g) =>
                {
                    // Storing the index lets swipes and the arrow buttons page onward from the
                    // clicked card.
                    _cardDetailIndex = tempIndex;
                    _cardDetail.OnPushCardDetailOn(cardObject);
                };
            }
        }


        /// <summary>
        /// カードの詳細を表示中に、左右のスワイプに対する処理
        /// </summary>
        /// <param name="vec">スワイプの方向を表すベクトル</param>
        private void CardDetailDragCallback(Vector2 vec)
        {
            if (!_cardDetail.IsEnableShowDetail)
            {
                return;
            }

            float axis = vec.x;

            // Drags shorter than 70 on x are ignored. Example: at index 2, x = 120 moves to index
            // 1, x = -120 moves to index 3, and x = 50 does nothing.
            if (Mathf.Abs(axis) < 70)
            {
                return;
            }
            int addCount = (axis > 0) ? -1 : 1;
            int index = _cardDetailIndex + addCount;

            // There is no wraparound; paging stops at the first and last card.
            if (index < 0 || _cardObjectList.Count <= index)
            {
                return;
            }

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

            // The current detail is closed before the neighbouring card is shown, and then the
            // stored index and the arrows are updated to match.
            _cardDetail.CloseDefault(false);
            _cardDetail.ShowCardDetail(_cardObjectList[index].CardObj);
            _cardDetailIndex = index;
            UpdateCardDetailArrowButtonVisible();
            return;
        }

        private void UpdateCardDetailArrowButtonVisible()
        {
            // The left arrow is hidden at index 0 and the right arrow at the last index, so with
            // one card both are hidden.
            _cardDetail.LeftButtonVisible = !(_cardDetailIndex <= 0);
            _cardDetail.RightButtonVisible = !(_cardDetailIndex >= _cardObjectList.Count - 1);
        }

        //カードクラス毎にタブボタンの生成をします。
        private void InitClassTab()
        {
            _spriteClassTab.atlas = _atlasProfile;
            // Enum values 0 to 8 each get a tab. Neutral uses a named sprite; the others use
            // "class_tab_" plus two digits, so value 3 gives "class_tab_03".
            for (int i = 0; i < 9; i++)
            {
                CardBasePrm.ClanType classType = (CardBasePrm.ClanType)i;
                string spriteName = classType == CardBasePrm.ClanType.NEUTRAL ? SPRITE_CLASS_TAB_NEUTRAL : ("class_tab_" + i.ToString("00"));

                var simpletab = _tabListClass.AddTab((g) =>
                 {
                     // Clicking the tab of the class already shown does nothing, which avoids
                     // reloading the same cards.
                     if (classType == _displayClassType)
                     {
                         return;
                     }
                     ShowExchangeableSpotCardList(classType);
                 }, spriteName);
                simpletab.name = "Class_" + i.ToString() + "(Clone)";
            }
            // Called only after all tabs have been added.
            _tabListClass.Reset();
        }

        //スポットカードポイント表示内容の更新
        private void UpdateDisplaySpotCardPoint()
        {
            _labelSpotCardPoint.text = GetHaveSpotCardPoint().ToString();
        }

        //スポットカードポイントの保有数を返します
        private int GetHaveSpotCardPoint()
        {
            // Read fresh on every call, so the label, the plate greying and the confirm dialog use
            // whatever value PlayerStaticData holds at that moment.
            return PlayerStaticData.UserSpotCardPointCount;
        }

        private void UpdateExchangeableSpotCardList(CardBasePrm.ClanType displayClassType)
        {
            SpotCardExchangeInfoTask task = new SpotCardExchangeInfoTask();
            StartCoroutine(NetworkManager.Connect(task, (code) =>
            {
                // The whole dictionary and the prerelease info are replaced by the response, then
                // the requested class is shown.
                _spotCardListInClassDict = task.ExchangeableSpotCardListInClassDict;
                _prereleaseExchangeInfo = task.PrereleaseInfo;
                UpdateDisplaySpotCardPoint();
                _labelSpotCardPoint.gameObject.SetActive(true);
                ShowExchangeableSpotCardList(displayClassType);
            }));
        }

        private void ShowExchangeableSpotCardList(CardBasePrm.ClanType classType)
        {
            _displayClassType = classType;
            // The dictionary indexer throws if this class has no entry.
            List<SpotCardExchangeInfo> cardList = _spotCardListInClassDict[_displayClassType];

            // The scroll view stays hidden while the new card objects load and is shown again once
            // they exist.
            _spotCardScrollView.SetVisiable(false);
            if (cardList.Count > 0)
            {
                List<int> cardIdList = new List<int>(cardList.Count);
                CardMaster cardMaster = CardMaster.GetInstance(CardMaster.CardMasterId.Default);
                for (int i = 0; i < cardList.Count; i++)
                {
                    CardParameter cardParam = cardMaster.GetCardParameterFromId(cardList[i].CardId);
                    // Loading uses each card's ResourceCardId, while the exchange request uses
                    // CardId.
                    cardIdList.Add(cardParam.ResourceCardId);
                }

                StartCoroutine(LoadCardObject(cardIdList, () =>
                {
                    _spotCardScrollView.SetVisiable(true);
                    _spotCardScrollView.CreateScrollView(cardList.Count, InitializePlate);
                    _labelNoSpotCardList.gameObject.SetActive(false);
                }));
            }
            else
            {
                // With no cards, the scroll view stays hidden and only the empty-list label shows.
                _labelNoSpotCardList.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// プレート共通項目への表示内容のセット
        /// </summary>
        /// <param name="index">プレートに表示させる項目の取得に使う要素番号</param>
        /// <param name="plate">共通プレート</param>
        private void InitializePlate(int index, GameObject plate)
        {
            List<SpotCardExchangeInfo> spotCardExchangeInfoList = _spotCardListInClassDict[_displayClassType];

            // Plates past the end of the list are hidden.
            if (index >= spotCardExchangeInfoList.Count)
            {
                plate.SetActive(false);
                return;
            }

            SpotCardExchangePlate spotCardExchangePlate = plate.GetComponent<SpotCardExchangePlate>();
            spotCardExchangePlate.SetData(spotCardExchangeInfoList[index], GetHaveSpotCardPoint(), _prereleaseExchangeInfo, OnClickConfirmExchangeButton);
            // The plate index selects the card object at the same position in _cardObjectList.
            spotCardExchangePlate.SetCardObject(_cardObjectList[index].CardObj, _cardObjectRoot);
        }

        private void OnClickConfirmExchangeButton(SpotCardExchangeInfo spotCardExchangeInfo)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            ShowConfirmExchangeDialog(spotCardExchangeInfo);
        }

        private void ShowConfirmExchangeDialog(SpotCardExchangeInfo spotCardExchangeInfo)
        {
            SystemText systemText = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetTitleLabel(systemText.Get("Shop_0153"));
            dialog.SetButtonText(systemText.Get("Shop_0154"));
            dialog.SetPanelDepth(CONFIRM_DIALOG_DEPTH);
            // Only button 1 starts the exchange; no other handler is attached here.
            dialog.onPushButton1 += () =>
            {
                OnClickExchangeButton(spotCardExchangeInfo);
            };

            // A fresh copy of the confirm prefab is made for each dialog and handed to it through
            // SetObj.
            PurchaseConfirm confirmDialog = (PurchaseConfirm)Instantiate(_purchaseConfirmDialog);
            dialog.SetObj(confirmDialog.gameObject);
            confirmDialog.SetSpotCardPointConfirmDialog(spotCardExchangeInfo.ExchangePoint, systemText.Get("Shop_0152", new string[] { spotCardExchangeInfo.GetExchangeCardText() }), GetHaveSpotCardPoint());

            // 限定カード交換に関する制限に達しているということを伝えるWarningを表示する
            if (_prereleaseExchangeInfo.IsPrerelease && spotCardExchangeInfo.IsPrereleaseCard)
            {
                // The warning text carries the remaining prerelease exchange count.
                confirmDialog.SetWarningText(systemText.Get("Shop_0184", new string[] { _prereleaseExchangeInfo.RemainingExchangeableCount.ToString() }));
            }
        }

        //スポットカード交換確認ダイアログで交換ボタン押下時の処理
        private void OnClickExchangeButton(SpotCardExchangeInfo spotCardExchangeInfo)
        {
            SpotCardExchangeTask task = new SpotCardExchangeTask();
            // The request sends the card id together with its point cost.
            task.SetParameter(spotCardExchangeInfo.CardId, spotCardExchangeInfo.ExchangePoint);
            StartCoroutine(NetworkManager.Connect(task, (code) =>
            {
                // On completion, the point label is refreshed and the list is fetched again for
                // the same class, so statuses and plates reflect the exchange.
                ShowSuccessExchangeDialog(spotCardExchangeInfo.GetExchangeCardText());
                UpdateDisplaySpotCardPoint();
                UpdateExchangeableSpotCardList(_displayClassType);
            }));
        }

        private void ShowSuccessExchangeDialog(string exchangedCardName)
        {
            SystemText systemText = Data.SystemText;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetTitleLabel(systemText.Get("Common_0021"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetText(systemText.Get("Shop_0155", new string[] { exchangedCardName }), true);
            // Uses the same depth as the confirm dialog.
            dialog.SetPanelDepth(CONFIRM_DIALOG_DEPTH);
        }
    }
}
