/*
 * Decides whether a card is barred from attacking: a live card cannot attack if at least one of
 * its tags passes its condition on the card's own field.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Wizard
{
    public class CantAttackTagCollection : TagCollection
    {

        public CantAttackTagCollection() { }
        CantAttackTagCollection(CantAttackTagCollection tagCollection) : base(tagCollection) { }
        public override TagCollection Clone()
        {
            return new CantAttackTagCollection(this);
        }



        public bool IsCantAttack(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
        {
            // Null, dead or tagless owners report false, which leaves them free to attack.
            if (tagOwner == null || tagOwner.IsDead || !HasTag) return false;

            AIVirtualField field = tagOwner.SelfField;

            {
                for (int i = 0; i < TagList.Count; i++)
                {
                    // The first passing tag ends the search.
                    if (TagList[i].CheckCondition(tagOwner, playPtn, field, situation)) return true;
                }
            }

            return false;
        }
    }
}
