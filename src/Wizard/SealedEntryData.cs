/*
 * Reads sealed-mode arena entry status, costs and daily crystal limits from JSON into the shared
 * arena base fields. It also holds a class id paired with that class's published card list.
 */
using System.Collections.Generic;
using LitJson;
using Wizard.Sealed;
using Wizard.Sealed.ObjectModel;

namespace Wizard
{
    public class SealedEntryData : ArenaEntryDataBase
    {
        public SealedEntryData(JsonData rootData)
        {
            // Only the value 1 marks the player as joined, and any other number gives false.
            this.isJoin = rootData["is_join"].ToInt() == 1;
            this.crystalCost = rootData["crystal_cost"].ToInt();
            this.rupyCost = rootData["rupy_cost"].ToInt();
            this.ticketCost = rootData["ticket_cost"].ToInt();
            this.LootBoxType = PlayerStaticData.LootBoxType.SEALED;
            // The daily limit and count come from the crystal-specific keys only.
            this.DailyLimit = rootData["crystal_daily_limit"].ToInt();
            this.DailyCount = rootData["crystal_daily_count"].ToInt();
        }
    }

    public class SealedClassInfo
    {
        public int ClassId { get; private set; }

        public List<SealedCardInfo> PublishedCardInfoList { get; private set; }

        public SealedClassInfo(int classId, List<SealedCardInfo> publishedCardInfoList)
        {
            ClassId = classId;
            PublishedCardInfoList = publishedCardInfoList;
        }
    }
}
