/*
 * Holds one prebuilt deck product as filled in by the purchase info task: identifiers, purchase
 * counts, sale info, a reward list and a card list. Both lists are created with the object and
 * handed out by reference, so the task adds to them directly and every reader sees the same
 * instances. The derived members are recomputed on every read: is_purchased from the two counts,
 * CardIdList from the card entries, and ContainsOnlyRotationCards by looking each card up in the
 * default card master.
 */
using System.Collections.Generic;
using System.Linq;


namespace Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase
{
    public class BuildDeckProductInfo
    {
        #region Private Fields

        private List<BuildDeckCard>                     _cardList           = new List<BuildDeckCard>();
        private List<ShopCommonRewardInfo>              _rewardInfoList     = new List<ShopCommonRewardInfo>();

        #endregion
        //--------------------------------------------------------

        #region Public Properties

        public int product_id                                               { get; set; }
        public string deck_code                                             { get; set; }
        public int leader_id                                                { get; set; }
        public int featured_card_id                                         { get; set; }
        public int purchase_num_max                                         { get; set; }
        public int purchase_num_current                                     { get; set; }
        public bool is_first_price                                          { get; set; }

        public bool is_purchased
        {
            get
            {
                // The product counts as purchased once the current count reaches the maximum. For
                // example, max 3 and current 3 gives true, current 2 gives false, and a max of 0
                // always gives true.
                if (this.purchase_num_max <= this.purchase_num_current)
                {
                    return true;
                }
                
                return false;
            }
        }

        public ShopCommonSaleInfo                       saleInfo            { get; set; }
        public List<BuildDeckCard>                      cardList            { get { return this._cardList; } }
        public List<ShopCommonRewardInfo>               rewardInfoList      { get { return this._rewardInfoList; } }
        
        public List<int>                                CardIdList
        {
            get
            {
                // A new list is built on each read, with each card ID repeated by its _number. For
                // example, entries (100, 2) and (200, 1) give [100, 100, 200].
                List<int> cardIdList = new List<int>();

                for (int i = 0; i < this.cardList.Count; i++)
                {
                    for (int j = 0; j < this.cardList[i]._number; j++)
                    {
                        cardIdList.Add(this.cardList[i]._cardId);
                    }
                }

                return cardIdList;
            }
        }

        #endregion
        //--------------------------------------------------------

        #region Public Methods

        public bool ContainsOnlyRotationCards()
        {
            CardMaster master = CardMaster.GetInstance(CardMaster.CardMasterId.Default);

            // Cards are reduced to their base card IDs and de-duplicated, so variants that share a
            // base are checked only once. An empty card list returns true.
            List<int> baseCardIds = this._cardList.ConvertAll(card => master.GetCardParameterFromId(card._cardId).BaseCardId);
            baseCardIds = baseCardIds.Distinct().ToList();

            for (int i = 0; i < baseCardIds.Count; i++)
            {
                if(!master.GetCardParameterFromId(baseCardIds[i]).IsAvailableFormat(Format.Rotation))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
        //--------------------------------------------------------
    }
}
