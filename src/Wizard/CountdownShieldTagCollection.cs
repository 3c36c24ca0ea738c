/*
 * Reports whether a card's countdown shield is active: true as soon as any CountdownShield tag
 * passes its condition.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
    public class CountdownShieldTagCollection : TagCollection
    {

        public CountdownShieldTagCollection() { }

        CountdownShieldTagCollection(CountdownShieldTagCollection param) : base(param) { }

        public override TagCollection Clone()
        {
            return new CountdownShieldTagCollection(this);
        }

        public bool IsEnabledTag(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
        {
            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                // The condition uses the owner's own field; the field parameter is not read.
                if (tag.Type == AIPlayTagType.CountdownShield && tag.CheckCondition(tagOwner, playPtn, tagOwner.SelfField, situation))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
