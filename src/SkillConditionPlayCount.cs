/*
 * Skill condition that compares the number of cards the player has played this turn against a
 * fixed count. The comparison comes from an operator string.
 */
using UnityEngine;
using System;
using Wizard;
using Wizard.Battle;

public class SkillConditionPlayCount : ISkillConditionChecker
    {
        private readonly int _count;
        private readonly Func<int, int, bool> m_compareFunc;

        public SkillConditionPlayCount(int count, string op)
		{
            _count = count;
            // The comparer gets the played count as its first argument and the configured count as
            // its second.
            m_compareFunc = SkillCompareFuncCreator.Create(op);
        }

        public bool IsRight(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
        {
            return m_compareFunc.Invoke((int)playerInfoPair.ReadOnlySelf.TurnPlayCardCount, _count);
        }

        public bool IsRightPrePlay(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
        {
            // Compares against count minus one. With count 3 and a comparer that tests equality, 2
            // plays pass here, while IsRight needs 3.
            return m_compareFunc.Invoke((int)playerInfoPair.ReadOnlySelf.TurnPlayCardCount, _count - 1);
        }

        public int GetCount()
        {
            return _count;
        }
    }
