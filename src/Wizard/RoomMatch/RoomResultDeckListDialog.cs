/*
 * Shows a scrollable list of two-pick deck results and lets the user open any deck's full card
 * list. Initialize loads the sleeve and per-deck background textures asynchronously and builds the
 * scroll items only after they arrive. It also creates a single card list and card detail next to
 * the dialog, which are shared by all entries. Clicking an entry loads that deck's card assets the
 * first time only, tracked per index, then hides the dialog behind the card list until it is
 * closed. Every loaded path is collected and released on destroy, together with the created card
 * objects.
 */
namespace Wizard.RoomMatch
{
    using static Cute.Toolbox;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Component that lives inside a DialogBase. The card list and card detail it creates are
    /// parented to the dialog's parent, so they can stay visible while the dialog itself is hidden.
    /// </summary>
    public class RoomResultDeckListDialog : MonoBehaviour
    {
        private const int CARD_DETAIL_LAYER = 14;
        [SerializeField]
        private SimpleScrollViewUI _scrollView;
        [SerializeField]
        private GameObject _cardListPrefab;
        [SerializeField]
        private GameObject _cardDetailPrefab;
        /// <summary>
        /// Accumulates every path loaded by this dialog, so that UnloadResource can release them
        /// all as one group.
        /// </summary>
        private List<string> _resourceList = new List<string>();
        /// <summary>
        /// One flag per result entry. An entry is set true once its card assets have finished
        /// loading, so later clicks skip reloading.
        /// </summary>
        private bool[] _isOpenedCardList;
        private RoomTwoPickMultiDeckInfo.DeckResultInfo[] _resultInfoList;
        private DialogBase _dialog;
        private UICardList _cardList;
        private CardDetailUI _cardDetail;
        /// <summary>
        /// True while a card list load is in flight. Item clicks are ignored until it clears.
        /// </summary>
        private bool _isLoadingCardListResource;

        public void Initialize(RoomTwoPickMultiDeckInfo.DeckResultInfo[] resultInfoList, DialogBase dialog)
        {
            this._resultInfoList = resultInfoList;
            this._dialog = dialog;
            // With a null list nothing is loaded or created, and the scroll view gets no items to
            // click.
            if (resultInfoList != null)
            {
                List<string> item = new List<string>();
                // The first path is the local player's two-pick sleeve, followed by one deck
                // background per result, in result order.
                item.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(RoomBase.GetInstance().SelfSleeveIdForTwoPick.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture, false));
                this._isOpenedCardList = new bool[resultInfoList.Length];
                for (int i = 0; i < resultInfoList.Length; i++)
                {
                    RoomTwoPickMultiDeckInfo.DeckResultInfo info = resultInfoList[i];
                    item.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(info._skinId.ToString(), Cute.ResourcesManager.AssetLoadPathType.DeckListTexture, false));
                }
                // The list stays hidden and dialog loading is shown until every texture is ready.
                // Only then are the items built, because they load those textures synchronously.
                this._scrollView.SetVisiable(false);
                RoomBase.StartDialogLoading();
                base.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(item, delegate {
                    RoomBase.FinishDiloagLoading();
                    this._scrollView.SetVisiable(true);
                    this._scrollView.CreateScrollView(resultInfoList.Length, delegate (int index, GameObject obj) {
                        obj.GetComponent<RoomResultDeckListItem>().Initialize(index, resultInfoList[index], new Action<int>(this.OnClickItem));
                    });
                }, true));
                // Paths are recorded right away, before the load finishes, so a destroy during
                // loading still releases them.
                this._resourceList.AddRange(item);
                this._cardList = UnityEngine.Object.Instantiate<GameObject>(this._cardListPrefab, dialog.transform.parent).GetComponent<UICardList>();
                this._cardList.SetFormat(Format.Max, null);
                this._cardList.SetActive(false);
                this._cardDetail = UnityEngine.Object.Instantiate<GameObject>(this._cardDetailPrefab, dialog.transform.parent).GetComponent<CardDetailUI>();
                // Layer 14 is CARD_DETAIL_LAYER, the same layer whose name OpenCardList passes to
                // the card list.
                this._cardDetail.Initialize(14, CardMaster.CardMasterId.Default, null);
                this._cardDetail.transform.localPosition = Vector3.zero;
                this._cardDetail.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Builds a temporary DeckData from the result's class and card ids and shows it in the
        /// shared card list. The dialog is hidden until OnClickCloseCardList brings it back.
        /// </summary>
        private void OpenCardList(RoomTwoPickMultiDeckInfo.DeckResultInfo info)
        {
            CardBasePrm.ClanType classId = (CardBasePrm.ClanType) info._classId;
            string nameText = ClassCharaPrm.GetNameText((CardBasePrm.ClanType) info._classId);
            DeckData prmDeckData = new DeckData(Format.Max, DeckAttributeType.Invalid);
            prmDeckData.SetDeckName(nameText);
            prmDeckData.SetDeckClassID(info._classId);
            prmDeckData.SetCardIdList(info._cardIds, false);
            this._cardList.SetActive(true);
            this._cardList.Init(this._dialog.transform.parent.gameObject, this._cardDetail, nameText, new Action(this.OnClickCloseCardList), LayerMask.LayerToName(14), false, new CardBasePrm.ClanType?(classId), 30);
            this._cardList.SetDeck(prmDeckData, null);
            this._cardList.ResetScroll();
            this._dialog.SetActive(false);
        }

        private void OnClickCloseCardList()
        {
            this._cardList.RemoveData();
            this._cardList.SetActive(false);
            this._dialog.SetActive(true);
        }

        public void Close()
        {
            this._dialog.Close();
        }

        /// <summary>
        /// First click on index 2: its flag is false, so the card assets load behind a loading
        /// overlay, the list opens and the flag is set. A second click on index 2 opens the list
        /// straight away. Any click during a load does nothing.
        /// </summary>
        private void OnClickItem(int index)
        {
            if (!this._isLoadingCardListResource)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                RoomTwoPickMultiDeckInfo.DeckResultInfo info = this._resultInfoList[index];
                if (!this._isOpenedCardList[index])
                {
                    List<string> resourceList = this._cardList.GetLoadFileList(info._cardIds);
                    this._isLoadingCardListResource = true;
                    UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
                    RoomBase.StartDialogLoading();
                    base.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(resourceList, delegate {
                        RoomBase.FinishDiloagLoading();
                        this.OpenCardList(info);
                        this._resourceList.AddRange(resourceList);
                        this._isLoadingCardListResource = false;
                        this._isOpenedCardList[index] = true;
                        UIManager.GetInstance().closeInSceneCenterLoading(true, false);
                    }, true));
                }
                else
                {
                    this.OpenCardList(info);
                }
            }
        }

        /// <summary>
        /// Releases loaded assets first and then destroys the card list and detail objects, which
        /// sit outside this component's hierarchy.
        /// </summary>
        private void OnDestroy()
        {
            this.UnloadResource();
            this.DestoryCardList();
        }

        public void UnloadResource()
        {
            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(this._resourceList);
            this._resourceList.Clear();
        }

        /// <summary>
        /// Null-checks and then nulls each reference, so repeated calls are harmless.
        /// </summary>
        public void DestoryCardList()
        {
            if (this._cardList != null)
            {
                UnityEngine.Object.Destroy(this._cardList.gameObject);
                this._cardList = null;
            }
            if (this._cardDetail != null)
            {
                UnityEngine.Object.Destroy(this._cardDetail.gameObject);
                this._cardDetail = null;
            }
        }
    }
}
