/*
 * Fills a detail window for a single build-deck product and shows its card list on demand.
 * SetSingleData must run first: it stores the product and the shared UICardList, fills the name,
 * class icon and deck-code labels, and sets the list's clan, deck name and a 40-card maximum. The
 * show-list button loads card assets only when the list is empty. In that case the coroutine loads
 * the assets, records their names, adds the sorted card ids and closes the loading indicator
 * before showing the list. OnCloseWindow empties the list and hands the recorded asset names to
 * RemoveAssetGroup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cute;
using WizardDatabase;

namespace Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase
{
    /// <summary>
    /// A class that manages BuildDeckDetail window.
    /// </summary>
    public class BuildDeckDetailWindow : MonoBehaviour
    {

        #region constant
        private const int SUPPLY_TYPE_LABEL_INDEX = 0;
        private const int SUPPLY_NAME_LABEL_INDEX = 1;

        /// <summary>
        /// Panel depth for the confirmation dialog opened after the deck code is copied.
        /// </summary>
        private const int DEPTH_COPY_CONFIRM_DIALOG = 20;
        #endregion constant
        #region serialize member
        [SerializeField]
        private BuildDeckProductDetail _buildDeckProductDetail = null;
        [SerializeField]
        UILabel _labelProductName = null;
        [SerializeField]
        UISprite _spriteClassColorIcon = null;
        [SerializeField]
        private UILabel _labelDeckCode = null;
        #endregion serialize member
        #region member variable
        /// <summary>
        /// Set by SetSingleData and read later by the copy and load handlers, so those handlers
        /// need SetSingleData to have run first.
        /// </summary>
        private BuildDeckProductInfo _productInfo = null;
        /// <summary>
        /// Card list view supplied by the caller. Its card count decides whether OnBtnShowCardList
        /// loads cards again.
        /// </summary>
        private UICardList _uiCardList = null;
        #endregion member variable

        /// <summary>
        /// Set parameter.
        /// </summary>
        /// <param name="uiCardList"> UICardList </param>
        /// <param name="productInfo"> BuildDeckProductInfo </param>
        public void SetSingleData(UICardList uiCardList, BuildDeckProductInfo productInfo)
        {
            this._productInfo = productInfo;
            this._uiCardList = uiCardList;
            this._buildDeckProductDetail.SetSingleProductDetail(productInfo);

            // The leader id is looked up as a skin id. The row it returns gives the colour id for
            // the name label and the clan for the icon and the card list.
            var classCharacterMasterData = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(productInfo.leader_id);
            this._labelProductName.text = productInfo.saleInfo.name;
            ClassCharaPrm.SetClassLabelSetting(this._labelProductName, classCharacterMasterData.ClassColorId);
            this._spriteClassColorIcon.spriteName = ClassCharaPrm.GetIconSpriteName(classCharacterMasterData.clan);

            this._uiCardList.SetClan(classCharacterMasterData.clan);
            this._uiCardList.SetDeckName(productInfo.saleInfo.name);
            // The card list is capped at 40 cards for every product shown here.
            this._uiCardList.SetMaxCardNum(40);
            // The deck code is the single argument formatted into the Shop_0117 text.
            this._labelDeckCode.text = SystemText.Get("Shop_0117", new string[] { productInfo.deck_code });
        }

        /// <summary>
        /// Delete the CardList list on the close of the screen.
        /// to be done when you close the window.
        /// </summary>
        public void OnCloseWindow()
        {
            // Runs when the window closes. It clears the list's data first, then passes every
            // asset name recorded by earlier loads to RemoveAssetGroup.
            this._uiCardList.RemoveData();
            Toolbox.ResourcesManager.RemoveAssetGroup(this._loadedCardList);
        }

        /// <summary>
        /// Process when you press the deck code copy button.
        /// </summary>
        public void OnBtnCopyDeckCode()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // The raw deck code goes to the clipboard, and the dialog shows it again through
            // Shop_0118.
            NativePluginWrapper.SetStringToClipboard(this._productInfo.deck_code);
            UIManager.GetInstance().CreateConfirmationDialog(SystemText.Get("Shop_0118", new string[] { this._productInfo.deck_code }), "").SetPanelDepth(DEPTH_COPY_CONFIRM_DIALOG);
        }

        /// <summary>
        /// Process when you press the button display CardList.
        /// To be done when you click the deck detail button.
        /// </summary>
        public void OnBtnShowCardList()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // A non-zero count means an earlier load already filled the list, so it is shown at
            // once without loading assets again.
            if (this._uiCardList.getCardNum() > 0)
            {
                this.ShowUICardList();
                return;
            }

            // This loading indicator stays up until LoadCardAndShowUICardList closes it after the
            // cards are added.
            UIManager.GetInstance().createInSceneCenterLoading();

            StartCoroutine(this.LoadCardAndShowUICardList());
        }

        /// <summary>
        /// Process until showing the CardList while reading CardData.
        /// </summary>
        /// <returns> Coroutine </returns>
        private IEnumerator LoadCardAndShowUICardList()
        {
            List<int> cardIdList = this._productInfo.CardIdList;
            List<string> assetList = this._uiCardList.GetLoadFileList(cardIdList);
            // Waits until the whole asset group has loaded before any card items are created from
            // it.
            yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(assetList));
            // Records the loaded names so OnCloseWindow can pass them back to RemoveAssetGroup.
            this._loadedCardList.AddRange(assetList);

            // Items are added in the order returned by the card manager's sort, not in the
            // product's own list order.
            List<int> sortedCardIdList = UIManager.GetInstance().getUIBase_CardManager().SortIDList(cardIdList, CardMaster.CardMasterId.Default, false);
            for (int i = 0; i < sortedCardIdList.Count; i++)
            {
                this._uiCardList.addScrollItem(sortedCardIdList[i]);
            }

            this._uiCardList.ShowQRCode();

            // Waits one frame after filling the list, then closes the indicator and shows the
            // list.
            yield return null;

            UIManager.GetInstance().closeInSceneCenterLoading();
            this.ShowUICardList();
        }

        /// <summary>
        /// Show CardList.
        /// </summary>
        private void ShowUICardList()
        {
            this._uiCardList.SetActive(true);
            // Moves the scroll back to its start each time the list is shown.
            this._uiCardList.ResetScroll();
        }

        /// <summary>
        /// Collects asset names across loads and is read only when the window closes.
        /// </summary>
        private List<string> _loadedCardList = new List<string>();
    }
}
