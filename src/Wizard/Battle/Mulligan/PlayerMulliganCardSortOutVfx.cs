/*
 * Builds the sequence that lays the player's first-drawn cards out in the keep zone: first every
 * card is reparented under the keep zone, then all cards move in parallel to their slots, with a
 * hand-move sound unless the battle is recovering. Both steps are queued in the constructor in
 * that order, so the reparenting runs before any card starts moving.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View.Vfx;


namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// プレイヤーのマリガンカードをキープゾーンに並べる演出
    /// </summary>
    public class PlayerMulliganCardSortOutVfx : SequentialVfxPlayer
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="keepZone">キープゾーン</param>
        /// <param name="firstDraws">最初に引いたカード</param>
        /// <param name="mulliganUI">マリガンデータ</param>
        public PlayerMulliganCardSortOutVfx(GameObject keepZone, IList<BattleCardBase> firstDraws, MulliganInfoControl mulliganUI)
        {
            Register(ShiftParentVfx(keepZone, firstDraws));
            Register(SortOutCardVfx(keepZone, firstDraws, mulliganUI));
        }

        private VfxBase ShiftParentVfx(GameObject keepZone, IList<BattleCardBase> firstDraws)
        {
            var param = SequentialVfxPlayer.Create();
            var count = firstDraws.Count;
            // Reparenting happens when the effect plays, not when it is built; count is fixed now,
            // so the list must not shrink before then or the indexing throws.
            param.Register(InstantVfx.Create(() =>
            {
                for (var i = 0; i < count; i++)
                {
                    var cardObject = firstDraws[i].BattleCardView.GameObject;
                    cardObject.SetActive(false);
                    cardObject.transform.parent = keepZone.transform;
                    MotionUtils.SetLayerAll(cardObject, 10);
                    cardObject.SetActive(true);
                }
            }));
            return param;
        }

        private VfxBase SortOutCardVfx(GameObject keepZone, IList<BattleCardBase> firstDraws, MulliganInfoControl mulliganUI)
        {
            LocalLog.AccumulateLastTraceLog("SortOutCardVfx");
            var param = ParallelVfxPlayer.Create();
            var count = firstDraws.Count;
            for (var i = 0; i < count; i++)
            {
                // The loop index is the card's slot in the keep zone, so the first card drawn
                // takes slot 0.
                param.Register(MulliganViewBase.MoveCardToMulliganZone(firstDraws[i], keepZone, i, mulliganUI, false));
            }

            // During recovery only the sound is skipped; the card moves are still returned.
            if (BattleManagerBase.GetIns().IsRecovery)
            {
                return param;
            }

            param.Register(InstantVfx.Create(
                () => GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_HAND_MOVE_RIGHT)));
            return param;
        }
    }
}
