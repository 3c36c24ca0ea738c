/*
 * Throttles ranking reloads by remembering, per ranking and period, the realtimeSinceStartup value
 * of the last load. It also opens three web pages whose addresses or titles come from system text.
 * isNeedUpdateRanking reads that record and UpdateRankingState writes it, so a caller checks
 * first, loads, then records. ClearCache forgets every record, so the next check always asks for a
 * reload.
 */
using System;
using System.Collections.Generic;
using Wizard;
using Wizard.UI.Ranking;

namespace Zenvalor
{
    public class NtRankingMgr
    {
        private static NtRankingMgr m_inst;

        /// <summary>
        /// Seconds, in the same units as UnityEngine.Time.realtimeSinceStartup.
        /// </summary>
        private float REFRESH_INTERVAL = 100f;

        /// <summary>
        /// Maps ranking type to period id to the time of the last load, for every type except the
        /// two class-match ones.
        /// </summary>
        private Dictionary<RankingUI.RANKING_TYPE, Dictionary<int, float>> mCurNormalRankingDic = new Dictionary<RankingUI.RANKING_TYPE, Dictionary<int, float>>();
        /// <summary>
        /// Maps class type to period id to last load time. The two class-match ranking types share
        /// this table, so a load recorded for one also throttles the other for the same class and
        /// period.
        /// </summary>
        private Dictionary<int, Dictionary<int, float>> mCurClassRankingDic = new Dictionary<int, Dictionary<int, float>>();

        private NtRankingMgr()
        {
        }

        public static NtRankingMgr GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new NtRankingMgr();
            }
            return m_inst;
        }

        public void OpenMonthAwardWeb(string url)
        {
            SystemText mSystext = Data.SystemText;
            UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(url, mSystext.Get("NtShare_010"));
        }

        public void OpenShadowVerWikii()
        {
            SystemText mSystext = Data.SystemText;
            string wikiURL = mSystext.Get("Nt_Url_017");
            if (!string.IsNullOrEmpty(wikiURL))
            {
                UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(wikiURL, mSystext.Get("NtShare_011"));
            }
        }

        /// <summary>
        /// Does nothing when the address text is empty or equals its own key.
        /// </summary>
        public void OpenPriaveZone(int viewerId)
        {
            SystemText mSystext = Data.SystemText;
            string priaveZoneURL = mSystext.Get("Nt_Url_016");
            if (!string.IsNullOrEmpty(priaveZoneURL) && !priaveZoneURL.Equals("Nt_Url_016"))
            {
                UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(priaveZoneURL, mSystext.Get("NtShare_012"));
            }
        }

        /// <summary>
        /// Returns false only when a record exists for this key and period and is under 100 seconds
        /// old. For example, recorded at 50 and asked at 120 gives 70 &lt; 100, so false; asked at
        /// 151 gives true. classType is ignored for non-class types.
        /// </summary>
        public bool isNeedUpdateRanking(RankingUI.RANKING_TYPE rankType,int classType, int periodId)
        {
            float nowTime = UnityEngine.Time.realtimeSinceStartup;
            if (rankType == RankingUI.RANKING_TYPE.RANK_MATCH_CLASS_ROTATION || rankType == RankingUI.RANKING_TYPE.RANK_MATCH_CLASS_UNLIMITED)
            {
                if (mCurClassRankingDic.ContainsKey(classType))
                {
                    Dictionary<int, float> mInerDic = mCurClassRankingDic[classType];
                    if (mInerDic.ContainsKey(periodId))
                    {
                        //如果相差"REFRESH_INTERVAL"则不更新
                        if (nowTime - mInerDic[periodId] < REFRESH_INTERVAL) return false;
                    }
                }
                return true;
            }
            else
            {
                if (mCurNormalRankingDic.ContainsKey(rankType))
                {
                    Dictionary<int, float> mInerDic = mCurNormalRankingDic[rankType];
                    if (mInerDic.ContainsKey(periodId))
                    {
                        //如果相差"REFRESH_INTERVAL"则不更新
                        if (nowTime - mInerDic[periodId] < REFRESH_INTERVAL) return false;
                    }
                }
                return true;
            }
        }

        public void UpdateRankingState(RankingUI.RANKING_TYPE rankType, int classType, int periodId)
        {
            if (rankType == RankingUI.RANKING_TYPE.RANK_MATCH_CLASS_ROTATION || rankType == RankingUI.RANKING_TYPE.RANK_MATCH_CLASS_UNLIMITED)
            {
                if (!mCurClassRankingDic.ContainsKey(classType))
                {
                    // The inner table is created on first use for a class.
                    mCurClassRankingDic[classType] = new Dictionary<int, float>();
                }
                mCurClassRankingDic[classType][periodId] = UnityEngine.Time.realtimeSinceStartup;
            }
            else
            {
                if (!mCurNormalRankingDic.ContainsKey(rankType))
                {
                    mCurNormalRankingDic[rankType] = new Dictionary<int, float>();
                }
                // Overwrites any earlier time, restarting the 100-second window.
                mCurNormalRankingDic[rankType][periodId] = UnityEngine.Time.realtimeSinceStartup;
            }
        }
        public void ClearCache()
        {
            mCurNormalRankingDic.Clear();
            mCurClassRankingDic.Clear();
        }

    }
}
