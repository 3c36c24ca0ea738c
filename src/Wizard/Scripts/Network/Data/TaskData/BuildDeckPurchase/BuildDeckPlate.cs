/*
 * Fills one plate in the build-deck product list with a product's name, thumbnail, class icon and
 * purchase state. SetData stores the product and wires the buy-button and deck-image callbacks,
 * then hands off to _SetBuyButton. _SetBuyButton resets the ticket and grey state and works out
 * the cost. It then shows either an active buy button with cost and remaining-purchase labels or
 * the "Purchased" label. SetCostLabel puts the crystal price in the centre label or the left
 * label. Each SetData call sets the name position, texture, callbacks and button state again, so a
 * plate can be filled again with another product.
 */
using System;
using UnityEngine;
using Cute;
using WizardDatabase;

namespace Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase
{
    /// <summary>
    /// BuildDeckPlate.
    /// The display management class the individual data of the build deck product list.
    /// </summary>
    public class BuildDeckPlate : MonoBehaviour
    {
        /// <summary>The maximum naked eye, the name of the product.</summary>
        private const int MAX_LENGTH_VIEW_DECK_PRODUCT_NAME = 15;
        /// <summary>As well as above (when an alphabet)</summary>
        private const int MAX_LENGTH_VIEW_DECK_PRODUCT_NAME_ALPHABET = 35;

        #region serialized variable
        /// <summary>
        /// Receives taps on the deck image. SetData replaces its click handler each time.
        /// </summary>
        [SerializeField]
        private UIEventListener _eventListenerDeckImage = null;

        /// <summary>Left side display crystal count display object.</summary>
        [SerializeField]
        private UILabel _labelCostCrystalLeft = null;
        /// <summary>Center display crystal count display object.</summary>
        [SerializeField]
        private UILabel _labelCostCrystalCenter = null;
        /// <summary>Purchase button object</summary>
        [SerializeField]
        private UIButton m_BtnBuy = null;
        /// <summary>Purchase button label object</summary>
        [SerializeField]
        private UILabel m_LabelBuy = null;
        /// <summary>Purchase button Purchased label object</summary>
        [SerializeField]
        private UILabel m_LabelPurchased = null;
        /// <summary>Purchase limit display label object</summary>
        [SerializeField]
        private UILabel _LabelPurchaseNum = null;
        /// <summary>Deck name display label object</summary>
        [SerializeField]
        private UILabel _LabelProductName = null;
        /// <summary>Deck image display texture object</summary>
        [SerializeField]
        private UITexture _uiDeckTexture = null;
        /// <summary>Class sprite object.</summary>
        [SerializeField]
        private UISprite _spriteClassColorIcon = null;
        /// <summary>Text object indicating the number of tickets required to purchase.</summary>
        [SerializeField]
        private UILabel _labelCostTicket = null;
        /// <summary>Leader Skin ticket icon texture object</summary>
        [SerializeField]
        private UITexture _leaderSkinTicketIcon = null;
        #endregion

        #region readonly(constant)
        /// <summary>Deck name y display position</summary>
        private readonly Vector3 POS_VIEW_SINGLE_PRODUCT_NAME = new Vector3(13f, -52f, 0);
        #endregion

        #region Property
        /// <summary>ProductInfo</summary>
        public BuildDeckProductInfo ProductInfo { get; private set; }
        /// <summary>Product image texture</summary>
        public Texture ImageTexture { get; private set; }
        #endregion

        /// <summary>"Purchased" label initialization</summary>
        private void Start()
        {
            this.m_LabelPurchased.text = SystemText.Get("Shop_0100");
        }
        /// <summary>
        /// Display with purchase history.
        /// </summary>
        /// <param name="productInfo">BuildDeckProductInfo</param>
        /// <param name="onPushBuyBtnCallback">(Call function) Purchase button callback callback</param>
        /// <param name="onTapDeckImage">(Call function) The callback when tapping the deck image</param>
        public void SetData(BuildDeckProductInfo productInfo, EventDelegate onPushBuyBtnCallback, Action onTapDeckImage)
        {
            this.ProductInfo = productInfo;
            // The leader id is looked up here by class id, and only the returned colour id is
            // used, for the name label.
            ClassCharacterMasterData data = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(productInfo.leader_id, true);

            // The name position is set again on every call, so a reused plate always starts at the
            // same spot.
            this._LabelProductName.transform.localPosition = this.POS_VIEW_SINGLE_PRODUCT_NAME;
            // The trim limit depends on language: 35 characters for alphabet languages, 15
            // otherwise. A 20-character name is cut only in the second case.
            int maxCharLength = Global.IsAlphabetLanguage() ? MAX_LENGTH_VIEW_DECK_PRODUCT_NAME_ALPHABET : MAX_LENGTH_VIEW_DECK_PRODUCT_NAME;
            this._LabelProductName.text = ShopCommonUtility.TrimProductName(productInfo.saleInfo.name, maxCharLength);
            ClassCharaPrm.SetClassLabelSetting(this._LabelProductName, data.ClassColorId);

            // The thumbnail path comes from the product's path and the ShopBuildDeckThumbnail path
            // type. It is loaded synchronously with LoadObject.
            string texturePath = Toolbox.ResourcesManager.GetAssetTypePath(productInfo.saleInfo.path, ResourcesManager.AssetLoadPathType.ShopBuildDeckThumbnail, true);
            this._uiDeckTexture.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(texturePath);
            this._spriteClassColorIcon.gameObject.SetActive(true);

            // The leader id is cast straight to ClanType to pick the class icon sprite.
            this._spriteClassColorIcon.spriteName = ClassCharaPrm.GetIconSpriteName((CardBasePrm.ClanType)productInfo.leader_id);

            // Clearing first keeps a reused plate from also firing the buy callback of the product
            // it showed before.
            this.m_BtnBuy.onClick.Clear();
            this.m_BtnBuy.onClick.Add(onPushBuyBtnCallback);

            // Replacing the handler means only the latest onTapDeckImage runs when the deck image
            // is tapped.
            this._eventListenerDeckImage.onClick = null;
            this._eventListenerDeckImage.onClick = (g) =>
            {
                onTapDeckImage.Call();
            };

            this._SetBuyButton(productInfo);
        }

        /// <summary>
        /// Purchase button setting
        /// </summary>
        /// <param name="productInfo">BuildDeckProductInfo</param>
        private void _SetBuyButton(BuildDeckProductInfo productInfo)
        {
            // The crystal cost is taken first and the ticket cost overwrites it when both are set.
            // For example, crystal 500 with ticket 2 gives costval 2.
            int? costval = new int?();
            if (productInfo.saleInfo.costCrystal != null)
            {
                costval = productInfo.saleInfo.costCrystal.Value;
            }

            if (productInfo.saleInfo.costTicket != null)
            {
                costval = productInfo.saleInfo.costTicket.Value;
            }

            // Clears the grey state and hides the ticket views. The later branches turn them back
            // on only when a ticket cost and a ticket item id are both present.
            UIManager.SetObjectToGrey(this.m_BtnBuy.gameObject, false);
            this._labelCostTicket.gameObject.SetActive(false);
            this._leaderSkinTicketIcon.gameObject.SetActive(false);

            // Stays 0 unless the product has both a ticket cost and a ticket item id.
            int itemNum = 0;
            if (productInfo.saleInfo.costTicket != null)
            {
                if (productInfo.saleInfo.costTicketItemId != null)
                {
                    // The number of the ticket item the player owns, compared later with the
                    // ticket cost.
                    itemNum = PlayerStaticData.GetItemNum((int)productInfo.saleInfo.costTicketItemId.Value);
                    this._labelCostTicket.text = SystemText.Get("Shop_0189", new string[] { productInfo.saleInfo.costTicket.Value.ToString() });
                    this._leaderSkinTicketIcon.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(ShopCommonUtility.GetTicketIconPath(productInfo.saleInfo.costTicketItemId.Value.ToString(), true));
                }
            }

            // Product not yet bought: the buy button stays active and enabled, and the "Purchased"
            // label is hidden.
            if (productInfo.is_purchased == false)
            {
                this.m_BtnBuy.gameObject.SetActive(true);
                this.m_BtnBuy.isEnabled = true;
                this.m_LabelPurchased.gameObject.SetActive(false);

                // Free products get the Shop_0099 button text. The cost and limit labels are not
                // set in this branch.
                if (productInfo.saleInfo.isFree)
                {
                    m_LabelBuy.text = SystemText.Get("Shop_0099");
                }
                else
                {
                    m_LabelBuy.text = SystemText.Get("Shop_0095");

                    if (productInfo.saleInfo.costTicket != null && productInfo.saleInfo.costTicketItemId != null)
                    {
                        this._labelCostTicket.gameObject.SetActive(true);
                        this._leaderSkinTicketIcon.gameObject.SetActive(true);
                        // The button is greyed when the player has fewer tickets than the cost.
                        // For example, 1 owned against a cost of 2 greys it, and 2 against 2 does
                        // not.
                        UIManager.SetObjectToGrey(this.m_BtnBuy.gameObject, itemNum < productInfo.saleInfo.costTicket.Value);
                    }

                    if (productInfo.saleInfo.costCrystal == null)
                    {
                        this._labelCostCrystalLeft.gameObject.SetActive(false);
                        this._labelCostCrystalCenter.gameObject.SetActive(false);
                    }
                    else
                    {
                        // A single-purchase product puts the crystal price in the centre.
                        // Multi-purchase products put it on the left, beside the purchase-limit
                        // label.
                        if (productInfo.purchase_num_max == 1)
                        {
                            SetCostLabel(costval.Value, true);
                        }
                        else
                        {
                            SetCostLabel(costval.Value, false);
                        }
                    }

                    if (productInfo.purchase_num_max == 1)
                    {
                        _LabelPurchaseNum.gameObject.SetActive(false);
                    }
                    else
                    {
                        // A first-price product with no purchases yet shows the fixed Shop_0122
                        // text instead of a remaining count.
                        if (productInfo.is_first_price && productInfo.purchase_num_current <= 0)
                        {
                            this._LabelPurchaseNum.gameObject.SetActive(true);
                            this._LabelPurchaseNum.text = SystemText.Get("Shop_0122");
                        }
                        else
                        {
                            this._LabelPurchaseNum.gameObject.SetActive(true);
                            // Remaining purchases are max minus current. For example, max 3 with 1
                            // bought gives "2" in Shop_0123.
                            int money = productInfo.purchase_num_max - productInfo.purchase_num_current;
                            this._LabelPurchaseNum.text = SystemText.Get("Shop_0123", new string[] { money.ToString() });
                        }
                    }
                }
            }
            else
            {
                // Bought product: the buy button and the limit label are hidden and the
                // "Purchased" label is shown.
                this.m_BtnBuy.gameObject.SetActive(false);
                this.m_LabelPurchased.gameObject.SetActive(true);
                this._LabelPurchaseNum.gameObject.SetActive(false);

                // Ticket views stay visible after purchase when a ticket cost and a ticket item id
                // are both present.
                if (productInfo.saleInfo.costTicket != null && productInfo.saleInfo.costTicketItemId != null)
                {
                    this._labelCostTicket.gameObject.SetActive(true);
                    this._leaderSkinTicketIcon.gameObject.SetActive(true);
                }

                if (productInfo.saleInfo.costCrystal == null)
                {
                    this._labelCostCrystalLeft.gameObject.SetActive(false);
                    this._labelCostCrystalCenter.gameObject.SetActive(false);
                }
                else
                {
                    // In the bought state the crystal price is always centred, whatever the
                    // purchase limit is.
                    SetCostLabel(costval.Value, true);
                }
            }
        }

        /// <summary>
        /// Display crystal amount setting.
        /// </summary>
        /// <param name="cost">Crystal value</param>
        /// <param name="isCenter">true: Center placement / false: placement on the left</param>
        private void SetCostLabel(int cost, bool isCenter)
        {
            // Formats the cost through Shop_0112. Only one of the two crystal labels is left
            // active, and it receives the text.
            var costText = SystemText.Get("Shop_0112", new[] { cost.ToString() });
            if (isCenter)
            {
                this._labelCostCrystalLeft.gameObject.SetActive(false);
                this._labelCostCrystalCenter.gameObject.SetActive(true);
                this._labelCostCrystalCenter.text = costText;
            }
            else
            {
                this._labelCostCrystalLeft.gameObject.SetActive(true);
                this._labelCostCrystalCenter.gameObject.SetActive(false);
                this._labelCostCrystalLeft.text = costText;
            }
        }
    }
}
