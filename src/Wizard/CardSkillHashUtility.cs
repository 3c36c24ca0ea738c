/*
 * Builds a ulong fingerprint of a card's skills by multiplying hash codes from each skill's build
 * info by fixed weights and summing them. The per-skill hash covers type, timing, option and the
 * '&'-joined condition and target lists. It is reused for repeat-skill entries and for a string
 * list with one entry per skill. GetSkillHash adds the skill-collection part times 2591 to the
 * apply-information part times 131. The version argument decides whether the second part includes
 * repeat-skill timings.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
    public static class CardSkillHashUtility
    {
        /// <summary>
        /// Current scheme: version 1 and above add repeat-skill timings, while version 0 hashes
        /// skills only.
        /// </summary>
        public static int NEWEST_CARD_SKILL_HASH_VERSION = 1;

        public static ulong GetSkillHash(BattleCardBase card, int skillHashVersion)
        {
            ulong hash = 0;
            // ulong sums wrap on overflow in C#'s default unchecked context, so large products
            // still give a usable hash.
            hash += GetSkillCollectionHash(card.Skills) * 2591;
            hash += GetSkillApplyInformationHash(card.SkillApplyInformation, skillHashVersion) * 131;
            return hash;
        }

        static ulong GetSkillCollectionHash(SkillCollectionBase skillCollection)
        {
            ulong result = 0;
            // Plain addition makes the result independent of skill order, and a skill listed twice
            // adds its hash twice.
            foreach (SkillBase skill in skillCollection)
            {
                result += GetSingleSkillBaseHash(skill);
            }
            return result;
        }

        public static List<string> GetSingleSkillHashStringList(SkillCollectionBase skillCollection)
        {
            // Stays null if the collection yields no skills.
            List<string> result = null;
            foreach (SkillBase skill in skillCollection)
            {
                result = AIParamQuery.AddElementToList<string>(GetSingleSkillBaseHash(skill).ToString(), result, false);
            }
            return result;
        }

        static ulong GetSingleSkillBaseHash(SkillBase skill)
        {
            ulong hash = 0;
            SkillCreator.SkillBuildInfo mBuildInfo = skill.SkillPrm.buildInfo;
            hash += (ulong)mBuildInfo._type.GetHashCode() * 6007;
            hash += (ulong)mBuildInfo._timing.GetHashCode() * 17;
            hash += (ulong)mBuildInfo._option.GetHashCode() * 47;

            string condition = "";
            for (int i = 0; i < mBuildInfo._parsedConditionNew.Count; i++)
            {
                var value = mBuildInfo._parsedConditionNew[i];
                // Adds a separator only between entries, so ["x","y","z"] becomes "x&y&z".
                if(i > 0)
                {
                    condition += "&";
                }
                condition += value;
            }
            hash += (ulong)condition.GetHashCode() * 107;

            string target = "";
            for (int i = 0; i < mBuildInfo._parsedTargetNew.Count; i++)
            {
                var value = mBuildInfo._parsedTargetNew[i];
                if (i > 0)
                {
                    target += "&";
                }
                target += value;
            }
            hash += (ulong)target.GetHashCode() * 227;
            return hash;
        }

        static ulong GetSkillApplyInformationHash(ISkillApplyInformation skillApplyInformation,int version)
        {
            ulong hash = 0;
            if(version >= 1)
            {
                hash += GetRepeatSkillTimingInfoHash(skillApplyInformation.RepeatSkillTimingList);
            }
            return hash;
        }
        
        static ulong GetRepeatSkillTimingInfoHash(List<RepeatSkillInfo> repeatSkillInfoList)
        {
            ulong hash = 0;
            // A null or empty list contributes 0, the same as version 0 gives.
            if(repeatSkillInfoList == null || repeatSkillInfoList.Count <= 0)
            {
                return hash;
            }
            for (int i = 0; i < repeatSkillInfoList.Count; i++)
            {
                var repeatSkillInfo = repeatSkillInfoList[i];
                hash += (ulong)repeatSkillInfo.Timing.GetHashCode() * 37;
                hash += (ulong)repeatSkillInfo.Target.GetHashCode() * 67;
                // The entry's own skill is hashed with the per-skill formula and gets no extra
                // weight.
                hash += GetSingleSkillBaseHash(repeatSkillInfo.Skill);
                // A pending removal adds 127, so the entry hashes differently from an otherwise
                // equal one.
                hash += repeatSkillInfo.IsRemoveReservation ? 127: (ulong)0;
            }
            return hash;
        }
    }
}
