/*
 * Groups prebuilt deck series, each with its products, and answers lookups by product ID across
 * all of them. Both lookups scan the series in list order and then each series' products,
 * returning at the first match. A product ID listed twice therefore resolves to the earlier
 * series.
 */
using System.Collections.Generic;


namespace Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase
{
    public class BuildDeckPurchaseInfo
    {
        #region Private Fields

        /// <summary>
        /// The list is handed out by reference through seriesList, and the purchase info task
        /// clears and refills it in place.
        /// </summary>
        private List<BuildDeckSeriesPurchaseInfo>       _seriesList = new List<BuildDeckSeriesPurchaseInfo>();
        
        #endregion
        //--------------------------------------------------------

        #region Public Properties

        public List<BuildDeckSeriesPurchaseInfo>        seriesList              { get { return this._seriesList; } }

        #endregion
        //--------------------------------------------------------

        #region Public Methods

        public BuildDeckProductInfo GetProductInfo(int productID)
        {
            foreach (BuildDeckSeriesPurchaseInfo seriesInfo in this._seriesList)
            {
                foreach (BuildDeckProductInfo product in seriesInfo.productList)
                {
                    if (product.product_id == productID)
                    {
                        return product;
                    }
                }
            }

            // When nothing matches, this returns null and GetSeriesId returns -1, so callers must
            // check the result before using it.
            return null;
        }

        public int GetSeriesId(int productID)
        {
            foreach (BuildDeckSeriesPurchaseInfo series in this._seriesList)
            {
                foreach (BuildDeckProductInfo product in series.productList)
                {
                    if (product.product_id == productID)
                    {
                        return series._seriesId;
                    }
                }
            }

            return -1;
        }

        #endregion
        //--------------------------------------------------------
    }
}
