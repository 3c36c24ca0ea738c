/*
 * Builds the seat list for the offline-competition hall from the competition manager's
 * competitors. InitAllItemData makes MaxCompetitor empty seats and fills them in the order
 * GetAllPlayers returns: the local player, then the room owner, then everyone else. GetPlayerSeat
 * then finds a viewer's seat, or the first free one.
 */
using UnityEngine;
using System.Collections.Generic;
using Wizard;

namespace OfflineCompetition
{
    /// <summary>
    /// One seat. Competitor is null for an empty seat, and each property then returns 0, false or
    /// an empty string instead of reading it.
    /// </summary>
    public class OCMallItemData
    {
        public bool IsExistCompetitor()
        {
            return Competitor != null;
        }

        //离线的真实数据
        public OCFastCompetitor Competitor;

        public int ViewerId
        {
            get
            {
                if (Competitor == null)
                { return 0; }
                else
                { return Competitor.ViewerId; }
            }
        }
        public long TexUserEmblem
        {
            get
            {
                if (Competitor == null)
                { return 0; }
                else
                { return Competitor.UserEmblemID;}
            }
        }

        /// <summary>
        /// True only for a present competitor whose InviteState is 0.
        /// </summary>
        public bool IsImgFlag
        {
            get
            {
                if (Competitor == null)
                { return false; }
                else
                { return Competitor.InviteState ==0; }
            }
        }

        public int TexRank
        {
            get
            {
                if (Competitor == null)
                { return 0; }
                else
                { return Competitor.Rank; }
            }
        }

        public string TxtName
        {
            get
            {
                if (Competitor == null)
                { return "";}
                else
                { return Competitor.UserName; }
            }
        }
        
    }

    //全体玩家数据
    public class OCMallData
    {
        private static OCMallData m_inst;

        public const int PAGE_MAX_NUM = 16;
        public List<OCMallItemData> OCMallItemDataList = new List<OCMallItemData>();

        private OCMallData()
        {
        }

        /// <summary>
        /// Creates the single shared instance on the first call.
        /// </summary>
        public static OCMallData GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new OCMallData();
            }
            return m_inst;
        }

        public void InitData()
        {

        }


        /// <summary>
        /// The new list is filled first and then copied into OCMallItemDataList with Clear and
        /// AddRange, so the same list object is kept. Players are placed by index, so they must not
        /// outnumber the MaxCompetitor seats.
        /// </summary>
        public void InitAllItemData()
        {
            List<OCMallItemData> curMallItemList = new List<OCMallItemData>();
            for (int index = 0; index < OCFastCompetitionManager.GetInstance().MaxCompetitor; index++)
            {
                curMallItemList.Add(new OCMallItemData());
            }
          List<OCFastCompetitor>   PlayerList = GetAllPlayers();
         
            for (int index = 0; index < PlayerList.Count; index++)
            {
                curMallItemList[index].Competitor = PlayerList[index];
            }
            OCMallItemDataList.Clear();
            OCMallItemDataList.AddRange(curMallItemList);
        }


        /// <summary>
        /// Puts the local player first, then the owner if that is a different viewer and present,
        /// then the rest in dictionary order. With local 10, owner 20 and others 30 and 40, the
        /// result starts 10, 20. Each competitor appears once because the last loop skips both IDs.
        /// </summary>
        public List<OCFastCompetitor> GetAllPlayers()
        {
            List<OCFastCompetitor> OCFastCompetitorList = new List<OCFastCompetitor>();
            OCFastCompetitionManager instanmce = OCFastCompetitionManager.GetInstance();
            Dictionary<int, OCFastCompetitor> curCompetitotDic = instanmce.GetAllCompetitorDic();
            int curPlayerNum = curCompetitotDic.Count;
            if (curCompetitotDic.ContainsKey(Wizard.PlayerStaticData.UserViewerID))
            {
                OCFastCompetitorList.Add(curCompetitotDic[Wizard.PlayerStaticData.UserViewerID]);
            }

            if (instanmce.OwnerViewID != PlayerStaticData.UserViewerID && curCompetitotDic.ContainsKey(instanmce.OwnerViewID))
            {
                OCFastCompetitorList.Add(curCompetitotDic[instanmce.OwnerViewID]);
            }

            foreach (KeyValuePair<int, OCFastCompetitor> pair in curCompetitotDic)
            {
                if ((pair.Key != Wizard.PlayerStaticData.UserViewerID) && (pair.Key != instanmce.OwnerViewID))
                {
                    OCFastCompetitorList.Add(pair.Value);
                }
            }

            return OCFastCompetitorList;
        }



        /// <summary>
        /// Returns the index of the seat holding viewerId, else the first empty seat, else -1. With
        /// seats [A, empty, B], B gives 2 and an unknown ID gives 1.
        /// </summary>
        public int GetPlayerSeat(int viewerId)
        {
            int emptySeat = -1;
            for (int loop = 0; loop < OCMallItemDataList.Count; loop++)
            {
                OCMallItemData mallItem = OCMallItemDataList[loop];
                if(emptySeat<0)
                { 
                if(!mallItem.IsExistCompetitor())
                {
                    emptySeat = loop;
                }
                }
                if (mallItem.IsExistCompetitor() && mallItem.ViewerId == viewerId)
                {
                    return loop;
                }
            }

            return emptySeat;
        }
    }
}
