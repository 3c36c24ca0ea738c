/*
 * Builds a snapshot of one class character's level progress. It takes the class level and total
 * experience from the data manager and the per-level thresholds from the loaded experience table,
 * then derives the amount earned in the current level, the level's size, the progress ratio and
 * the amount still needed.
 */
using UnityEngine;

namespace Wizard
{
    public class CharacterExps
    {
        public int ClassLv;
        public int ExpInCurrentLv;  // 現在のレベルでの経験値
        public int MaxExpInCurrentLv;  // 現在のレベルでの最大経験値
        public float ExpRatioInCurrentLv;  // 現在のレベルでの経験値を割合で
        public int ExpRequiredInLvUp;  // レベルアップに必要な経験値

        public static CharacterExps GetClassCharacterExps(int selectClass)
        {
            var ret = new CharacterExps();
            ClassCharaPrm charaPrm = GameMgr.GetIns().GetDataMgr().GetClassPrm(selectClass);
            int classLv = charaPrm.GetClassCharaLv();
            // The table is indexed from zero while levels start at 1, so level 3 reads entry 2.
            ClassCharaExp current = Data.Load.data._classCharaExpList[classLv - 1];
            ret.ClassLv = classLv;
            // accumulate_exp minus necessary_exp gives the total at which this level began.
            // Example: total 250, accumulate_exp 300 and necessary_exp 120 give 250 - 180 = 70, a
            // ratio of about 0.58, and 50 still required.
            ret.ExpInCurrentLv = charaPrm.GetClassCharaExp() - (current.accumulate_exp - current.necessary_exp);
            ret.MaxExpInCurrentLv = current.necessary_exp;
            ret.ExpRatioInCurrentLv = (current.necessary_exp >= 0) ? (float)ret.ExpInCurrentLv / (float)ret.MaxExpInCurrentLv : 1;
            // Clamped at zero, so a total past the threshold reports 0 instead of a negative
            // amount.
            ret.ExpRequiredInLvUp = Mathf.Max(0, ret.MaxExpInCurrentLv - ret.ExpInCurrentLv);
            return ret;
        }
    }
}
