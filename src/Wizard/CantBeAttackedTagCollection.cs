/*
 * Checks the target card's life or attack against thresholds read from the owner's CantBeAttacked
 * tags; a true result means the protection applies to that target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    public class CantBeAttackedTagCollection : TagCollection
    {
        public CantBeAttackedTagCollection() { }

        CantBeAttackedTagCollection(CantBeAttackedTagCollection param) : base(param) { }

        public override TagCollection Clone()
        {
            return new CantBeAttackedTagCollection(this);
        }

        public bool CantBeAttacked(AIVirtualCard owner, AIVirtualCard target, List<int> playPtn, AIVirtualField field)
        {
            // Tag conditions are not checked here, only the tag type; any matching tag whose
            // threshold test succeeds returns true immediately.
            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (tag != null && tag.Type == AIPlayTagType.CantBeAttacked)
                {
                    // Argument 0 is an enum code that selects the comparison and argument 1 is the
                    // threshold. For example, ATK_INF with threshold 3 returns true for a target
                    // with attack 2 but not for attack 3. An unrecognised code matches no case and
                    // the next tag is tried.
                    AIScriptTokenArgType argType = (AIScriptTokenArgType)(int)tag.EvalArg(owner, playPtn, field, null, 0);
                    int val = (int)tag.EvalArg(owner, playPtn, field, null, 1);
                    switch (argType)
                    {
                        case AIScriptTokenArgType.LIFE_INF:
                            if (target.Life < val) return true;
                            break;
                        case AIScriptTokenArgType.ATK_INF:
                            if (target.Attack < val) return true;
                            break;
                        case AIScriptTokenArgType.LIFE_SUP:
                            if (target.Life > val) return true;
                            break;
                        case AIScriptTokenArgType.ATK_SUP:
                            if (target.Attack > val) return true;
                            break;
                        case AIScriptTokenArgType.ATK_EQL:
                            if (target.Attack == val) return true;
                            break;
                        case AIScriptTokenArgType.LIFE_EQL:
                            if (target.Life == val) return true;
                            break;
                    }
                }
            }
            return false;
        }
    }
}
