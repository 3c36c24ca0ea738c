/*
 * Container for skin series purchase data; the list is created once and filled in place.
 */
using System.Collections.Generic;

namespace Wizard.Scripts.Network.Data.TaskData.SkinPurchase
{
    public class SkinPurchaseInfo
    {
        public List<SkinSeriesPurchaseInfo> seriesList { get { return _SeriesList; } }
        private List<SkinSeriesPurchaseInfo> _SeriesList = new List<SkinSeriesPurchaseInfo>();
    }
}
